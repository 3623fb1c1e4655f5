<%@ Page Language="C#" Inherits="System.Web.Mvc.ViewPage" %>
<html><body>
<h1>Rapporter</h1>
<p><%: ViewBag.IntervalFromDate %> - <%: ViewBag.IntervalToDate %></p>
<p><a href="<%: Url.Action("GetOverview", "Reports", new { username = User.Identity.Name }) %>">Dagsoversigt</a>
<a href="<%: Url.Action("DownloadMonthPdf", "Reports", new { username = User.Identity.Name }) %>">Månedsrapporter (zip)</a></p>
</body></html>
