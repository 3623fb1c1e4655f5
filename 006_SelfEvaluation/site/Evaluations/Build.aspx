<%@ Page Language="C#" Inherits="SelfEvaluation.Evaluations.Build" MasterPageFile="~/MasterPages/Admin.master" Title="Build Evaluation" EnableEventValidation="false" %>
<asp:Content ContentPlaceHolderID="pageBodyContentPlaceHolder" runat="server">
  <h1>Evaluation template</h1>
  <asp:Panel ID="pnlFlash" runat="server" CssClass="flash" />
  <asp:HiddenField ID="hfFormId" runat="server" />
  <asp:HiddenField ID="hfDivisionsJson" runat="server" />
  <asp:HiddenField ID="hfSelectedDivisionId" runat="server" />
  <asp:HiddenField ID="hfFormObjectsJson" runat="server" />
  <asp:HiddenField ID="hfDeletedFormObjectsJson" runat="server" Value="[]" />
  <asp:HiddenField ID="hfDeletedFormFieldsJson" runat="server" Value="[]" />
  <asp:HiddenField ID="hfLastFormScopeUniqueId" runat="server" Value="0" />
  <asp:Panel ID="pnlOptions" runat="server">
    Department <asp:DropDownList ID="ddlDepartment" runat="server" />
    Division <asp:DropDownList ID="ddlDivision" runat="server" />
    Year <asp:DropDownList ID="ddlYear" runat="server" />
    Review type <asp:DropDownList ID="ddlReviewType" runat="server"><asp:ListItem>Annual</asp:ListItem><asp:ListItem>Promotion</asp:ListItem></asp:DropDownList>
    Status <asp:DropDownList ID="ddlStatus" runat="server"><asp:ListItem>Pending</asp:ListItem><asp:ListItem>Active</asp:ListItem><asp:ListItem>Archived</asp:ListItem></asp:DropDownList>
  </asp:Panel>
  <asp:Panel ID="pnlFormObjects" runat="server" />
  <asp:Button ID="btnPreviewForm" runat="server" Text="Save and preview" OnClick="PreviewFormHandler" />
  <asp:Button ID="btnSaveForm" runat="server" Text="Save" OnClick="SaveFormHandler" />
  <asp:PlaceHolder ID="phPreviewLauncher" runat="server" Visible="false"><a href="../Admin/Evaluations/Preview.aspx?evaluationId=<%= hfFormId.Value %>" target="_blank">Open the preview</a></asp:PlaceHolder>
</asp:Content>
