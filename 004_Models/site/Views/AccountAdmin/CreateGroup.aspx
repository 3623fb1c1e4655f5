<%@ Page Language="C#" Inherits="System.Web.Mvc.ViewPage" %>
<% var u = (User)Model; %>
<html><body>
<h1>Koder for <%: u.Username %></h1>
<ul>
<% foreach (var c in u.MunicipalCode) { %>
<li><%: c.Name %><%: c.Automatic ? " (automatisk)" : "" %>
<form method="post" action="<%: Url.Action("DeleteGroupingCode", "AccountAdmin") %>"><input type="hidden" name="id" value="<%: u.ID %>" /><input type="hidden" name="GroupingID" value="<%: c.ID %>" /><button type="submit">Fjern</button></form></li>
<% } %>
</ul>
<form method="post" action="<%: Url.Action("UpdateGroupingCode", "AccountAdmin") %>">
  <input type="hidden" name="id" value="<%: u.ID %>" />
  <select name="GroupingID"><% foreach (var c in GuardianWeb.Controllers.AccountAdminController.GetGroupingCodes()) { %><option value="<%: c.ID %>"><%: c.Name %></option><% } %></select>
  <button type="submit">Tilføj</button>
</form>
</body></html>
