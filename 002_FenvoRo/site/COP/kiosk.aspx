<%@ Page Language="C#" AutoEventWireup="false" Async="true" Inherits="FenvoRo.kiosk" %>
<%@ Register TagPrefix="ajaxToolkit" Namespace="AjaxControlToolkit" Assembly="AjaxControlToolkit" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>UMS</title></head>
<body>
<form id="form1" runat="server">
  <asp:ScriptManager ID="ScriptManager1" runat="server" />
  <h2><asp:Label ID="module_header" runat="server" /></h2>
  <p><asp:Label ID="module_text" runat="server" /></p>
  <asp:ListBox ID="ResetPasswordForGroups" runat="server" Visible="false" />
  <asp:Panel ID="PanelHolder" runat="server">
    <div id="SearchHolder" runat="server">
      <h3><asp:Label ID="ExplainHeader" runat="server" /></h3>
      <p><asp:Label ID="ExplainText" runat="server" /></p>
      <asp:TextBox ID="SearchCPRTextBox" runat="server" />
      <ajaxToolkit:MaskedEditExtender ID="CPRValidator" runat="server" TargetControlID="SearchCPRTextBox" Mask="999999-9999" />
      <asp:Button ID="ChangePasswordButton" runat="server" OnClick="ChangePasswordButton_Click" />
    </div>
  </asp:Panel>
  <asp:Button ID="ShowChangeConfirmButton" runat="server" style="display:none" />
  <asp:Panel ID="ShowChangeConfirmPopup" runat="server">
    <h3><asp:Label ID="ChangeConfirmHeaderLbl" runat="server" /></h3>
    <p><asp:Label ID="ChangeConfirmTextLbl" runat="server" /></p>
    <asp:Button ID="Confirm_Close" runat="server" OnClick="Confirm_Close_Click" />
  </asp:Panel>
  <ajaxToolkit:ModalPopupExtender ID="ChangeConfirmDialog" runat="server" TargetControlID="ShowChangeConfirmButton" PopupControlID="ShowChangeConfirmPopup" />
</form>
</body>
</html>
