<%@ Page Language="C#" Async="true" AutoEventWireup="false" Inherits="FenvoRo.GUPrintPage" %>
<!DOCTYPE html>
<html>
<head runat="server"><title id="PageTitle" runat="server"></title></head>
<body>
<form id="form1" runat="server">
  <h1><asp:Label ID="TemplateLabel" runat="server" /></h1>
  <p><asp:Label ID="ExplanationText" runat="server" /></p>
  <table>
    <tr><td><asp:Label ID="FullNameHeader" runat="server" /></td><td><asp:Label ID="FullNameLbl" runat="server" /></td></tr>
    <tr><td><asp:Label ID="ValidHeader" runat="server" /></td><td><asp:Label ID="ValidLbl" runat="server" /></td></tr>
    <tr><td><asp:Label ID="LoginHeader" runat="server" /></td><td><asp:Label ID="LoginLbl" runat="server" /></td></tr>
    <tr><td><asp:Label ID="DomainHeader" runat="server" /></td><td><asp:Label ID="DomainLbl" runat="server" /></td></tr>
    <tr><td><asp:Label ID="PasswordHeader" runat="server" /></td><td><asp:Label ID="PasswordLbl" runat="server" /></td></tr>
  </table>
</form>
</body>
</html>
