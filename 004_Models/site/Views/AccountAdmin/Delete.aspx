<%@ Page Language="C#" Inherits="System.Web.Mvc.ViewPage" %>
<% var u = (User)Model; %>
<html><body>
<h1>Slet bruger <%: u.Username %></h1>
<form method="post" action="<%: Url.Action("Delete", "AccountAdmin", new { id = u.ID }) %>"><button type="submit">Slet</button></form>
</body></html>
