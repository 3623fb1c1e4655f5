<%@ Page Language="C#" Async="true" AutoEventWireup="false" MasterPageFile="~/UserManagement/Site.Master" Inherits="FenvoRo.ApproveGroupFolders" %>
<%@ Register TagPrefix="ajaxToolkit" Namespace="AjaxControlToolkit" Assembly="AjaxControlToolkit" %>
<asp:Content ContentPlaceHolderID="DisplayResult" runat="server">
  <asp:ScriptManager ID="ToolkitScriptManager1" runat="server" />
  <asp:Label ID="module_header" runat="server" />
  <asp:Label ID="module_text" runat="server" />
  <asp:Table ID="Table1" runat="server"><asp:TableRow><asp:TableCell>
    <asp:Label ID="GroupListHeaderLbl" runat="server" />
    <asp:ListBox ID="GroupNames" runat="server" Rows="10" SelectionMode="Multiple" />
  </asp:TableCell><asp:TableCell>
    <asp:Button ID="Yes" runat="server" OnClick="Yes_Click" />
    <asp:Button ID="No" runat="server" OnClick="No_Click" />
    <asp:Button ID="ViewMembers" runat="server" OnClick="ViewMembers_Click" />
    <asp:Button ID="Create" runat="server" OnClick="Create_Click" />
    <asp:Button ID="ChangeGroup" runat="server" OnClick="ChangeGroup_Click" />
    <asp:Button ID="Delete" runat="server" OnClick="Delete_Click" />
  </asp:TableCell><asp:TableCell>
    <asp:Label ID="UserListHeaderLbl" runat="server" />
    <asp:ListBox ID="UserNames" runat="server" Rows="10" />
  </asp:TableCell></asp:TableRow></asp:Table>
  <asp:Button ID="NoneSelectedButton" runat="server" style="display:none" />
  <asp:Panel ID="NoneSelectedPopup" runat="server">
    <asp:Label ID="NoneSelectedHeaderLbl" runat="server" />
    <asp:Label ID="NoneSelectedTextLbl" runat="server" />
    <asp:Button ID="NoneConfirm_Close" runat="server" />
  </asp:Panel>
  <ajaxToolkit:ModalPopupExtender ID="NoneSelectedDialog" runat="server" TargetControlID="NoneSelectedButton" PopupControlID="NoneSelectedPopup" />
</asp:Content>
