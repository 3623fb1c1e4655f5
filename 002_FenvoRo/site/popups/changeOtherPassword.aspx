<%@ Page Language="C#" Async="true" AutoEventWireup="false" Inherits="FenvoRo.changeOtherPassword" %>
<%@ Register TagPrefix="ajaxToolkit" Namespace="AjaxControlToolkit" Assembly="AjaxControlToolkit" %>
<%@ Register TagPrefix="telerik" Namespace="Telerik.Web.UI" Assembly="Telerik.Web.UI" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>UMS</title></head>
<body>
<div id="MainContent" runat="server">
<form id="form1" runat="server">
  <telerik:RadCodeBlock ID="rcbCssHandler" runat="server" />
  <telerik:RadCodeBlock ID="rcbScripts" runat="server" />
  <asp:ScriptManager ID="ToolkitScriptManager1" runat="server" />
  <div id="popupMainContent" runat="server">
    <asp:ImageButton ID="CloseButton" runat="server" OnClick="CloseWindow_Click" />
    <asp:Label ID="ChangeOtherPasswordHeaderLbl" runat="server" />
    <asp:Label ID="ChangeOtherPasswordHelpLbl" runat="server" />
    <table>
      <tr id="ShowChangePasswword" runat="server"><td><asp:CheckBox ID="ShowChangePasswordAtNextLogon" runat="server" /></td></tr>
      <tr id="EnterPassword" runat="server"><td><asp:TextBox ID="TxtBoxPassword" runat="server" /></td></tr>
    </table>
    <asp:GridView ID="ResultGridView" runat="server" />
    <asp:ListBox ID="ResetPasswordForGroups" runat="server" style="display:none" />
    <asp:Button ID="ChangeOtherPasswordButton" runat="server" Text="Reset" OnClick="ChangeOtherPasswordButton_Click" />
  </div>
  <asp:Button ID="ChangeConfirmOK" runat="server" style="display:none" />
  <asp:Panel ID="ChangeConfirmPopup" runat="server">
    <asp:Label ID="ConfirmHeaderText" runat="server" />
    <asp:Label ID="ConfirmText" runat="server" />
    <asp:Label ID="UserNameLabel" runat="server" style="display:none" />
    <asp:Label ID="TemplateNameLabel" runat="server" style="display:none" />
    <asp:Button ID="ChangeConfirm_Print" runat="server" Text="Print" OnClick="PrintButton_Action_Click" />
    <asp:Button ID="ChangeConfirm_SendSMS" runat="server" Text="SMS" OnClick="SendSMSButton_Action_Click" />
    <asp:Button ID="ChangeConfirm_Close" runat="server" Text="OK" OnClick="CloseWindow_Click" />
  </asp:Panel>
  <ajaxToolkit:ModalPopupExtender ID="ChangeConfirmDialog" runat="server" TargetControlID="ChangeConfirmOK" PopupControlID="ChangeConfirmPopup" />
  <asp:Button ID="ShowWaitPopup" runat="server" style="display:none" />
  <asp:Panel ID="WaitPopup" runat="server"><asp:Label ID="WaitTextLbl" runat="server" /></asp:Panel>
  <ajaxToolkit:ModalPopupExtender ID="WaitPopupDialog" runat="server" TargetControlID="ShowWaitPopup" PopupControlID="WaitPopup" />
  <asp:CheckBox ID="DisabledUsers" runat="server" style="display:none" />
  <asp:TextBox ID="NewPassword" runat="server" style="display:none" />
  <asp:CheckBox ID="CloseConfirm" runat="server" style="display:none" />
  <asp:Button ID="SendSMSButton_Action" runat="server" style="display:none" OnClick="SendSMSButton_Action_Click" />
  <asp:Button ID="PrintButton_Action" runat="server" style="display:none" OnClick="PrintButton_Action_Click" />
  <asp:Button ID="btnShowError" runat="server" style="display:none" />
  <asp:Panel ID="showErrorPanel" runat="server">
    <asp:Label ID="lblErrorHeadline" runat="server" />
    <asp:Label ID="lblErrorText" runat="server" />
    <asp:Button ID="btnErrorOK" runat="server" Text="OK" OnClick="btnErrorOK_Click" />
  </asp:Panel>
  <ajaxToolkit:ModalPopupExtender ID="ShowError" runat="server" TargetControlID="btnShowError" PopupControlID="showErrorPanel" />
</form>
</div>
</body>
</html>
