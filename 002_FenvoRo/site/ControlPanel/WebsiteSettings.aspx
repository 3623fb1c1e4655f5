<%@ Page Language="C#" AutoEventWireup="false" Async="true" MasterPageFile="~/UserManagement/Site.Master" Inherits="FenvoRo.WebsiteSettings" %>
<asp:Content ContentPlaceHolderID="DisplayResult" runat="server">
  <asp:DropDownList ID="ddlSelectVariable" runat="server" />
  <asp:Button ID="btnShowSettings" runat="server" Text="Show" OnClick="btnShowSettings_Click" />
  <h3><asp:Label ID="lblSelectedWebsite" runat="server" /></h3>
  <asp:Label ID="lblWebsiteSettings" runat="server" />
</asp:Content>
