<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<EPiServerXFormSearchGadget.Models.Settings>" %>
<%@ Import Namespace="EPiServerXFormSearchGadget.Models" %>
<form class="xformsearch-settings">
    <h3><%= Html.Encode(LanguageHelper.Translate("/xformsearchgadget/configuration/title")) %></h3>
    <label><%= Html.Encode(LanguageHelper.Translate("/xformsearchgadget/configuration/resultsperpage")) %> <%= Html.TextBox("resultsPerPage", Model.ResultsPerPage) %></label>
    <label><%= Html.Encode(LanguageHelper.Translate("/xformsearchgadget/configuration/csvdelimiter")) %> <%= Html.TextBox("csvDelimiter", Model.CsvDelimiter) %></label>
    <input type="submit" value="<%= Html.Encode(LanguageHelper.Translate("/xformsearchgadget/configuration/save")) %>" />
</form>
