<%@ Page Language="C#" AutoEventWireup="false" Async="true" Inherits="FenvoRo.ChangeSelfPassword" %>
<%@ Register TagPrefix="ajaxToolkit" Namespace="AjaxControlToolkit" Assembly="AjaxControlToolkit" %>
<%@ Register TagPrefix="telerik" Namespace="Telerik.Web.UI" Assembly="Telerik.Web.UI" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>UMS</title></head>
<body>
<form id="form1" runat="server">
  <telerik:RadCodeBlock ID="rcbCssHandler" runat="server" />
  <asp:ScriptManager ID="ToolkitScriptManager1" runat="server" />
  <asp:ImageButton ID="CloseButton" runat="server" OnClick="CloseButton_Click" />
  <asp:Label ID="ChangeYourPasswordPopupHeaderLbl" runat="server" />
  <asp:Panel ID="PasswordRequirementRules" runat="server"><asp:Label ID="ChangeYourPasswordHelpTextLbl" runat="server" /></asp:Panel>
  <table>
    <tr id="OldPasswordSection" runat="server">
      <td><asp:Label ID="ChangeYourPasswordOldPassLbl" runat="server" /></td>
      <td><asp:TextBox ID="ChangeYourPasswordOldPass" runat="server" TextMode="Password" /></td>
    </tr>
    <tr>
      <td><asp:Label ID="ChangeYourPasswordNewPassLbl" runat="server" /></td>
      <td><asp:TextBox ID="ChangeYourPasswordNewPass" runat="server" TextMode="Password" /></td>
    </tr>
    <tr>
      <td><asp:Label ID="ChangeYourPasswordNewPassRepeatLbl" runat="server" /></td>
      <td><asp:TextBox ID="ChangeYourPasswordNewPassRepeat" runat="server" TextMode="Password" /></td>
    </tr>
  </table>
  <asp:TextBox ID="txtGraphToken" runat="server" style="display:none" />
  <asp:Button ID="ChangePassword_OKButton" runat="server" OnClick="ChangePassword_OKButton_Click" />
  <asp:Button ID="ShowWaitPopup" runat="server" style="display:none" />
  <asp:Panel ID="WaitPopup" runat="server"><asp:Label ID="WaitTextLbl" runat="server" /></asp:Panel>
  <ajaxToolkit:ModalPopupExtender ID="WaitPopupDialog" runat="server" TargetControlID="ShowWaitPopup" PopupControlID="WaitPopup" />
  <asp:Button ID="ChangeConfirmOK" runat="server" style="display:none" />
  <asp:Panel ID="ChangeConfirmPopup" runat="server">
    <asp:Label ID="ConfirmHeaderText" runat="server" />
    <asp:Label ID="ConfirmText" runat="server" />
    <asp:Button ID="ChangeConfirm_Close" runat="server" Text="OK" OnClick="CloseWindow_Click" />
  </asp:Panel>
  <ajaxToolkit:ModalPopupExtender ID="ChangeConfirmDialog" runat="server" TargetControlID="ChangeConfirmOK" PopupControlID="ChangeConfirmPopup" />
  <asp:CheckBox ID="CloseConfirm" runat="server" style="display:none" />
  <asp:Button ID="CloseWindow" runat="server" style="display:none" OnClick="CloseWindow_Click" />
  <telerik:RadNotification ID="RadErrorHandling" runat="server" />
</form>
</body>
</html>
