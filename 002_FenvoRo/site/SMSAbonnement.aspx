<%@ Page Language="C#" AutoEventWireup="false" Inherits="FenvoRo.SMSAbonnement" %>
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
  <asp:ImageButton ID="CloseButton" runat="server" OnClick="CloseButton_Click" />
  <h3><asp:Label ID="SMSSubcriptionPopupHeaderLbl" runat="server" /></h3>
  <p><asp:Label ID="SMSSubcriptionPopupHelpLbl" runat="server" /></p>
  <p><asp:Label ID="LanguageLbl" runat="server" /> <asp:DropDownList ID="DropDownLanguage" runat="server" /></p>
  <table>
    <tr id="SMSNewsSection" runat="server" visible="false"><td><asp:CheckBox ID="NewsCheckBox" runat="server" /></td>
      <td><asp:Label ID="SMSNewsSubscriptionHeader" runat="server" /><br /><asp:Label ID="SMSNewsSubscriptionHeaderInfo" runat="server" /></td></tr>
    <tr id="SMSSkemaSectionSpacer" runat="server" visible="false"><td colspan="2"></td></tr>
    <tr id="SMSSkemaSection" runat="server" visible="false"><td><asp:CheckBox ID="TimeTableCheckBox" runat="server" /></td>
      <td><asp:Label ID="SMSSkemaupSubscriptionHeader" runat="server" /><br /><asp:Label ID="SMSSkemaupSubscriptionInfo" runat="server" /></td></tr>
    <tr id="SMSSkemaHoursSection" runat="server" visible="false"><td></td>
      <td><asp:Label ID="SMSSkemaupSubscriptionHoursbeforeLbl" runat="server" />
        <asp:DropDownList ID="SMSSkemaupSubscriptionHoursbeforeDropdown" runat="server">
          <asp:ListItem>1</asp:ListItem><asp:ListItem>2</asp:ListItem><asp:ListItem>3</asp:ListItem><asp:ListItem>4</asp:ListItem>
        </asp:DropDownList></td></tr>
    <tr id="SMSSkemaChangesSectionSpacer" runat="server" visible="false"><td colspan="2"></td></tr>
    <tr id="SMSSkemaChangesSection" runat="server" visible="false"><td><asp:CheckBox ID="TimetableChangesCheckBox" runat="server" /></td>
      <td><asp:Label ID="SMSSkemaChangesHeader" runat="server" /><br /><asp:Label ID="SMSSkemaChangesHeaderInfo" runat="server" /></td></tr>
    <tr id="SMSGradesSectionSpacer" runat="server" visible="false"><td colspan="2"></td></tr>
    <tr id="SMSGradesSection" runat="server" visible="false"><td><asp:CheckBox ID="GradesCheckBox" runat="server" /></td>
      <td><asp:Label ID="SMSGradesHeader" runat="server" /><br /><asp:Label ID="SMSGradesHeaderInfo" runat="server" /></td></tr>
    <tr id="currentNumber" runat="server"><td><asp:Label ID="CurrentNumberText" runat="server" /></td><td><asp:Label ID="CurrentSMSNumber" runat="server" /></td></tr>
  </table>
  <asp:Button ID="SMSSubcriptionUpdateButton" runat="server" OnClick="SMSSubcriptionUpdateButton_Click" />

  <asp:Button ID="ChangeConfirmOK" runat="server" style="display:none" />
  <asp:Panel ID="ChangeConfirmPopup" runat="server">
    <h4><asp:Label ID="ConfirmHeaderText" runat="server" /></h4>
    <p><asp:Label ID="ConfirmText" runat="server" /></p>
    <asp:Button ID="ChangeConfirm_Close" runat="server" OnClick="CloseWindow_Click" />
  </asp:Panel>
  <ajaxToolkit:ModalPopupExtender ID="ChangeConfirmDialog" runat="server" TargetControlID="ChangeConfirmOK" PopupControlID="ChangeConfirmPopup" CancelControlID="ChangeConfirm_Close" />

  <asp:Button ID="ShowWaitPopup" runat="server" style="display:none" />
  <asp:Panel ID="WaitPopup" runat="server"><asp:Label ID="WaitTextLbl" runat="server" /></asp:Panel>
  <ajaxToolkit:ModalPopupExtender ID="WaitPopupDialog" runat="server" TargetControlID="ShowWaitPopup" PopupControlID="WaitPopup" />

  <asp:CheckBox ID="CloseConfirm" runat="server" style="display:none" />
  <asp:Button ID="CloseWindow" runat="server" style="display:none" OnClick="CloseWindow_Click" />
</form>
</body>
</html>
