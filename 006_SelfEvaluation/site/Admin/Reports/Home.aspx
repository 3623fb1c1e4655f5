<%@ Page Language="C#" Inherits="SelfEvaluation.Admin.Reports.Home" MasterPageFile="~/MasterPages/Admin.master" Title="Reports" %>
<asp:Content ContentPlaceHolderID="pageBodyContentPlaceHolder" runat="server">
  <h1>Reports</h1>
  <p><asp:HyperLink ID="hlReturnLink" runat="server" NavigateUrl="~/Admin/Home.aspx" Text="Administration" /></p>
  <ul>
    <asp:PlaceHolder ID="phEvaluationCount" runat="server"><li><asp:HyperLink ID="hlEvaluationCount" runat="server" NavigateUrl="~/Admin/Reports/UserCount.aspx" Text="User count" /></li></asp:PlaceHolder>
    <asp:PlaceHolder ID="phWorkflowProgress" runat="server"><li><asp:HyperLink ID="hlWorkflowProgress" runat="server" NavigateUrl="~/Admin/Reports/WorkflowProgress.aspx" Text="Workflow progress" /></li></asp:PlaceHolder>
    <asp:PlaceHolder ID="phCustomReport" runat="server"><li><asp:HyperLink ID="hlCustomReport" runat="server" NavigateUrl="~/Admin/Reports/CustomReport.aspx" Text="Custom report" /></li></asp:PlaceHolder>
    <%-- the quantifiable questions report is opened from the custom report's page, where its evaluation and questions are chosen --%>
    <asp:PlaceHolder ID="phQuantifiableQuestions" runat="server"><li><asp:HyperLink ID="hlQuantifiableQuestions" runat="server" NavigateUrl="~/Admin/Reports/CustomReport.aspx#quantifiableQuestions" Text="Quantifiable questions" /></li></asp:PlaceHolder>
  </ul>
</asp:Content>
