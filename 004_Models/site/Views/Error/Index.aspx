<%@ Page Language="C#" Inherits="System.Web.Mvc.ViewPage" %>
<html><body>
<h1>Der er opstået en fejl</h1>
<p><%: TempData["ErrorMessage"] %></p>
</body></html>
