/*
 * Stand-in for the CMS host's Dynamic Data Store: named stores kept in memory. Each saved item gets
 * an identity (a PropertyBag under "Id", a typed object in its Guid Id property), and saving an item
 * with an identity already stored replaces the stored one.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace EPiServer.Data
{
    public class Identity
    {
        public Identity(Guid externalId) { ExternalId = externalId; }

        public Guid ExternalId { get; private set; }
    }
}

namespace EPiServer.Data.Dynamic
{
    public class PropertyBag : Dictionary<string, object>
    {
        public new object this[string propertyName]
        {
            get { object value; return TryGetValue(propertyName, out value) ? value : null; }
            set { base[propertyName] = value; }
        }
    }

    public class DynamicDataStoreFactory
    {
        private readonly Dictionary<string, DynamicDataStore> stores = new Dictionary<string, DynamicDataStore>();

        /// <summary>The factory that the host hands to the gadget and that the XForms stand-in reads.</summary>
        public static DynamicDataStoreFactory Instance { get; set; } = new DynamicDataStoreFactory();

        public DynamicDataStore GetStore(string storeName)
        {
            DynamicDataStore store;
            return stores.TryGetValue(storeName, out store) ? store : null;
        }

        public DynamicDataStore GetOrCreateStore(string storeName)
        {
            return GetStore(storeName) ?? (stores[storeName] = new DynamicDataStore());
        }

        public DynamicDataStore GetOrCreateStore(Type type)
        {
            return GetOrCreateStore(type.FullName);
        }
    }

    public class DynamicDataStore
    {
        private readonly List<object> items = new List<object>();

        /// <summary>
        /// Gives no result here, unlike the Dynamic Data Store's Save, which returns the item's
        /// Identity.
        /// </summary>
        public void Save(object value)
        {
            var id = IdOf(value);
            if (id == Guid.Empty)
            {
                id = Guid.NewGuid();
                var bag = value as PropertyBag;
                if (bag != null) bag["Id"] = new Identity(id);
                else value.GetType().GetProperty("Id").SetValue(value, id);
            }
            items.RemoveAll(item => IdOf(item) == id);
            items.Add(value);
        }

        public IEnumerable<T> Find<T>(string propertyName, object value)
        {
            return items.OfType<T>().Where(item => Equals(typeof(T).GetProperty(propertyName).GetValue(item), value)).ToList();
        }

        public IQueryable<PropertyBag> ItemsAsPropertyBag()
        {
            return items.Select(item => item as PropertyBag ?? ToPropertyBag(item)).ToList().AsQueryable();
        }

        private static PropertyBag ToPropertyBag(object item)
        {
            var bag = new PropertyBag();
            foreach (var property in item.GetType().GetProperties())
                bag[property.Name] = property.Name == "Id" ? new Identity(IdOf(item)) : property.GetValue(item);
            return bag;
        }

        private static Guid IdOf(object item)
        {
            var bag = item as PropertyBag;
            if (bag != null)
            {
                var identity = bag["Id"] as Identity;
                return identity == null ? Guid.Empty : identity.ExternalId;
            }
            return (Guid)item.GetType().GetProperty("Id").GetValue(item);
        }
    }
}
