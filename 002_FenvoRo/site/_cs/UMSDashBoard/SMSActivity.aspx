<%@ Page Language="C#" AutoEventWireup="false" MasterPageFile="~/FenvoRo/UMSDashboard.Master" Inherits="FenvoRo.SMSActivity" %>
<%@ Register TagPrefix="telerik" Namespace="Telerik.Web.UI" Assembly="Telerik.Web.UI" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <telerik:RadHtmlChart ID="SMSActivityChart" runat="server" />
  <telerik:RadHtmlChart ID="SMSDistriChart" runat="server" />
  <telerik:RadHtmlChart ID="SMSOutActivityChart" runat="server" />
</asp:Content>
