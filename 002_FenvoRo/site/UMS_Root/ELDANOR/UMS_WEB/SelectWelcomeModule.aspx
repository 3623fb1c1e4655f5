<%@ Page Language="C#" AutoEventWireup="false" Inherits="FenvoRo.SelectWelcomeModule" %>
<%@ Register TagPrefix="telerik" Namespace="Telerik.Web.UI" Assembly="Telerik.Web.UI" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server"><title>UMS</title>
<script>function onClick(id) { window.parent.location.href = '../welcomeModule/default.aspx?id=' + id; }</script>
</head>
<body>
<form id="form1" runat="server">
  <telerik:RadCodeBlock ID="rcbCssHandler" runat="server" />
  <asp:ImageButton ID="CloseButton" runat="server" OnClick="CloseButton_Click" />
  <h3><asp:Label ID="lblHeadline" runat="server" /></h3>
  <div id="container" runat="server"></div>
  <asp:Button ID="btnClose" runat="server" Text="Close" OnClick="btnClose_Click" />
  <asp:TextBox ID="DisplayLanguage" runat="server" style="display:none" />
</form>
</body>
</html>
