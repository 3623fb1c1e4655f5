<%@ Page Language="C#" AutoEventWireup="false" Inherits="FenvoRo.BigPictPage" %>
<%@ Register TagPrefix="telerik" Namespace="Telerik.Web.UI" Assembly="Telerik.Web.UI" %>
<!DOCTYPE html>
<html>
<head runat="server">
  <title>Picture</title>
  <telerik:RadCodeBlock ID="rcbCssHandler" runat="server"></telerik:RadCodeBlock>
</head>
<body>
  <form id="form1" runat="server">
    <img id="userPict" runat="server" alt="" />
  </form>
</body>
</html>
