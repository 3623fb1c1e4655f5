<%@ Page Language="C#" AutoEventWireup="false" Async="true" Inherits="FenvoRo.QrView" %>
<%@ Register TagPrefix="telerik" Namespace="Telerik.Web.UI" Assembly="Telerik.Web.UI" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>UMS</title></head>
<body>
  <form id="form1" runat="server">
    <telerik:RadScriptManager ID="radScriptManager" runat="server" />
    <telerik:RadAjaxManager ID="radAjaxManager" runat="server" />
    <asp:Timer ID="timerRefresh" runat="server" OnTick="timerRefresh_Tick" />
    <telerik:RadAjaxPanel ID="radAjaxPanel" runat="server">
      <telerik:RadBarcode ID="RadQRCode" runat="server" Type="QRCode" OnPreRender="RadQRCode_PreRender" />
      <asp:Label ID="lblManualCode" runat="server" />
      <asp:Label ID="lblLastUpdated" runat="server" />
      <asp:Label ID="lblEncodedText" runat="server" />
    </telerik:RadAjaxPanel>
  </form>
</body>
</html>
