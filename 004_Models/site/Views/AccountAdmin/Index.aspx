<%@ Page Language="C#" Inherits="System.Web.Mvc.ViewPage" %>
<html><body>
<h1>Brugere</h1>
<p><%: ViewBag.ErrorMessage %><%: ViewBag.SuccessMessage %></p>
<p><a href="<%: Url.Action("Create", "AccountAdmin") %>">Opret</a></p>
<table>
<tr><th>Brugernavn</th><th>Navn</th><th>Email</th><th>Mobil</th><th>Administrator</th><th>Koder</th><th></th></tr>
<% foreach (User u in (IEnumerable<User>)Model) { %>
<tr><td><%: u.Username %></td><td><%: u.GivenName %> <%: u.SurName %></td><td><%: u.Email %></td><td><%: u.MobilePhone %></td><td><%: u.IsAdmin %></td>
<td><%: string.Join(", ", u.MunicipalCode.Select(c => c.Name)) %></td>
<td><a href="<%: Url.Action("Edit", "AccountAdmin", new { id = u.ID }) %>">Ret</a>
<a href="<%: Url.Action("CreateGroup", "AccountAdmin", new { id = u.ID }) %>">Koder</a>
<a href="<%: Url.Action("Update", "AccountAdmin", new { id = u.ID }) %>">Opdater kursister</a>
<a href="<%: Url.Action("Delete", "AccountAdmin", new { id = u.ID }) %>">Slet</a></td></tr>
<% } %>
</table>
</body></html>
