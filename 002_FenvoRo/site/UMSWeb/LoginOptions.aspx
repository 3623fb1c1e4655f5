<%@ Page Language="C#" AutoEventWireup="false" Async="true" MasterPageFile="~/UserManagement/Site.Master" Inherits="FenvoRo.LoginOptions" %>
<asp:Content ContentPlaceHolderID="DisplayResult" runat="server">
  <asp:Label ID="lblTitle" runat="server" />
  <asp:CheckBoxList ID="chkAuth" runat="server">
    <asp:ListItem Text="Forms" />
    <asp:ListItem Text="Windows" />
  </asp:CheckBoxList>
  <asp:CheckBox ID="chkSetRememberMe" runat="server" />
  <asp:CheckBox ID="chkShowLogoOnLogin" runat="server" />
  <asp:Button ID="btbSetAuth" runat="server" Text="OK" OnClick="btbSetAuth_Click" />
  <asp:Label ID="lblAuthResult" runat="server" />
  <div id="AuthWebtimetablePanel" runat="server">
    <asp:Label ID="lblWebtimetableHeadline" runat="server" />
    <asp:CheckBox ID="chkUseAuthForTimetable" runat="server" />
    <asp:Button ID="btnSetTimetableAuth" runat="server" Text="OK" OnClick="btnSetTimetableAuth_Click" />
    <asp:Label ID="lblTimetableResult" runat="server" />
  </div>
  <div id="AuthDashboardApiKey" runat="server">
    <asp:Label ID="lblUmsDashboardKeysHeader" runat="server" />
    <asp:TextBox ID="txtUMSDashboardDescription" runat="server" />
    <asp:DropDownList ID="ddlExpires" runat="server">
      <asp:ListItem Value="30" Text="30" />
      <asp:ListItem Value="365" Text="365" />
      <asp:ListItem Value="0" Text="-" />
    </asp:DropDownList>
    <asp:Button ID="btnCreateKey" runat="server" Text="+" OnClick="btnCreateKey_Click" />
    <asp:Repeater ID="DashboardClientKeys" runat="server">
      <ItemTemplate>
        <div><%# Eval("Description") %> <%# Eval("Key") %> <%# Eval("ExpirationDate", "{0:d}") %> <%# Eval("CreatedBy") %>
          <asp:LinkButton runat="server" Text="X" CommandArgument='<%# Eval("ID") %>' OnCommand="btnDeleteKey_Command" /></div>
      </ItemTemplate>
    </asp:Repeater>
  </div>
</asp:Content>
