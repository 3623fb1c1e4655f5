<%@ Page Language="C#" Inherits="SelfEvaluation.ViewResponse" MasterPageFile="~/MasterPages/Main.master" Title="Evaluation" %>
<%@ Register TagPrefix="telerik" Namespace="Telerik.Web.UI" Assembly="Telerik.Web.UI" %>
<%@ Register TagPrefix="se" TagName="PastEvaluations" Src="~/Controls/PastEvaluations.ascx" %>
<%@ Register TagPrefix="se" TagName="Comments" Src="~/Controls/Comments.ascx" %>
<asp:Content ContentPlaceHolderID="pageBodyContentPlaceHolder" runat="server">
  <telerik:RadScriptManager ID="rsmScripts" runat="server" />
  <asp:HiddenField ID="hfResponseId" runat="server" />
  <asp:HiddenField ID="hfResponse" runat="server" />
  <asp:HiddenField ID="hfUser" runat="server" />
  <p><asp:HyperLink ID="hlReturnLink" runat="server" Text="Back to the queue" /> <asp:HyperLink ID="hlCreatePdf" runat="server" Text="PDF" /></p>
  <h1><asp:Literal ID="ltrPageTitle" runat="server" /></h1>
  <p>Login <asp:Label ID="lblUsername" runat="server" /> Name <asp:Label ID="lblDisplayName" runat="server" /> Employee number <asp:Label ID="lblEmployeeNumber" runat="server" /><br />
     Department <asp:Label ID="lblDepartment" runat="server" /> Division <asp:Label ID="lblDivision" runat="server" /> Hospital title <asp:Label ID="lblHospitalTitle" runat="server" /></p>
  <p><asp:Button ID="btnSaveTop" runat="server" Text="Save" OnClick="btnSave_Click" />
     <asp:DropDownList ID="ddlMovePreviousTop" runat="server" /><asp:Button ID="btnMovePreviousTop" runat="server" OnCommand="btnMovePrevious_Click" CommandArgument="Top" />
     <asp:DropDownList ID="ddlMoveNextTop" runat="server" /><asp:Button ID="btnMoveNextTop" runat="server" OnCommand="btnMoveNext_Click" CommandArgument="Top" />
     <asp:Button ID="btnReopenTop" runat="server" Text="Reopen" OnClick="btnReopen_Click" /></p>
  <asp:PlaceHolder ID="phFormObjects" runat="server" />
  <asp:PlaceHolder ID="phCurriculumVitaeSection" runat="server">
    <h3>Curriculum vitae</h3>
    <asp:PlaceHolder ID="phNoCurriculumVitaeTop" runat="server" Visible="false"><p>No curriculum vitae has been uploaded yet.</p></asp:PlaceHolder>
    <asp:PlaceHolder ID="phNoCurriculumVitaeNoManage" runat="server" Visible="false"><p>No curriculum vitae has been uploaded.</p></asp:PlaceHolder>
    <asp:HyperLink ID="hlCurriculumVitae" runat="server" Text="Curriculum vitae" />
    <asp:FileUpload ID="fuCurriculumVitae" runat="server" />
  </asp:PlaceHolder>
  <se:PastEvaluations ID="pastEvaluations" runat="server" />
  <se:Comments ID="upwardComments" runat="server" />
  <asp:PlaceHolder ID="phAssessments" runat="server" />
  <p><asp:Button ID="btnSaveBottom" runat="server" Text="Save" OnClick="btnSave_Click" />
     <asp:DropDownList ID="ddlMovePreviousBottom" runat="server" /><asp:Button ID="btnMovePreviousBottom" runat="server" OnCommand="btnMovePrevious_Click" CommandArgument="Bottom" />
     <asp:DropDownList ID="ddlMoveNextBottom" runat="server" /><asp:Button ID="btnMoveNextBottom" runat="server" OnCommand="btnMoveNext_Click" CommandArgument="Bottom" />
     <asp:Button ID="btnReopenBottom" runat="server" Text="Reopen" OnClick="btnReopen_Click" /></p>
  <telerik:RadWindow ID="rwMoveNext" runat="server" Title="Move the evaluation on">
    <ContentTemplate>
      <asp:Button ID="btnMoveNextActionTop" runat="server" Text="Move on" OnCommand="btnMoveNext_Click" CommandArgument="Top" />
      <asp:Button ID="btnMoveNextActionBottom" runat="server" Text="Move on" OnCommand="btnMoveNext_Click" CommandArgument="Bottom" />
    </ContentTemplate>
  </telerik:RadWindow>
</asp:Content>
