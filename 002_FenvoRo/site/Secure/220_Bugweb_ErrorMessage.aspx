<%@ Page Language="C#" AutoEventWireup="false" Inherits="FenvoRo.ErrorMessage" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>UMS</title></head>
<body>
  <form id="form1" runat="server">
    <asp:ScriptManager ID="ToolkitScriptManager1" runat="server" />
    <h1><asp:Label ID="module_header" runat="server" /></h1>
    <h2><asp:Label ID="LblBugHeader" runat="server" /></h2>
    <p><asp:Label ID="LblSorryText" runat="server" /></p>
    <p><asp:Label ID="ErrorMessageBox" runat="server" /></p>
    <p><asp:Label ID="LblBackText" runat="server" /><a href="/"><asp:Label ID="LblLinkText" runat="server" /></a></p>
    <p><asp:Label ID="LblBugExplain" runat="server" /></p>
  </form>
</body>
</html>
