<%@ Page Language="C#" AutoEventWireup="false" MasterPageFile="~/UserManagement/Site.Master" Inherits="FenvoRo.ViewLogFiles" %>
<%@ Register TagPrefix="telerik" Namespace="Telerik.Web.UI" Assembly="Telerik.Web.UI" %>
<asp:Content ContentPlaceHolderID="DisplayResult" runat="server">
  <telerik:RadScriptManager ID="RadScriptManager1" runat="server" />
  <h2><asp:Label ID="module_header" runat="server" /></h2>
  <asp:Label ID="module_text" runat="server" />
  <asp:Label ID="lblWaringMessage" runat="server" />
  <telerik:RadAjaxPanel ID="radAjaxPanel1" runat="server">
    <asp:Label ID="lblHeadline" runat="server" />
    <telerik:RadGrid ID="RadLogFiles" runat="server" AllowPaging="true" AllowSorting="true" OnNeedDataSource="RadLogFiles_NeedDataSource"
      OnPageIndexChanged="RadGrid1_PageIndexChanged" OnPageSizeChanged="RadGrid1_PageSizeChanged" OnSortCommand="RadGrid1_SortCommand"
      OnInit="RadLogFiles_Init" OnPreRender="RadLogFiles_PreRender">
      <MasterTableView><Columns>
        <telerik:GridBoundColumn DataField="ID" /><telerik:GridBoundColumn DataField="ProgramName" />
        <telerik:GridTemplateColumn UniqueName="LogTemplateColumn"><ItemTemplate><a href='?id=<%# Eval("ID") %>&action=1'>log</a></ItemTemplate></telerik:GridTemplateColumn>
      </Columns></MasterTableView>
    </telerik:RadGrid>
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
