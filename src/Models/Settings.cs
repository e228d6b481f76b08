/*
 * Keeps per-gadget settings in the Dynamic Data Store, keyed by the gadget's id. Load returns the
 * stored record or, when none exists, an unsaved object with 10 results per page and a comma
 * delimiter. Such an object is persisted only when Save is called on it.
 */
using EPiServer.Data.Dynamic;
using EPiServer.Shell.Composition;
using EPiServerXFormSearchGadget.Models;
using System;
using System.Linq;

namespace EPiServerXFormSearchGadget.Models {
    public class Settings {
        public Guid Id { get; set; }
        public Guid GadgetId { get; set; }
        public int ResultsPerPage { get; set; }
        public string CsvDelimiter { get; set; }
        public static Settings Load(DynamicDataStoreFactory storeFactory, Guid gadgetId) {
            var store = GetSettingsStorage(storeFactory);

            // If several records share a gadget id, the first one found is used.
            var settings = store.Find<Settings>("GadgetId", gadgetId).FirstOrDefault();

            if (settings == null) {
                settings = new Settings();

                settings.GadgetId = gadgetId;
                settings.ResultsPerPage = 10;
                settings.CsvDelimiter = ",";
            }

            return settings;
        }

        public void Save(DynamicDataStoreFactory storeFactory) {
            var store = GetSettingsStorage(storeFactory);

            store.Save(this);
        }

        private static DynamicDataStore GetSettingsStorage(DynamicDataStoreFactory storeFactory) {
            return storeFactory.GetOrCreateStore(typeof(Settings));
        }
    }
}
