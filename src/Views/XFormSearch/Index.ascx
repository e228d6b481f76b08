<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<EPiServerXFormSearchGadget.Models.ViewModel>" %>
<%@ Import Namespace="EPiServerXFormSearchGadget.Models" %>
<script type="text/javascript" src="<%= Url.Action("GetLocalizedStrings") %>"></script>
<div class="xformsearch">
    <label><%= Html.Encode(LanguageHelper.Translate("/xformsearchgadget/searchInput/form")) %>
        <%= Html.DropDownList("formId", Model.AvailableForms, new { @class = "xformsearch-form" }) %></label>
    <div class="xformsearch-searchform"><% Html.RenderPartial("SearchForm", Model); %></div>
    <div class="xformsearch-status"></div>
    <div class="xformsearch-results"></div>
</div>
