<%@ Page Language="C#" Inherits="System.Web.Mvc.ViewPage" %>
<% var u = (User)Model; %>
<html><body>
<h1>Ret profil</h1>
<form method="post" action="<%: Url.Action("Edit", "Account") %>">
  Fornavn <input name="GivenName" value="<%: u.GivenName %>" />
  Efternavn <input name="SurName" value="<%: u.SurName %>" />
  Nyt password <input name="Password" type="password" />
  <button type="submit">Gem</button>
</form>
</body></html>
