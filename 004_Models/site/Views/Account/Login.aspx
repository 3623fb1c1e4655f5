<%@ Page Language="C#" Inherits="System.Web.Mvc.ViewPage" %>
<html><body>
<h1>Log ind</h1>
<p><%: TempData["WrongLogin"] %><%: TempData["CreateError"] %><%: TempData["CreateSuccess"] %><%: TempData["ResetError"] %><%: TempData["ResetSuccess"] %></p>
<form method="post" action="<%: Url.Action("Login", "Account") %>">
  <input type="hidden" name="returnUrl" value="<%: Request.QueryString["ReturnUrl"] %>" />
  <input name="Username" /> <input name="Password" type="password" /> <button type="submit">Log ind</button>
</form>
<h2>Opret bruger</h2>
<form method="post" action="<%: Url.Action("Create", "Account") %>"><input name="Username" /> <button type="submit">Send pinkode</button></form>
<h2>Nulstil password</h2>
<form method="post" action="<%: Url.Action("ResetPassword", "Account") %>"><input name="Username" /> <button type="submit">Send ny pinkode</button></form>
</body></html>
