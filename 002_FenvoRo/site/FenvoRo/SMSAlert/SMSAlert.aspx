<%@ Page Language="C#" AutoEventWireup="false" Async="true" Inherits="FenvoRo.SMSAlert" %>
<%@ Register TagPrefix="ajaxToolkit" Namespace="AjaxControlToolkit" Assembly="AjaxControlToolkit" %>
<%@ Register TagPrefix="telerik" Namespace="Telerik.Web.UI" Assembly="Telerik.Web.UI" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server"><title>SMS alert</title></head>
<body>
<form id="form1" runat="server">
  <telerik:RadCodeBlock ID="RadCodeBlock1" runat="server" />
  <asp:ScriptManager ID="ToolkitScriptManager1" runat="server" />
  <asp:ImageButton ID="CloseButton" runat="server" OnClick="CloseButton_Click" />
  <h3><asp:Label ID="SMSAlertHeaderLbl" runat="server" /></h3>
  <p><asp:Label ID="SMSAlertHelpLbl" runat="server" /></p>
  <div id="WarningBox" runat="server" visible="false"><asp:LinkButton ID="lbOpenAlarmsPopup" runat="server" Text="!" OnClick="lbOpenAlarmsPopup_Click" /></div>
  <table>
    <tr><td><asp:Label ID="SMSAlertAddressLbl" runat="server" /></td>
      <td><asp:DropDownList ID="SMSAlertAddress" runat="server" AutoPostBack="true" OnSelectedIndexChanged="SMSAlertAddress_SelectedIndexChanged" /></td></tr>
    <tr><td><asp:Label ID="SMSAlertMsgLbl" runat="server" /></td>
      <td><asp:DropDownList ID="SMSAlertMsg" runat="server" AutoPostBack="true" OnSelectedIndexChanged="SMSAlertMsg_SelectedIndexChanged" /></td></tr>
    <tr><td><asp:Label ID="SMSAlertTextLbl" runat="server" /></td>
      <td><asp:TextBox ID="SMSText" runat="server" TextMode="MultiLine" Rows="6" Columns="50" /></td></tr>
    <tr><td colspan="2"><asp:Label ID="SMSAmount" runat="server" /> <asp:Label ID="SMSNumberOfCharsUsedLabel" runat="server" />
      <asp:Label ID="SMSEncoding" runat="server" /> <input type="checkbox" id="AllowUCS2" runat="server" /></td></tr>
  </table>
  <asp:GridView ID="ResultGridView" runat="server" AutoGenerateColumns="true" />
  <asp:Button ID="SendSMSAlertButton" runat="server" OnClick="SendSMSAlertButton_Click" />
  <asp:Button ID="CloseWindow" runat="server" style="display:none" OnClick="CloseWindow_Click" />
  <asp:Button ID="SendAlert" runat="server" style="display:none" OnClick="SendAlert_Click" />

  <asp:Button ID="TextHighlightBtn" runat="server" style="display:none" />
  <asp:Panel ID="TextHighlightPanel" runat="server">
    <asp:Label ID="LblReplaceUCS2" runat="server" /> <asp:Label ID="LblHelperUCS2" runat="server" />
    <asp:Button ID="BtnReplaceUCS2" runat="server" Text="OK" /> <asp:Button ID="BtnCancel" runat="server" Text="Cancel" />
  </asp:Panel>
  <ajaxToolkit:ModalPopupExtender ID="TextHighlightDialog" runat="server" TargetControlID="TextHighlightBtn" PopupControlID="TextHighlightPanel" CancelControlID="BtnCancel" />

  <asp:Button ID="ConfirmOK" runat="server" style="display:none" />
  <asp:Panel ID="ConfirmPopup" runat="server">
    <h4><asp:Label ID="ConfirmHeaderText" runat="server" /></h4>
    <p><asp:Label ID="ConfirmText" runat="server" /></p>
    <asp:Button ID="Confirm_OK" runat="server" /> <asp:Button ID="Confirm_Cancel" runat="server" />
  </asp:Panel>
  <ajaxToolkit:ModalPopupExtender ID="ConfirmDialog" runat="server" TargetControlID="ConfirmOK" PopupControlID="ConfirmPopup" CancelControlID="Confirm_Cancel" />

  <asp:Button ID="ConfirmOK2" runat="server" style="display:none" />
  <asp:Panel ID="ConfirmPopup2" runat="server">
    <h4><asp:Label ID="ConfirmHeaderText2" runat="server" /></h4>
    <asp:Button ID="Confirm_OK2" runat="server" OnClick="SendAlert_Click" /> <asp:Button ID="Confirm_Cancel2" runat="server" />
  </asp:Panel>
  <ajaxToolkit:ModalPopupExtender ID="ConfirmDialog2" runat="server" TargetControlID="Confirm_OK" PopupControlID="ConfirmPopup2" CancelControlID="Confirm_Cancel2" />

  <asp:Button ID="ShowWaitPopup" runat="server" style="display:none" />
  <asp:Panel ID="WaitPopup" runat="server"><asp:Label ID="WaitTextLbl" runat="server" /></asp:Panel>
  <ajaxToolkit:ModalPopupExtender ID="WaitPopupDialog" runat="server" TargetControlID="ShowWaitPopup" PopupControlID="WaitPopup" />

  <asp:Button ID="WarningButton" runat="server" style="display:none" />
  <asp:Panel ID="WarningPopup" runat="server">
    <h4><asp:Label ID="WarningHeaderLbl" runat="server" /></h4>
    <asp:Button ID="OKWarning" runat="server" Text="OK" />
  </asp:Panel>
  <ajaxToolkit:ModalPopupExtender ID="WarningDialog" runat="server" TargetControlID="WarningButton" PopupControlID="WarningPopup" CancelControlID="OKWarning" />

  <asp:Button ID="btnAlarmsPopup" runat="server" style="display:none" />
  <asp:Panel ID="AlarmsPopup" runat="server">
    <h4><asp:Label ID="lblAlarmsPopupHeadline" runat="server" /></h4>
    <p><asp:Label ID="lblWarningMessage" runat="server" /></p>
    <asp:Button ID="btnCloseAlarmsPopup" runat="server" Text="OK" />
  </asp:Panel>
  <ajaxToolkit:ModalPopupExtender ID="AlarmsPopupDialog" runat="server" TargetControlID="btnAlarmsPopup" PopupControlID="AlarmsPopup" CancelControlID="btnCloseAlarmsPopup" />
  <telerik:RadCodeBlock ID="rcbScripts" runat="server" />
</form>
</body>
</html>
