<%@ Page Language="C#" Async="true" AutoEventWireup="false" MasterPageFile="~/UserManagement/Site.Master" Inherits="FenvoRo.ChangeGroup" %>
<asp:Content ContentPlaceHolderID="DisplayResult" runat="server">
  <asp:ScriptManager ID="ToolkitScriptManager1" runat="server" />
  <asp:Label ID="module_header" runat="server" />
  <asp:Label ID="module_text" runat="server" />
  <asp:Table ID="Table1" runat="server"><asp:TableRow><asp:TableCell>
    <asp:Label ID="GroupNameLabel" runat="server" /> <asp:TextBox ID="GroupName" runat="server" ReadOnly="true" />
    <asp:ListBox ID="UserNames" runat="server" Rows="10" SelectionMode="Multiple" />
    <asp:Button ID="Accept" runat="server" OnClick="Accept_Click" />
    <asp:Button ID="Cancel" runat="server" OnClick="Cancel_Click" />
  </asp:TableCell><asp:TableCell>
    <asp:Label ID="UserNameLabel" runat="server" /> <asp:TextBox ID="UserName" runat="server" />
    <asp:Button ID="AddUserName" runat="server" OnClick="AddUserName_Click" />
    <asp:Button ID="RemoveUserName" runat="server" OnClick="RemoveUserName_Click" />
  </asp:TableCell></asp:TableRow></asp:Table>
</asp:Content>
