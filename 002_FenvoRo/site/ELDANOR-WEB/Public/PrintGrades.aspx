<%@ Page Language="C#" AutoEventWireup="false" Inherits="FenvoRo.PrintGrades" %>
<%@ Register TagPrefix="telerik" Namespace="Telerik.Web.UI" Assembly="Telerik.Web.UI" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server"><title>UMS</title><telerik:RadCodeBlock ID="rcbCssHandler" runat="server"></telerik:RadCodeBlock></head>
<body>
  <form id="form1" runat="server">
    <div id="PrintPage" runat="server"></div>
  </form>
</body>
</html>
