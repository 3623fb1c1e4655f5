<%@ Page Language="C#" AutoEventWireup="true" Async="true" Inherits="FenvoRo.Attendance.Attendance" %>
<%@ Register TagPrefix="telerik" Namespace="Telerik.Web.UI" Assembly="Telerik.Web.UI" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>UMS</title>
  <base id="blazorBase" runat="server" href="/" />
  <telerik:RadCodeBlock ID="rcbCssHandler" runat="server" />
</head>
<body>
  <div id="app"></div>
</body>
</html>
