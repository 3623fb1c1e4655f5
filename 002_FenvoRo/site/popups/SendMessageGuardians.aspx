<%@ Page Language="C#" AutoEventWireup="false" Inherits="FenvoRo.SendMessageGuardian" %>
<%@ Register TagPrefix="ajaxToolkit" Namespace="AjaxControlToolkit" Assembly="AjaxControlToolkit" %>
<%@ Register TagPrefix="telerik" Namespace="Telerik.Web.UI" Assembly="Telerik.Web.UI" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>SMS</title>
<telerik:RadCodeBlock ID="rcbCssHandler" runat="server"></telerik:RadCodeBlock>
</head>
<body>
<form id="form1" runat="server">
  <asp:ScriptManager ID="ToolkitScriptManager1" runat="server" />
  <asp:ImageButton ID="CloseButton" runat="server" OnClientClick="top.location.replace(top.location.href); return false;" />
  <h3><asp:Label ID="SMSSendHeaderLbl" runat="server" /></h3>
  <p><asp:Label ID="SMSPopupHelpLbl" runat="server" /></p>
  <div id="MissingNumberRow" runat="server" visible="false"><asp:Label ID="MissingNumbersLbl" runat="server" /></div>
  <div id="NeverReceiveSMS" runat="server" visible="false"><asp:Label ID="lblNeverReceiveSMS" runat="server" /></div>
  <asp:Label ID="lblInformationAboutGuardians" runat="server" />
  <p><asp:Label ID="SMSTemplateLbl" runat="server" />
    <asp:DropDownList ID="SMSTemplates" runat="server" AutoPostBack="true" OnSelectedIndexChanged="SMSTemplates_SelectedIndexChanged" /></p>
  <p><asp:Label ID="SMSMessageLbl" runat="server" /><br /><asp:TextBox ID="SMSText" runat="server" TextMode="MultiLine" Rows="6" Columns="50" /></p>
  <p><asp:Label ID="SMSAmount" runat="server" /> <asp:Label ID="SMSNumberOfCharsUsedLabel" runat="server" /> <asp:Label ID="SMSEncoding" runat="server" /></p>
  <asp:GridView ID="ResultGridView" runat="server" AutoGenerateColumns="true" />
  <asp:Button ID="SendSMSButton" runat="server" OnClick="SendSMSButton_Click" /> <asp:Label ID="SendSMSStatus" runat="server" />

  <asp:Button ID="ShowWaitPopup" runat="server" style="display:none" />
  <asp:Panel ID="WaitPopup" runat="server"><asp:Label ID="WaitTextLbl" runat="server" /></asp:Panel>
  <ajaxToolkit:ModalPopupExtender ID="WaitPopupDialog" runat="server" TargetControlID="ShowWaitPopup" PopupControlID="WaitPopup" />

  <asp:Button ID="ErrorButton" runat="server" style="display:none" />
  <asp:Panel ID="ErrorPopup" runat="server">
    <h4><asp:Label ID="lblErrorHeader" runat="server" /></h4>
    <p><asp:Label ID="lblErrorMessage" runat="server" /></p>
    <asp:Button ID="btnErrorClose" runat="server" Text="OK" />
  </asp:Panel>
  <ajaxToolkit:ModalPopupExtender ID="ErrorDialog" runat="server" TargetControlID="ErrorButton" PopupControlID="ErrorPopup" CancelControlID="btnErrorClose" />

  <asp:Button ID="ChangeConfirmOK" runat="server" style="display:none" />
  <asp:Panel ID="ChangeConfirmPopup" runat="server">
    <h4><asp:Label ID="ConfirmHeaderText" runat="server" /></h4>
    <p><asp:Label ID="ConfirmText" runat="server" /></p>
    <asp:Button ID="ChangeConfirm_Close" runat="server" Text="OK" />
  </asp:Panel>
  <ajaxToolkit:ModalPopupExtender ID="ChangeConfirmDialog" runat="server" TargetControlID="ChangeConfirmOK" PopupControlID="ChangeConfirmPopup" CancelControlID="ChangeConfirm_Close" />
  <telerik:RadCodeBlock ID="rcbScripts" runat="server"></telerik:RadCodeBlock>
</form>
</body>
</html>
