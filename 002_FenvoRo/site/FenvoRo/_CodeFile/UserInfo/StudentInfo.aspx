<%@ Page Language="C#" AutoEventWireup="false" Async="true" Inherits="FenvoRo.StudentInfo" %>
<%@ Register TagPrefix="telerik" Namespace="Telerik.Web.UI" Assembly="Telerik.Web.UI" %>
<%@ Register TagPrefix="ajaxToolkit" Namespace="AjaxControlToolkit" Assembly="AjaxControlToolkit" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>My info</title></head>
<body>
<telerik:RadCodeBlock ID="RadCodeBlock1" runat="server" />
<form id="form1" runat="server">
<asp:ScriptManager ID="ToolkitScriptManager1" runat="server" />
<telerik:RadAjaxManager ID="RadAjaxManager1" runat="server" />
<asp:ImageButton ID="CloseButton" runat="server" OnClick="CloseButton_Click" />
<h1><asp:Label ID="StudentInfoHeaderLbl" runat="server" /></h1>
<ajaxToolkit:Accordion ID="InfoHolder" runat="server">
<Panes>
<ajaxToolkit:AccordionPane ID="UserInfoPane" runat="server">
<Header><asp:Label ID="UserInfoHeaderLbl" runat="server" /></Header>
<Content>
<asp:CheckBox ID="useraccept" runat="server" Style="display:none" />
<img id="pictureHolder" runat="server" alt="" />
<div id="UploadImage" runat="server" visible="false">
<telerik:RadAsyncUpload ID="radUploadForm" runat="server" OnFileUploaded="radUploadForm_FileUploaded" />
<asp:FileUpload ID="FileUpload1" runat="server" />
<asp:RegularExpressionValidator ID="rexp" runat="server" ControlToValidate="FileUpload1" ValidationExpression="(?i).*\.(jpg|jpeg)$" />
<asp:Button ID="btnSelectImage" runat="server" OnClientClick="return false;" />
<asp:Button ID="uploadImageNew" runat="server" Text="Upload" OnClick="uploadImageNew_Click" />
</div>
<div id="TakePictureDiv" runat="server" visible="false"><asp:Button ID="btnTakePhoto" runat="server" OnClick="btnTakePhoto_Click" /></div>
<table>
<tr><td><asp:Label ID="lblNameHeader" runat="server" /></td><td><asp:Label ID="lblName" runat="server" /></td></tr>
<tr><td><asp:Label ID="lblAdressHeader" runat="server" /></td><td><asp:Label ID="lblUserAdress" runat="server" /></td></tr>
<tr><td><asp:Label ID="lblPrivateMobileNumberHeader" runat="server" /></td><td><asp:TextBox ID="txtPrivateMobileNumber" runat="server" Visible="false" /><asp:Label ID="lblPrivateMobileNumber" runat="server" /><asp:CheckBox ID="chkPrivateMobileNumber" runat="server" Visible="false" /></td></tr>
<tr><td><asp:Label ID="lblPrivateMailHeader" runat="server" /></td><td><asp:TextBox ID="txtPrivateMail" runat="server" Visible="false" /><asp:Label ID="lblPrivateMail" runat="server" /><img id="RedirectSpacer" runat="server" visible="false" alt="" /><asp:Label ID="lblRedirectEmail" runat="server" Visible="false" /></td></tr>
<tr id="PhoneNumberRow" runat="server"><td><asp:Label ID="lblPhoneNumberHeader" runat="server" /></td><td><asp:TextBox ID="txtPhoneNumber" runat="server" Visible="false" /><asp:Label ID="lblPhoneNumber" runat="server" /><asp:CheckBox ID="chkPhoneNumber" runat="server" Visible="false" /></td></tr>
<tr id="WorkMobilePhoneRow" runat="server"><td><asp:Label ID="lblWorkMobilePhoneHeader" runat="server" /></td><td><asp:TextBox ID="txtWorkMobilePhone" runat="server" Visible="false" /><asp:Label ID="lblWorkMobilePhone" runat="server" /><asp:CheckBox ID="chkWorkMobilePhone" runat="server" Visible="false" /></td></tr>
<tr id="WorkPhoneNumberRow" runat="server"><td><asp:Label ID="lblWorkPhoneNumberHeader" runat="server" /></td><td><asp:TextBox ID="txtWorkPhoneNumber" runat="server" Visible="false" /><asp:Label ID="lblWorkPhoneNumber" runat="server" /><asp:CheckBox ID="chkWorkPhoneNumber" runat="server" Visible="false" /></td></tr>
<tr id="TeacherUNIRow" runat="server"><td><asp:Label ID="lblTeacherUNILoginHeader" runat="server" /></td><td><asp:Label ID="lblTeacherUNILogin" runat="server" /></td></tr>
<tr id="StudentPicturePrivacy" runat="server" visible="false"><td><asp:Label ID="lblStudentPicturePrivacyHeader" runat="server" /></td><td><asp:DropDownList ID="ddlStudentPicturePrivacy" runat="server" Visible="false" /><asp:Label ID="lblStudentPicturePrivacy" runat="server" /></td></tr>
<tr><td colspan="2"><asp:Label ID="lblDontAllowSmsSet" runat="server" Visible="false" /><asp:CheckBox ID="chkDontAllowSms" runat="server" Visible="false" /></td></tr>
<tr id="trEmployeeNote" runat="server"><td><asp:Label ID="lblEmployeeNoteHeader" runat="server" /></td><td><asp:Label ID="lblEmployeeNote" runat="server" /><asp:LinkButton ID="btnCreateEmployeeNote" runat="server" Text="..." OnClick="btnCreateEmployeeNote_Click" /></td></tr>
<tr id="MailForwardRow" runat="server"><td colspan="2"><asp:CheckBox ID="chkForwardEmail" runat="server" /></td></tr>
<tr><td><asp:Label ID="lblPreMainContactPhone" runat="server" /></td><td><asp:Label ID="lblMainContactPhone" runat="server" /></td></tr>
</table>
<asp:Button ID="EditUserInfoButton" runat="server" OnClick="EditUserInfoButton_Click" />
<asp:Button ID="CancelEditUserInfoButton" runat="server" OnClick="CancelEditUserInfoButton_Click" />
</Content>
</ajaxToolkit:AccordionPane>
<ajaxToolkit:AccordionPane ID="ActivitiesInfo" runat="server">
<Header><asp:Label ID="EduInfoHeaderLbl" runat="server" /></Header>
<Content>
<asp:Table ID="EduInfoTable" runat="server">
<asp:TableHeaderRow ID="EduInfoHeaderRow" runat="server">
<asp:TableHeaderCell><asp:Label ID="ActivityTableHeaderLbl" runat="server" /></asp:TableHeaderCell>
<asp:TableHeaderCell><asp:Label ID="DescTableHeaderLbl" runat="server" /></asp:TableHeaderCell>
<asp:TableHeaderCell><asp:Label ID="StartDateTableHeaderLbl" runat="server" /></asp:TableHeaderCell>
<asp:TableHeaderCell><asp:Label ID="EndDateTableHeaderLbl" runat="server" /></asp:TableHeaderCell>
</asp:TableHeaderRow>
</asp:Table>
</Content>
</ajaxToolkit:AccordionPane>
<ajaxToolkit:AccordionPane ID="ParkingPanel" runat="server">
<Header><asp:Label ID="lblParkingHeader" runat="server" /></Header>
<Content>
<asp:Table ID="ParkingTable" runat="server">
<asp:TableHeaderRow ID="ParkingTableHeader" runat="server">
<asp:TableHeaderCell><asp:Label ID="lblParkingTableRegNo" runat="server" /></asp:TableHeaderCell>
<asp:TableHeaderCell><asp:Label ID="lblParkingTableWhenCreated" runat="server" /></asp:TableHeaderCell>
<asp:TableHeaderCell><asp:Label ID="lblParkingTableWhenUpdated" runat="server" /></asp:TableHeaderCell>
<asp:TableHeaderCell><asp:Label ID="lblParkingSystem" runat="server" /></asp:TableHeaderCell>
<asp:TableHeaderCell><asp:Label ID="lblParkingTableDeletionLink" runat="server" /></asp:TableHeaderCell>
</asp:TableHeaderRow>
</asp:Table>
<a id="createNewParkingLink" runat="server" href="StudentInfo.aspx?CreateParking=true"><asp:Label ID="lblCreateNewParkingLabel" runat="server" /></a>
</Content>
</ajaxToolkit:AccordionPane>
<ajaxToolkit:AccordionPane ID="ContactTeacherPanel" runat="server">
<Header><asp:Label ID="lblContactTeacherHeader" runat="server" /></Header>
<Content>
<asp:Table ID="ContactTeacherTable" runat="server">
<asp:TableHeaderRow ID="ContactTeacherTableHeader" runat="server">
<asp:TableHeaderCell><asp:Label ID="lblContactTeacherFirstName" runat="server" /></asp:TableHeaderCell>
<asp:TableHeaderCell><asp:Label ID="lblContactTeacherLastName" runat="server" /></asp:TableHeaderCell>
</asp:TableHeaderRow>
</asp:Table>
</Content>
</ajaxToolkit:AccordionPane>
</Panes>
</ajaxToolkit:Accordion>
<asp:Button ID="OKButton" runat="server" OnClick="OKButton_Click" />

