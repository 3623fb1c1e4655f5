<%@ Page Language="C#" AutoEventWireup="false" Async="true" MasterPageFile="~/RefactorUMS2025/UMSAcademic/UMSAcademic/MasterPageAbsence.Master" Inherits="FenvoRo.Admin" %>
<%@ Register TagPrefix="uc" TagName="SearchResultControl" Src="~/FenvoRo/SearchResultControl.ascx" %>
<asp:Content ContentPlaceHolderID="DisplayResult" runat="server">
  <asp:ScriptManager ID="ToolkitScriptManager1" runat="server" />
  <asp:Label ID="module_header" runat="server" />
  <asp:Label ID="module_text" runat="server" />
  <uc:SearchResultControl ID="SearchResultCtl" runat="server" />
</asp:Content>
