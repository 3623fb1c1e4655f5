<%@ Page Language="C#" Async="true" AutoEventWireup="false" Inherits="FenvoRo.MultipleUsers" %>
<%@ Register TagPrefix="ajaxToolkit" Namespace="AjaxControlToolkit" Assembly="AjaxControlToolkit" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>UMS</title></head>
<body>
<form id="form1" runat="server">
  <asp:ScriptManager ID="ToolkitScriptManager1" runat="server" />
  <asp:ImageButton ID="CloseButton" runat="server" OnClick="CloseThisWindow" />
  <asp:Label ID="HeaderLbl" runat="server" />
  <asp:Label ID="HelpLbl" runat="server" />
  <asp:Label ID="MaxDaysLabel" runat="server" style="display:none" />
  <table>
    <tr><td><asp:Label ID="SelectTemplateLbl" runat="server" /></td>
      <td><asp:DropDownList ID="TemplatesDropDownList" runat="server" AutoPostBack="true" OnSelectedIndexChanged="TemplatesDropDownList_SelectedIndexChanged" /></td></tr>
    <tr><td><asp:Label ID="ExistingGroupsLabel" runat="server" /></td><td><asp:DropDownList ID="GroupsDropDownList" runat="server" /></td></tr>
    <tr id="newRow" runat="server"><td><asp:Label ID="grpNameheaderLbl" runat="server" /></td>
      <td><asp:Label ID="GroupNamePrefixSetLabel" runat="server" /><asp:TextBox ID="GroupNameTextBox" runat="server" /></td></tr>
    <tr><td><asp:Label ID="grpNameheaderLblEdit" runat="server" Visible="false" /></td><td><asp:Label ID="UserNamePrefixLabel" runat="server" /></td></tr>
    <tr><td><asp:Label ID="NumberOfUsersLabel" runat="server" /></td><td><asp:TextBox ID="NumberOfUsers" runat="server" /></td></tr>
    <tr id="ExtraUsersRow" runat="server" visible="false"><td><asp:Label ID="AddNumberOfUsers" runat="server" /></td><td><asp:TextBox ID="NumberOfExtraUsers" runat="server" Text="0" /></td></tr>
    <tr><td><asp:Label ID="DateRange" runat="server" /></td>
      <td><asp:TextBox ID="StartDate" runat="server" /> <asp:Image ID="StartDateImageButton" runat="server" />
        <asp:TextBox ID="EndDate" runat="server" /> <asp:Image ID="EndDateImageButton" runat="server" /></td></tr>
  </table>
  <asp:ListBox ID="CreatedUsersInDB" runat="server" />
  <asp:Button ID="CreateButton" runat="server" OnClick="CreateButton_Click" />
  <asp:Button ID="ModifyButton" runat="server" Visible="false" OnClick="ModifyButton_Click" />
  <asp:Button ID="ChangeConfirmOK" runat="server" style="display:none" />
  <asp:Panel ID="ChangeConfirmPopup" runat="server">
    <asp:Label ID="ConfirmHeaderText" runat="server" />
    <asp:Label ID="ConfirmText" runat="server" />
    <asp:Button ID="ChangeConfirm_Close" runat="server" Text="OK" OnClick="CloseThisWindow" />
  </asp:Panel>
  <ajaxToolkit:ModalPopupExtender ID="ChangeConfirmDialog" runat="server" TargetControlID="ChangeConfirmOK" PopupControlID="ChangeConfirmPopup" />
  <asp:Button ID="ShowWaitPopup" runat="server" style="display:none" />
  <asp:Panel ID="WaitPopup" runat="server"><asp:Label ID="WaitTextLbl" runat="server" /></asp:Panel>
  <ajaxToolkit:ModalPopupExtender ID="WaitPopupDialog" runat="server" TargetControlID="ShowWaitPopup" PopupControlID="WaitPopup" />
</form>
</body>
</html>
