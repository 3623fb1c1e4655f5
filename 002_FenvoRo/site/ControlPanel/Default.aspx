<%@ Page Language="C#" AutoEventWireup="false" MasterPageFile="~/UserManagement/Site.Master" Inherits="FenvoRo.ControlPanel" %>
<%@ Register TagPrefix="ajaxToolkit" Namespace="AjaxControlToolkit" Assembly="AjaxControlToolkit" %>
<%@ Register TagPrefix="html" Namespace="System.Web.UI.HtmlControls" Assembly="FenvoRo" %>
<asp:Content ContentPlaceHolderID="DisplayResult" runat="server">
  <asp:ScriptManager ID="ToolkitScriptManager1" runat="server" />
  <h2><asp:Label ID="lblGlobalAdminHeadline" runat="server" Text="Global admin" /></h2>
  <div id="divGlobalAdmin" runat="server"></div>
  <h2><asp:Label ID="UserFunctionHeader" runat="server" /></h2>
  <div id="IconHolder" runat="server"></div>

  <asp:Button ID="ShowChangeSMSEmailButton" runat="server" style="display:none" />
  <asp:Panel ID="ChangeSMSEmailPopup" runat="server"><html:HtmlIframe ID="changeSMSEmail_iFrame" runat="server" /></asp:Panel>
  <ajaxToolkit:ModalPopupExtender ID="ChangeSMSEmailDialog" runat="server" TargetControlID="ShowChangeSMSEmailButton" PopupControlID="ChangeSMSEmailPopup" />

  <asp:Button ID="ShowPrimaryTemplateButton" runat="server" style="display:none" />
  <asp:Panel ID="ChangePrimaryTemplatePopup" runat="server"><html:HtmlIframe ID="ShowPrimaryTemplateIframe" runat="server" /></asp:Panel>
  <ajaxToolkit:ModalPopupExtender ID="ShowPrimaryTemplateDialog" runat="server" TargetControlID="ShowPrimaryTemplateButton" PopupControlID="ChangePrimaryTemplatePopup" />

  <asp:Button ID="ShowITRulesResetButton" runat="server" style="display:none" />
  <asp:Panel ID="ITRulesResetPopup" runat="server"><html:HtmlIframe ID="ITRulesResetIframe" runat="server" /></asp:Panel>
  <ajaxToolkit:ModalPopupExtender ID="ShowITRulesResetDialog" runat="server" TargetControlID="ShowITRulesResetButton" PopupControlID="ITRulesResetPopup" />

  <asp:Button ID="ShowStudentProgress" runat="server" style="display:none" />
  <asp:Panel ID="ShowStudentProgressPopup" runat="server"><html:HtmlIframe ID="ShowStudentProgress_Iframe" runat="server" /></asp:Panel>
  <ajaxToolkit:ModalPopupExtender ID="ShowStudentProgressDialog" runat="server" TargetControlID="ShowStudentProgress" PopupControlID="ShowStudentProgressPopup" />
</asp:Content>
