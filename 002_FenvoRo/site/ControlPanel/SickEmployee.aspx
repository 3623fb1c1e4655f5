<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/UserManagement/Site.Master" Inherits="FenvoRo.SickEmployee" %>
<%@ Register TagPrefix="telerik" Namespace="Telerik.Web.UI" Assembly="Telerik.Web.UI" %>
<asp:Content ContentPlaceHolderID="DisplayResult" runat="server">
  <asp:ScriptManager runat="server" />
  <telerik:RadAjaxManager runat="server" />
  <script type="text/javascript">function openWindow(id) { var w = document.getElementById(id); if (w) w.style.display = 'block'; }</script>
  <asp:Label ID="module_header" runat="server" />
  <asp:Label ID="module_text" runat="server" />
  <telerik:RadAjaxLoadingPanel ID="RadAjaxLoadingPanel1" runat="server" />
  <asp:Image ID="Image1" runat="server" />
  <telerik:RadAjaxPanel ID="RadAjaxPanel1" runat="server" />
  <div id="Wrapper" runat="server"></div>
  <div id="LeftContentDiv" runat="server"></div>
  <div id="HeaderLeftSideDiv" runat="server"></div>
  <asp:Label ID="FunctionPanelHeaderLbl" runat="server" />
  <div id="EmployeeAbsenceContentDiv" runat="server"></div>
  <table id="EmployeeAbsenceTableList" runat="server"></table>
  <asp:Label ID="lblSettingsHeader" runat="server" />
  <asp:Label ID="lblSettingsHelpline" runat="server" />
  <telerik:RadDropDownList ID="ddlSettings" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlSettings_SelectedIndexChanged" />
  <asp:Button ID="btnCreateNewSetting" runat="server" OnClick="btnCreateNewSetting_Click" />
  <asp:Button ID="btnAssignEventSetting" runat="server" OnClick="btnAssignEventSetting_Click" />
  <asp:Button ID="btnDeleteSettings" runat="server" OnClick="btnDeleteSettings_Click" />
  <div id="SettingsShowAdminButtons" runat="server"></div>
  <div id="departments" runat="server"></div>
  <asp:Label ID="lblDepartmentsHeadline" runat="server" />
  <asp:Label ID="lblDepartmentsHelpline" runat="server" />
  <telerik:RadDropDownList ID="ddlDepartments" runat="server" />
  <asp:Button ID="btnAddMailToDepartment" runat="server" OnClick="btnAddMailToDepartment_Click" />
  <div id="EventSetting" runat="server"></div>
  <asp:Label ID="lblEventSettingsHeadline" runat="server" />
  <asp:Label ID="lblEventSettingsHelpline" runat="server" />
  <telerik:RadDropDownList ID="ddlEventSetting" runat="server" />
  <asp:Button ID="btnCreateEventSetting" runat="server" OnClick="btnCreateEventSetting_Click" />
  <asp:Button ID="btnEditEventSetting" runat="server" OnClick="btnEditEventSetting_Click" />
  <asp:Button ID="btnAssignEvents" runat="server" OnClick="btnAssignEvents_Click" />
  <asp:Button ID="btnDeleteEventSetting" runat="server" OnClick="btnDeleteEventSetting_Click" />
  <div id="SickEvents" runat="server"></div>
  <asp:Label ID="lblEventsHeadline" runat="server" />
  <asp:Label ID="lblEventsHelpline" runat="server" />
  <div><asp:Label ID="lblDescription" runat="server" /> <asp:Label ID="lblAction" runat="server" /> <asp:Label ID="lblMailTemplate" runat="server" /></div>
  <telerik:RadComboBox ID="cbEvents" runat="server" />
  <asp:Button ID="btnCreateEvent" runat="server" OnClick="btnCreateEvent_Click" />
  <asp:Button ID="btnEditEvent" runat="server" OnClick="btnEditEvent_Click" />
  <asp:Button ID="btnDeleteEvent" runat="server" OnClick="btnDeleteEvent_Click" />
  <div id="RightSideDiv" runat="server"></div>
  <div id="FunctionPanelHeaderDiv" runat="server"></div>
  <asp:Label ID="lblFunctionHeader" runat="server" />
  <div id="RightSideContentDiv" runat="server"></div>
  <div id="FunctionPanel" runat="server"></div>
  <div id="lblEditMailTemplatesDiv" runat="server"></div>
  <telerik:RadToolTip ID="lblEditMailTemplatesToolTip" runat="server" />
  <asp:Label ID="lblEditMailTemplates" runat="server" />
  <div id="lblEditDepartmentsDiv" runat="server"></div>
  <telerik:RadToolTip ID="lblEditDepartmentsToolTip" runat="server" />
  <asp:Label ID="lblEditDepartments" runat="server" />
  <div id="lblEditReciptientsDiv" runat="server"></div>
  <telerik:RadToolTip ID="lblEditReciptientsToolTip" runat="server" />
  <asp:Label ID="lblEditReciptients" runat="server" />
  <div id="lblEditKeywordsDiv" runat="server"></div>
  <telerik:RadToolTip ID="lblEditKeywordsToolTip" runat="server" />
  <asp:Label ID="lblEditKeywords" runat="server" />
  <div id="lblTimeSettingsDiv" runat="server"></div>
  <telerik:RadToolTip ID="lblTimeSettingsToolTip" runat="server" />
  <asp:Label ID="lblTimeSettings" runat="server" />
  <div id="lblMailReminderDiv" runat="server"></div>
  <telerik:RadToolTip ID="lblMailReminderToolTip" runat="server" />
  <asp:Label ID="lblMailReminder" runat="server" />
  <div id="lblWatchSickPeriodsDiv" runat="server"></div>
  <telerik:RadToolTip ID="lblWatchSickPeriodsToolTip" runat="server" />
  <asp:Label ID="lblWatchSickPeriods" runat="server" />
  <asp:Button ID="btnEditMailTemplates" runat="server" OnClick="btnEditMailTemplates_Click" />
  <asp:Button ID="btnEditDepartments" runat="server" OnClick="btnEditDepartments_Click" />
  <asp:Button ID="btnEditRecipients" runat="server" OnClick="btnEditRecipients_Click" />
  <asp:Button ID="btnEditSMSKeywords" runat="server" OnClick="btnEditSMSKeywords_Click" />
  <asp:Button ID="btnTimeSettings" runat="server" OnClick="btnTimeSettings_Click" />
  <asp:Button ID="btnMailReminder" runat="server" OnClick="btnMailReminder_Click" />
  <asp:Button ID="btnWatchSickPeriods" runat="server" OnClick="btnWatchSickPeriods_Click" />
  <telerik:RadWindow ID="RadEmailSelector" runat="server" />
  <asp:Label ID="lblSelectMailHeadline" runat="server" />
  <asp:Label ID="lblSelectMailHelpline" runat="server" />
  <telerik:RadDropDownList ID="ddlMails" runat="server" />
  <asp:Button ID="btnAddEmail" runat="server" OnClick="btnAddEmail_Click" />
  <asp:Button ID="btnEditEmail" runat="server" OnClick="btnEditEmail_Click" />
  <asp:Button ID="btnDeleteEmail" runat="server" OnClick="btnDeleteEmail_Click" />
  <asp:Button ID="btnCloseEmail" runat="server" />
  <telerik:RadWindow ID="RadEmail" runat="server" />
  <asp:TextBox ID="txtName" runat="server" />
  <asp:TextBox ID="txtSubject" runat="server" />
  <telerik:RadEditor ID="RadEditorDK" runat="server" />
  <asp:TextBox ID="txtID" runat="server" />
  <asp:Button ID="btnEditorSave" runat="server" OnClick="btnEditorSave_Click" />
  <asp:Button ID="btnEditorCancel" runat="server" OnClick="btnEditorCancel_Click" />
  <telerik:RadWindow ID="ConfirmWindow" runat="server" />
  <asp:Label ID="lblYesNoHeadline" runat="server" />
  <asp:Label ID="lblYesNoDescription" runat="server" />
  <asp:Button ID="btnYesNoOk" runat="server" OnClick="btnYesNoOk_Click" />
  <asp:Button ID="btnYesNoCancel" runat="server" />
  <telerik:RadWindow ID="RadDepartments" runat="server" />
  <asp:Label ID="lblDepartmentHelplineHeadline" runat="server" />
  <asp:Label ID="lblDepartmentHelpline" runat="server" />
  <telerik:RadListBox ID="RadChkListDepartments" runat="server" />
  <asp:Button ID="btnSaveActiveDepartments" runat="server" OnClick="btnSaveActiveDepartments_Click" />
  <asp:Button ID="btnDepartmentCancel" runat="server" />
  <telerik:RadWindow ID="SelectEvents" runat="server" />
  <asp:Label ID="lblSelectEventsHeadline" runat="server" />
  <asp:Label ID="lblSelectEventHelpline" runat="server" />
  <telerik:RadListBox ID="lbEvents" runat="server" CheckBoxes="true">
    <HeaderTemplate><asp:Label ID="lblEventDescription" runat="server" /> <asp:Label ID="lblEventIncident" runat="server" /> <asp:Label ID="lblEventMailTemplate" runat="server" /> <asp:Label ID="lblEventRecievers" runat="server" /></HeaderTemplate>
    <ItemTemplate>&nbsp;<telerik:RadDropDownList runat="server" /></ItemTemplate>
  </telerik:RadListBox>
  <asp:Button ID="btnSaveSelectedEvents" runat="server" OnClick="btnSaveSelectedEvents_Click" />
  <asp:Button ID="btnCancelSelectEvents" runat="server" />
  <telerik:RadWindow ID="RadSetup" runat="server" />
  <asp:Label ID="lblSelectColumnHeadline" runat="server" />
  <asp:Label ID="lblSelectColumnHelpline" runat="server" />
  <asp:Label ID="lblSetupDescription" runat="server" />
  <asp:TextBox ID="txtDescription" runat="server" />
  <asp:Label ID="lblSetupDepartmentIDField" runat="server" />
  <asp:DropDownList ID="ddlIDColumns" runat="server" />
  <asp:Label ID="lblSetupDepartmentDescriptionField" runat="server" />
  <asp:DropDownList ID="ddlDescriptionColumns" runat="server" />
  <asp:Label ID="lblSetupDepartmentAdminSystem" runat="server" />
  <asp:DropDownList ID="ddlAdminSystem" runat="server" />
  <asp:Button ID="btnSaveSelectedColumn" runat="server" OnClick="btnSaveSelectedColumn_Click" />
  <asp:Button ID="btnCancelSelectedColumn" runat="server" />
  <telerik:RadWindow ID="AssignEventSetting" runat="server" />
  <asp:Label ID="lblAssignEventSettingHeadline" runat="server" />
  <asp:Label ID="lblAssignEventSettingHelpline" runat="server" />
  <asp:Label ID="lblEventSetting" runat="server" />
  <telerik:RadDropDownList ID="ddlEventSettings" runat="server" />
  <asp:Label ID="lblKeywordSettings" runat="server" />
  <telerik:RadDropDownList ID="ddlKeywordsSettings" runat="server" />
  <asp:Button ID="btnSaveAssignedEventSetting" runat="server" OnClick="btnSaveAssignedEventSetting_Click" />
  <asp:Button ID="btnCancelAssign" runat="server" />
  <asp:TextBox ID="txtSettingsID" runat="server" />
  <telerik:RadWindow ID="RadAssignToDepartment" runat="server" />
  <asp:Label ID="lblAssignSettingHeadline" runat="server" />
  <asp:Label ID="lblAssignSettingHelpline" runat="server" />
  <asp:Label ID="lblAssignEventSettingsToDepartment" runat="server" />
  <telerik:RadDropDownList ID="ddlEventSettingsDepartments" runat="server" />
  <asp:Label ID="lblAssignMailTemplateDepartment" runat="server" />
  <telerik:RadDropDownList ID="ddlMailTemplateDepartments" runat="server" />
  <asp:Label ID="lblAssignRecipient" runat="server" />
  <telerik:RadDropDownList ID="ddlRecipientsDepartments" runat="server" />
  <asp:Button ID="btnSaveAssignedDepartments" runat="server" OnClick="btnSaveAssignedDepartments_Click" />
  <asp:Button ID="btnAssignedDepartmentsCancel" runat="server" />
  <asp:TextBox ID="txtDepartmentID" runat="server" />
  <telerik:RadWindow ID="radRecipients" runat="server" />
  <asp:Label ID="lblRecipientsHeadline" runat="server" />
  <asp:Label ID="lblRecipientsHelpline" runat="server" />
  <telerik:RadDropDownList ID="ddlRecipients" runat="server" />
  <asp:Button ID="btnCreateRecipient" runat="server" OnClick="btnCreateRecipient_Click" />
  <asp:Button ID="btnEditRecipient" runat="server" OnClick="btnEditRecipient_Click" />
  <asp:Button ID="btnDeleteRecipient" runat="server" OnClick="btnDeleteRecipient_Click" />
  <asp:Button ID="btnCloseRecipient" runat="server" />
  <telerik:RadWindow ID="RadCreateRecipients" runat="server" />
  <asp:Label ID="lblCreateRecipientsHeadline" runat="server" />
  <asp:Label ID="lblCreateRecipientsHelpline" runat="server" />
  <asp:Label ID="lblCreateRecipientDescription" runat="server" />
  <asp:TextBox ID="txtRecipientDescription" runat="server" />
  <asp:Label ID="lblCreateRecipientEmail" runat="server" />
  <asp:TextBox ID="txtRecipientsEmail" runat="server" />
  <asp:Button ID="btnRecipientsSave" runat="server" OnClick="btnRecipientsSave_Click" />
  <asp:Button ID="btnRecipientsCancel" runat="server" />
  <asp:TextBox ID="txtRecipientsID" runat="server" />
  <telerik:RadWindow ID="RadEvent" runat="server" />
  <asp:Label ID="lblEventHeadline" runat="server" />
  <asp:Label ID="lblEventHelpline" runat="server" />
  <asp:Label ID="lblEventDescription2" runat="server" />
  <asp:TextBox ID="txtEventDescription" runat="server" />
  <asp:Label ID="lblEventEmailTemplate" runat="server" />
  <telerik:RadDropDownList ID="ddlEventMailTemplates" runat="server" />
  <asp:Label ID="lblEventDays" runat="server" />
  <telerik:RadDropDownList ID="ddlEventDays" runat="server" />
  <asp:Button ID="btnEventSave" runat="server" OnClick="btnEventSave_Click" />
  <asp:Button ID="btnCancelEvent" runat="server" />
  <asp:TextBox ID="txtEventID" runat="server" />
  <telerik:RadWindow ID="RadCreateEventSetting" runat="server" />
  <asp:Label ID="lblCreateEventSettingHeader" runat="server" />
  <asp:Label ID="lblCreateEventSettingHelpline" runat="server" />
  <asp:Label ID="lblCreateEventSettingDescription" runat="server" />
  <asp:TextBox ID="txtEventSettingDescription" runat="server" />
  <asp:Label ID="lblCreateEventSettingEmailTemplate" runat="server" />
  <telerik:RadDropDownList ID="ddlEventSettingMails" runat="server" />
  <asp:Label ID="lblCreateEventSettingRecievers" runat="server" />
  <telerik:RadDropDownList ID="ddlEventSettingRecipients" runat="server" />
  <asp:Button ID="btnSaveEventSetting" runat="server" OnClick="btnSaveEventSetting_Click" />
  <asp:Button ID="btnCancelEventSetting" runat="server" />
  <asp:TextBox ID="txtEventSettingID" runat="server" />
  <telerik:RadWindow ID="RadInfoWindow" runat="server" />
  <asp:Label ID="lblInfoHeader" runat="server" />
  <asp:Label ID="lblInfoText" runat="server" />
  <asp:Button ID="btnOK" runat="server" />
  <telerik:RadWindow ID="RadTimeSettingsWindow" runat="server" />
  <asp:Label ID="lblTimeSettingsHeadline" runat="server" />
  <asp:Label ID="lblTimeSettingsHelpline" runat="server" />
  <asp:Label ID="lblTimeSettingsStartTime" runat="server" />
  <telerik:RadTimePicker ID="RadStartTimePicker" runat="server" />
  <asp:Label ID="lblTimeSettingsEndTime" runat="server" />
  <telerik:RadTimePicker ID="RadEndTimePicker" runat="server" />
  <asp:Button ID="btnSaveTimeSettings" runat="server" OnClick="btnSaveTimeSettings_Click" />
  <asp:Button ID="btnCloseTimeSettings" runat="server" />
  <telerik:RadWindow ID="RadSMSKeywords" runat="server" />
  <asp:Label ID="lblSMSKeywordsHeadline" runat="server" />
  <asp:Label ID="lblSMSKeywordshelpline" runat="server" />
  <asp:Label ID="lblSMSKeywordsDescription" runat="server" />
  <asp:TextBox ID="txtKeywordsDescription" runat="server" />
  <asp:Label ID="lblSMSKeywordsChooseLanguage" runat="server" />
  <telerik:RadDropDownList ID="ddlLanguage" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlLanguage_SelectedIndexChanged" />
  <asp:Label ID="lblSickKeyword" runat="server" />
  <asp:TextBox ID="txtSickKeyword" runat="server" />
  <asp:Label ID="lblHealthyKeyword" runat="server" />
  <asp:TextBox ID="txtHealthyKeyword" runat="server" />
  <asp:Label ID="lblSickWithChild" runat="server" />
  <asp:TextBox ID="txtSickWithChildKeyword" runat="server" />
  <asp:TextBox ID="txtKeywordID" runat="server" />
  <asp:Button ID="btnSaveSMSKeywords" runat="server" OnClick="btnSaveSMSKeywords_Click" />
  <asp:Button ID="btnSMSKeywordCancel" runat="server" OnClick="btnSMSKeywordCancel_Click" />
  <telerik:RadWindow ID="KeywordsSettings" runat="server" />
  <asp:Label ID="lblKeywordsHeadline" runat="server" />
  <asp:Label ID="lblKeywordsHelpline" runat="server" />
  <telerik:RadDropDownList ID="ddlKeywords" runat="server" />
  <asp:Button ID="btnAddKeywords" runat="server" OnClick="btnAddKeywords_Click" />
  <asp:Button ID="btnEditKeywords" runat="server" OnClick="btnEditKeywords_Click" />
  <asp:Button ID="btnDeleteKeywords" runat="server" OnClick="btnDeleteKeywords_Click" />
  <asp:Button ID="btnCloseKeywords" runat="server" />
  <telerik:RadWindow ID="RadMailReminder" runat="server" />
  <asp:Label ID="lblReminderMailHeadline" runat="server" />
  <asp:Label ID="lblReminderMail" runat="server" />
  <telerik:RadDropDownList ID="ddlMailReminderTemplates" runat="server" />
  <asp:Button ID="btnSaveMailReminder" runat="server" OnClick="btnSaveMailReminder_Click" />
  <asp:Button ID="btnCancelMailReminder" runat="server" />
  <telerik:RadWindow ID="RadWatchSickPeriods" runat="server" />
  <asp:Label ID="lblWatchSickHeader" runat="server" />
  <asp:Label ID="lblWatchSickHelptext" runat="server" />
  <asp:Label ID="lblWatchChooseEmailTemplate" runat="server" />
  <telerik:RadDropDownList ID="ddlWatchMailTemplate" runat="server" />
  <asp:Label ID="lblWatchChooseInterval" runat="server" />
  <telerik:RadDropDownList ID="ddlWatchInterval" runat="server" />
  <asp:Label ID="lblWatchSickPeriodsCount" runat="server" />
  <telerik:RadDropDownList ID="ddlWatchSickPeriods" runat="server" />
  <asp:Label ID="lblWatchReciever" runat="server" />
  <telerik:RadDropDownList ID="ddlWatchRecipient" runat="server" />
  <asp:Label ID="lblWatchSickWithChildCount" runat="server" />
  <asp:CheckBox ID="chkWatchCountSick" runat="server" />
  <asp:Button ID="btnSaveWatch" runat="server" OnClick="btnSaveWatch_Click" />
  <asp:Button ID="btnCancelWatch" runat="server" />
  <telerik:RadWindow ID="ErrorWindow" runat="server" />
  <asp:UpdatePanel ID="ErrorUpdatePanel" runat="server" UpdateMode="Conditional"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
  <asp:Panel ID="ErrorPanel" runat="server" />
  <asp:Label ID="lblErrorHeadline" runat="server" />
  <asp:Label ID="lblErrorDescription" runat="server" />
  <asp:ImageButton ID="ibtnShowFullErrorDescription" runat="server" OnClick="ibtnShowFullErrorDescription_Click" />
  <asp:Label ID="lblFullErrorDescription" runat="server" />
  <asp:Button ID="btnErrorOK" runat="server" OnClick="btnErrorOK_Click" />
</asp:Content>
