<%@ Page Language="C#" AutoEventWireup="false" Async="true" Inherits="FenvoRo.ChangeUsernameSLI" %>
<%@ Register TagPrefix="telerik" Namespace="Telerik.Web.UI" Assembly="Telerik.Web.UI" %>
<%@ Register TagPrefix="ajaxToolkit" Namespace="AjaxControlToolkit" Assembly="AjaxControlToolkit" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>UMS</title><telerik:RadCodeBlock ID="rcbCssHandler" runat="server"></telerik:RadCodeBlock></head>
<body>
<form id="form1" runat="server">
  <asp:ScriptManager ID="ToolkitScriptManager1" runat="server" />
  <div id="ContentHolder" runat="server">
    <asp:ImageButton ID="CloseButton" runat="server" AlternateText="X" OnClick="CloseButton_Click" />
    <h3><asp:Label ID="lblChangeUsernameHeader" runat="server" /></h3>
    <p><asp:Label ID="lblChangeUsernameHelpline" runat="server" /></p>
    <asp:Label ID="lblChooseType" runat="server" />
    <asp:RadioButton ID="chkStudent" runat="server" GroupName="type" Text="student" />
    <asp:RadioButton ID="chkEmployee" runat="server" GroupName="type" Text="employee" /><br />
    <asp:Label ID="ChangeSMSEmailUsernameLbl" runat="server" /> <asp:TextBox ID="txtOldUsername" runat="server" /><br />
    <asp:Label ID="ChangeSMSEmailCellNumberLbl" runat="server" /> <asp:TextBox ID="txtNewUsername" runat="server" /><br />
    <asp:Button ID="btnChangeUsername" runat="server" Text="OK" OnClick="btnChangeUsername_Click" />
    <asp:Button ID="btnCancel" runat="server" Text="Cancel" OnClick="btnCancel_Click" />
  </div>
  <asp:Button ID="ChangeConfirmOK" runat="server" style="display:none" />
  <asp:Panel ID="ChangeConfirmPopup" runat="server">
    <h3><asp:Label ID="ConfirmHeaderText" runat="server" /></h3>
    <p><asp:Label ID="ConfirmText" runat="server" /></p>
    <asp:Button ID="ChangeConfirm_Close" runat="server" Text="OK" />
    <asp:CheckBox ID="CloseConfirm" runat="server" /> <asp:Button ID="CloseWindow" runat="server" Text="Close" OnClick="CloseWindow_Click" />
  </asp:Panel>
  <ajaxToolkit:ModalPopupExtender ID="ChangeConfirmDialog" runat="server" TargetControlID="ChangeConfirmOK" PopupControlID="ChangeConfirmPopup" />
</form>
</body>
</html>
