<%@ Page Language="C#" Inherits="SelfEvaluation.Admin.Users.List" MasterPageFile="~/MasterPages/Admin.master" Title="Users" %>
<%@ Register TagPrefix="telerik" Namespace="Telerik.Web.UI" Assembly="Telerik.Web.UI" %>
<asp:Content ContentPlaceHolderID="pageBodyContentPlaceHolder" runat="server">
  <h1>Users</h1>
  <p><asp:HyperLink ID="hlReturnLink" runat="server" NavigateUrl="~/Admin/Home.aspx" Text="Administration" /></p>
  <asp:Panel ID="pnlFlash" runat="server" CssClass="flash" />
  <p>Department <asp:DropDownList ID="ddlDepartment" runat="server" AutoPostBack="true" />
     Division <asp:DropDownList ID="ddlDivision" runat="server" AutoPostBack="true" />
     Subdivision <asp:DropDownList ID="ddlSubdivision" runat="server" />
     Name <asp:TextBox ID="tbNameFilter" runat="server" />
     <asp:Button ID="btnFilter" runat="server" Text="Filter" OnClick="btnFilter_Click" /></p>
  <p><asp:HyperLink ID="hlAdd" runat="server" Text="Add" /> <asp:HyperLink ID="hlExport" runat="server" Text="Export" /> <asp:HyperLink ID="hlImport" runat="server" Text="Import" /></p>
  <telerik:RadScriptManager ID="RadScriptManager1" runat="server" />
  <telerik:RadGrid ID="rgUsers" runat="server" AutoGenerateColumns="false" AllowPaging="true" PageSize="25" AllowSorting="true" OnNeedDataSource="rgUsers_NeedDataSource" OnItemDataBound="rgUsers_ItemDataBound">
    <MasterTableView>
      <Columns>
        <telerik:GridBoundColumn DataField="Login" HeaderText="Login" />
        <telerik:GridBoundColumn DataField="LastName" HeaderText="Last name" />
        <telerik:GridBoundColumn DataField="FirstName" HeaderText="First name" />
        <telerik:GridBoundColumn DataField="UserType" HeaderText="Type" />
        <telerik:GridTemplateColumn UniqueName="Actions">
          <ItemTemplate>
            <asp:LinkButton ID="lbImpersonate" runat="server" Text="Impersonate" OnClick="lbImpersonate_Click" />
            <asp:HyperLink ID="hlDelete" runat="server" Text="Delete" />
          </ItemTemplate>
        </telerik:GridTemplateColumn>
      </Columns>
      <PagerTemplate><telerik:RadComboBox ID="PageSizeComboBox" runat="server" /></PagerTemplate>
    </MasterTableView>
  </telerik:RadGrid>
  <asp:HiddenField ID="hfUserId" runat="server" />
  <asp:Button ID="btnDeleteUser" runat="server" Text="Delete" OnClick="btnDeleteUser_Click" />
  <asp:HiddenField ID="hfDepartmentFilter" runat="server" />
  <asp:HiddenField ID="hfDivisionFilter" runat="server" />
  <asp:HiddenField ID="hfSubdivisionFilter" runat="server" />
  <asp:HiddenField ID="hfNameFilter" runat="server" />
  <asp:HiddenField ID="hfSortExpression" runat="server" />
  <asp:HiddenField ID="hfSortDirection" runat="server" />
  <asp:HiddenField ID="hfPageIndex" runat="server" />
</asp:Content>
