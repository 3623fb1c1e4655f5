<%@ Page Language="C#" Inherits="SelfEvaluation.EditResponse" MasterPageFile="~/MasterPages/Main.master" Title="Evaluation" ValidateRequest="false" %>
<%@ Register TagPrefix="telerik" Namespace="Telerik.Web.UI" Assembly="Telerik.Web.UI" %>
<%@ Register TagPrefix="se" TagName="Comments" Src="~/Controls/Comments.ascx" %>
<asp:Content ContentPlaceHolderID="pageBodyContentPlaceHolder" runat="server">
  <telerik:RadScriptManager ID="rsmScripts" runat="server" />
  <asp:PlaceHolder ID="phErrors" runat="server" Visible="false"><p class="error"><asp:PlaceHolder ID="phErrorText" runat="server" /></p></asp:PlaceHolder>
  <asp:PlaceHolder ID="phControls" runat="server">
    <asp:HiddenField ID="hfResponseId" runat="server" />
    <asp:HiddenField ID="hfResponse" runat="server" />
    <asp:HiddenField ID="hfUser" runat="server" />
    <h1><asp:Literal ID="ltrPageTitle" runat="server" /></h1>
    <p><asp:Button ID="btnSaveTop" runat="server" Text="Save" OnClick="btnSave_Click" /> <asp:Button ID="btnSubmitTop" runat="server" OnClick="btnSubmit_Click" /></p>
    <h3>Curriculum vitae</h3>
    <asp:PlaceHolder ID="phNoCurriculumVitaeTop" runat="server"><p>No curriculum vitae has been uploaded yet.</p></asp:PlaceHolder>
    <asp:HyperLink ID="hlCurriculumVitae" runat="server" Text="Curriculum vitae" />
    <asp:FileUpload ID="fuCurriculumVitae" runat="server" />
    <asp:PlaceHolder ID="phFormObjects" runat="server" />
    <se:Comments ID="downwardComments" runat="server" />
    <p><asp:Button ID="btnSaveBottom" runat="server" Text="Save" OnClick="btnSave_Click" /> <asp:Button ID="btnSubmitBottom" runat="server" OnClick="btnSubmit_Click" /></p>
  </asp:PlaceHolder>
  <telerik:RadWindow ID="rwAutoPopulate" runat="server" Title="Fill in the evaluation from" VisibleOnPageLoad="true">
    <ContentTemplate>
      <asp:Button ID="btnUseLastYear" runat="server" Text="Last year's evaluation" OnClick="btnUseLastYear_Click" />
      <asp:Button ID="btnUsePrimary" runat="server" Text="The primary evaluation" OnClick="btnUsePrimary_Click" />
      <asp:Button ID="btnSkipAutoPopulate" runat="server" Text="Start empty" />
      <asp:Button ID="btnUseLastYearAction" runat="server" Text="Last year's evaluation" OnClick="btnUseLastYear_Click" />
      <asp:Button ID="btnUsePrimaryAction" runat="server" Text="The primary evaluation" OnClick="btnUsePrimary_Click" />
    </ContentTemplate>
  </telerik:RadWindow>
  <telerik:RadWindow ID="rwMoveNext" runat="server" Title="Submit the evaluation">
    <ContentTemplate>
      <asp:Button ID="btnSaveOnly" runat="server" Text="Save only" OnClick="btnSave_Click" />
      <asp:Button ID="btnSaveAction" runat="server" Text="Save and close" OnClick="btnSaveAndClose_Click" />
      <asp:Button ID="btnSubmitAction" runat="server" Text="Submit" OnClick="btnSubmit_Click" />
    </ContentTemplate>
  </telerik:RadWindow>
  <telerik:RadWindow ID="rwError" runat="server" Title="Error" />
  <telerik:RadWindow ID="rwAutoSave" runat="server" Title="Saved" />
</asp:Content>
