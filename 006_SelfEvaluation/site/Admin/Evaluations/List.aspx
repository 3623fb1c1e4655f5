<%@ Page Language="C#" Inherits="SelfEvaluation.Admin.Evaluations.List" MasterPageFile="~/MasterPages/Admin.master" Title="Evaluation templates" %>
<%@ Register TagPrefix="telerik" Namespace="Telerik.Web.UI" Assembly="Telerik.Web.UI" %>
<asp:Content ContentPlaceHolderID="pageBodyContentPlaceHolder" runat="server">
  <h1>Evaluation templates</h1>
  <p><asp:HyperLink ID="hlReturnLink" runat="server" NavigateUrl="~/Admin/Home.aspx" Text="Administration" /></p>
  <asp:Panel ID="pnlFlash" runat="server" CssClass="flash" />
  <telerik:RadScriptManager ID="RadScriptManager1" runat="server" />
  <telerik:RadGrid ID="rgEvaluations" runat="server" AutoGenerateColumns="false" OnNeedDataSource="rgEvaluations_NeedDataSource" OnItemDataBound="rgEvaluations_ItemDataBound">
    <MasterTableView>
      <Columns>
        <telerik:GridBoundColumn DataField="Year" HeaderText="Year" />
        <telerik:GridBoundColumn DataField="Department.Name" UniqueName="Department" HeaderText="Department" />
        <telerik:GridBoundColumn DataField="ReviewType" HeaderText="Review type" />
        <telerik:GridBoundColumn DataField="Status" HeaderText="Status" />
        <telerik:GridTemplateColumn UniqueName="Actions">
          <ItemTemplate>
            <asp:PlaceHolder ID="phEditLink" runat="server"><a href="../../Evaluations/Build.aspx?evaluationId=<%# Eval("Id") %>">Edit</a></asp:PlaceHolder>
            <a href="Preview.aspx?evaluationId=<%# Eval("Id") %>">Preview</a>
            <asp:PlaceHolder ID="phDeleteLink" runat="server"><span class="delete">Delete</span></asp:PlaceHolder>
          </ItemTemplate>
        </telerik:GridTemplateColumn>
      </Columns>
    </MasterTableView>
  </telerik:RadGrid>
  <asp:HiddenField ID="hfEvaluationId" runat="server" />
  <asp:HiddenField ID="hfDepartmentId" runat="server" />
  <asp:HiddenField ID="hfYear" runat="server" />
  <asp:HiddenField ID="hfReviewType" runat="server" />
  <fieldset><legend>Copy</legend>
    <asp:DropDownList ID="ddlDepartmentForCopy" runat="server" />
    <asp:DropDownList ID="ddlYearForCopy" runat="server" />
    <asp:DropDownList ID="ddlReviewTypeForCopy" runat="server"><asp:ListItem>Annual</asp:ListItem><asp:ListItem>Promotion</asp:ListItem></asp:DropDownList>
    <asp:Button ID="btnCopyEvaluation" runat="server" Text="Copy" OnClick="btnCopyEvaluation_Click" />
  </fieldset>
  <asp:Button ID="btnDeleteEvaluation" runat="server" Text="Delete" OnClick="btnDeleteEvaluation_Click" />
</asp:Content>
