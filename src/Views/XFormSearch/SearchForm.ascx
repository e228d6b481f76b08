<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<EPiServerXFormSearchGadget.Models.ViewModel>" %>
<%@ Import Namespace="EPiServerXFormSearchGadget.Models" %>
<form class="xformsearch-search">
    <table>
    <% foreach (var field in Model.SelectedFormFields) {
           var input = SearchInputHelper.GenerateControlName(field.Name, ControlNameQualifier.Input); %>
        <tr>
            <td><%= Html.Encode(field.Label) %></td>
            <td><%= Html.DropDownList(SearchInputHelper.GenerateControlName(field.Name, ControlNameQualifier.SearchRequirement), SearchInputHelper.GenerateSeachRequirementListItems(field.InputType)) %></td>
            <td>
            <% if (field.InputType == EPiServerXFormSearchGadget.Models.InputType.SingleSelection || field.InputType == EPiServerXFormSearchGadget.Models.InputType.MultiSelection) { %>
                <%= Html.DropDownList(input, field.OptionPairs.Select(option => new SelectListItem { Text = option.Key, Value = option.Value })) %>
            <% } else { %>
                <%= Html.TextBox(input) %>
            <% } if (field.InputType == EPiServerXFormSearchGadget.Models.InputType.DateRange) { %>
                <%= Html.TextBox(SearchInputHelper.GenerateControlName(field.Name, ControlNameQualifier.Input2)) %>
            <% } %>
            </td>
        </tr>
    <% } %>
    </table>
    <label><%= Html.Encode(LanguageHelper.Translate("/xformsearchgadget/output/sortby")) %> <%= Html.DropDownList("sortBy", Model.ResultsSortByOptions) %></label>
    <label><%= Html.Encode(LanguageHelper.Translate("/xformsearchgadget/output/sortorder")) %> <%= Html.DropDownList("sortOrder", Model.ResultsSortOrderOptions) %></label>
    <label><%= Html.Encode(LanguageHelper.Translate("/xformsearchgadget/output/resultoption")) %>
        <%= Html.DropDownList("resultOption", Enum.GetNames(typeof(SearchResultOption)).Select(option => new SelectListItem { Text = LanguageHelper.Translate("/xformsearchgadget/output/" + option), Value = option })) %></label>
    <%= Html.Hidden("formId", Model.SelectedFormId) %>
    <input type="submit" value="<%= Html.Encode(LanguageHelper.Translate("/xformsearchgadget/searchInput/search")) %>" />
</form>
