<%@ Page Language="C#" Inherits="SelfEvaluation.Admin.Departments.List" MasterPageFile="~/MasterPages/Admin.master" Title="Departments" %>
<asp:Content ContentPlaceHolderID="pageBodyContentPlaceHolder" runat="server">
  <h1>Departments, divisions and subdivisions</h1>
  <p><asp:HyperLink ID="hlReturnLink" runat="server" NavigateUrl="~/Admin/Home.aspx" Text="Administration" /></p>
  <asp:Repeater ID="rptDepartments" runat="server">
    <HeaderTemplate><ul></HeaderTemplate>
    <ItemTemplate>
      <li data-department-id="<%# Eval("Id") %>"><%# Server.HtmlEncode((string)Eval("Name")) %>
        <asp:Repeater runat="server" DataSource='<%# Eval("Divisions") %>'>
          <HeaderTemplate><ul></HeaderTemplate>
          <ItemTemplate><li data-division-id="<%# Eval("Id") %>"><%# Server.HtmlEncode((string)Eval("Name")) %>
            <asp:Repeater runat="server" DataSource='<%# Eval("Subdivisions") %>'>
              <HeaderTemplate><ul></HeaderTemplate>
              <ItemTemplate><li data-subdivision-id="<%# Eval("Id") %>"><%# Server.HtmlEncode((string)Eval("Name")) %></li></ItemTemplate>
              <FooterTemplate></ul></FooterTemplate>
            </asp:Repeater></li></ItemTemplate>
          <FooterTemplate></ul></FooterTemplate>
        </asp:Repeater>
      </li>
    </ItemTemplate>
    <FooterTemplate></ul></FooterTemplate>
  </asp:Repeater>
  <fieldset><legend>Department</legend>
    <asp:HiddenField ID="hfDepartmentId" runat="server" /> Name <asp:TextBox ID="tbDepartmentName" runat="server" />
    <asp:Button ID="btnSaveDepartment" runat="server" Text="Save" OnClick="btnSaveDepartment_Click" />
    <asp:Button ID="btnDeleteDepartment" runat="server" Text="Delete" OnClick="btnDeleteDepartment_Click" />
  </fieldset>
  <fieldset><legend>Division</legend>
    <asp:HiddenField ID="hfDivisionId" runat="server" /> Name <asp:TextBox ID="tbDivisionName" runat="server" />
    <asp:Button ID="btnSaveDivision" runat="server" Text="Save" OnClick="btnSaveDivision_Click" />
    <asp:Button ID="btnDeleteDivision" runat="server" Text="Delete" OnClick="btnDeleteDivision_Click" />
  </fieldset>
  <fieldset><legend>Subdivision</legend>
    <asp:HiddenField ID="hfSubdivisionId" runat="server" /> Name <asp:TextBox ID="tbSubdivisionName" runat="server" />
    <asp:Button ID="btnSaveSubdivision" runat="server" Text="Save" OnClick="btnSaveSubdivision_Click" />
    <asp:Button ID="btnDeleteSubdivision" runat="server" Text="Delete" OnClick="btnDeleteSubdivision_Click" />
  </fieldset>
</asp:Content>
