<%@ Page Language="C#" AutoEventWireup="false" Inherits="FenvoRo.RegisterCellNumber" %>
<%@ Register TagPrefix="ajaxToolkit" Namespace="AjaxControlToolkit" Assembly="AjaxControlToolkit" %>
<%@ Register TagPrefix="telerik" Namespace="Telerik.Web.UI" Assembly="Telerik.Web.UI" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>SMS</title>
<telerik:RadCodeBlock ID="rcbCssHandler" runat="server"></telerik:RadCodeBlock>
</head>
<body>
<form id="form1" runat="server">
  <asp:ScriptManager ID="ToolkitScriptManager1" runat="server" />
  <div id="ContentHolder" runat="server">
    <asp:ImageButton ID="CloseButton" runat="server" OnClick="CloseButton_Click" />
    <h3><asp:Label ID="ChangeSMSEmailPopupHeaderLbl" runat="server" /></h3>
    <p><asp:Label ID="ChangeSMSEmailPopupHelpLbl" runat="server" /></p>
    <table>
      <tr id="UsernameSection" runat="server"><td><asp:Label ID="ChangeSMSEmailUsernameLbl" runat="server" /></td><td><asp:TextBox ID="ChangeSMSEmailCurrentUsernameLbl" runat="server" /></td></tr>
      <tr><td><asp:Label ID="ChangeSMSEmailCellNumberLbl" runat="server" /></td><td><asp:TextBox ID="ChangeSMSEmailCellNumber" runat="server" /></td></tr>
      <tr id="EmailSection" runat="server"><td><asp:Label ID="ChangeSMSEmailExtEmailLbl" runat="server" /></td><td><asp:TextBox ID="ChangeSMSEmailExtEmail" runat="server" /></td></tr>
      <tr id="InternationalNumbersSection" runat="server"><td colspan="2"><asp:Label ID="ChangeSMSEmailCellNumberInternationalLbl" runat="server" /></td></tr>
      <tr id="AllowSMSSection" runat="server"><td colspan="2"><asp:CheckBox ID="DontAllowSMSCheckbox" runat="server" /></td></tr>
    </table>
    <asp:Button ID="ChangeSMSEmailUpdateButton" runat="server" OnClick="ChangeSMSEmailUpdateButton_Click" />
    <asp:Button ID="ChangeSMSEmailRemoveButton" runat="server" OnClick="ChangeSMSEmailRemoveButton_Click" />
  </div>
  <asp:Button ID="ChangeConfirmOK" runat="server" style="display:none" />
  <asp:Panel ID="ChangeConfirmPopup" runat="server">
    <h4><asp:Label ID="ConfirmHeaderText" runat="server" /></h4>
    <p><asp:Label ID="ConfirmText" runat="server" /></p>
    <asp:Button ID="ChangeConfirm_Close" runat="server" Text="OK" OnClick="CloseWindow_Click" />
  </asp:Panel>
  <ajaxToolkit:ModalPopupExtender ID="ChangeConfirmDialog" runat="server" TargetControlID="ChangeConfirmOK" PopupControlID="ChangeConfirmPopup" CancelControlID="ChangeConfirm_Close" />
  <asp:CheckBox ID="CloseConfirm" runat="server" style="display:none" />
  <asp:Button ID="CloseWindow" runat="server" style="display:none" OnClick="CloseWindow_Click" />
</form>
</body>
</html>
