<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<EPiServerXFormSearchGadget.Models.ViewModel>" %>
<%@ Import Namespace="EPiServerXFormSearchGadget.Models" %>
<p><%= Html.Encode(LanguageHelper.Translate("/xformsearchgadget/output/resultcount")) %> <%= Model.ResultCount %></p>
<% if (Model.CurrentState == SearchState.CountAndResults) {
       var pageCount = Math.Max(1, (Model.ResultCount + Model.ResultsPerPage - 1) / Math.Max(1, Model.ResultsPerPage)); %>
<table class="xformsearch-table">
    <tr><% foreach (var field in Model.SelectedFormFields) { %><th><%= Html.Encode(field.Label) %></th><% } %></tr>
    <% foreach (var result in Model.Results) { %>
    <tr><% foreach (var field in Model.SelectedFormFields) { %><td><%= Html.Encode(result[field.Name]) %></td><% } %></tr>
    <% } %>
</table>
<form class="xformsearch-paging">
    <%= Html.Hidden("pageCount", pageCount) %>
    <% if (Model.ResultsPage > 1) { %><a href="#" data-page="<%= Model.ResultsPage - 1 %>"><%= Html.Encode(LanguageHelper.Translate("/xformsearchgadget/output/previous")) %></a><% } %>
    <%= Html.Encode(LanguageHelper.Translate("/xformsearchgadget/output/page")) %> <%= Model.ResultsPage %> / <%= pageCount %>
    <% if (Model.ResultsPage < pageCount) { %><a href="#" data-page="<%= Model.ResultsPage + 1 %>"><%= Html.Encode(LanguageHelper.Translate("/xformsearchgadget/output/next")) %></a><% } %>
    <%= Html.TextBox("goToPage", Model.ResultsPage, new { size = 3 }) %>
    <input type="submit" value="<%= Html.Encode(LanguageHelper.Translate("/xformsearchgadget/output/gotopage")) %>" />
</form>
<% } %>
