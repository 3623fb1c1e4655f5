<%@ Page Language="C#" AutoEventWireup="false" MasterPageFile="~/UserManagement/Site.Master" Inherits="FenvoRo.O365Overview" %>
<%@ Register TagPrefix="telerik" Namespace="Telerik.Web.UI" Assembly="Telerik.Web.UI" %>
<asp:Content ContentPlaceHolderID="DisplayResult" runat="server">
  <telerik:RadScriptManager ID="ScriptManager1" runat="server" />
  <telerik:RadAjaxManager ID="RadAjaxManager1" runat="server" />
  <telerik:RadAjaxLoadingPanel ID="RadAjaxLoadingPanel1" runat="server"><asp:Image ID="imgLoading" runat="server" /></telerik:RadAjaxLoadingPanel>
  <h2><asp:Label ID="lblModuleHeader" runat="server" /></h2>
  <asp:Label ID="lblWelcomeText" runat="server" />
  <telerik:RadListView ID="GridListView" runat="server">
    <ItemTemplate><p><a href='<%# Eval("URL") %>' target="_blank" class='<%# (bool)Eval("Active") ? "active" : "inactive" %>'><%# Eval("Title") %></a></p></ItemTemplate>
  </telerik:RadListView>
</asp:Content>
