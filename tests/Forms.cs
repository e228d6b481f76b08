using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using EPiServer.Data;
using EPiServer.Data.Dynamic;
using EPiServer.XForms;

namespace EPiServerXFormSearchGadget.Tests
{
    /// <summary>Two forms in the stores, as the host keeps them, and the Contact form's posts.</summary>
    public static class Forms
    {
        /// <summary>
        /// The ids are fixed for the whole test run, so they stay the same across the fresh stores
        /// each Host creates.
        /// </summary>
        public static readonly Guid ContactId = Guid.NewGuid();
        public static readonly Guid SurveyId = Guid.NewGuid();

        public static void Add()
        {
            Add(ContactId, "Contact",
                "<name/><message/><colour/><topics/>",
                "<xforms:input ref='name'><xforms:label>Name</xforms:label></xforms:input><xforms:textarea ref='message'/>" +
                "<xforms:select1 ref='colour'><xforms:label>Colour</xforms:label>" + Item("Red", "red") + Item("Blue", "blue") + "</xforms:select1>" +
                "<xforms:select ref='topics'><xforms:label>Topics</xforms:label>" + Item("News", "news") + Item("Events", "events") + "</xforms:select>");
            Add(SurveyId, "Survey", "<rating/>",
                "<xforms:select1 ref='rating'><xforms:label>Rating</xforms:label>" + Item("Good", "good") + Item("Poor", "poor") + "</xforms:select1>");
            // The tests' expectations rest on these posts. Anna and Bob fall on 2026-11-01 at the
            // first and last second of the day, Carla at the midnight starting 11-02, and Annette
            // at midday on 11-03. User anna posts twice, and the red posts are Anna and Carla.
            Post("2026-11-01 00:00:00", "anna", "Anna", "He said \"hi\"", "red", "news events");
            Post("2026-11-01 23:59:59", "bob", "Bob", "Hello", "blue", "news");
            Post("2026-11-02 00:00:00", "carla", "Carla", "Bye", "red", "");
            Post("2026-11-03 12:00:00", "anna", "Annette", "", "blue", "events");
        }

        private static string Item(string label, string value)
        {
            return string.Format("<xforms:item><xforms:label>{0}</xforms:label><xforms:value>{1}</xforms:value></xforms:item>", label, value);
        }

        private static void Add(Guid id, string name, string fields, string controls)
        {
            var form = new PropertyBag();
            form["Id"] = new Identity(id);
            form["FormName"] = name;
            form["FormXml"] = "<form xmlns:xforms='http://www.w3.org/2002/xforms'><xforms:instance>" + fields + "</xforms:instance>" + controls + "</form>";
            DynamicDataStoreFactory.Instance.GetOrCreateStore("XForms").Save(form);
        }

        public static void Post(string posted, string user, string name, string message, string colour, string topics)
        {
            var post = new PropertyBag();
            // Parsed with the current culture, unlike the application's loader, which parses with
            // the invariant culture.
            post["Meta_DatePosted"] = DateTime.Parse(posted);
            post["Meta_UserName"] = user;
            post["name"] = name;
            post["message"] = message;
            post["colour"] = colour;
            post["topics"] = topics;
            XFormData.GetStore(ContactId).Save(post);
        }

        /// <summary>A query string of the given keys and values, each encoded.</summary>
        public static string Query(params string[] pairs)
        {
            // pairs.Length / 2 rounds down, so an odd count drops the last string; five strings
            // give two pairs.
            return string.Join("&", Enumerable.Range(0, pairs.Length / 2)
                .Select(i => HttpUtility.UrlEncode(pairs[2 * i]) + "=" + HttpUtility.UrlEncode(pairs[2 * i + 1])));
        }
    }
}
