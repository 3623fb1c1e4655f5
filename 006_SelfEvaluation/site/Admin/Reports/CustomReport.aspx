<%@ Page Language="C#" Inherits="SelfEvaluation.Admin.Reports.CustomReport" MasterPageFile="~/MasterPages/Admin.master" Title="Custom Report" %>
<asp:Content ContentPlaceHolderID="pageBodyContentPlaceHolder" runat="server">
  <h1>Custom report</h1>
  <p><asp:HyperLink ID="hlReturnLink" runat="server" NavigateUrl="~/Admin/Reports/Home.aspx" Text="Reports" /></p>
  <p>Exclude secondary members <asp:DropDownList ID="ddlExcludeSecondary" runat="server"><asp:ListItem>No</asp:ListItem><asp:ListItem>Yes</asp:ListItem></asp:DropDownList>
     Department <asp:DropDownList ID="ddlDepartment" runat="server" AutoPostBack="true" />
     Division <asp:DropDownList ID="ddlDivision" runat="server" AutoPostBack="true" />
     Subdivision <asp:DropDownList ID="ddlSubdivision" runat="server" /></p>
  <asp:HiddenField ID="hfEvaluationsJson" runat="server" />
  <asp:HiddenField ID="hfFormObjectsJson" runat="server" />
  <asp:HiddenField ID="hfDivisionsJson" runat="server" />
  <asp:HiddenField ID="hfSubdivisionsJson" runat="server" />
  <asp:HiddenField ID="hfTorrelioRanksJson" runat="server" />
  <asp:HiddenField ID="hfMedSchoolTitlesJson" runat="server" />
</asp:Content>
