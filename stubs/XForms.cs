/*
 * Stand-in for the CMS host's XForms: a form is built from the XForms definition kept with its item
 * in the "XForms" store (under "FormXml"), and each form's posts are kept in a store of their own.
 */
using System;
using System.Linq;
using System.Xml;
using EPiServer.Data;
using EPiServer.Data.Dynamic;

namespace EPiServer.XForms
{
    public class XForm
    {
        public const string Namespace = "http://www.w3.org/2002/xforms";

        public XmlDocument Document { get; private set; }

        /// <summary>The definition's instance element; its child elements are the form's fields.</summary>
        public XmlNode InstanceRoot { get; private set; }

        public static XForm CreateInstance(Guid formId)
        {
            var item = DynamicDataStoreFactory.Instance.GetStore("XForms").ItemsAsPropertyBag()
                .First(form => ((Identity)form["Id"]).ExternalId == formId);
            var document = new XmlDocument();
            document.LoadXml((string)item["FormXml"]);
            return new XForm { Document = document, InstanceRoot = document.GetElementsByTagName("instance", Namespace)[0] };
        }
    }

    public static class XFormData
    {
        public static DynamicDataStore GetStore(Guid formId)
        {
            return DynamicDataStoreFactory.Instance.GetOrCreateStore("XFormData_" + formId.ToString("N"));
        }
    }
}
