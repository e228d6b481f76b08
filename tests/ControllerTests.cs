/*
 * Drives the gadget's controller through its actions over the Contact and Survey forms that Forms
 * adds. It checks the view models that come back and, for the CSV and XML exports, the text
 * written to the host's response. Search builds the query that SearchFormData reads, always for
 * the Contact form sorted by name. Tests append requirement controls as name_#_SearchRequirement
 * and name_#_Input pairs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EPiServerXFormSearchGadget.Controllers;
using EPiServerXFormSearchGadget.Models;
using Xunit;

namespace EPiServerXFormSearchGadget.Tests
{
    public class ControllerTests
    {
        private static readonly string[] ContactFields = { "name", "message", "colour", "topics", "Meta_DatePosted", "Meta_UserName" };
        /// <summary>
        /// xUnit builds a new instance of this class for each test, so each test gets a new Host
        /// and with it fresh stores holding only the Forms data. Posts or settings saved in one
        /// test never reach another.
        /// </summary>
        private readonly Host host = new Host();

        /// <summary>
        /// Criteria follow the fixed pairs as alternating keys and values. Where no sortOrder pair
        /// is given, the expected names below come back in ascending name order.
        /// </summary>
        private ViewModel Search(string resultOption, params string[] criteria)
        {
            var query = Forms.Query(new[] { "gadgetId", Host.GadgetId.ToString(), "formId", Forms.ContactId.ToString(),
                "resultOption", resultOption, "sortBy", "name" }.Concat(criteria).ToArray());
            return (ViewModel)host.Controller(query).SearchFormData().Model;
        }

        private static IEnumerable<object> Names(ViewModel model)
        {
            return model.Results.Select(post => post["name"]);
        }

        [Fact]
        public void IndexListsTheFormsAndTheFirstFormsFields()
        {
            // Forms are listed by name, and the first, Contact, is selected. Its fields are its
            // four instance fields followed by the two meta fields; the first sort option is
            // selected, and the orders offered are A and D.
            var model = (ViewModel)host.Controller().Index(Host.GadgetId).Model;

            Assert.Equal(new[] { "Contact", "Survey" }, model.AvailableForms.Select(form => form.Text));
            Assert.Equal(Forms.ContactId, model.SelectedFormId);
            Assert.Equal(ContactFields, model.SelectedFormFields.Select(field => field.Name));
            Assert.Equal(ContactFields, model.ResultsSortByOptions.Select(option => option.Value));
            Assert.True(model.ResultsSortByOptions[0].Selected);
            Assert.Equal(new[] { "A", "D" }, model.ResultsSortOrderOptions.Select(option => option.Value));
        }

        [Fact]
        public void ShowSearchFormSelectsTheChosenForm()
        {
            // Choosing Survey moves the selection to the second form. Its single field, rating,
            // carries its select1 items as label-to-value pairs.
            var model = (ViewModel)host.Controller().ShowSearchForm(Host.GadgetId, Forms.SurveyId).Model;

            Assert.Equal(new[] { false, true }, model.AvailableForms.Select(form => form.Selected));
            Assert.Equal(new[] { "rating", "Meta_DatePosted", "Meta_UserName" }, model.SelectedFormFields.Select(field => field.Name));
            Assert.Equal(new Dictionary<string, string> { { "Good", "good" }, { "Poor", "poor" } }, model.SelectedFormFields.First().OptionPairs);
        }

        [Fact]
        public void ShowResultsFiltersSortsAndPages()
        {
            // Sets two results a page. Red posts are Anna and Carla, so descending gives Carla
            // then Anna. Unfiltered, the four posts split into Anna and Annette on page 1 and Bob
            // and Carla on page 2, and ResultCount stays 4, the count before paging.
            host.Controller().SaveConfiguration(Host.GadgetId, 2, ",");
            var red = new[] { "colour_#_SearchRequirement", "=", "colour_#_Input", "red" };

            Assert.Equal(new[] { "Carla", "Anna" }, Names(Search("ShowResults", red.Concat(new[] { "sortOrder", "D" }).ToArray())));
            var first = Search("ShowResults", "sortOrder", "A");
            var second = Search("ShowResults", "sortOrder", "A", "currentPage", "2");
            Assert.Equal(new[] { "Anna", "Annette" }, Names(first));
            Assert.Equal(new[] { "Bob", "Carla" }, Names(second));
            Assert.Equal(SearchState.CountAndResults, second.CurrentState);
            Assert.Equal(2, second.ResultsPage);
            Assert.Equal(4, second.ResultCount);
        }

        [Fact]
        public void ShowCountOnlyGivesTheCountAlone()
        {
            // User anna made two posts, Anna and Annette, so the count is 2; CountOnly leaves
            // Results null.
            var model = Search("ShowCountOnly", "Meta_UserName_#_SearchRequirement", "=", "Meta_UserName_#_Input", "anna");

            Assert.Equal(SearchState.CountOnly, model.CurrentState);
            Assert.Equal(2, model.ResultCount);
            Assert.Null(model.Results);
        }

        [Fact]
        public void CreateCsvWritesQuotedRowsWithTheConfiguredDelimiter()
        {
            // Starts-with Ann keeps Anna and Annette. Every value is quoted, quotes inside a value
            // are doubled, empty values become two quotes, and rows end in CRLF. The expected
            // dates use DateTime's default string form in the current culture.
            host.Controller().SaveConfiguration(Host.GadgetId, 10, ";");
            Search("CreateCsv", "name_#_SearchRequirement", "S", "name_#_Input", "Ann", "sortOrder", "A");

            Assert.Equal(
                "\"name\";\"message\";\"colour\";\"topics\";\"Meta_DatePosted\";\"Meta_UserName\"\r\n" +
                "\"Anna\";\"He said \"\"hi\"\"\";\"red\";\"news events\";\"" + new DateTime(2026, 11, 1) + "\";\"anna\"\r\n" +
                "\"Annette\";\"\";\"blue\";\"events\";\"" + new DateTime(2026, 11, 3, 12, 0, 0) + "\";\"anna\"\r\n",
                host.Output.ToString());
        }

        [Fact]
        public void CreateXmlWritesAResultElementAPost()
        {
            // Adds a second Bob post with a null message, which the export writes as an empty
            // element. Dates come out in the yyyy-MM-ddTHH:mm:ss form, and EndsWith allows for
            // whatever precedes the results element.
            Forms.Post("2026-11-04 00:00:00", "bob", "Bob", null, "red", "events");
            Search("CreateXml", "name_#_SearchRequirement", "=", "name_#_Input", "Bob");

            Assert.EndsWith(
                "<results><result><name>Bob</name><message>Hello</message><colour>blue</colour><topics>news</topics>" +
                "<Meta_DatePosted>2026-11-01T23:59:59</Meta_DatePosted><Meta_UserName>bob</Meta_UserName></result>" +
                "<result><name>Bob</name><message></message><colour>red</colour><topics>events</topics>" +
                "<Meta_DatePosted>2026-11-04T00:00:00</Meta_DatePosted><Meta_UserName>bob</Meta_UserName></result></results>",
                host.Output.ToString());
        }

        [Fact]
        public void SavedConfigurationIsGivenBackForThatGadget()
        {
            // Settings are kept per gadget id, and a gadget with none saved gets 10 results a
            // page.
            host.Controller().SaveConfiguration(Host.GadgetId, 3, ";");

            var settings = (Settings)host.Controller().Configuration(Host.GadgetId).Model;
            Assert.Equal(3, settings.ResultsPerPage);
            Assert.Equal(";", settings.CsvDelimiter);
            Assert.Equal(10, ((Settings)host.Controller().Configuration(Guid.NewGuid()).Model).ResultsPerPage);
        }

        [Fact]
        public void LocalizedStringsAndTitlesAreTheEnglishTexts()
        {
            // The script registers the client strings under one resource name, with each text
            // quoted.
            Assert.Equal("epi.shell.resource.add('EPiServer.Samples.XFormSearch.Strings', " +
                "{loadingFormDefinition:\"Loading the form definition...\",searchingFormPosts:\"Searching the form posts...\"});",
                host.Controller().GetLocalizedStrings().Script);
            Assert.Equal("XForm Search", XFormSearchController.Title);
            Assert.Equal("Settings", XFormSearchController.ConfigurationMenuTitle);
        }

        /// <summary>
        /// The names searched are Anna, Annette, Bob and Carla. Contains nn and starts-with Ann
        /// keep the two Ann names, ends-with a keeps Anna and Carla, and each negated code keeps
        /// exactly the rest.
        /// </summary>
        [Theory]
        [InlineData("=", "Anna", "Anna")]
        [InlineData("!=", "Anna", "Annette Bob Carla")]
        [InlineData("C", "nn", "Anna Annette")]
        [InlineData("!C", "nn", "Bob Carla")]
        [InlineData("S", "Ann", "Anna Annette")]
        [InlineData("!S", "Ann", "Bob Carla")]
        [InlineData("E", "a", "Anna Carla")]
        [InlineData("!E", "a", "Annette Bob")]
        public void EachTextRequirementFilters(string code, string input, string names)
        {
            var model = Search("ShowResults", "name_#_SearchRequirement", code, "name_#_Input", input);

            Assert.Equal(names, string.Join(" ", Names(model)));
        }

        /// <summary>
        /// Dates compare by whole day, so D= 2026-11-01 keeps Bob at 23:59:59 as well as Anna at
        /// midnight. D&gt; 2026-11-01 drops Bob but keeps Carla at 11-02 00:00, while D&lt;
        /// 2026-11-02 drops Carla. D&gt;&lt; includes both end days, keeping Carla and dropping
        /// Annette on 11-03; D&lt;&gt; with 11-02 at both ends drops only Carla.
        /// </summary>
        [Theory]
        [InlineData("D=", "2026-11-01", null, "Anna Bob")]
        [InlineData("D!=", "2026-11-01", null, "Annette Carla")]
        [InlineData("D<", "2026-11-02", null, "Anna Bob")]
        [InlineData("D>", "2026-11-01", null, "Annette Carla")]
        [InlineData("D><", "2026-11-01", "2026-11-02", "Anna Bob Carla")]
        [InlineData("D<>", "2026-11-02", "2026-11-02", "Anna Annette Bob")]
        public void DateRequirementsKeepToWholeDays(string code, string input, string input2, string names)
        {
            var criteria = new List<string> { "Meta_DatePosted_#_SearchRequirement", code, "Meta_DatePosted_#_Input", input };
            // Input2 is the range's second end, sent only for the two range codes.
            if (input2 != null) criteria.AddRange(new[] { "Meta_DatePosted_#_Input2", input2 });

            Assert.Equal(names, string.Join(" ", Names(Search("ShowResults", criteria.ToArray()))));
        }
    }
}
