<%@ Page Language="C#" AutoEventWireup="false" MasterPageFile="~/UserManagement/Site.Master" Inherits="FenvoRo.SMSTemplates" %>
<%@ Register TagPrefix="telerik" Namespace="Telerik.Web.UI" Assembly="Telerik.Web.UI" %>
<asp:Content ContentPlaceHolderID="DisplayResult" runat="server">
  <asp:ScriptManager ID="ScriptManager1" runat="server" />
  <telerik:RadAjaxManager ID="RadAjaxManager1" runat="server" />
  <telerik:RadCodeBlock ID="rcbCssHandler" runat="server">
    <script type="text/javascript">function openWindow(id) { var w = document.getElementById(id); if (w) w.style.display = 'block'; }</script>
  </telerik:RadCodeBlock>
  <h2><asp:Label ID="module_header" runat="server" /></h2>
  <asp:Label ID="module_text" runat="server" />
  <div id="Wrapper" runat="server">
    <div id="LeftSideDiv" runat="server">
      <div id="LeftContentDiv" runat="server">
        <telerik:RadAjaxLoadingPanel ID="RadAjaxLoadingPanel1" runat="server"><asp:Image ID="Image1" runat="server" /></telerik:RadAjaxLoadingPanel>
        <telerik:RadAjaxPanel ID="RadAjaxPanel1" runat="server">
          <h3><asp:Label ID="lblHeader" runat="server" /></h3>
          <h4><asp:Label ID="lblSMSHeader" runat="server" /></h4>
          <p><asp:Label ID="lblSMSHelpline" runat="server" /></p>
          <telerik:RadDropDownList ID="ddlLanguage" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlLanguage_SelectedIndexChanged" />
          <telerik:RadDropDownList ID="ddlSMSTemplates" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlSMSTemplates_SelectedIndexChanged" />
          <p><asp:Label ID="lblPreview" runat="server" /></p>
        </telerik:RadAjaxPanel>
      </div>
    </div>
    <div id="RightSideDiv" runat="server">
      <div id="FunctionPanelHeaderDiv" runat="server"><asp:Label ID="FunctionPanelHeaderLbl" runat="server" /></div>
      <div id="RightSideContentDiv" runat="server">
        <div id="FunctionPanel" runat="server">
          <asp:Label ID="CreateSmsTemplateLbl" runat="server" Text="+" /><telerik:RadToolTip ID="CreateSmsTemplateLblToolTip" runat="server" TargetControlID="CreateSmsTemplateLbl" />
          <asp:Button ID="btnCreateNewSMSTemplate" runat="server" OnClick="btnCreateNewSMSTemplate_Click" />
          <asp:Label ID="EditSmsTemplateLbl" runat="server" Text="/" /><telerik:RadToolTip ID="EditSmsTemplateLblToolTip" runat="server" TargetControlID="EditSmsTemplateLbl" />
          <asp:Button ID="btnEditSMSTemplate" runat="server" OnClick="btnEditSMSTemplate_Click" />
          <asp:Label ID="DeleteSmsTemplateLbl" runat="server" Text="-" /><telerik:RadToolTip ID="DeleteSmsTemplateLblToolTip" runat="server" TargetControlID="DeleteSmsTemplateLbl" />
          <asp:Button ID="btnDeleteSMSTemplate" runat="server" OnClick="btnDeleteSMSTemplate_Click" />
        </div>
      </div>
    </div>
  </div>
  <telerik:RadWindowManager ID="radWindowManager" runat="server" />
  <telerik:RadWindow ID="RadSMSEditor" runat="server">
    <ContentTemplate>
      <asp:Label ID="lblEditorDescription" runat="server" /> <asp:TextBox ID="txtDescription" runat="server" />
      <telerik:RadEditor ID="RadEditorDK" runat="server" />
      <asp:HiddenField ID="txtID" runat="server" />
      <asp:Button ID="btnEditorSave" runat="server" Text="Save" OnClick="btnEditorSave_Click" />
      <asp:Button ID="btnEditorCancel" runat="server" Text="Cancel" />
    </ContentTemplate>
  </telerik:RadWindow>
  <telerik:RadWindow ID="ErrorWindow" runat="server">
    <ContentTemplate>
      <asp:UpdatePanel ID="ErrorUpdatePanel" runat="server"><ContentTemplate>
        <asp:Panel ID="ErrorPanel" runat="server">
          <asp:Label ID="lblErrorHeadline" runat="server" /> <asp:Label ID="lblErrorDescription" runat="server" />
          <asp:ImageButton ID="ibtnShowFullErrorDescription" runat="server" OnClick="ibtnShowFullErrorDescription_Click" />
          <asp:Label ID="lblFullErrorDescription" runat="server" />
          <asp:Button ID="btnErrorOK" runat="server" Text="OK" OnClick="btnErrorOK_Click" />
        </asp:Panel>
      </ContentTemplate></asp:UpdatePanel>
    </ContentTemplate>
  </telerik:RadWindow>
  <telerik:RadWindow ID="ConfirmWindow" runat="server">
    <ContentTemplate>
      <asp:Label ID="lblYesNoHeadline" runat="server" /> <asp:Label ID="lblYesNoDescription" runat="server" />
      <asp:Button ID="btnYesNoOk" runat="server" Text="OK" OnClick="btnYesNoOk_Click" />
      <asp:Button ID="btnYesNoCancel" runat="server" Text="Cancel" />
    </ContentTemplate>
  </telerik:RadWindow>
  <telerik:RadWindow ID="RadInfoWindow" runat="server">
    <ContentTemplate>
      <asp:Label ID="lblInfoHeader" runat="server" /> <asp:Label ID="lblInfoText" runat="server" />
      <asp:Button ID="btnOK" runat="server" Text="OK" />
    </ContentTemplate>
  </telerik:RadWindow>
</asp:Content>
