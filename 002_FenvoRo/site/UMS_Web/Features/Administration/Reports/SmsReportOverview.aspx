<%@ Page Language="C#" AutoEventWireup="false" Async="true" MasterPageFile="~/RefactorUMS2025/UMSAcademic/UMSAcademic/MasterPageAbsence.Master" Inherits="FenvoRo.SmsReportOverview" %>
<%@ Register TagPrefix="telerik" Namespace="Telerik.Web.UI" Assembly="Telerik.Web.UI" %>
<asp:Content ContentPlaceHolderID="DisplayResult" runat="server">
  <telerik:RadScriptManager ID="radScriptManager" runat="server" />
  <telerik:RadAjaxManager ID="RadAjaxManager1" runat="server" />
  <telerik:RadAjaxLoadingPanel ID="RadAjaxLoadingPanel1" runat="server"><asp:Image ID="imgLoading" runat="server" /></telerik:RadAjaxLoadingPanel>
  <h1><asp:Label ID="module_header" runat="server" /></h1>
  <asp:Label ID="module_text" runat="server" />
  <telerik:RadListView ID="GridListView" runat="server">
    <LayoutTemplate><table><tr><th>Name</th><th>User name</th><th>Sent</th><th>Type</th></tr><asp:PlaceHolder ID="itemPlaceholder" runat="server" /></table></LayoutTemplate>
    <ItemTemplate><tr><td><%# Eval("Name") %></td><td><%# Eval("UserName") %></td><td><%# Eval("SentDate") %></td><td><%# Eval("Type") %></td></tr></ItemTemplate>
  </telerik:RadListView>
</asp:Content>
