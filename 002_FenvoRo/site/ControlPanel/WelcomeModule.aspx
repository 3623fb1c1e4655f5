<%@ Page Language="C#" AutoEventWireup="false" MasterPageFile="~/UserManagement/Site.Master" Inherits="FenvoRo.WelcomeModule.WelcomeModule" %>
<%@ Register TagPrefix="telerik" Namespace="Telerik.Web.UI" Assembly="Telerik.Web.UI" %>
<asp:Content ContentPlaceHolderID="DisplayResult" runat="server">
  <script type="text/javascript">function openWindow(id) { var w = document.getElementById(id); if (w) w.style.display = 'block'; }</script>
  <asp:Label ID="module_header" runat="server" />
  <asp:Label ID="module_text" runat="server" />
  <asp:ScriptManager ID="ScriptManager1" runat="server" />
  <telerik:RadAjaxManager ID="RadAjaxManager1" runat="server" />
  <telerik:RadAjaxLoadingPanel ID="RadAjaxLoadingPanel1" runat="server" />
  <asp:Image ID="Image1" runat="server" />
  <telerik:RadAjaxPanel ID="RadAjaxPanel1" runat="server" />
  <div id="Wrapper" runat="server"></div>
  <div id="LeftContentDiv" runat="server"></div>
  <div id="HeaderLeftSideDiv" runat="server"></div>
  <asp:Label ID="lblWebsiteSettingsHeadline" runat="server" />
  <div id="WelcomeModuleContentDiv" runat="server"></div>
  <table id="WelcomeModuleTableList" runat="server"></table>
  <div id="SettingsDiv" runat="server"></div>
  <asp:Label ID="lblSettingsHelpline" runat="server" />
  <telerik:RadDropDownList ID="ddlSettings" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlSettings_SelectedIndexChanged" />
  <asp:Button ID="btnCreateNewSetting" runat="server" OnClick="btnCreateNewSetting_Click" />
  <asp:Button ID="btnDeleteSettings" runat="server" OnClick="btnDeleteSettings_Click" />
  <asp:Label ID="lblLinkToTestPortal" runat="server" />
  <telerik:RadListBox ID="ActiveList" runat="server" AutoPostBack="true" TransferToID="InactiveList" OnSelectedIndexChanged="ActiveList_SelectedIndexChanged" OnTransferred="ActiveList_Transferred"><HeaderTemplate><asp:Label ID="lblActiveListHeader" runat="server" /></HeaderTemplate></telerik:RadListBox>
  <telerik:RadListBox ID="InactiveList" runat="server" AutoPostBack="true" OnSelectedIndexChanged="InactiveList_SelectedIndexChanged"><HeaderTemplate><asp:Label ID="lblInactiveListHeader" runat="server" /></HeaderTemplate></telerik:RadListBox>
  <asp:Button ID="btnSaveOrder" runat="server" OnClick="btnSaveOrder_Click" />
  <div id="RightSideDiv" runat="server"></div>
  <div id="FunctionPanelHeaderDiv" runat="server"></div>
  <asp:Label ID="lblFunctionHeader" runat="server" />
  <div id="RightSideContentDiv" runat="server"></div>
  <div id="FunctionPanel" runat="server"></div>
  <div id="lblAddBtnDiv" runat="server"></div>
  <telerik:RadToolTip ID="lblAddBtnToolTip" runat="server" />
  <asp:Label ID="lblAddBtn" runat="server" />
  <div id="lblEditBtnDiv" runat="server"></div>
  <telerik:RadToolTip ID="lblEditBtnToolTip" runat="server" />
  <asp:Label ID="lblEditBtn" runat="server" />
  <div id="lblDeleteBtnDiv" runat="server"></div>
  <telerik:RadToolTip ID="lblDeleteBtnToolTip" runat="server" />
  <asp:Label ID="lblDeleteBtn" runat="server" />
  <div id="lblPreviewBtnDiv" runat="server"></div>
  <telerik:RadToolTip ID="lblPreviewBtnToolTip" runat="server" />
  <asp:Label ID="lblPreviewBtn" runat="server" />
  <div id="lblChangeStyleBtnDiv" runat="server"></div>
  <telerik:RadToolTip ID="lblChangeStyleBtnToolTip" runat="server" />
  <asp:Label ID="lblChangeStyleBtn" runat="server" />
  <div id="lblSettingsButtonDiv" runat="server"></div>
  <telerik:RadToolTip ID="lblSettingsButtonToolTip" runat="server" />
  <asp:Label ID="lblSettingsButton" runat="server" />
  <asp:Button ID="btnAdd" runat="server" OnClick="btnAdd_Click" />
  <asp:Button ID="btnEdit" runat="server" OnClick="btnEdit_Click" />
  <asp:Button ID="btnDelete" runat="server" OnClick="btnDelete_Click" />
  <asp:Button ID="btnShowPreview" runat="server" OnClick="btnShowPreview_Click" />
  <asp:Button ID="btnChangeStyle" runat="server" OnClick="btnChangeStyle_Click" />
  <asp:Button ID="btnSettings" runat="server" OnClick="btnSettings_Click" />
  <telerik:RadWindow ID="createNewPageWindow" runat="server" />
  <asp:Label ID="lblNewPageHeadline" runat="server" />
  <asp:Label ID="lblNewPageType" runat="server" />
  <asp:Label ID="lblNewPageDescription" runat="server" />
  <telerik:RadDropDownList ID="ddlNewPages" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlNewPages_SelectedIndexChanged" />
  <asp:TextBox ID="txtHeadline" runat="server" />
  <asp:Button ID="btnAddOK" runat="server" OnClick="btnAddOK_Click" />
  <telerik:RadWindow ID="createNewPortalWindow" runat="server" />
  <asp:Label ID="lblNewPortalHeadline" runat="server" />
  <asp:Label ID="lblNewPortalDescription" runat="server" />
  <asp:TextBox ID="txtPortalDescription" runat="server" />
  <asp:Button ID="btnAddPortal" runat="server" OnClick="btnAddSetting_Click" />
  <asp:Button ID="btnPortalCancel" runat="server" />
  <telerik:RadWindow ID="newStyleWindow" runat="server" />
  <asp:Label ID="lblStyleHeadline" runat="server" />
  <asp:Label ID="lblStyleDescription" runat="server" />
  <asp:TextBox ID="txtStyleDescription" runat="server" />
  <asp:Button ID="btnAddStyle" runat="server" OnClick="btnAddStyle_Click" />
  <telerik:RadWindow ID="previewWindow" runat="server" />
  <div id="SelectedCSS" runat="server"></div>
  <telerik:RadTabStrip ID="RadTabStrip2" runat="server" />
  <telerik:RadMultiPage ID="RadMultiPage2" runat="server" />
  <telerik:RadPageView ID="RadPreviewDK" runat="server" />
  <asp:Image ID="SchoolLogoDK" runat="server" />
  <asp:Label ID="lblHeaderPreviewDK" runat="server" />
  <asp:Label ID="lblSublinePreviewDK" runat="server" />
  <div id="CustomContent" runat="server"></div>
  <asp:Label ID="lblPreviewDK" runat="server" />
  <asp:ImageButton ID="btnBack" runat="server" />
  <asp:ImageButton ID="btnNext" runat="server" />
  <telerik:RadPageView ID="RadPreviewUS" runat="server" />
  <asp:Image ID="SchoolImageUK" runat="server" />
  <asp:Label ID="lblHeaderPreviewUS" runat="server" />
  <asp:Label ID="lblSublinePreviewUS" runat="server" />
  <div id="CustomContent2" runat="server"></div>
  <asp:Label ID="lblPreviewUS" runat="server" />
  <asp:ImageButton ID="ImageButton1" runat="server" />
  <asp:ImageButton ID="ImageButton2" runat="server" />
  <telerik:RadPageView ID="RadPreviewDE" runat="server" />
  <asp:Image ID="SchoolImageDE" runat="server" />
  <asp:Label ID="lblHeaderPreviewDE" runat="server" />
  <asp:Label ID="lblSublinePreviewDE" runat="server" />
  <div id="Div1" runat="server"></div>
  <asp:Label ID="lblPreviewDE" runat="server" />
  <asp:ImageButton ID="ImageButton3" runat="server" />
  <asp:ImageButton ID="ImageButton4" runat="server" />
  <telerik:RadWindow ID="RadWindowWithEditor" runat="server" />
  <telerik:RadTabStrip ID="RadTabStrip1" runat="server"><Tabs><telerik:RadTab Value="0" /><telerik:RadTab Value="1" /><telerik:RadTab Value="2" /></Tabs></telerik:RadTabStrip>
  <telerik:RadMultiPage ID="RadMultiPage1" runat="server" />
  <telerik:RadPageView ID="RadPageView1" runat="server" />
  <telerik:RadEditor ID="RadEditorDK" runat="server" />
  <telerik:RadPageView ID="RadPageView2" runat="server" />
  <telerik:RadEditor ID="RadEditorENG" runat="server" />
  <telerik:RadPageView ID="RadPageView3" runat="server" />
  <telerik:RadEditor ID="RadEditorDE" runat="server" />
  <asp:Button ID="btnEditorSave" runat="server" OnClick="btnEditorSave_Click" />
  <asp:Button ID="btnEditorCancel" runat="server" />
  <telerik:RadWindow ID="ErrorWindow" runat="server" />
  <asp:UpdatePanel ID="ErrorUpdatePanel" runat="server" UpdateMode="Conditional"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
  <asp:Panel ID="ErrorPanel" runat="server" />
  <asp:Label ID="lblErrorHeadline" runat="server" />
  <asp:Label ID="lblErrorDescription" runat="server" />
  <asp:ImageButton ID="ibtnShowFullErrorDescription" runat="server" OnClick="ibtnShowFullErrorDescription_Click" />
  <asp:Label ID="lblFullErrorDescription" runat="server" />
  <asp:Button ID="btnErrorOK" runat="server" OnClick="btnErrorOK_Click" />
  <telerik:RadWindow ID="YesNoWindow" runat="server" />
  <asp:Label ID="lblYesNoHeadline" runat="server" />
  <asp:Label ID="lblYesNoDescription" runat="server" />
  <asp:Button ID="btnYesNoOk" runat="server" OnClick="btnYesNoOk_Click" />
  <asp:Button ID="btnYesNoCancel" runat="server" />
  <telerik:RadWindow ID="RadSettingsWindow" runat="server" />
  <asp:Label ID="lblSchoolInfoHeadline" runat="server" />
  <asp:Label ID="lblSchoolInfoHelpline" runat="server" />
  <asp:Label ID="lblPortalTitleDK" runat="server" />
  <asp:TextBox ID="txtPortalTitleDK" runat="server" />
  <asp:Label ID="lblPortalTitleUS" runat="server" />
  <asp:TextBox ID="txtPortalTitleUS" runat="server" />
  <asp:Label ID="lblPortalTitleDE" runat="server" />
  <asp:TextBox ID="txtPortalTitleDE" runat="server" />
  <asp:Label ID="lblSloganDK" runat="server" />
  <asp:TextBox ID="txtSloganDK" runat="server" />
  <asp:Label ID="lblSloganUS" runat="server" />
  <asp:TextBox ID="txtSloganUS" runat="server" />
  <asp:Label ID="lblSloganDE" runat="server" />
  <asp:TextBox ID="txtSloganDE" runat="server" />
  <asp:Button ID="btnSaveSettings" runat="server" OnClick="btnSaveSettings_Click" />
  <telerik:RadWindow ID="ChangeStyleWindow" runat="server" />
  <asp:UpdatePanel ID="ChangeStyleUpdatePanel" runat="server" UpdateMode="Conditional"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
  <div id="StyleDiv" runat="server"></div>
  <asp:Label ID="lblNewStyleHeadline" runat="server" />
  <asp:Label ID="lblNewStyleHelpline" runat="server" />
  <telerik:RadDropDownList ID="ddlStyleSheet" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlStyleSheet_SelectedIndexChanged" />
  <asp:Button ID="btnCreateNewStyle" runat="server" OnClick="btnCreateNewStyle_Click" />
  <asp:Button ID="btnSelectStyle" runat="server" OnClick="btnSelectStyle_Click" />
  <div id="ExtendedStyleSetting" runat="server"></div>
  <asp:Label ID="lblStyleSheetHeadline" runat="server" />
  <asp:Label ID="lblCssHelpline" runat="server" />
  <asp:Label ID="lblSelectedCSS" runat="server" />
  <telerik:RadAsyncUpload ID="radUploadCSS" runat="server" TargetFolder="~/WelcomeModule/Css" OnFileUploaded="radUploadCSS_FileUploaded" />
  <asp:Label ID="lblBackgroundHeadline" runat="server" />
  <asp:Label ID="lblBackgroundHelpline" runat="server" />
  <asp:Image ID="imgBackground" runat="server" />
  <telerik:RadAsyncUpload ID="radUploadBackground" runat="server" TargetFolder="~/WelcomeModule/Images" OnFileUploaded="radUploadBackground_FileUploaded" />
  <asp:Label ID="lblBackgroundImageHelpline" runat="server" />
  <asp:Button ID="btnDeleteStyle" runat="server" OnClick="btnDeleteStyle_Click" />
  <asp:Button ID="btnSaveStyle" runat="server" OnClick="btnSaveStyle_Click" />
  <asp:TextBox ID="txtBackgroundImage" runat="server" />
  <asp:TextBox ID="txtCssFile" runat="server" />

</asp:Content>
