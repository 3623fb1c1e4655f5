<%@ Page Language="C#" AutoEventWireup="false" MasterPageFile="~/UserManagement/Site.Master" Inherits="FenvoRo.Lending" %>
<%@ Register TagPrefix="telerik" Namespace="Telerik.Web.UI" Assembly="Telerik.Web.UI" %>
<asp:Content ContentPlaceHolderID="DisplayResult" runat="server">
  <telerik:RadScriptManager ID="radScriptManager" runat="server" />
  <telerik:RadAjaxManager ID="RadAjaxManager1" runat="server" />
  <telerik:RadAjaxLoadingPanel ID="RadAjaxLoadingPanel1" runat="server"><asp:Image ID="imgLoading" runat="server" /></telerik:RadAjaxLoadingPanel>
  <h1><asp:Label ID="lblHeaderTitle" runat="server" /></h1>
  <p><asp:Label ID="lblHeaderDescription" runat="server" /></p>
  <telerik:RadListView ID="GridListView" runat="server">
    <ItemTemplate>
      <div><%# Eval("Title") %> <%# Eval("LendingDate", "{0:d}") %> <%# Eval("ReturnDate", "{0:d}") %> <%# (bool)Eval("Recalled") ? "!" : "" %></div>
    </ItemTemplate>
  </telerik:RadListView>
</asp:Content>
