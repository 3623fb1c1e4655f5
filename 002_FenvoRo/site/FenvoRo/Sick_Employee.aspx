<%@ Page Language="C#" AutoEventWireup="false" Async="true" Inherits="FenvoRo.Sick_Employee" %>
<%@ Register TagPrefix="ajaxToolkit" Namespace="AjaxControlToolkit" Assembly="AjaxControlToolkit" %>
<%@ Register TagPrefix="telerik" Namespace="Telerik.Web.UI" Assembly="Telerik.Web.UI" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>UMS</title></head>
<body>
<form id="form1" runat="server">
  <telerik:RadCodeBlock ID="rcbCssHandler" runat="server" />
  <asp:ScriptManager ID="ToolkitScriptManager1" runat="server" />
  <asp:ImageButton ID="CloseButton" runat="server" OnClick="CloseButton_Click" />
  <h3><asp:Label ID="SickRegisterHeaderLbl" runat="server" /></h3>
  <asp:Label ID="SickHelpLbl" runat="server" />
  <asp:Label ID="ChildSickLbl" runat="server" /> <asp:CheckBox ID="ChildSickchk" runat="server" />
  <asp:Label ID="DateLbl" runat="server" />
  <telerik:RadAjaxPanel ID="RadAjaxPanel" runat="server">
    <telerik:RadDatePicker ID="RadDateStartDate" runat="server" /> <asp:Label ID="ToFromLabel" runat="server" /> <telerik:RadDatePicker ID="enddate" runat="server" />
  </telerik:RadAjaxPanel>
  <asp:Label ID="lblExpectedReturnDate" runat="server" /> <telerik:RadDatePicker ID="RadDateExpectedReturnDate" runat="server" />
  <asp:Label ID="MessageLbl" runat="server" /> <asp:TextBox ID="MessageText" runat="server" TextMode="MultiLine" />
  <asp:GridView ID="ResultGridView" runat="server" />
  <asp:Button ID="SickRegistrationCancelButton" runat="server" OnClick="SickRegistrationCancelButton_Click" />
  <asp:Button ID="SickRegistrationDeleteButton" runat="server" OnClick="SickRegistrationDeleteButton_Click" />
  <asp:Button ID="SickRegistrationButton" runat="server" OnClick="SickRegistrationButton_Click" />
  <asp:Button ID="WellRegistrationButton" runat="server" OnClick="WellRegistrationButton_Click" />
  <asp:Button ID="ShowWaitPopup" runat="server" style="display:none" />
  <asp:Panel ID="WaitPopup" runat="server" style="display:none"><asp:Label ID="WaitTextLbl" runat="server" /></asp:Panel>
  <ajaxToolkit:ModalPopupExtender ID="WaitPopupDialog" runat="server" TargetControlID="ShowWaitPopup" PopupControlID="WaitPopup" />
  <asp:Button ID="ChangeConfirmOK" runat="server" style="display:none" />
  <asp:Panel ID="ChangeConfirmPopup" runat="server">
    <asp:Label ID="ConfirmHeaderText" runat="server" /> <asp:Label ID="ConfirmText" runat="server" />
    <asp:Button ID="ChangeConfirm_Close" runat="server" />
  </asp:Panel>
  <ajaxToolkit:ModalPopupExtender ID="ChangeConfirmDialog" runat="server" TargetControlID="ChangeConfirmOK" PopupControlID="ChangeConfirmPopup" />
  <asp:CheckBox ID="CloseConfirm" runat="server" />
  <asp:Button ID="CloseWindow" runat="server" OnClick="CloseWindow_Click" />
</form>
</body>
</html>
