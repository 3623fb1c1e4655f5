<%@ Page Language="C#" AutoEventWireup="false" Inherits="FenvoRo.no_logout" %>
<%@ Register TagPrefix="telerik" Namespace="Telerik.Web.UI" Assembly="Telerik.Web.UI" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>UMS</title></head>
<body id="myBody" runat="server">
  <telerik:RadCodeBlock ID="rcbCssHandler" runat="server"></telerik:RadCodeBlock>
  <form id="form1" runat="server">
    <asp:Image ID="imgLogo" runat="server" AlternateText="Logo" />
  </form>
</body>
</html>
