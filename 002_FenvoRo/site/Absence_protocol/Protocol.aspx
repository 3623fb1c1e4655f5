<%@ Page Language="C#" AutoEventWireup="false" Async="true" MasterPageFile="~/RefactorUMS2025/UMSAcademic/UMSAcademic/MasterPageAbsence.Master" Inherits="FenvoRo.Protocol" %>
<%@ Register TagPrefix="telerik" Namespace="Telerik.Web.UI" Assembly="Telerik.Web.UI" %>
<%@ Register TagPrefix="uc" TagName="SearchControls" Src="~/FenvoRo/SearchControls.ascx" %>
<%@ Register TagPrefix="uc" TagName="SearchResultControl" Src="~/FenvoRo/SearchResultControl.ascx" %>
<asp:Content ContentPlaceHolderID="FunctionMenu" runat="server">
  <uc:SearchControls ID="searchcontrol" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="DisplayResult" runat="server">
  <telerik:RadCodeBlock ID="rcbCssHandler" runat="server" />
  <asp:Label ID="module_header" runat="server" />
  <asp:Label ID="module_text" runat="server" />
  <telerik:RadAjaxLoadingPanel ID="radAjaxLoadingPanel" runat="server"><asp:Label ID="lblProgressWaiting" runat="server" /></telerik:RadAjaxLoadingPanel>
  <telerik:RadAjaxPanel ID="radAjaxPanel" runat="server">
    <uc:SearchResultControl ID="SearchResultCtl" runat="server" />
  </telerik:RadAjaxPanel>
  <telerik:RadScriptBlock ID="radScriptBlock" runat="server" />
</asp:Content>
