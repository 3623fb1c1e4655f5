<%@ Page Language="C#" Inherits="SelfEvaluation.Admin.Reports.QuantifiableQuestions" MasterPageFile="~/MasterPages/Admin.master" Title="Quantifiable Questions" %>
<asp:Content ContentPlaceHolderID="pageBodyContentPlaceHolder" runat="server">
  <h1>Quantifiable questions</h1>
  <p><asp:HyperLink ID="hlReturnLink" runat="server" NavigateUrl="~/Admin/Reports/Home.aspx" Text="Reports" />
     <asp:LinkButton ID="lbExport" runat="server" Text="Export to Excel" OnClick="lbExport_Click" /></p>
  <asp:Table ID="tblAnswerData" runat="server" />
</asp:Content>
