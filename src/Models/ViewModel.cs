/*
 * Assembles what the gadget view shows: the forms read from the XForms store, the fields of the
 * selected form, and the sort-by and sort-order choices. It inherits Settings but copies only
 * ResultsPerPage from the settings passed to Create. Create leaves the search state, results and
 * result count unset.
 */
using EPiServer.Core;
using EPiServer.Data;
using EPiServer.Data.Dynamic;
using EPiServerXFormSearchGadget.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace EPiServerXFormSearchGadget.Models {
    public class ViewModel : Settings {
        public IList<SelectListItem> AvailableForms = new List<SelectListItem>();
        public Guid SelectedFormId;
        public IEnumerable<InputControlDescriptor> SelectedFormFields = new List<InputControlDescriptor>();
        public IList<SelectListItem> ResultsSortByOptions = new List<SelectListItem>();
        public IList<SelectListItem> ResultsSortOrderOptions = new List<SelectListItem>();
        public int ResultsPage = 1;

        public SearchState CurrentState;

        public IEnumerable<PropertyBag> Results;
        public int ResultCount;

        public static ViewModel Create(DynamicDataStoreFactory storeFactory, Settings settings, Guid? formId = null) {
            var viewModel = new ViewModel();

            // When no XForms store exists, all lists stay empty and SelectedFormId stays
            // Guid.Empty.
            var xformStore = storeFactory.GetStore("XForms");

            if (xformStore != null) {
                var allForms = xformStore.ItemsAsPropertyBag();
                // Form ids come from each record's Identity ExternalId, the Guid that XFormHelper
                // uses to load the form.
                var availableForms = allForms.Select(item => new { Name = (string)item["FormName"], Id = ((Identity)item["Id"]).ExternalId }).ToList();

                foreach (var availableForm in availableForms) {
                    // Names are HTML-decoded for display, and the passed form id, if any, marks
                    // its entry as selected.
                    viewModel.AvailableForms.Add(
                        new SelectListItem() { 
                            Text = HttpUtility.HtmlDecode(availableForm.Name),
                            Value = availableForm.Id.ToString(),
                            Selected = formId.HasValue && formId.Value == availableForm.Id });
                }

                // Without a form id the first form is used, which needs the store to hold at least
                // one form.
                if (!formId.HasValue) {
                    formId = availableForms[0].Id;
                }

                viewModel.SelectedFormFields = XFormHelper.GetFormFields(formId.Value);

                viewModel.SelectedFormId = formId.Value;

                foreach (var formField in viewModel.SelectedFormFields) {
                    // Only the first field is preselected, since the option count is 0 only while
                    // it is added.
                    viewModel.ResultsSortByOptions.Add(
                        new SelectListItem() { 
                            Text = formField.Label,
                            Value = formField.Name,
                            Selected = viewModel.ResultsSortByOptions.Count == 0 });
                }

                // Ascending is the default sort order.
                viewModel.ResultsSortOrderOptions.Add(
                    new SelectListItem() {
                        Text = LanguageHelper.Translate("/xformsearchgadget/output/ascending"),
                        Value = "A",
                        Selected = true});

                viewModel.ResultsSortOrderOptions.Add(
                    new SelectListItem() {
                        Text = LanguageHelper.Translate("/xformsearchgadget/output/descending"),
                        Value = "D" });
            }

            viewModel.ResultsPerPage = settings.ResultsPerPage;
            
            return viewModel;
        }
    }
}
