<%@ Page Language="C#" AutoEventWireup="false" Async="true" Inherits="FenvoRo.ControlStudentsProgress" %>
<%@ Register TagPrefix="ajaxToolkit" Namespace="AjaxControlToolkit" Assembly="AjaxControlToolkit" %>
<%@ Register TagPrefix="telerik" Namespace="Telerik.Web.UI" Assembly="Telerik.Web.UI" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>UMS</title></head>
<body>
<form id="form1" runat="server">
  <telerik:RadCodeBlock ID="rcbCssHandler" runat="server" />
  <asp:ScriptManager ID="ToolkitScriptManager1" runat="server" />
  <div id="ContentHolder" runat="server">
    <asp:ImageButton ID="CloseButton" runat="server" OnClick="CloseButton_Click" />
    <asp:Label ID="lblShowProgressHeader" runat="server" />
    <asp:Label ID="lblShowProgressHelpline" runat="server" />
    <asp:Label ID="lblcprUsername" runat="server" /> <asp:TextBox ID="txtUsername" runat="server" />
    <asp:Button ID="btnShowProgress" runat="server" Text="OK" OnClick="btnShowProgress_Click" />
    <asp:Button ID="btnCancel" runat="server" Text="Cancel" OnClick="btnCancel_Click" />
  </div>
  <asp:Button ID="ChangeConfirmOK" runat="server" style="display:none" />
  <asp:Panel ID="ChangeConfirmPopup" runat="server">
    <asp:Label ID="ConfirmHeaderText" runat="server" />
    <asp:Label ID="ConfirmText" runat="server" />
    <asp:Button ID="ChangeConfirm_Close" runat="server" Text="OK" />
  </asp:Panel>
  <ajaxToolkit:ModalPopupExtender ID="ChangeConfirmDialog" runat="server" TargetControlID="ChangeConfirmOK" PopupControlID="ChangeConfirmPopup" />
  <asp:CheckBox ID="CloseConfirm" runat="server" />
  <asp:Button ID="CloseWindow" runat="server" Text="Close" OnClick="CloseWindow_Click" />
</form>
</body>
</html>
