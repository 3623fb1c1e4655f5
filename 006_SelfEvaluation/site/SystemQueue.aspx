<%@ Page Language="C#" Inherits="SelfEvaluation.SystemQueue" MasterPageFile="~/MasterPages/Main.master" Title="All Evaluations" %>
<asp:Content ContentPlaceHolderID="pageBodyContentPlaceHolder" runat="server">
  <h1>All Evaluations</h1>
  <p><a href="Admin/Home.aspx">Administration</a></p>
  <p>Year <asp:DropDownList ID="ddlYear" runat="server" /> Department <asp:DropDownList ID="ddlDepartment" runat="server" />
     Division <asp:DropDownList ID="ddlDivision" runat="server" /> Last name <asp:TextBox ID="tbNameFilter" runat="server" />
     <asp:Button ID="btnFilter" runat="server" Text="Filter" OnClick="btnFilter_Click" />
     <asp:HyperLink ID="hlPrintAll" runat="server" Text="Print all (zip of PDFs)" /></p>
  <asp:GridView ID="gvQueue" runat="server" AutoGenerateColumns="false" OnRowCommand="gvQueue_RowCommand" EmptyDataText="No evaluations.">
    <Columns>
      <asp:BoundField DataField="UserDisplayName" HeaderText="Name" />
      <asp:BoundField DataField="DepartmentName" HeaderText="Department" />
      <asp:BoundField DataField="PrimaryDivisionName" HeaderText="Division" />
      <asp:BoundField DataField="ReviewType" HeaderText="Review Type" />
      <asp:BoundField DataField="Level" HeaderText="At" />
      <asp:BoundField DataField="Status" HeaderText="Status" />
      <asp:HyperLinkField Text="View" DataNavigateUrlFields="ResponseId" DataNavigateUrlFormatString="~/ViewResponse.aspx?responseId={0}" />
      <asp:TemplateField><ItemTemplate><asp:LinkButton runat="server" Text="Delete" CommandName="DeleteResponse" CommandArgument='<%# Eval("ResponseId") %>' Visible='<%# Eval("CanDelete") %>' /></ItemTemplate></asp:TemplateField>
    </Columns>
  </asp:GridView>
</asp:Content>
