<%@ Page Language="C#" Inherits="SelfEvaluation.DelegateQueue" MasterPageFile="~/MasterPages/Main.master" Title="Evaluations To Review" %>
<asp:Content ContentPlaceHolderID="pageBodyContentPlaceHolder" runat="server">
  <h1><asp:Literal ID="ltrPageTitle" runat="server" /></h1>
  <p><asp:HyperLink ID="hlMyEvaluations" runat="server" NavigateUrl="~/FacultyProfile.aspx" Text="My evaluations" />
     <asp:HyperLink ID="hlAdminHome" runat="server" NavigateUrl="~/Admin/Home.aspx" Text="Administration" /></p>
  <p>Show <asp:DropDownList ID="ddlShow" runat="server"><asp:ListItem Value="All">All</asp:ListItem><asp:ListItem Value="ActionRequired">Action required</asp:ListItem></asp:DropDownList>
     Year <asp:DropDownList ID="ddlYear" runat="server" /> Last name <asp:TextBox ID="tbNameFilter" runat="server" />
     <asp:Button ID="btnFilter" runat="server" Text="Filter" OnClick="btnFilter_Click" /></p>
  <asp:GridView ID="gvQueue" runat="server" AutoGenerateColumns="false" EmptyDataText="No evaluations.">
    <Columns>
      <asp:BoundField DataField="UserDisplayName" HeaderText="Name" />
      <asp:BoundField DataField="PrimaryDelegateDisplayName" HeaderText="Primary Delegate" />
      <asp:BoundField DataField="SecondaryDelegateDisplayName" HeaderText="Secondary Delegate" />
      <asp:BoundField DataField="ReviewType" HeaderText="Review Type" />
      <asp:BoundField DataField="Level" HeaderText="At" />
      <asp:BoundField DataField="Status" HeaderText="Status" />
      <asp:HyperLinkField Text="View" DataNavigateUrlFields="ResponseId" DataNavigateUrlFormatString="~/ViewResponse.aspx?responseId={0}" />
    </Columns>
  </asp:GridView>
</asp:Content>
