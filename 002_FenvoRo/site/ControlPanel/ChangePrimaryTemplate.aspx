<%@ Page Language="C#" AutoEventWireup="false" Async="true" Inherits="FenvoRo.ChangePrimaryTemplate" %>
<%@ Register TagPrefix="ajaxToolkit" Namespace="AjaxControlToolkit" Assembly="AjaxControlToolkit" %>
<%@ Register TagPrefix="telerik" Namespace="Telerik.Web.UI" Assembly="Telerik.Web.UI" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>UMS</title></head>
<body>
<form id="form1" runat="server">
  <telerik:RadCodeBlock ID="rcbCssHandler" runat="server" />
  <asp:ScriptManager ID="ToolkitScriptManager1" runat="server" />
  <div id="ContentHolder" runat="server">
    <asp:ImageButton ID="CloseButton" runat="server" OnClick="CloseButton_Click" />
    <asp:Label ID="lblHeadline" runat="server" />
    <asp:Label ID="lblHelpline" runat="server" />
    <table>
      <tr id="searchbox" runat="server">
        <td><asp:Label ID="lblChooseType" runat="server" /></td>
        <td><asp:TextBox ID="txtUsername" runat="server" /> <asp:Button ID="btnSearchUser" runat="server" Text="OK" OnClick="btnSearchUser_Click" /></td>
      </tr>
      <tr id="errorresult" runat="server" visible="false">
        <td colspan="2"><asp:Label ID="lblError" runat="server" /></td>
      </tr>
      <tr id="searchboxresult" runat="server">
        <td><asp:Label ID="Label1" runat="server" /></td>
        <td><asp:Label ID="lblSearchedUser" runat="server" /> <asp:Label ID="lblActivePrimaryTemplate" runat="server" /></td>
      </tr>
      <tr id="templateselector" runat="server">
        <td><asp:Label ID="Label2" runat="server" /></td>
        <td><asp:DropDownList ID="ddlTemplates" runat="server" />
          <asp:Button ID="btnChangeTemplate" runat="server" Text="OK" OnClick="btnChangeUsername_Click" />
          <asp:Button ID="btnCancel" runat="server" Text="Cancel" OnClick="btnCancel_Click" /></td>
      </tr>
    </table>
  </div>
  <asp:Button ID="ChangeConfirmOK" runat="server" style="display:none" OnClick="ChangeConfirmOK_Click" />
  <asp:Panel ID="ChangeConfirmPopup" runat="server">
    <asp:Label ID="ConfirmHeaderText" runat="server" />
    <asp:Label ID="ConfirmText" runat="server" />
    <asp:Button ID="ChangeConfirm_Close" runat="server" Text="OK" OnClick="CloseWindow_Click" />
  </asp:Panel>
  <ajaxToolkit:ModalPopupExtender ID="ChangeConfirmDialog" runat="server" TargetControlID="ChangeConfirmOK" PopupControlID="ChangeConfirmPopup" />
  <asp:CheckBox ID="CloseConfirm" runat="server" style="display:none" />
  <asp:Button ID="CloseWindow" runat="server" style="display:none" OnClick="CloseWindow_Click" />
</form>
</body>
</html>
