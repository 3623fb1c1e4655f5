<%@ Control Language="C#" AutoEventWireup="false" Inherits="FenvoRo.PopupControls" %>
<%@ Register TagPrefix="ajaxToolkit" Namespace="AjaxControlToolkit" Assembly="AjaxControlToolkit" %>
<asp:Button ID="ShowSendSMSPopupButton" runat="server" Style="display:none" />
<asp:Panel ID="SendSMSPopup" runat="server"><iframe id="iframe_holder_SMS" runat="server"></iframe></asp:Panel>
<ajaxToolkit:ModalPopupExtender ID="SendSMSPopupDialog" runat="server" TargetControlID="ShowSendSMSPopupButton" PopupControlID="SendSMSPopup" />
<asp:Button ID="ShowPrintButton" runat="server" Style="display:none" />
<asp:Panel ID="PrintPopup" runat="server"><iframe id="iframe_holder_print" runat="server"></iframe></asp:Panel>
<ajaxToolkit:ModalPopupExtender ID="PrintPopupDialog" runat="server" TargetControlID="ShowPrintButton" PopupControlID="PrintPopup" />
