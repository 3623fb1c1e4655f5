<%@ Page Language="C#" AutoEventWireup="false" MasterPageFile="~/UserManagement/Site.Master" Inherits="FenvoRo.Frontpage_Default" %>
<%@ Register TagPrefix="ajaxToolkit" Namespace="AjaxControlToolkit" Assembly="AjaxControlToolkit" %>
<%@ Register TagPrefix="html" Namespace="System.Web.UI.HtmlControls" Assembly="FenvoRo" %>
<asp:Content ContentPlaceHolderID="DisplayResult" runat="server">
  <asp:ScriptManager ID="ToolkitScriptManager1" runat="server" />
  <h1><asp:Label ID="module_header" runat="server" /></h1>
  <asp:Label ID="welcome_text" runat="server" />
  <h2><asp:Label ID="support_header" runat="server" /></h2>
  <asp:Label ID="support_body" runat="server" />
  <asp:Label ID="user_info" runat="server" />
  <asp:Label ID="SMSHeader" runat="server" />
  <table id="SMSWarningTable" runat="server" visible="false"><tr><td>
    <asp:Image ID="WarningImg" runat="server" /><asp:Label ID="SMSstatus_text" runat="server" /><asp:HyperLink ID="SMSLogLink" runat="server" />
  </td></tr></table>
  <h2><asp:Label ID="UserFunctionHeader" runat="server" /></h2>
  <div id="IconHolder" runat="server"></div>

  <asp:Button ID="ShowChangePasswordButton" runat="server" style="display:none" />
  <asp:Panel ID="ChangePasswordPopup" runat="server"><html:HtmlIframe ID="ChangePassword_iFrame" runat="server" /></asp:Panel>
  <ajaxToolkit:ModalPopupExtender ID="ChangePasswordDialog" runat="server" TargetControlID="ShowChangePasswordButton" PopupControlID="ChangePasswordPopup" />

  <asp:Button ID="ShowChangeSMSEmailButton" runat="server" style="display:none" />
  <asp:Panel ID="ChangeSMSEmailPopup" runat="server"><html:HtmlIframe ID="changeSMSEmail_iFrame" runat="server" /></asp:Panel>
  <ajaxToolkit:ModalPopupExtender ID="ChangeSMSEmailDialog" runat="server" TargetControlID="ShowChangeSMSEmailButton" PopupControlID="ChangeSMSEmailPopup" />

  <asp:Button ID="ShowChangeSMSSubscription" runat="server" style="display:none" />
  <asp:Panel ID="ChangeSMSSubscriptionPopup" runat="server"><html:HtmlIframe ID="ChangeSMSSubscription_iFrame" runat="server" /></asp:Panel>
  <ajaxToolkit:ModalPopupExtender ID="ChangeSMSSubscriptionDialog" runat="server" TargetControlID="ShowChangeSMSSubscription" PopupControlID="ChangeSMSSubscriptionPopup" />

  <asp:Button ID="ChangeConfirmOK" runat="server" style="display:none" />
  <asp:Panel ID="ChangeConfirmPopup" runat="server">
    <asp:Label ID="ConfirmText" runat="server" /><asp:Button ID="ChangeConfirm_Close" runat="server" Text="OK" OnClick="ChangeConfirm_Close_Click" />
  </asp:Panel>
  <ajaxToolkit:ModalPopupExtender ID="ChangeConfirmDialog" runat="server" TargetControlID="ChangeConfirmOK" PopupControlID="ChangeConfirmPopup" />

  <asp:Button ID="NotloggedOutOK" runat="server" style="display:none" />
  <asp:Panel ID="NotLoggedOutPopup" runat="server">
    <asp:Label ID="NotloggedOutHeader" runat="server" /><asp:Label ID="NotloggedOutText" runat="server" /><asp:Button ID="NotloggedOut_Close" runat="server" OnClick="NotloggedOut_Close_Click" />
  </asp:Panel>
  <ajaxToolkit:ModalPopupExtender ID="NotLoggedOutDialog" runat="server" TargetControlID="NotloggedOutOK" PopupControlID="NotLoggedOutPopup" />

  <asp:Button ID="ShowButton" runat="server" style="display:none" />
  <asp:Panel ID="TimeoutPopup" runat="server">
    <asp:Label ID="SessionTimeoutHeaderTextLbl" runat="server" /><asp:Label ID="SessionTimeoutLabel" runat="server" /><asp:Button ID="TimeOut_OKButton" runat="server" OnClick="TimeOut_OKButton_Click" />
  </asp:Panel>
  <ajaxToolkit:ModalPopupExtender ID="sessionTimeout" runat="server" TargetControlID="ShowButton" PopupControlID="TimeoutPopup" />
</asp:Content>
