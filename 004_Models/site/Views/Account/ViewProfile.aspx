<%@ Page Language="C#" Inherits="System.Web.Mvc.ViewPage" %>
<% var u = (User)Model; %>
<html><body>
<h1>Profil</h1>
<p>Brugernavn: <%: u.Username %></p>
<p>Fornavn: <%: u.GivenName %></p>
<p>Efternavn: <%: u.SurName %></p>
<p>Email: <%: u.Email %></p>
<p>Mobil: <%: u.MobilePhone %></p>
<p><a href="<%: Url.Action("Edit", "Account") %>">Ret</a> <a href="<%: Url.Action("LogOff", "Account") %>">Log ud</a></p>
</body></html>
