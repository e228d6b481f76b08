/*
 * Turns an XForm's definition into the list of fields the gadget can search. GetFormFields walks
 * the child elements of the form's instance data, finds the control bound to each through its ref
 * attribute, and records the label and input type. Selection controls also get their options from
 * GetOptionPairs. Two meta fields, for the posted date and the user name, follow the form's own
 * fields.
 */
using EPiServer.Core;
using EPiServer.XForms;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Xml;

namespace EPiServerXFormSearchGadget.Models {
    public static class XFormHelper {

        public static List<InputControlDescriptor> GetFormFields(Guid formId) {
            var controls = new List<InputControlDescriptor>();

            var xform = XForm.CreateInstance(formId);

            var inputs = xform.InstanceRoot.ChildNodes.OfType<XmlNode>();

            InputControlDescriptor icd = null;

            foreach (var input in inputs) {
                // Expects a control whose ref equals the instance element name; without one,
                // control is null and the label lookup below throws.
                var control = xform.Document.SelectSingleNode(string.Format("//*[@ref='{0}']", input.Name));

                // reset desciptor for use below
                icd = new InputControlDescriptor();

                icd.Name = input.Name;

                var nsm = new XmlNamespaceManager(xform.Document.NameTable);
                // Binds the xforms prefix used in the XPath queries below to the XForms namespace.
                nsm.AddNamespace("xforms", "http://www.w3.org/2002/xforms");

                var labelNode = control.SelectSingleNode("./xforms:label", nsm);

                if (labelNode != null) {
                    icd.Label = labelNode.InnerText;
                }
                else {
                    // Unlabelled controls are shown by their element name.
                    icd.Label = icd.Name;
                }

                // Matches on the qualified element name, so a control written with another prefix
                // falls to default and keeps the default InputType and no options.
                switch (control.Name) {
                    case "xforms:input":
                        icd.InputType = InputType.FreeText;
                        break;
                    case "xforms:textarea":
                        icd.InputType = InputType.FreeText;
                        break;
                    case "xforms:select":
                        icd.InputType = InputType.MultiSelection;
                        icd.OptionPairs = XFormHelper.GetOptionPairs(control, nsm);
                        break;
                    case "xforms:select1":
                        icd.InputType = InputType.SingleSelection;
                        icd.OptionPairs = XFormHelper.GetOptionPairs(control, nsm);
                        break;
                    default:
                        break;
                }

                controls.Add(icd);
            }

            icd = new InputControlDescriptor();
            // Meta fields use fixed names instead of instance element names; the posted date is
            // searched as a date range.
            icd.Name = "Meta_DatePosted";
            icd.Label = LanguageHelper.Translate("/xformsearchgadget/searchInput/dateposted");
            icd.InputType = InputType.DateRange;
            controls.Add(icd);

            icd = new InputControlDescriptor();
            icd.Name = "Meta_UserName";
            icd.Label = LanguageHelper.Translate("/xformsearchgadget/searchInput/username");
            icd.InputType = InputType.FreeText;
            controls.Add(icd);

            return controls;
        }

        private static List<KeyValuePair<string, string>> GetOptionPairs(XmlNode controlNode, XmlNamespaceManager nsm) {
            var optionPairs = new List<KeyValuePair<string, string>>();

            var options = controlNode.SelectNodes("./xforms:item", nsm);

            KeyValuePair<string, string> kvp;
            foreach (XmlNode option in options) {
                // The key is the option's display label and the value its stored value; each item
                // needs both child elements, or InnerText is read from null.
                kvp = new KeyValuePair<string, string>(
                    option.SelectSingleNode("./xforms:label", nsm).InnerText,
                    option.SelectSingleNode("./xforms:value", nsm).InnerText);
                
                optionPairs.Add(kvp);
            }

            return optionPairs;
        }
    }
}
