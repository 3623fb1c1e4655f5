<%@ Page Language="C#" AutoEventWireup="false" Inherits="FenvoRo.SendSMS" %>
<%@ Register TagPrefix="ajaxToolkit" Namespace="AjaxControlToolkit" Assembly="AjaxControlToolkit" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>SMS</title></head>
<body>
<form id="form1" runat="server">
  <asp:ScriptManager ID="ToolkitScriptManager1" runat="server" />
  <asp:ImageButton ID="CloseButton" runat="server" OnClientClick="top.location.replace(top.location.href); return false;" />
  <h3><asp:Label ID="SMSSendHeaderLbl" runat="server" /> <span id="ListInfo" runat="server" visible="false">(i)</span></h3>
  <p><asp:Label ID="SMSPopupHelpLbl" runat="server" /></p>
  <asp:GridView ID="ResultGridView" runat="server" AutoGenerateColumns="true" />
  <table>
    <tr id="MissingNumberRow" runat="server" visible="false"><td><asp:Label ID="MissingNumbersLbl" runat="server" /></td></tr>
    <tr id="NeverReceiveSMS" runat="server" visible="false"><td><asp:Label ID="lblNeverReceiveSMS" runat="server" /></td></tr>
    <tr><td><asp:CheckBox ID="IncludeFuture" runat="server" /></td></tr>
    <tr><td><asp:Label ID="SMSTemplateLbl" runat="server" />
      <asp:DropDownList ID="SMSTemplates" runat="server" AutoPostBack="true" OnSelectedIndexChanged="SMSTemplates_SelectedIndexChanged" />
      <asp:HiddenField ID="hfvConfidential" runat="server" /></td></tr>
    <tr><td><asp:Label ID="SMSMessageLbl" runat="server" /><br /><asp:TextBox ID="SMSText" runat="server" TextMode="MultiLine" Rows="6" Columns="50" /></td></tr>
    <tr><td><asp:Label ID="SMSAmount" runat="server" /> <asp:Label ID="SMSNumberOfCharsUsedLabel" runat="server" /></td></tr>
    <tr><td><asp:CheckBox ID="AllowUCS2" runat="server" Text="UCS2" /></td></tr>
    <tr><td><asp:CheckBox ID="AllowReply" runat="server" /></td></tr>
    <tr><td><asp:CheckBox ID="ReceiveCopy" runat="server" /> <asp:Label ID="UserMobilePhone" runat="server" /></td></tr>
    <tr><td><asp:CheckBox ID="chkSendCopyToMail" runat="server" /></td></tr>
    <tr><td><asp:Label ID="SelfEnteredNumberLbl" runat="server" /> <asp:TextBox ID="SelfEnteredNumber" runat="server" /></td></tr>
    <tr><td><asp:Button ID="SendSMSButton" runat="server" OnClick="SendSMSButton_Click" /> <asp:Label ID="SendSMSStatus" runat="server" /></td></tr>
  </table>

  <asp:Panel ID="ChangeConfirmPopup" runat="server">
    <h4><asp:Label ID="ConfirmHeaderText" runat="server" /></h4>
    <p><asp:Label ID="ConfirmText" runat="server" /></p>
    <asp:Button ID="ChangeConfirm_Close" runat="server" Text="OK" />
  </asp:Panel>
  <ajaxToolkit:ModalPopupExtender ID="ChangeConfirmDialog" runat="server" TargetControlID="ChangeConfirm_Close" PopupControlID="ChangeConfirmPopup" CancelControlID="ChangeConfirm_Close" />

  <asp:Panel ID="WaitPopup" runat="server"><asp:Label ID="WaitTextLbl" runat="server" /></asp:Panel>
  <ajaxToolkit:ModalPopupExtender ID="WaitPopupDialog" runat="server" TargetControlID="SendSMSButton" PopupControlID="WaitPopup" />

  <asp:Panel ID="ErrorPopup" runat="server">
    <h4><asp:Label ID="lblErrorHeader" runat="server" /></h4>
    <p><asp:Label ID="lblErrorMessage" runat="server" /></p>
    <asp:Button ID="ErrorClose" runat="server" Text="OK" />
  </asp:Panel>
  <ajaxToolkit:ModalPopupExtender ID="ErrorDialog" runat="server" TargetControlID="ErrorClose" PopupControlID="ErrorPopup" CancelControlID="ErrorClose" />
</form>
</body>
</html>