<telerik:RadWindow ID="RadTakePhoto" runat="server">
<ContentTemplate>
<asp:UpdatePanel ID="photoUpdatePanel" runat="server"><ContentTemplate>
<asp:Panel ID="photoPanel" runat="server">
<asp:HiddenField ID="aspPhoto" runat="server" /><asp:HiddenField ID="video_height" runat="server" /><asp:HiddenField ID="video_width" runat="server" /><asp:HiddenField ID="selected_video_width" runat="server" />
<span id="camNotFound" runat="server"></span>
<span id="startbuttonText" runat="server"></span> <span id="clearPhotoText" runat="server"></span> <span id="showOverlayText" runat="server"></span>
<asp:CheckBox ID="CropImageCheckbox" runat="server" />
<asp:Button ID="btnUsePhoto" runat="server" OnClick="btnUsePhoto_Click" />
<span id="closeCameraWindowText" runat="server"></span>
</asp:Panel>
</ContentTemplate></asp:UpdatePanel>
</ContentTemplate>
</telerik:RadWindow>
<telerik:RadNotification ID="RadNotification1" runat="server" />

<asp:Button ID="BadNumberButton" runat="server" Style="display:none" />
<asp:Panel ID="BadNumberPopup" runat="server"><asp:Label ID="BadNumberHeaderLbl" runat="server" /><asp:Label ID="BadNumberTextLbl" runat="server" /><asp:Button ID="BadNumberConfirm_Close" runat="server" /></asp:Panel>
<ajaxToolkit:ModalPopupExtender ID="BadNumberDialog" runat="server" TargetControlID="BadNumberButton" PopupControlID="BadNumberPopup" CancelControlID="BadNumberConfirm_Close" />

