<%@ Page Language="C#" Inherits="System.Web.Mvc.ViewPage" %>
<html><body>
<h1>Opret bruger</h1>
<p><%: ViewBag.ErrorMessage %></p>
<form method="post" action="<%: Url.Action("Create", "AccountAdmin") %>">
  Brugernavn <input name="Username" /> Email <input name="Email" /> Mobil <input name="MobilePhone" />
  Fornavn <input name="GivenName" /> Efternavn <input name="SurName" /> Password <input name="Password" type="password" />
  <button type="submit">Opret</button>
</form>
</body></html>
