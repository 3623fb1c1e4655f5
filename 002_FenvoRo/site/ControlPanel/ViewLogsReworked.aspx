<%@ Page Language="C#" AutoEventWireup="false" MasterPageFile="~/UserManagement/Site.Master" Inherits="FenvoRo.ViewLogFilesReworked" %>
<%@ Register TagPrefix="telerik" Namespace="Telerik.Web.UI" Assembly="Telerik.Web.UI" %>
<asp:Content ContentPlaceHolderID="DisplayResult" runat="server">
  <telerik:RadScriptManager ID="RadScriptManager1" runat="server" />
  <telerik:RadAjaxLoadingPanel ID="loadingPanel" runat="server" />
  <h2><asp:Label ID="module_header" runat="server" /></h2>
  <asp:Label ID="module_text" runat="server" />
  <asp:Label ID="lblWaringMessage" runat="server" />
  <telerik:RadAjaxPanel ID="test" runat="server">
    <asp:Label ID="lblHeadline" runat="server" />
    <telerik:RadDatePicker ID="startDate" runat="server" /> <telerik:RadDatePicker ID="endDate" runat="server" />
    <telerik:RadTextBox ID="count" runat="server" />
    <asp:Button ID="btnFetchReports" runat="server" Text="OK" OnClick="btnFetchReports_Click" />
    <asp:Repeater ID="LogTable" runat="server">
      <HeaderTemplate><table><tr><th>Program</th><th>Start</th><th>End</th><th>Seconds</th><th>Errors</th><th></th></tr></HeaderTemplate>
      <ItemTemplate><tr><td><%# Eval("ProgramName") %></td><td><%# Eval("RunStart") %></td><td><%# Eval("RunEnd") %></td><td><%# Eval("ElapsedSeconds") %></td><td><%# Eval("HasErrors") %></td><td><a href='?id=<%# Eval("ID") %>&amp;action=download'>log</a></td></tr></ItemTemplate>
      <FooterTemplate></table></FooterTemplate>
    </asp:Repeater>
  </telerik:RadAjaxPanel>
  <telerik:RadWindow ID="ErrorWindow" runat="server">
    <ContentTemplate>
      <asp:UpdatePanel ID="ErrorUpdatePanel" runat="server"><ContentTemplate>
        <asp:Panel ID="ErrorPanel" runat="server">
          <asp:Label ID="lblErrorHeadline" runat="server" /><asp:Label ID="lblErrorDescription" runat="server" />
          <asp:ImageButton ID="ibtnShowFullErrorDescription" runat="server" /><asp:Label ID="lblFullErrorDescription" runat="server" />
          <asp:Button ID="btnErrorOK" runat="server" Text="OK" />
        </asp:Panel>
      </ContentTemplate></asp:UpdatePanel>
    </ContentTemplate>
  </telerik:RadWindow>
</asp:Content>
