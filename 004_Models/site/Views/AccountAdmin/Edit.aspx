<%@ Page Language="C#" Inherits="System.Web.Mvc.ViewPage" %>
<% var u = (User)Model; %>
<html><body>
<h1>Ret bruger</h1>
<p><%: ViewBag.ErrorMessage %></p>
<form method="post" action="<%: Url.Action("Edit", "AccountAdmin", new { id = u.ID }) %>">
  Brugernavn <input name="Username" value="<%: u.Username %>" /> Email <input name="Email" value="<%: u.Email %>" />
  Mobil <input name="MobilePhone" value="<%: u.MobilePhone %>" /> Fornavn <input name="GivenName" value="<%: u.GivenName %>" />
  Efternavn <input name="SurName" value="<%: u.SurName %>" /> Kommentar <input name="Comment" value="<%: u.Comment %>" />
  Er Administrator <%= Html.CheckBox("IsAdmin", u.IsAdmin) %> Nyt password <input name="Password" type="password" />
  <button type="submit">Gem</button>
</form>
<h2>Kursister</h2>
<p><a href="<%: Url.Action("GetConnectedStudents", "AccountAdmin", new { PAP_UserID = u.ID }) %>">Tilknyttede kursister</a></p>
</body></html>
