<%@ Page Language="C#" AutoEventWireup="false" Async="true" Inherits="FenvoRo.WelcomeModule.Default" %>
<%@ Register TagPrefix="telerik" Namespace="Telerik.Web.UI" Assembly="Telerik.Web.UI" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>UMS</title>
<link id="SelectedCSS" runat="server" rel="stylesheet" type="text/css" />
<telerik:RadCodeBlock ID="rcbCssHandler" runat="server" />
</head>
<body>
<form id="form1" runat="server">
  <asp:ScriptManager ID="ScriptManager1" runat="server" />
  <telerik:RadAjaxLoadingPanel ID="RadAjaxLoadingPanel1" runat="server" />
  <telerik:RadAjaxPanel ID="RadAjaxPanel1" runat="server" LoadingPanelID="RadAjaxLoadingPanel1">
  <asp:Image ID="imgLoading" runat="server" Visible="false" />
  <asp:Image ID="SchoolLogo" runat="server" />
  <h1><asp:Label ID="lblHeadline" runat="server" /></h1>
  <h2><asp:Label ID="lblSlogan" runat="server" /></h2>
  <asp:ImageButton ID="ibtnDanish" runat="server" AlternateText="Dansk" OnClick="ibtnDanish_Click" />
  <asp:ImageButton ID="ibtnEnglish" runat="server" AlternateText="English" OnClick="ibtnEnglish_Click" />
  <asp:ImageButton ID="ibtnGerman" runat="server" AlternateText="Deutsch" OnClick="ibtnGerman_Click" />

  <div id="CustomContent" runat="server"><asp:Label ID="lblCustomContent" runat="server" /></div>

  <div id="UpdateInfo" runat="server">
    <asp:CheckBox ID="useraccept" runat="server" />
    <h3><asp:Label ID="lblUserInfoHeadline" runat="server" /></h3>
    <asp:Label ID="lblUserInfoHelpline" runat="server" />
    <table>
      <tr><td><asp:Label ID="lblNameHeader" runat="server" /></td><td><asp:Label ID="lblName" runat="server" /></td></tr>
      <tr><td><asp:Label ID="lblAdressHeader" runat="server" /></td><td><asp:Label ID="lblUserAdress" runat="server" /></td></tr>
      <tr><td><asp:Label ID="lblPrivateMobileNumberHeader" runat="server" /></td><td><asp:TextBox ID="txtPrivateMobileNumber" runat="server" /><asp:CheckBox ID="chkPrivateMobileNumber" runat="server" /></td></tr>
      <tr><td><asp:Label ID="lblPrivateMailHeader" runat="server" /></td><td><asp:TextBox ID="txtPrivateMail" runat="server" /><asp:Label ID="lblRedirectEmail" runat="server" Visible="false" /></td></tr>
      <tr id="PhoneNumberRow" runat="server"><td><asp:Label ID="lblPhoneNumberHeader" runat="server" /></td><td><asp:TextBox ID="txtPhoneNumber" runat="server" /><asp:Label ID="lblPhoneNumber" runat="server" /><asp:CheckBox ID="chkPhoneNumber" runat="server" /></td></tr>
    </table>
    <asp:Label ID="lblDontAllowSmsSet" runat="server" Visible="false" />
    <asp:CheckBox ID="chkDontAllowSms" runat="server" />
    <asp:Button ID="EditUserInfoButton" runat="server" OnClick="EditUserInfoButton_Click" />
    <asp:Label ID="lblClaimWarning" runat="server" />
  </div>

  <div id="smsSubscriptions" runat="server">
    <h3><asp:Label ID="SMSSubcriptionPopupHeaderLbl" runat="server" /></h3>
    <asp:Label ID="SMSSubcriptionPopupHelpLbl" runat="server" />
    <table>
      <tr id="SMSNewsSection" runat="server"><td><asp:CheckBox ID="NewsCheckBox" runat="server" /></td><td><asp:Label ID="SMSNewsSubscriptionHeader" runat="server" /> <asp:Label ID="SMSNewsSubscriptionHeaderInfo" runat="server" /></td></tr>
      <tr id="SMSSkemaSectionSpacer" runat="server"><td></td></tr>
      <tr id="SMSSkemaSection" runat="server"><td><asp:CheckBox ID="TimeTableCheckBox" runat="server" /></td><td><asp:Label ID="SMSSkemaupSubscriptionHeader" runat="server" /> <asp:Label ID="SMSSkemaupSubscriptionInfo" runat="server" /></td></tr>
      <tr id="smsSkemaspacer" runat="server"><td></td></tr>
      <tr id="SMSSkemaHoursSection" runat="server"><td></td><td><asp:DropDownList ID="SMSSkemaupSubscriptionHoursbeforeDropdown" runat="server" /></td></tr>
      <tr id="SMSSkemaChangesSectionSpacer" runat="server"><td></td></tr>
      <tr id="SMSSkemaChangesSection" runat="server"><td><asp:CheckBox ID="TimetableChangesCheckBox" runat="server" /></td><td><asp:Label ID="SMSSkemaChangesHeader" runat="server" /> <asp:Label ID="SMSSkemaChangesHeaderInfo" runat="server" /></td></tr>
      <tr id="SMSGradesSectionSpacer" runat="server"><td></td></tr>
      <tr id="SMSGradesSection" runat="server"><td><asp:CheckBox ID="GradesCheckBox" runat="server" /></td><td><asp:Label ID="SMSGradesHeader" runat="server" /> <asp:Label ID="SMSGradesHeaderInfo" runat="server" /></td></tr>
      <tr id="currentNumber" runat="server"><td><asp:Label ID="CurrentNumberText" runat="server" /></td><td><asp:Label ID="CurrentSMSNumber" runat="server" /></td></tr>
    </table>
    <asp:Button ID="SMSSubcriptionUpdateButton" runat="server" OnClick="SMSSubcriptionUpdateButton_Click" />
  </div>

  <div id="ITRules" runat="server">
    <asp:HiddenField ID="hfvITRule_ID" runat="server" />
    <h3><asp:Label ID="ITRuleHeaderLbl" runat="server" /></h3>
    <div id="ITRuleHolder" runat="server"></div>
    <asp:Button ID="AgreeButton" runat="server" OnClick="AgreeButton_Click" />
    <asp:Button ID="DisagreeButton" runat="server" OnClick="DisagreeButton_Click" />
  </div>

  <div id="changeOwnPassword" runat="server">
    <asp:Label ID="ChangePasswordHeaderError" runat="server" />
    <asp:Label ID="ChangePasswordErrors" runat="server" />
    <h3><asp:Label ID="ChangeYourPasswordPopupHeaderLbl" runat="server" /></h3>
    <asp:Panel ID="Panel1" runat="server">
      <asp:Label ID="ChangeYourPasswordHelpTextLbl" runat="server" />
      <table>
        <tr id="OldPasswordSection" runat="server"><td><asp:Label ID="ChangeYourPasswordOldPassLbl" runat="server" /></td><td><asp:TextBox ID="ChangeYourPasswordOldPass" runat="server" TextMode="Password" /></td></tr>
        <tr><td><asp:Label ID="ChangeYourPasswordNewPassLbl" runat="server" /></td><td><asp:TextBox ID="ChangeYourPasswordNewPass" runat="server" TextMode="Password" /></td></tr>
        <tr><td><asp:Label ID="ChangeYourPasswordNewPassRepeatLbl" runat="server" /></td><td><asp:TextBox ID="ChangeYourPasswordNewPassRepeat" runat="server" TextMode="Password" /></td></tr>
        <tr id="SendSMSSection" runat="server"><td><asp:CheckBox ID="SendPasswordSMS" runat="server" /></td><td><asp:Label ID="SendPasswordSMSLbl" runat="server" /></td></tr>
      </table>
      <asp:Label ID="lblSuccesChangePassword" runat="server" />
      <asp:TextBox ID="SMSNumber" runat="server" />
      <asp:TextBox ID="SMSMessage" runat="server" TextMode="MultiLine" />
      <asp:Button ID="ChangePassword_OKButton" runat="server" OnClick="ChangePassword_OKButton_Click" />
    </asp:Panel>
  </div>

  <div id="updatePhoto" runat="server">
    <h3><asp:Label ID="lblUpdatePhotoHeader" runat="server" /></h3>
    <asp:Label ID="lblUpdatePhotoHelp" runat="server" />
    <asp:Image ID="OldImage" runat="server" />
    <telerik:RadAsyncUpload ID="radUploadForm" runat="server" OnFileUploaded="radUploadForm_FileUploaded" />
    <asp:Label ID="lblGuidelines" runat="server" />
  </div>

  <telerik:RadWindowManager ID="RadWindowManager" runat="server" />
  <telerik:RadWindow ID="WarningPopup" runat="server" />
  <asp:Label ID="WarningHeaderLbl" runat="server" />
  <asp:Label ID="WarningTextLbl" runat="server" />
  <asp:Button ID="OKWarning" runat="server" />
  <asp:Button ID="CancelWarning" runat="server" />

  <telerik:RadButton ID="radImageButtonBack" runat="server" Text="&lt;" OnClick="radImageButtonBack_Click" />
  <asp:Label ID="lblPaging" runat="server" />
  <telerik:RadButton ID="radImageButtonNext" runat="server" Text="&gt;" OnClick="radImageButtonNext_Click" />
  <asp:TextBox ID="txtGraphToken" runat="server" style="display:none" />
  </telerik:RadAjaxPanel>

  <telerik:RadWindow ID="ErrorWindow" runat="server" />
  <asp:UpdatePanel ID="ErrorUpdatePanel" runat="server" UpdateMode="Conditional"><ContentTemplate>
    <asp:Panel ID="ErrorPanel" runat="server">
      <asp:Label ID="lblErrorHeadline" runat="server" />
      <asp:Label ID="lblErrorDescription" runat="server" />
      <asp:ImageButton ID="ibtnShowFullErrorDescription" runat="server" />
      <asp:Label ID="lblFullErrorDescription" runat="server" />
      <asp:Button ID="btnErrorOK" runat="server" />
    </asp:Panel>
  </ContentTemplate></asp:UpdatePanel>
  <telerik:RadNotification ID="RadErrorHandling" runat="server" />
</form>
</body>
</html>
