<%@ Page Language="C#" AutoEventWireup="false" Async="true" Inherits="FenvoRo.ActivateDeactivate" %>
<%@ Register TagPrefix="telerik" Namespace="Telerik.Web.UI" Assembly="Telerik.Web.UI" %>
<%@ Register TagPrefix="ajaxToolkit" Namespace="AjaxControlToolkit" Assembly="AjaxControlToolkit" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>UMS</title><telerik:RadCodeBlock ID="rcbCssHandler" runat="server"></telerik:RadCodeBlock></head>
<body>
<div id="MainContent" runat="server">
<form id="form1" runat="server">
  <asp:ScriptManager ID="ToolkitScriptManager1" runat="server" />
  <div id="popupMainContent" runat="server">
    <asp:ImageButton ID="CloseButton" runat="server" AlternateText="X" />
    <h3><asp:Label ID="HeaderLbl" runat="server" /></h3>
    <p><asp:Label ID="HelpLbl" runat="server" /></p>
    <table>
      <tr id="historyPanel" runat="server"><td><asp:Label ID="DeactivateHistoryLbl" runat="server" /><br /><asp:TextBox ID="ReasonHistory" runat="server" ReadOnly="true" /></td></tr>
      <tr id="EnterReason" runat="server"><td><asp:Label ID="DeactivateReasonLbl" runat="server" /><br /><asp:TextBox ID="ReasonText" runat="server" TextMode="MultiLine" /></td></tr>
    </table>
    <asp:GridView ID="ResultGridView" runat="server" AutoGenerateColumns="false">
      <Columns><asp:BoundField DataField="Name" /><asp:BoundField DataField="UserName" /></Columns>
    </asp:GridView>
    <asp:ListBox ID="DeactivateForGroups" runat="server" Visible="false" />
    <asp:Button ID="EnableButton" runat="server" OnClick="EnableButton_Click" />
    <asp:Button ID="DisableButton" runat="server" OnClick="DisableButton_Click" />
  </div>
  <asp:Button ID="ChangeConfirmOK" runat="server" style="display:none" />
  <asp:Panel ID="ChangeConfirmPopup" runat="server">
    <h3><asp:Label ID="ConfirmHeaderText" runat="server" /></h3>
    <p><asp:Label ID="ConfirmText" runat="server" /></p>
    <asp:Button ID="ChangeConfirm_Close" runat="server" Text="OK" />
    <asp:CheckBox ID="CloseConfirm" runat="server" /> <asp:Button ID="CloseWindow" runat="server" Text="Close" OnClick="CloseWindow_Click" />
  </asp:Panel>
  <ajaxToolkit:ModalPopupExtender ID="ChangeConfirmDialog" runat="server" TargetControlID="ChangeConfirmOK" PopupControlID="ChangeConfirmPopup" CancelControlID="ChangeConfirm_Close" />
  <asp:Button ID="ShowWaitPopup" runat="server" style="display:none" />
  <asp:Panel ID="WaitPopup" runat="server"><asp:Label ID="WaitTextLbl" runat="server" /></asp:Panel>
  <ajaxToolkit:ModalPopupExtender ID="WaitPopupDialog" runat="server" TargetControlID="ShowWaitPopup" PopupControlID="WaitPopup" />
  <telerik:RadCodeBlock ID="rcbScripts" runat="server"></telerik:RadCodeBlock>
</form>
</div>
</body>
</html>
