<%@ Page Language="C#" Async="true" AutoEventWireup="false" Inherits="FenvoRo.GuestUser" %>
<%@ Register TagPrefix="ajaxToolkit" Namespace="AjaxControlToolkit" Assembly="AjaxControlToolkit" %>
<%@ Register TagPrefix="telerik" Namespace="Telerik.Web.UI" Assembly="Telerik.Web.UI" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>UMS</title></head>
<body>
<div id="MainContent" runat="server">
<form id="Form1" runat="server">
  <telerik:RadCodeBlock ID="rcbCssHandler" runat="server" />
  <telerik:RadCodeBlock ID="rcbScripts" runat="server" />
  <asp:ScriptManager ID="ToolkitScriptManager1" runat="server" />
  <asp:ImageButton ID="CloseButton" runat="server" OnClick="CloseThisWindow" />
  <asp:Label ID="HeaderLbl" runat="server" />
  <asp:TextBox ID="MergeLetterID" runat="server" style="display:none" />
  <asp:Label ID="MaxDaysLabel" runat="server" style="display:none" />
  <asp:Label ID="DayTextLbl" runat="server" />
  <asp:Label ID="UserNameLabel" runat="server" style="display:none" />
  <asp:Label ID="UserPasswordLabel" runat="server" style="display:none" />
  <asp:Label ID="HelpLbl" runat="server" />
  <table>
    <tr><td><asp:Label ID="SelectTemplateLbl" runat="server" /></td>
      <td><asp:DropDownList ID="TemplatesDropDownList" runat="server" AutoPostBack="true" OnSelectedIndexChanged="TemplatesDropDownList_SelectedIndexChanged" /></td></tr>
    <tr id="ImportCSVRow" runat="server"><td><asp:Label ID="SelectCSVLbl" runat="server" /></td>
      <td><asp:TextBox ID="CSVFilenameTextBox" runat="server" ReadOnly="true" /> <asp:Button ID="btnSelectFile" runat="server" OnClick="btnSelectFile_Click" /></td></tr>
    <tr><td><asp:Label ID="NameLbl" runat="server" /></td>
      <td><asp:TextBox ID="FirstNameTextBox" runat="server" /> <asp:TextBox ID="LastNameTextBox" runat="server" /></td></tr>
    <tr><td><asp:Label ID="lblCompanyName" runat="server" /></td><td><asp:TextBox ID="CompanyTextBox" runat="server" /></td></tr>
    <tr><td><asp:Label ID="lblMobileNumber" runat="server" /></td><td><asp:TextBox ID="lblMobileNumberTextBox" runat="server" /></td></tr>
    <tr><td><asp:Label ID="lblEmail" runat="server" Text="Mail" /></td><td><asp:TextBox ID="txtEmail" runat="server" Text="Mail" /></td></tr>
    <tr><td><asp:Label ID="DateRange" runat="server" /></td>
      <td><asp:TextBox ID="StartDate" runat="server" /> <asp:Image ID="StartDateImageButton" runat="server" />
        <asp:TextBox ID="EndDate" runat="server" /> <asp:Image ID="EndDateImageButton" runat="server" /></td></tr>
    <tr><td><asp:Label ID="lblComment" runat="server" /></td><td><asp:TextBox ID="CommentTextBox" runat="server" TextMode="MultiLine" /></td></tr>
    <tr id="ResendSMSRow" runat="server"><td><asp:CheckBox ID="ReSendSMSChkbox" runat="server" /></td><td><asp:Label ID="ResendSMSLbl" runat="server" /></td></tr>
  </table>
  <asp:GridView ID="ResultGridView" runat="server" />
  <asp:Button ID="CreateButton" runat="server" OnClick="CreateButton_Click" />
  <asp:Button ID="ModifyButton" runat="server" Visible="false" OnClick="ModifyButton_Click" />
  <asp:Button ID="ChangeConfirmOK" runat="server" style="display:none" />
  <asp:Panel ID="ChangeConfirmPopup" runat="server">
    <asp:Label ID="ConfirmHeaderText" runat="server" />
    <asp:Label ID="ConfirmText" runat="server" />
    <asp:Button ID="ChangeConfirm_Print" runat="server" Text="Print" Visible="false" OnClick="ChangeConfirm_Print_Click" />
    <asp:Button ID="ChangeConfirm_SendSMS" runat="server" Text="SMS" Visible="false" OnClick="ChangeConfirm_SendSMS_Click" />
    <asp:Button ID="ChangeConfirm_Close" runat="server" Text="OK" OnClick="ChangeConfirm_Close_Click" />
  </asp:Panel>
  <ajaxToolkit:ModalPopupExtender ID="ChangeConfirmDialog" runat="server" TargetControlID="ChangeConfirmOK" PopupControlID="ChangeConfirmPopup" />
  <asp:Button ID="ShowWaitPopup" runat="server" style="display:none" />
  <asp:Panel ID="WaitPopup" runat="server"><asp:Label ID="WaitTextLbl" runat="server" /></asp:Panel>
  <ajaxToolkit:ModalPopupExtender ID="WaitPopupDialog" runat="server" TargetControlID="ShowWaitPopup" PopupControlID="WaitPopup" />
  <telerik:RadWindow ID="radUploadCSVWindow" runat="server">
    <ContentTemplate>
      <asp:Label ID="CSVFileHelper" runat="server" />
      <asp:Label ID="lstCSVGuestUsers_FileHelp" runat="server" />
      <telerik:RadAsyncUpload ID="radUploadCSV" runat="server" />
      <asp:Button ID="ReadGuestCSV" runat="server" Text="OK" OnClick="ReadGuestCSV_Click" />
    </ContentTemplate>
  </telerik:RadWindow>
  <asp:Button ID="SendSMSButton_Action" runat="server" style="display:none" OnClick="ChangeConfirm_SendSMS_Click" />
  <asp:Button ID="PrintButton_Action" runat="server" style="display:none" OnClick="ChangeConfirm_Print_Click" />
</form>
</div>
</body>
</html>
