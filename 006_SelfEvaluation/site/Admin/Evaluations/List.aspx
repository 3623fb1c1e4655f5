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
            <a href="#" class="copy" onclick="return chooseForCopy(<%# Eval("Id") %>);">Copy</a>
            <asp:PlaceHolder ID="phDeleteLink" runat="server"><a href="#" class="delete" onclick="return deleteEvaluation(<%# Eval("Id") %>);">Delete</a></asp:PlaceHolder>
          </ItemTemplate>
        </telerik:GridTemplateColumn>
      </Columns>
    </MasterTableView>
  </telerik:RadGrid>
  <asp:HiddenField ID="hfEvaluationId" runat="server" />
  <asp:HiddenField ID="hfDepartmentId" runat="server" />
  <asp:HiddenField ID="hfYear" runat="server" />
  <asp:HiddenField ID="hfReviewType" runat="server" />
  <fieldset id="copyEvaluation" hidden="hidden"><legend>Copy the template to</legend>
    Department <asp:DropDownList ID="ddlDepartmentForCopy" runat="server" />
    Year <asp:DropDownList ID="ddlYearForCopy" runat="server" />
    Review type <asp:DropDownList ID="ddlReviewTypeForCopy" runat="server"><asp:ListItem>Annual</asp:ListItem><asp:ListItem>Promotion</asp:ListItem></asp:DropDownList>
    <asp:Button ID="btnCopyEvaluation" runat="server" Text="Copy" OnClick="btnCopyEvaluation_Click" OnClientClick="copyChoices();" />
  </fieldset>
  <asp:Button ID="btnDeleteEvaluation" runat="server" Text="Delete" OnClick="btnDeleteEvaluation_Click" style="display: none" />
  <script type="text/javascript">
    // a row's Copy chooses the template and shows where it goes; the copy's choices travel in the hidden fields the page reads
    function field(id) { return document.getElementById(id); }
    function chooseForCopy(id) {
      field('<%= hfEvaluationId.ClientID %>').value = id;
      field('copyEvaluation').removeAttribute('hidden');
      return false;
    }
    function copyChoices() {
      field('<%= hfDepartmentId.ClientID %>').value = field('<%= ddlDepartmentForCopy.ClientID %>').value;
      field('<%= hfYear.ClientID %>').value = field('<%= ddlYearForCopy.ClientID %>').value;
      field('<%= hfReviewType.ClientID %>').value = field('<%= ddlReviewTypeForCopy.ClientID %>').value;
    }
    function deleteEvaluation(id) {
      if (confirm('Delete this template?')) {
        field('<%= hfEvaluationId.ClientID %>').value = id;
        field('<%= btnDeleteEvaluation.ClientID %>').click();
      }
      return false;
    }
  </script>
</asp:Content>
