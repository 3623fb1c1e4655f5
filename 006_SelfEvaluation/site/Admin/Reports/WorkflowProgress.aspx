<%@ Page Language="C#" Inherits="SelfEvaluation.Admin.Reports.WorkflowProgress" MasterPageFile="~/MasterPages/Admin.master" Title="Workflow Progress" %>
<asp:Content ContentPlaceHolderID="pageBodyContentPlaceHolder" runat="server">
  <h1>Workflow progress</h1>
  <p><asp:HyperLink ID="hlReturnLink" runat="server" NavigateUrl="~/Admin/Reports/Home.aspx" Text="Reports" /></p>
  <p>Show users <asp:DropDownList ID="ddlShowUsers" runat="server"><asp:ListItem>No</asp:ListItem><asp:ListItem>Yes</asp:ListItem></asp:DropDownList>
     Exclude secondary members <asp:DropDownList ID="ddlExcludeSecondary" runat="server"><asp:ListItem>No</asp:ListItem><asp:ListItem>Yes</asp:ListItem></asp:DropDownList>
     Review type <asp:DropDownList ID="ddlReviewType" runat="server"><asp:ListItem Value="">Any</asp:ListItem><asp:ListItem>Annual</asp:ListItem><asp:ListItem>Promotion</asp:ListItem></asp:DropDownList>
     Year <asp:DropDownList ID="ddlYear" runat="server" /></p>
  <p>Department <asp:DropDownList ID="ddlDepartment" runat="server" AutoPostBack="true" />
     Division <asp:DropDownList ID="ddlDivision" runat="server" AutoPostBack="true" />
     Subdivision <asp:DropDownList ID="ddlSubdivision" runat="server" />
     <asp:Button ID="btnRun" runat="server" Text="Run" OnClick="btnRun_Click" />
     <asp:Button ID="btnExport" runat="server" Text="Export" OnClick="btnExport_Click" /></p>
  <asp:Table ID="tblResponseCounts" runat="server" />
</asp:Content>
