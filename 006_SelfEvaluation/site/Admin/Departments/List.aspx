<%@ Page Language="C#" Inherits="SelfEvaluation.Admin.Departments.List" MasterPageFile="~/MasterPages/Admin.master" Title="Departments" %>
<asp:Content ContentPlaceHolderID="pageBodyContentPlaceHolder" runat="server">
  <h1>Departments, divisions and subdivisions</h1>
  <p><asp:HyperLink ID="hlReturnLink" runat="server" NavigateUrl="~/Admin/Home.aspx" Text="Administration" /></p>
  <asp:Repeater ID="rptDepartments" runat="server">
    <HeaderTemplate><ul></HeaderTemplate>
    <ItemTemplate>
      <li data-department-id="<%# Eval("Id") %>"><a href="#" onclick="return choose(this, 0);"><%# Server.HtmlEncode((string)Eval("Name")) %></a>
        <asp:Repeater runat="server" DataSource='<%# Eval("Divisions") %>'>
          <HeaderTemplate><ul></HeaderTemplate>
          <ItemTemplate><li data-division-id="<%# Eval("Id") %>"><a href="#" onclick="return choose(this, 1);"><%# Server.HtmlEncode((string)Eval("Name")) %></a>
            <asp:Repeater runat="server" DataSource='<%# Eval("Subdivisions") %>'>
              <HeaderTemplate><ul></HeaderTemplate>
              <ItemTemplate><li data-subdivision-id="<%# Eval("Id") %>"><a href="#" onclick="return choose(this, 2);"><%# Server.HtmlEncode((string)Eval("Name")) %></a></li></ItemTemplate>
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
    <input type="button" value="New" onclick="clearLevel(0);" />
  </fieldset>
  <fieldset><legend>Division</legend>
    <asp:HiddenField ID="hfDivisionId" runat="server" /> Name <asp:TextBox ID="tbDivisionName" runat="server" />
    <asp:Button ID="btnSaveDivision" runat="server" Text="Save" OnClick="btnSaveDivision_Click" />
    <asp:Button ID="btnDeleteDivision" runat="server" Text="Delete" OnClick="btnDeleteDivision_Click" />
    <input type="button" value="New" onclick="clearLevel(1);" />
  </fieldset>
  <fieldset><legend>Subdivision</legend>
    <asp:HiddenField ID="hfSubdivisionId" runat="server" /> Name <asp:TextBox ID="tbSubdivisionName" runat="server" />
    <asp:Button ID="btnSaveSubdivision" runat="server" Text="Save" OnClick="btnSaveSubdivision_Click" />
    <asp:Button ID="btnDeleteSubdivision" runat="server" Text="Delete" OnClick="btnDeleteSubdivision_Click" />
    <input type="button" value="New" onclick="clearLevel(2);" />
  </fieldset>
  <script type="text/javascript">
    // a click on a name chooses it for editing (its id and name, and those of the units above it, in the levels' fields) and as the
    // parent of a new unit of the next level; "New" empties the level's fields, so that Save adds one
    var ids = ['<%= hfDepartmentId.ClientID %>', '<%= hfDivisionId.ClientID %>', '<%= hfSubdivisionId.ClientID %>'];
    var names = ['<%= tbDepartmentName.ClientID %>', '<%= tbDivisionName.ClientID %>', '<%= tbSubdivisionName.ClientID %>'];
    function clearLevel(level) {
      for (var i = level; i < ids.length; i++) {
        document.getElementById(ids[i]).value = '';
        document.getElementById(names[i]).value = '';
      }
    }
    var kinds = ['department', 'division', 'subdivision'];
    function choose(link, level) {
      clearLevel(level);
      // the unit and the units above it
      for (var item = link.parentNode; level >= 0; level--, item = item.parentNode.parentNode) {
        document.getElementById(ids[level]).value = item.getAttribute('data-' + kinds[level] + '-id');
        document.getElementById(names[level]).value = item.firstElementChild.textContent;
      }
      return false;
    }
  </script>
</asp:Content>
