<%@ Page Language="C#" Inherits="System.Web.Mvc.ViewPage" %>
<% var u = (User)Model; %>
<html><body>
<h1>Opdater kursister for <%: u.Username %></h1>
<p><%: string.Join(", ", u.MunicipalCode.Select(c => c.Name)) %></p>
<form method="post" action="<%: Url.Action("Update", "AccountAdmin", new { id = u.ID }) %>"><button type="submit">Opdater</button></form>
</body></html>
