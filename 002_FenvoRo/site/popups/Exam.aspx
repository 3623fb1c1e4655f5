<%@ Page Language="C#" AutoEventWireup="false" Async="true" Inherits="FenvoRo.ExamPopup" %>
<%@ Register TagPrefix="ajaxToolkit" Namespace="AjaxControlToolkit" Assembly="AjaxControlToolkit" %>
<%@ Register TagPrefix="telerik" Namespace="Telerik.Web.UI" Assembly="Telerik.Web.UI" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>UMS</title><telerik:RadCodeBlock ID="rcbCssHandler" runat="server"></telerik:RadCodeBlock></head>
<body>
  <form id="form1" runat="server">
    <asp:ScriptManager ID="ToolkitScriptManager1" runat="server" />
    <div id="popupMainContent" runat="server">
      <asp:ImageButton ID="CloseButton" runat="server" OnClick="CloseButton_Click" AlternateText="X" />
      <h2><asp:Label ID="HeaderLbl" runat="server" /></h2> <asp:Label ID="HelpLbl" runat="server" />
      <asp:Label ID="lblAccessGroup" runat="server" /> <asp:DropDownList ID="ddlAccessGroup" runat="server" />
      <asp:Label ID="NameLbl" runat="server" /> <asp:TextBox ID="ExamNameTxtBox" runat="server" />
      <table id="AutoExamCountRow" runat="server"><tr><td><asp:Label ID="ActivityLbl" runat="server" /> <asp:Label ID="ActivityNameLbl" runat="server" />
        <asp:Label ID="NumberParticiantHeaderLbl" runat="server" /> <asp:Label ID="NumberParticiant" runat="server" /></td></tr></table>
      <asp:Label ID="ExamTypeLbl" runat="server" /> <asp:DropDownList ID="ExamType" runat="server" />
      <asp:Label ID="ManuelCountHeaderLbl" runat="server" /> <asp:Label ID="ManuelMemberCountLbl" runat="server" />
      <table id="ManuelExamInputDate" runat="server"><tr><td>
        <asp:Label ID="DateLbl" runat="server" /> <asp:TextBox ID="ExamDate" runat="server" /> <asp:Image ID="CalenderPickerImage" runat="server" />
        <asp:Label ID="TimeLbl" runat="server" /> <asp:TextBox ID="ExamStarttime" runat="server" /> <asp:Label ID="toTimeLbl" runat="server" /> <asp:TextBox ID="ExamEndtime" runat="server" />
        <ajaxToolkit:MaskedEditExtender ID="MaskedEditExtenderStartTime" runat="server" TargetControlID="ExamStarttime" Mask="99:99" />
        <ajaxToolkit:MaskedEditExtender ID="MaskedEditExtenderEndTime" runat="server" TargetControlID="ExamEndtime" Mask="99:99" />
      </td></tr></table>
      <table id="extendTable" runat="server"><tr><td><asp:Button ID="btnExtendExam" runat="server" Visible="false" OnClick="btnExtendExam_Click" /></td></tr></table>
      <table id="AutoExamDate" runat="server"><tr><td><asp:Label ID="AutoDateLbl" runat="server" /> <asp:Label ID="AutoExamDatetimes" runat="server" />
        <asp:Label ID="AutoRoomLbl" runat="server" /> <asp:Label ID="AutoExamRooms" runat="server" /></td></tr></table>
      <table id="ManuelExamInputRoom" runat="server"><tr><td><asp:Label ID="RoomLbl" runat="server" /> <asp:TextBox ID="ExamRoomTxt" runat="server" /></td></tr></table>
      <asp:Label ID="lblFilesHeader" runat="server" /> <asp:Label ID="lblFilesInfo" runat="server" />
      <asp:Label ID="RuleLbl" runat="server" /> <asp:DropDownList ID="RulesDropdown" runat="server" />
      <div id="BlockInternetSection" runat="server"><asp:Label ID="BlockLbl" runat="server" /> <asp:DropDownList ID="BlockInternetDropdown" runat="server" /></div>
      <asp:Label ID="DriveLbl" runat="server" /> <asp:DropDownList ID="DriveDropdown" runat="server" />
      <asp:Label ID="HomeDriveLbl" runat="server" /> <asp:DropDownList ID="HomeDriveDropdown" runat="server" />
      <asp:Label ID="Label1" runat="server" /> <asp:DropDownList ID="ddlPrinter" runat="server" />
      <asp:ImageButton ID="btnPrinterInfo" runat="server" OnClick="btnPrinterInfo_Click" AlternateText="?" />
      <asp:Label ID="ExamUsersLbl" runat="server" /> <asp:ListBox ID="ExamUsersListBox" runat="server" SelectionMode="Multiple" />
      <asp:CheckBox ID="chkDisabled" runat="server" />
      <asp:Button ID="RemoveButton" runat="server" OnClick="RemoveButton_Click" />
      <asp:Button ID="AddUserButton" runat="server" OnClick="AddUserButton_Click" />
      <asp:Button ID="AddActivityButton" runat="server" OnClick="AddActivityButton_Click" />
      <asp:Button ID="btnAddUploads" runat="server" OnClick="btnAddUploads_Click" />
      <asp:GridView ID="ResultGridView" runat="server" />
      <asp:Button ID="CreateButton" runat="server" OnClick="CreateButton_Click" />
      <asp:Button ID="ModifyButton" runat="server" OnClick="ModifyButton_Click" />
      <asp:Button ID="CancelButton" runat="server" OnClick="CancelButton_Click" />
      <asp:TextBox ID="ExamDateHidden" runat="server" style="display:none" />
      <asp:TextBox ID="ExamStarttimeHidden" runat="server" style="display:none" />
      <asp:TextBox ID="ExamEndtimeHidden" runat="server" style="display:none" />
      <asp:Button ID="btnDatesAndStuffChanged" runat="server" style="display:none" OnClick="btnDatesAndStuffChanged_Click" />
    </div>
    <telerik:RadNotification ID="RadMultiplyActivity" runat="server"><ContentTemplate>
      <asp:Label ID="lblCantBeMoved" runat="server" /> <asp:Label ID="lblCanBeMoved" runat="server" />
      <asp:Button ID="btnAllowActivity" runat="server" OnClick="btnAllowActivity_Click" />
      <asp:Button ID="btnMoveUserActivity" runat="server" OnClick="btnMoveUserActivity_Click" />
      <asp:Button ID="btnDontMoveUserActivity" runat="server" OnClick="btnDontMoveUserActivity_Click" />
    </ContentTemplate></telerik:RadNotification>
    <asp:Button ID="ShowUsersPopup" runat="server" style="display:none" />
    <asp:Panel ID="UsersPopup" runat="server">
      <asp:ImageButton ID="CancelAddUserButton" runat="server" OnClick="CancelAddUserButton_Click" AlternateText="X" />
      <iframe id="IframeHolder_UserPickerPage" runat="server" src="/UMS_FULL_DLL/FenvoRo2/ExamUsersPopup.aspx"></iframe>
      <asp:Button ID="CloseAddUserButton" runat="server" OnClick="CloseAddUserButton_Click" />
    </asp:Panel>
    <ajaxToolkit:ModalPopupExtender ID="UsersPopupDialog" runat="server" TargetControlID="ShowUsersPopup" PopupControlID="UsersPopup" />
    <asp:Button ID="ChangeConfirmOK" runat="server" style="display:none" />
    <asp:Panel ID="ChangeConfirmPopup" runat="server">
      <asp:Label ID="ConfirmHeaderText" runat="server" /> <asp:Label ID="ConfirmText" runat="server" />
      <asp:Button ID="ChangeConfirm_Close" runat="server" Text="OK" />
    </asp:Panel>
    <ajaxToolkit:ModalPopupExtender ID="ChangeConfirmDialog" runat="server" TargetControlID="ChangeConfirmOK" PopupControlID="ChangeConfirmPopup" />
    <asp:Button ID="ShowExamsUploadPopup" runat="server" style="display:none" />
    <asp:Panel ID="ExamsUpload" runat="server">
      <asp:ImageButton ID="CancelExamsUploadButton" runat="server" OnClick="CancelExamsUploadButton_Click" AlternateText="X" />
      <iframe id="IframeHolder_Upload" runat="server"></iframe>
      <asp:Button ID="btnSaveClose" runat="server" />
    </asp:Panel>
    <ajaxToolkit:ModalPopupExtender ID="ExamsUploadDialog" runat="server" TargetControlID="ShowExamsUploadPopup" PopupControlID="ExamsUpload" />
    <asp:Button ID="btnShowPrintersPopup" runat="server" style="display:none" />
    <asp:Panel ID="ShowPrinterPanel" runat="server"><asp:ImageButton ID="ImageButton1" runat="server" AlternateText="X" /> <asp:Label ID="lblShowPrinter" runat="server" /></asp:Panel>
    <ajaxToolkit:ModalPopupExtender ID="ShowPrinter" runat="server" TargetControlID="btnShowPrintersPopup" PopupControlID="ShowPrinterPanel" />
    <asp:CheckBox ID="CloseConfirm" runat="server" style="display:none" />
    <asp:Button ID="CloseWindow" runat="server" style="display:none" OnClick="CloseWindow_Click" />
  </form>
</body>
</html>
