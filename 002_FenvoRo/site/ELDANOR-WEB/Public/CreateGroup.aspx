<%@ Page Language="C#" Async="true" AutoEventWireup="false" MasterPageFile="~/UserManagement/Site.Master" Inherits="FenvoRo.CreateGroup" %>
<asp:Content ContentPlaceHolderID="DisplayResult" runat="server">
  <asp:ScriptManager ID="ToolkitScriptManager1" runat="server" />
  <asp:Label ID="module_header" runat="server" />
  <asp:Label ID="module_text" runat="server" />
  <asp:Label ID="GroupFolderTypeLabel" runat="server" />
  <asp:RadioButtonList ID="GroupFolderType" runat="server" />
  <div id="WindowsShareDiv"><asp:ListBox ID="WindowsShare" runat="server" /></div>
  <asp:Label ID="PathOnDiskLabel" runat="server" /> <asp:Label ID="DiskPathLabel" runat="server" />
  <asp:Table ID="Table2" runat="server">
    <asp:TableRow ID="TableRow1" runat="server">
      <asp:TableCell ID="TableCell1" runat="server">
        <asp:Label ID="GCHeadTopLabel" runat="server" />
        <asp:Label ID="GroupNamePrefixLabelHeader" runat="server" /> <asp:Label ID="GroupNamePrefixLabel" runat="server" />
        <asp:Label ID="GroupNameLabel" runat="server" /> <asp:TextBox ID="GroupName" runat="server" />
      </asp:TableCell>
      <asp:TableCell ID="TableCell2" runat="server" />
    </asp:TableRow>
    <asp:TableRow ID="TableRow2" runat="server">
      <asp:TableCell ID="TableCell3" runat="server">
        <asp:ListBox ID="UserNames" runat="server" Rows="10" SelectionMode="Multiple" />
        <asp:Button ID="Accept" runat="server" OnClick="Accept_Click" />
        <asp:Button ID="Cancel" runat="server" OnClick="Cancel_Click" />
      </asp:TableCell>
      <asp:TableCell ID="TableCell4" runat="server">
        <asp:Label ID="EnterUsernameLabel" runat="server" /> <asp:TextBox ID="UserName" runat="server" />
        <asp:Button ID="AddUserName" runat="server" OnClick="AddUserName_Click" />
        <asp:Button ID="RemoveUserName" runat="server" OnClick="RemoveUserName_Click" />
      </asp:TableCell>
      <asp:TableCell ID="TableCell5" runat="server" />
    </asp:TableRow>
  </asp:Table>
</asp:Content>
