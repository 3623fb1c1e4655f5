<%@ Page Language="C#" AutoEventWireup="false" Async="true" Inherits="FenvoRo.StudentNewNewAbs" %>
<%@ Register TagPrefix="telerik" Namespace="Telerik.Web.UI" Assembly="Telerik.Web.UI" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>UMS</title>
  <link id="VendorCssLink" runat="server" rel="stylesheet" />
  <link id="MainCssLink" runat="server" rel="stylesheet" />
  <telerik:RadCodeBlock ID="rcbCssHandler" runat="server" />
</head>
<body>
  <div id="root"></div>
</body>
</html>
