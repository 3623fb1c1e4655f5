<%@ Page Language="C#" AutoEventWireup="false" MasterPageFile="~/UserManagement/Site.Master" Inherits="FenvoRo.LoggedIn.Default" %>
<asp:Content ContentPlaceHolderID="DisplayResult" runat="server">
  <h1><asp:Label ID="module_header" runat="server" /></h1>
  <asp:Label ID="user_info" runat="server" />
</asp:Content>
