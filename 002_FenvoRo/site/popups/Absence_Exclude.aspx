<%@ Page Language="C#" AutoEventWireup="false" Async="true" Inherits="FenvoRo.Absence_Exclude" %>
<%@ Register TagPrefix="telerik" Namespace="Telerik.Web.UI" Assembly="Telerik.Web.UI" %>
<%@ Register TagPrefix="ajaxToolkit" Namespace="AjaxControlToolkit" Assembly="AjaxControlToolkit" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server"><title>UMS</title>
  <telerik:RadCodeBlock ID="rcbCssHandler" runat="server" />
</head>
<body>
  <form id="form1" runat="server">
    <asp:ScriptManager ID="scm" runat="server" />
    <asp:ImageButton ID="CloseButton" runat="server" />
    <div id="ExcludeHeader" runat="server" visible="false"><asp:Label ID="ExcludeHeaderLbl" runat="server" /> <asp:Label ID="ExcludeHelpLbl" runat="server" /></div>
    <table>
      <tr id="CourseArea" runat="server"><td></td></tr>
      <tr id="courseSearch" runat="server" visible="false"><td><asp:Label ID="CourseSelectLbl" runat="server" /> <asp:DropDownList ID="SearchField" runat="server" /></td></tr>
      <tr id="DateArea" runat="server"><td><asp:Label ID="ExcludePeriodLbl" runat="server" />
        <telerik:RadDatePicker ID="StartDate" runat="server" /> <telerik:RadDatePicker ID="EndDate" runat="server" />
        <asp:CheckBox ID="FullPeriod" runat="server" /></td></tr>
    </table>
    <asp:Label ID="SettingsLbl" runat="server" /> <asp:CheckBox ID="chkExcludeFromAbsence" runat="server" />
    <asp:Label ID="HistoryLbl" runat="server" /> <asp:TextBox ID="HistoryText" runat="server" TextMode="MultiLine" ReadOnly="true" />
    <asp:GridView ID="ResultGridView" runat="server" />
    <asp:Button ID="MakeExceptionCancelButton" runat="server" OnClick="MakeExceptionCancelButton_Click" />
    <asp:Button ID="MakeExceptionButton" runat="server" OnClick="MakeExceptionButton_Click" />
    <asp:Button ID="ShowWaitPopup" runat="server" style="display:none" />
    <asp:Panel ID="WaitPopup" runat="server"><asp:Label ID="WaitTextLbl" runat="server" /></asp:Panel>
    <ajaxToolkit:ModalPopupExtender ID="WaitPopupDialog" runat="server" TargetControlID="ShowWaitPopup" PopupControlID="WaitPopup" />
    <asp:Button ID="ChangeConfirmOK" runat="server" style="display:none" />
    <asp:Panel ID="ChangeConfirmPopup" runat="server"><asp:Label ID="ConfirmHeaderText" runat="server" /> <asp:Label ID="ConfirmText" runat="server" />
      <asp:Button ID="ChangeConfirm_Close" runat="server" /></asp:Panel>
    <ajaxToolkit:ModalPopupExtender ID="ChangeConfirmDialog" runat="server" TargetControlID="ChangeConfirmOK" PopupControlID="ChangeConfirmPopup" />
    <asp:CheckBox ID="CloseConfirm" runat="server" />
    <telerik:RadCodeBlock ID="rcbScripts" runat="server" />
  </form>
</body>
</html>
