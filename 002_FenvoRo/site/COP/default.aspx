<%@ Page Language="C#" AutoEventWireup="false" MasterPageFile="~/UserManagement/Site.Master" Inherits="FenvoRo.ChangeOthersPassword" %>
<%@ Register TagPrefix="uc" TagName="SearchControls" Src="~/FenvoRo/SearchControls.ascx" %>
<%@ Register TagPrefix="uc" TagName="SearchResultControl" Src="~/FenvoRo/SearchResultControl.ascx" %>
<asp:Content ContentPlaceHolderID="FunctionMenu" runat="server">
  <uc:SearchControls ID="searchcontrol" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="DisplayResult" runat="server">
  <asp:Label ID="module_header" runat="server" />
  <asp:Label ID="module_text" runat="server" />
  <uc:SearchResultControl ID="SearchResultCtl" runat="server" />
</asp:Content>
