<%@ Page Language="C#" AutoEventWireup="false" MasterPageFile="~/UserManagement/Site.Master" Inherits="FenvoRo.GroupCatalog" %>
<%@ Register TagPrefix="ajaxToolkit" Namespace="AjaxControlToolkit" Assembly="AjaxControlToolkit" %>
<asp:Content ContentPlaceHolderID="DisplayResult" runat="server">
  <asp:ScriptManager ID="ToolkitScriptManager1" runat="server" />
  <asp:Label ID="module_header" runat="server" />
  <asp:Label ID="module_text" runat="server" />
  <asp:Label ID="GroupListHeaderLbl" runat="server" />
  <asp:ListBox ID="GroupNames" runat="server" Rows="10" />
  <asp:Button ID="btnCreateGroup" runat="server" OnClick="btnCreateGroup_Click" />
  <asp:Button ID="btnEditGroup" runat="server" OnClick="btnEditGroup_Click" />
  <asp:Button ID="NoneSelectedButton" runat="server" style="display:none" />
  <asp:Panel ID="NoneSelectedPopup" runat="server">
    <asp:Label ID="NoneSelectedHeaderLbl" runat="server" />
    <asp:Label ID="NoneSelectedTextLbl" runat="server" />
    <asp:Button ID="NoneConfirm_Close" runat="server" Text="OK" />
  </asp:Panel>
  <ajaxToolkit:ModalPopupExtender ID="NoneSelectedDialog" runat="server" TargetControlID="NoneSelectedButton" PopupControlID="NoneSelectedPopup" />
</asp:Content>
