<%@ Page Language="C#" AutoEventWireup="false" Inherits="FenvoRo.SMSNews" %>
<%@ Register TagPrefix="ajaxToolkit" Namespace="AjaxControlToolkit" Assembly="AjaxControlToolkit" %>
<%@ Register TagPrefix="telerik" Namespace="Telerik.Web.UI" Assembly="Telerik.Web.UI" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server"><title>SMS</title>
<telerik:RadCodeBlock ID="RadCodeBlock1" runat="server"></telerik:RadCodeBlock>
</head>
<body>
<form id="form1" runat="server">
  <asp:ScriptManager ID="ToolkitScriptManager1" runat="server" />
  <asp:ImageButton ID="CloseButton" runat="server" OnClick="CloseButton_Click" />
  <h3><asp:Label ID="SMSSubcriptionPopupHeaderLbl" runat="server" /></h3>
  <p><asp:Label ID="SMSSubcriptionPopupHelpLbl" runat="server" /></p>
  <p><asp:Label ID="NewsSelectLbl" runat="server" /> <asp:DropDownList ID="NewsDropDown" runat="server" AutoPostBack="true" OnSelectedIndexChanged="NewsDropDown_SelectedIndexChanged">
    <asp:ListItem Value="-1">new</asp:ListItem></asp:DropDownList></p>
  <p><asp:Label ID="NewsNameLbl" runat="server" /> <asp:TextBox ID="NewsName" runat="server" /></p>
  <p><asp:Label ID="NewsSendLbl" runat="server" /> <asp:TextBox ID="SendDate" runat="server" /> <asp:Image ID="Image2" runat="server" /> <asp:DropDownList ID="TimeDropdown" runat="server" /></p>
  <p><asp:Label ID="NewsMessageLbl" runat="server" /><br /><asp:TextBox ID="SMSText" runat="server" TextMode="MultiLine" Rows="6" Columns="50" /></p>
  <p><asp:Label ID="SMSAmount" runat="server" /> <asp:Label ID="SMSNumberOfCharsUsedLabel" runat="server" /> <asp:Label ID="SMSEncoding" runat="server" />
    <input type="checkbox" id="AllowUCS2" runat="server" /></p>
  <asp:Button ID="NewsSubscriptionDeleteButton" runat="server" OnClick="NewsSubscriptionDeleteButton_Click" />
  <asp:Button ID="NewsSubcriptionUpdateButton" runat="server" OnClick="NewsSubcriptionUpdateButton_Click" />
  <asp:Button ID="NewsSubcriptionCancelButton" runat="server" OnClick="NewsSubcriptionCancelButton_Click" />

  <asp:Button ID="TextHighlightBtn" runat="server" style="display:none" />
  <asp:Panel ID="TextHighlightPanel" runat="server">
    <asp:Label ID="LblReplaceUCS2" runat="server" /> <asp:Label ID="LblHelperUCS2" runat="server" />
    <asp:Button ID="BtnReplaceUCS2" runat="server" /> <asp:Button ID="BtnCancel" runat="server" />
  </asp:Panel>
  <ajaxToolkit:ModalPopupExtender ID="TextHighlightDialog" runat="server" TargetControlID="TextHighlightBtn" PopupControlID="TextHighlightPanel" CancelControlID="BtnCancel" />

  <asp:Button ID="ChangeConfirmOK" runat="server" style="display:none" />
  <asp:Panel ID="ChangeConfirmPopup" runat="server">
    <h4><asp:Label ID="ConfirmHeaderText" runat="server" /></h4>
    <p><asp:Label ID="ConfirmText" runat="server" /></p>
    <asp:Button ID="ChangeConfirm_Close" runat="server" Text="OK" />
  </asp:Panel>
  <ajaxToolkit:ModalPopupExtender ID="ChangeConfirmDialog" runat="server" TargetControlID="ChangeConfirmOK" PopupControlID="ChangeConfirmPopup" CancelControlID="ChangeConfirm_Close" />
  <asp:Button ID="CloseWindow" runat="server" style="display:none" />
</form>
</body>
</html>
