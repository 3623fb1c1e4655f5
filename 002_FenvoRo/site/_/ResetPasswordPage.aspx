<%@ Page Language="C#" AutoEventWireup="false" Async="true" Inherits="FenvoRo.ResetPasswordPage" %>
<%@ Register TagPrefix="telerik" Namespace="Telerik.Web.UI" Assembly="Telerik.Web.UI" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>UMS</title><telerik:RadCodeBlock ID="rcbCssHandler" runat="server"></telerik:RadCodeBlock></head>
<body>
<form id="form1" runat="server">
  <asp:Image ID="imgLogo" runat="server" />
  <h1><asp:Label ID="lblPanelHeaderTitle" runat="server" /></h1>
  <asp:HiddenField ID="hfvLanguage" runat="server" />
  <asp:Button ID="btnChangeLanguage" runat="server" OnClick="btnChangeLanguage_Click" />
  <p><asp:Label ID="lblPanelBodyLead" runat="server" /></p>
  <p><asp:Label ID="lblStatus" runat="server" /></p>
  <asp:Button ID="btnSubmitRequest" runat="server" OnClick="btnSubmitRequest_Click" />
</form>
</body>
</html>
