<%@ Page Language="C#" AutoEventWireup="false" MasterPageFile="~/FenvoRo/UMSDashboard.Master" Inherits="FenvoRo.WebActivity" %>
<%@ Register TagPrefix="telerik" Namespace="Telerik.Web.UI" Assembly="Telerik.Web.UI" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <telerik:RadScriptManager ID="rsm1" runat="server" />
  <telerik:RadHtmlChart ID="WebActivityChart" runat="server" />
  <telerik:RadHtmlChart ID="WebActivityDistributionChart" runat="server" />
</asp:Content>
