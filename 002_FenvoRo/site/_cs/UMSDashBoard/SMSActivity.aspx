<%@ Page Language="C#" AutoEventWireup="false" MasterPageFile="~/UserManagement/Site.Master" Inherits="FenvoRo.SMSActivity" %>
<%@ Register TagPrefix="telerik" Namespace="Telerik.Web.UI" Assembly="Telerik.Web.UI" %>
<asp:Content ContentPlaceHolderID="DisplayResult" runat="server">
  <telerik:RadCodeBlock ID="rcbScripts" runat="server"></telerik:RadCodeBlock>
  <telerik:RadHtmlChart ID="SMSActivityChart" runat="server" />
  <telerik:RadHtmlChart ID="SMSOutActivityChart" runat="server" />
  <telerik:RadHtmlChart ID="SMSDistriChart" runat="server" />
</asp:Content>
