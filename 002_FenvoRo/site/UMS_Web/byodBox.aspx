<%@ Page Language="C#" AutoEventWireup="false" Async="true" Inherits="FenvoRo.byodBox" %>
<%@ Register TagPrefix="telerik" Namespace="Telerik.Web.UI" Assembly="Telerik.Web.UI" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>UMS</title></head>
<body>
  <form id="form1" runat="server">
    <telerik:RadScriptManager ID="scriptManagerNeeded" runat="server" />
    <telerik:RadFileExplorer ID="radManager" runat="server" OnPreRender="radManager_PreRender" />
    <telerik:RadNotification ID="radNotify" runat="server" />
    <asp:Button ID="btnDownloadAll" runat="server" style="display:none" OnClick="btnDownloadAll_Click" />
    <asp:Button ID="downloadButton" runat="server" style="display:none" OnClick="downloadButton_Click" />
    <asp:HiddenField ID="path" runat="server" />
    <asp:HiddenField ID="filepath" runat="server" />
    <asp:HiddenField ID="FileHref" runat="server" />
  </form>
</body>
</html>
