/*
 * Serves an editor dashboard gadget that searches the stored posts of one chosen form. Index and
 * ShowSearchForm load the per-gadget settings and build a view model. SearchFormData reads the
 * query string, groups its inputs into one criterion per field and index, and turns each criterion
 * into a LINQ filter over the form's Dynamic Data Store. It then pages the matches, counts them,
 * or streams them as CSV or XML. Configuration and SaveConfiguration read and write the
 * results-per-page and CSV delimiter settings, and the StoreFactory imported through MEF is passed
 * into every settings and model call.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Text;
using System.Web.Mvc;
using System.Xml;
using EPiServer.Data.Dynamic;
using EPiServer.Shell.Gadgets;
using EPiServer.Shell.Web;
using EPiServer.XForms;
using EPiServerXFormSearchGadget.Models;

namespace EPiServerXFormSearchGadget.Controllers
{
    [ScriptResource(Path = "Content/Scripts/XFormSearch.js")]
    [Gadget(ClientScriptInitMethod = "xformSearch.init", ResourceType = typeof(XFormSearchController))]
    public class XFormSearchController : Controller
    {
        /// <summary>
        /// Set by MEF composition through the Import attribute. Every action hands it to Settings
        /// and ViewModel, so it must be composed before any action runs.
        /// </summary>
        [Import]
        public DynamicDataStoreFactory StoreFactory { get; set; }

        // Resource methods
        public static string Title { get { return LanguageHelper.Translate("/xformsearchgadget/title"); } }
        /// <summary>
        /// The GadgetAction on Configuration looks this property up by the string
        /// "ConfigurationMenuTitle", so renaming it breaks that menu label.
        /// </summary>
        public static string ConfigurationMenuTitle { get { return LanguageHelper.Translate("/xformsearchgadget/configuration/title"); } }

        // Controller methods
        public ViewResult Index(Guid gadgetId) {
            // Settings are keyed by gadgetId, so each gadget instance on the dashboard loads its
            // own configuration.
            Settings settings = Settings.Load(StoreFactory, gadgetId);
            return View(ViewModel.Create(StoreFactory, settings));
        }

        /// <summary>
        /// Passing formId makes the model describe that form's fields, which the SearchForm partial
        /// renders as criteria controls.
        /// </summary>
        public PartialViewResult ShowSearchForm(Guid gadgetId, Guid formId) {
            Settings settings = Settings.Load(StoreFactory, gadgetId);
            return PartialView("SearchForm", ViewModel.Create(StoreFactory, settings, formId));
        }

        public PartialViewResult SearchFormData()  {
            // new Guid throws on a missing or malformed id. Enum.Parse below also throws when
            // resultOption is missing or names no SearchResultOption member.
            Guid gadgetId = new Guid(Request["gadgetId"]);
            Guid formId = new Guid(Request["formId"]);
            string sortBy = Request["sortBy"];
            string sortOrder = Request["sortOrder"];

            SearchResultOption selectedResultsOption = (SearchResultOption)Enum.Parse(typeof(SearchResultOption), Request["resultOption"]);
            // Defaults to page 1 when currentPage is absent or empty. A non-numeric value makes
            // int.Parse throw.
            int currentPage = 1;
            if (!String.IsNullOrEmpty(Request["currentPage"])) {
                currentPage = int.Parse(Request["currentPage"]);
            }

            //Get the data to search through
            DynamicDataStore store = XFormData.GetStore(formId);
            // The identity Select types the variable as IQueryable<PropertyBag>, so each filter,
            // sort, Skip and Take below can be reassigned onto it. Nothing runs against the store
            // until ToList or Count.
            var query = store.ItemsAsPropertyBag().Select(post => post);

            //Extract out the search criteria
            Dictionary<string, SearchCriterion> queryCriteria = new Dictionary<string, SearchCriterion>();
            // Only query string keys are scanned. The continue inside the switch skips to the next
            // key for the known paging and option keys, while break in default only leaves the
            // switch and processing goes on.
            foreach (string key in Request.QueryString.Keys) {
                switch (key) {
                    case "formId": 
                    case "gadgetId": 
                    case "resultOption":
                    case "currentPage":
                    case "pageCount":
                    case "goToPage":
                    case "sortBy":
                    case "sortOrder":
                        continue;
                    default: 
                        break;
                }
                string input = Request[key];

                //The input name is something like SearchRequirement0_firstName, Input0_firstName, etc..
                int searchIndex;
                string searchControlName;
                ControlNameQualifier nameQualifier = SearchInputHelper.DecodeControlName(key, out searchControlName, out searchIndex);

                //We create an aggregate of all the elements that relate to a single field
                //in the form.  An example:  User wants to search a field containing a date
                //between two dates.  The user will select DateBetween from the drop list
                //and then two text inputs will be created.  The name of the first input is
                //Input0_theDate, the second will be Input2_theDate.  The value of the first
                //will be the starting date and the value of the second is the ending date.
                string searchCriterionName = searchControlName + searchIndex;
                // The key joins the decoded field name and index. For example, field "firstName"
                // with index 0 gives "firstName0", so every control decoding to that pair fills
                // the same criterion, while index 1 starts a separate one.
                SearchCriterion searchCriterion = null;
                if (!queryCriteria.TryGetValue(searchCriterionName, out searchCriterion)) {
                    searchCriterion = new SearchCriterion();
                    searchCriterion.FieldName = searchControlName;
                    queryCriteria[searchCriterionName] = searchCriterion;
                }
                // A qualifier outside these three cases leaves the criterion's Requirement and
                // inputs unset, though the criterion stays in the dictionary.
                switch (nameQualifier) {
                    case ControlNameQualifier.SearchRequirement:
                        searchCriterion.Requirement = SearchInputHelper.GetSearchRequirement(input);
                        break;
                    case ControlNameQualifier.Input:
                        searchCriterion.Input = input;
                        break;
                    case ControlNameQualifier.Input2:
                        searchCriterion.Input2 = input;
                        break;
                }
            }

            //Apply all the search criteria
            foreach (SearchCriterion criterion in queryCriteria.Values) {
                // Each Where narrows the query left by the previous criterion, so all criteria are
                // combined with AND.
                switch (criterion.Requirement) {
                    case SearchRequirement.Equals:
                        query = query.Where(post => (string) post[criterion.FieldName] == criterion.Input);
                        break;
                    case SearchRequirement.NotEquals:
                        query = query.Where(post => (string)post[criterion.FieldName] != criterion.Input);
                        break;
                    case SearchRequirement.Contains:
                        query = query.Where(post => ((string)post[criterion.FieldName]).Contains(criterion.Input));
                        break;
                    case SearchRequirement.NotContains:
                        query = query.Where(post => !((string)post[criterion.FieldName]).Contains(criterion.Input));
                        break;
                    case SearchRequirement.StartsWith:
                        query = query.Where(post => ((string)post[criterion.FieldName]).StartsWith(criterion.Input));
                        break;
                    case SearchRequirement.NotStartsWith:
                        query = query.Where(post => !((string)post[criterion.FieldName]).StartsWith(criterion.Input));
                        break;
                    case SearchRequirement.EndsWith:
                        query = query.Where(post => ((string)post[criterion.FieldName]).EndsWith(criterion.Input));
                        break;
                    case SearchRequirement.NotEndsWith:
                        query = query.Where(post => !((string)post[criterion.FieldName]).EndsWith(criterion.Input));
                        break;
                    // Input parsed as day D at midnight matches D 00:00:00.000 through D
                    // 23:59:59.999, so any time on that day counts as equal.
                    case SearchRequirement.DateEquals:
                        var deDate = DateTime.Parse(criterion.Input);
                        query = query
                            .Where(post => (DateTime)post[criterion.FieldName] >= deDate
                                && (DateTime)post[criterion.FieldName] <= deDate.AddDays(1).AddMilliseconds(-1));
                        break;
                    // The complement of DateEquals: anything before D 00:00, or at or after D+1
                    // 00:00.
                    case SearchRequirement.DateNotEquals:
                        var dneDate = DateTime.Parse(criterion.Input);
                        query = query
                            .Where(post => ((DateTime)post[criterion.FieldName]) < dneDate
                                || ((DateTime)post[criterion.FieldName]) >= dneDate.AddDays(1));
                        break;
                    // Strictly before the parsed moment, so a date-only input excludes the whole
                    // entered day. Unlike the other date cases, the input is parsed inside the
                    // lambda rather than once beforehand.
                    case SearchRequirement.DateLessThan:
                        query = query.Where(post => ((DateTime)post[criterion.FieldName]) < DateTime.Parse(criterion.Input));
                        break;
                    // The bound is the parsed value plus one day. A date-only input D therefore
                    // matches from D+1 00:00, which excludes the entered day itself.
                    case SearchRequirement.DateGreaterThan:
                        var dgtDate = DateTime.Parse(criterion.Input);
                        query = query.Where(post => ((DateTime)post[criterion.FieldName]) >= dgtDate.AddDays(1));
                        break;
                    // Both ends are inclusive whole days. From D1 to D2, it matches D1 00:00
                    // through D2 23:59:59.999. Input2 comes from the second control, and
                    // DateTime.Parse throws if that control was not sent.
                    case SearchRequirement.DateBetween:
                        var startDate = DateTime.Parse(criterion.Input);
                        var endDate = DateTime.Parse(criterion.Input2);
                        query = query
                            .Where(post => ((DateTime)post[criterion.FieldName]) >= startDate
                                && ((DateTime)post[criterion.FieldName]) <= endDate.AddDays(1).AddMilliseconds(-1));
                        break;
                    // The complement of DateBetween: before D1 00:00, or at or after D2+1 00:00.
                    case SearchRequirement.DateNotBetween:
                        var nbStartDate = DateTime.Parse(criterion.Input);
                        var nbEndDate = DateTime.Parse(criterion.Input2);
                        query = query
                            .Where(post => ((DateTime)post[criterion.FieldName]) < nbStartDate
                                || ((DateTime)post[criterion.FieldName]) >= nbEndDate.AddDays(1));
                        break;
                }
            }

            //Get the configuration settings
            Settings settings = Settings.Load(StoreFactory, gadgetId);

            //Setup the return model, and configure the output
            ViewModel model = ViewModel.Create(StoreFactory, settings, formId);

            // Only ShowResults and the two exports sort. A count needs no ordering.
            switch (selectedResultsOption) {
                case SearchResultOption.ShowResults:
                    query = ApplySortPreferences(sortBy, sortOrder, query);
                    // Page 3 with 20 results per page skips 40 and takes 20. ResultCount is taken
                    // from the whole filtered query, not from the page, so the view can work out
                    // how many pages there are.
                    var skip = (currentPage - 1) * model.ResultsPerPage;
                    var take = model.ResultsPerPage;
                    model.Results = query.Skip(skip).Take(take).ToList();
                    model.CurrentState = SearchState.CountAndResults;
                    model.ResultsPage = currentPage;
                    model.ResultCount = query.Count();
                    break;
                case SearchResultOption.ShowCountOnly:
                    model.CurrentState = SearchState.CountOnly;
                    model.ResultCount = query.Count();
                    break;
                case SearchResultOption.CreateCsv:
                    query = ApplySortPreferences(sortBy, sortOrder, query);
                    CreateCsvOutput(query, model, settings);
                    break;
                case SearchResultOption.CreateXml:
                    query = ApplySortPreferences(sortBy, sortOrder, query);
                    CreateXmlOutput(query, model, settings);
                    break;
            }
            // For CreateCsv and CreateXml, the export helpers call Response.End, so execution does
            // not reach this view.
            return PartialView("SearchResults", model);
        } 

        /// <summary>
        /// Adds a gadget menu entry whose label comes from the ConfigurationMenuTitle property.
        /// </summary>
        [GadgetAction(ResourceType = typeof(XFormSearchController), TextResourceKey = "ConfigurationMenuTitle")]
        public ViewResult Configuration(Guid gadgetId) {
            return View(Settings.Load(StoreFactory, gadgetId));
        }

        /// <summary>
        /// The existing settings are loaded first so that fields other than these two keep their
        /// values. The Index view is rendered from the saved settings, so a new page size takes
        /// effect immediately.
        /// </summary>
        public ViewResult SaveConfiguration(Guid gadgetId, int resultsPerPage, string csvDelimiter) {
            Settings settings = Settings.Load(StoreFactory, gadgetId);
            settings.ResultsPerPage = resultsPerPage;
            settings.CsvDelimiter = csvDelimiter;
            settings.Save(StoreFactory);
            return View("Index", ViewModel.Create(StoreFactory, settings));
        }

        /// <summary>
        /// Each entry ends with a comma, and Trim removes the trailing one. The doubled braces in
        /// the format produce literal braces, giving a script like add('…',
        /// {loadingFormDefinition:"…",searchingFormPosts:"…"}).
        /// </summary>
        public JavaScriptResult GetLocalizedStrings() {
            StringBuilder sb = new StringBuilder();
            sb.Append(String.Format("loadingFormDefinition:\"{0}\",", LanguageHelper.Translate("/xformsearchgadget/clientstatus/loadingformdefinition")));
            sb.Append(String.Format("searchingFormPosts:\"{0}\",", LanguageHelper.Translate("/xformsearchgadget/clientstatus/searchingformposts")));
            return new JavaScriptResult {
                Script = String.Format("epi.shell.resource.add('EPiServer.Samples.XFormSearch.Strings', {{{0}}});", sb.ToString().Trim(new char[] { ',' }))
            };
        }

        // Helper methods
        private static IQueryable<PropertyBag> ApplySortPreferences(string sortBy, string sortOrder, IQueryable<PropertyBag> query) {
            // Only "D" sorts descending. Any other value, including null, sorts ascending by the
            // sortBy field.
            if (sortOrder == "D") {
                query = query.OrderByDescending(post => post[sortBy]);
            }
            else {
                query = query.OrderBy(post => post[sortBy]);
            }
            return query;
        }

        private void CreateCsvOutput(IQueryable<PropertyBag> query, ViewModel model, Settings settings) {
            //Write out CSV Header
            Response.Clear();
            // The file name carries the current local time in the sortable "s" format.
            Response.AddHeader("content-disposition", String.Format("attachment; filename=XFormSearchResults{0}.csv", DateTime.Now.ToString("s")));
            Response.ContentType = "text/csv";

            //Write out the CSV Header
            StringBuilder sb = new StringBuilder();
            foreach (InputControlDescriptor c in model.SelectedFormFields) {
                // A delimiter is written before every name, and the Remove that follows drops the
                // leading delimiter. With fields a and b and ",", the text ,"a","b" becomes
                // "a","b".
                sb.AppendFormat("{0}\"{1}\"", (settings.CsvDelimiter ?? ","), c.Name);
            }
            sb.Remove(0, (settings.CsvDelimiter ?? ",").Length);
            sb.Append("\r\n");
            Response.Write(sb.ToString());
            sb.Length = 0;

            //Write out the data 
            int skip = 0;
            IEnumerable<PropertyBag> results = null;
            // Rows are fetched in batches of 500 by re-running the query with Skip. The earlier
            // sort keeps the row order the same from batch to batch. The loop ends on the first
            // batch shorter than 500, so an exact multiple of 500 costs one extra empty fetch.
            do {
                results = query.Skip(skip).Take(500).ToList();
                foreach (PropertyBag result in results) {
                    foreach (InputControlDescriptor c in model.SelectedFormFields) {
                        // Convert.ToString turns a null value into an empty string, and embedded
                        // quotes are doubled, so He said "hi" is written as "He said ""hi""".
                        sb.AppendFormat("{0}\"{1}\"", (settings.CsvDelimiter ?? ","), Convert.ToString(result[c.Name]).Replace("\"", "\"\""));
                    }
                    sb.Remove(0, (settings.CsvDelimiter ?? ",").Length);
                    sb.Append("\r\n");
                    Response.Write(sb.ToString());
                    // Resetting Length reuses the builder for the next row, so the
                    // leading-delimiter Remove above only ever strips this row's own delimiter.
                    sb.Length = 0;
                }
                skip += results.Count();
            } while (results.Count() == 500);
            // Ends the request after the streamed CSV, so no view markup is appended to the
            // download.
            Response.End();
        }

        private void CreateXmlOutput(IQueryable<PropertyBag> query, ViewModel model, Settings settings) {
            //Write out the response headers
            Response.Clear();
            Response.AddHeader("content-disposition", String.Format("attachment; filename=XFormSearchResults{0}.xml", DateTime.Now.ToString("s")));
            Response.ContentType = "text/xml";

            //Write out the data
            using (XmlWriter w = XmlWriter.Create(Response.Output)) {
                w.WriteStartDocument();
                w.WriteStartElement("results");
                int skip = 0;
                IEnumerable<PropertyBag> results = null;
                do {
                    // This uses the same 500-row batching as the CSV export, and its sorted query
                    // keeps the pages consistent.
                    results = query.Skip(skip).Take(500).ToList();
                    foreach (PropertyBag result in results) {
                        w.WriteStartElement("result");
                        foreach (InputControlDescriptor c in model.SelectedFormFields) {
                            // Each selected field's name becomes the element name, so a result
                            // reads like <result><firstName>…</firstName></result>.
                            w.WriteStartElement(c.Name);
                            w.WriteValue(result[c.Name] ?? String.Empty);
                            w.WriteEndElement();
                        }
                        w.WriteEndElement();
                    }
                    skip += results.Count();
                } while (results.Count() == 500);
                w.WriteEndElement();
                w.WriteEndDocument();
            }
            Response.End();
        }
    }
}