<asp:Button ID="btnShowError" runat="server" Style="display:none" />
<asp:Panel ID="showErrorPanel" runat="server"><asp:Label ID="lblErrorHeadline" runat="server" /><asp:Label ID="lblErrorDescription" runat="server" /><asp:Button ID="btnErrorOK" runat="server" Text="OK" /></asp:Panel>
<ajaxToolkit:ModalPopupExtender ID="ShowError" runat="server" TargetControlID="btnShowError" PopupControlID="showErrorPanel" CancelControlID="btnErrorOK" />

<asp:Button ID="WarningButton" runat="server" Style="display:none" />
<asp:Panel ID="WarningPopup" runat="server"><asp:Label ID="WarningHeaderLbl" runat="server" /><asp:Label ID="WarningTextLbl" runat="server" /><asp:Button ID="OKWarning" runat="server" OnClick="OKWarning_Click" /><asp:Button ID="CancelWarning" runat="server" /></asp:Panel>
<ajaxToolkit:ModalPopupExtender ID="WarningDialog" runat="server" TargetControlID="WarningButton" PopupControlID="WarningPopup" CancelControlID="CancelWarning" />

<asp:Button ID="ConfirmBoxButton" runat="server" Style="display:none" />
<asp:Panel ID="ConfirmWindow" runat="server"><asp:Label ID="lblConfirmHeader" runat="server" /><asp:Label ID="lblConfirmMessage" runat="server" /><asp:Button ID="btnConfirmAccept" runat="server" Text="OK" OnClick="btnConfirmAccept_Click" /><asp:Button ID="btnCancel" runat="server" Text="Cancel" /></asp:Panel>
<ajaxToolkit:ModalPopupExtender ID="ConfirmDialog" runat="server" TargetControlID="ConfirmBoxButton" PopupControlID="ConfirmWindow" CancelControlID="btnCancel" />

<asp:Button ID="EditRegNoButton" runat="server" Style="display:none" />
<asp:Panel ID="EditRegNoPanel" runat="server"><asp:Label ID="LblLicensePlate" runat="server" /><asp:TextBox ID="txtRegNo" runat="server" /><asp:Label ID="lblSelectSystem" runat="server" /><asp:DropDownList ID="ddlSystem" runat="server" /><asp:HiddenField ID="hfID" runat="server" /><asp:HiddenField ID="hfSystem" runat="server" /><img id="imgLoadingParking" runat="server" alt="" style="display:none" /><asp:Button ID="btnSaveRegNo" runat="server" Text="OK" OnClick="btnSaveRegNo_Click" /><asp:Button ID="btnRegNoCancel" runat="server" Text="Cancel" OnClick="btnRegNoCancel_Click" /></asp:Panel>
<ajaxToolkit:ModalPopupExtender ID="RegNoDialog" runat="server" TargetControlID="EditRegNoButton" PopupControlID="EditRegNoPanel" />

<asp:Button ID="EditNote" runat="server" Style="display:none" />
<asp:Panel ID="EmployeeNote" runat="server"><asp:Label ID="lblEmployeeNoteHeadline" runat="server" /><asp:TextBox ID="txtEmployeeNote" runat="server" TextMode="MultiLine" /><asp:Button ID="btnSaveEmployeeNote" runat="server" Text="OK" OnClick="btnSaveEmployeeNote_Click" /><asp:Button ID="btnEmployeeNoteCancel" runat="server" Text="Cancel" /></asp:Panel>
<ajaxToolkit:ModalPopupExtender ID="EmployeeNoteDialog" runat="server" TargetControlID="EditNote" PopupControlID="EmployeeNote" CancelControlID="btnEmployeeNoteCancel" />

<telerik:RadNotification ID="RadNotification" runat="server" />
<telerik:RadCodeBlock ID="rcbScripts" runat="server" />
</form>
</body>
</html>
