<%@ Page Language="C#" AutoEventWireup="false" Async="true" Inherits="FenvoRo.PaperCutSearch" %>
<%@ Register TagPrefix="ajaxToolkit" Namespace="AjaxControlToolkit" Assembly="AjaxControlToolkit" %>
<%@ Register TagPrefix="telerik" Namespace="Telerik.Web.UI" Assembly="Telerik.Web.UI" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server"><title>PaperCut</title></head>
<body>
<form id="form1" runat="server">
  <telerik:RadCodeBlock ID="rcbCssHandler" runat="server" />
  <asp:ScriptManager ID="ToolkitScriptManager1" runat="server" />
  <asp:ImageButton ID="CloseButton" runat="server" />
  <h3><asp:Label ID="lblPaperCutHeader" runat="server" /></h3>
  <asp:Label ID="lblPaperCutHelp" runat="server" />
  <asp:Label ID="lblPaperCutId" runat="server" /> <asp:TextBox ID="txtPaperCutId" runat="server" />
  <asp:Button ID="btnSearchByPaperCutId" runat="server" OnClick="btnSearchByPaperCutId_Click" />
  <asp:Label ID="lblResult" runat="server" />
  <asp:ListBox ID="SearchResult" runat="server" />
  <asp:Button ID="btnDeletePapercutUser" runat="server" Text="X" OnClick="btnDeletePapercutUser_Click" />
  <asp:Button ID="ShowWaitPopup" runat="server" style="display:none" />
  <asp:Panel ID="WaitPopup" runat="server" style="display:none"><asp:Label ID="WaitTextLbl" runat="server" /></asp:Panel>
  <ajaxToolkit:ModalPopupExtender ID="WaitPopupDialog" runat="server" TargetControlID="ShowWaitPopup" PopupControlID="WaitPopup" />
  <telerik:RadCodeBlock ID="rcbScripts" runat="server" />
</form>
</body>
</html>
