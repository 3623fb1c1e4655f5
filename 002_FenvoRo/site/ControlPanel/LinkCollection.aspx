<%@ Page Language="C#" AutoEventWireup="false" MasterPageFile="~/UserManagement/Site.Master" Inherits="FenvoRo.LinkCollection" %>
<%@ Register TagPrefix="telerik" Namespace="Telerik.Web.UI" Assembly="Telerik.Web.UI" %>
<%@ Register TagPrefix="ajaxToolkit" Namespace="AjaxControlToolkit" Assembly="AjaxControlToolkit" %>
<asp:Content ContentPlaceHolderID="DisplayResult" runat="server">
  <asp:ScriptManager ID="ScriptManager1" runat="server" />
  <telerik:RadAjaxManager ID="RadAjaxManager1" runat="server" />
  <script type="text/javascript">function openWindow(id) { var w = document.getElementById(id); if (w) w.style.display = 'block'; }
  function closeWindow(id) { var w = document.getElementById(id); if (w) w.style.display = 'none'; }</script>
  <h2><asp:Label ID="lblModuleHeader" runat="server" /></h2>
  <asp:Label ID="lblWelcomeText" runat="server" />
  <div id="Wrapper" runat="server">
    <telerik:RadAjaxLoadingPanel ID="RadAjaxLoadingPanel1" runat="server"><asp:Image ID="Image1" runat="server" /></telerik:RadAjaxLoadingPanel>
    <div id="LeftSideDiv" runat="server">
      <div id="SearchResults" runat="server"></div>
      <div id="LeftContentDiv" runat="server">
        <div id="HeaderLeftSideDiv" runat="server"><asp:Label ID="lblFunctionsHeader" runat="server" /></div>
        <div id="ListTopBar" runat="server"><asp:Label ID="lblLinkPath" runat="server" /> <asp:Label ID="lblLinkHeaderDescription" runat="server" /></div>
        <asp:DataList ID="LinkCollectionDataList" runat="server">
          <ItemTemplate>
            <asp:CheckBox ID="Selected" runat="server" />
            <asp:Label ID="lblLinkID" runat="server" Text='<%# Eval("ID") %>' Visible="false" />
            <asp:Label ID="lblLinkText" runat="server" Text='<%# Eval("Text") %>' />
            <asp:Label ID="lblLinkDescription" runat="server" Text='<%# Eval("Description") %>' />
            <asp:Label ID="lblLinkUrl" runat="server" Text='<%# Eval("Path") %>' />
          </ItemTemplate>
        </asp:DataList>
      </div>
    </div>
    <div id="RightSideDiv" runat="server">
      <div id="FunctionPanelHeaderDiv" runat="server"><asp:Label ID="FunctionPanelHeaderLbl" runat="server" /></div>
      <div id="RightSideContentDiv" runat="server">
        <div id="FunctionPanel" runat="server">
          <div id="lblCreateNewLinkDiv" runat="server"><asp:Label ID="lblCreateNewLink" runat="server" Text="+" /><telerik:RadToolTip ID="lblCreateNewLinkToolTip" runat="server" TargetControlID="lblCreateNewLink" /></div>
          <div id="lblEditLinkDiv" runat="server"><asp:Label ID="lblEditLink" runat="server" Text="/" /><telerik:RadToolTip ID="lblEditLinkToolTip" runat="server" TargetControlID="lblEditLink" /></div>
          <div id="lblDeleteLinkDiv" runat="server"><asp:Label ID="lblDeleteLink" runat="server" Text="-" /><telerik:RadToolTip ID="lblDeleteLinkToolTip" runat="server" TargetControlID="lblDeleteLink" /></div>
          <div id="lblCreateLinkSettingDiv" runat="server"><asp:Label ID="lblCreateLinkSetting" runat="server" Text="*" /><telerik:RadToolTip ID="lblCreateLinkSettingToolTip" runat="server" TargetControlID="lblCreateLinkSetting" /></div>
          <div id="lblAddLinkToLinkSettingDiv" runat="server"><asp:Label ID="lblAddLinkToLinkSetting" runat="server" Text="&gt;" /><telerik:RadToolTip ID="lblAddLinkToLinkSettingToolTip" runat="server" TargetControlID="lblAddLinkToLinkSetting" /></div>
          <div id="lblAddLinkSettingToTemplateDiv" runat="server"><asp:Label ID="lblAddLinkSettingToTemplate" runat="server" Text="T" /><telerik:RadToolTip ID="lblAddLinkSettingToTemplateToolTip" runat="server" TargetControlID="lblAddLinkSettingToTemplate" /></div>
          <div id="lblResetLinksDiv" runat="server"><asp:Label ID="lblResetLinks" runat="server" Text="R" /><telerik:RadToolTip ID="lblResetLinksToolTip" runat="server" TargetControlID="lblResetLinks" /></div>
          <asp:Button ID="btnCreateNewLink" runat="server" Text="+" OnClick="btnCreateNewLink_Click" />
          <asp:Button ID="btnEditLink" runat="server" Text="/" OnClick="btnEditLink_Click" />
          <asp:Button ID="btnResetLinks" runat="server" Text="R" OnClick="btnResetLinks_Click" />
          <asp:Button ID="btnDeleteLink" runat="server" Text="-" OnClick="btnDeleteLink_Click" />
          <asp:Button ID="btnCreateLinkSetting" runat="server" Text="*" OnClick="btnCreateLinkSetting_Click" />
          <asp:Button ID="btnAddLinkToLinkSetting" runat="server" Text="&gt;" OnClick="btnAddLinkToLinkSetting_Click" />
          <asp:Button ID="btnAddLinkSettingToTemplate" runat="server" Text="T" OnClick="btnAddLinkSettingToTemplate_Click" />
          <asp:TextBox ID="hiddenCatIDs" runat="server" style="display:none" />
        </div>
      </div>
    </div>
  </div>
  <telerik:RadAjaxPanel ID="RadAjaxPanel1" runat="server">
    <telerik:RadWindow ID="CreateNewLinkRadRad" runat="server">
      <ContentTemplate>
        <asp:Label ID="lblCreateNewLinkHeader" runat="server" /> <asp:Label ID="lblCreateNewLinkHelpline" runat="server" />
        <asp:Label ID="lblLinkText" runat="server" /> <asp:TextBox ID="txtLinkText" runat="server" />
        <asp:Label ID="lblTextDescription" runat="server" /> <asp:TextBox ID="txtDescription" runat="server" />
        <asp:Label ID="lblURL" runat="server" /> <asp:TextBox ID="txtURL" runat="server" />
        <asp:CheckBox ID="chkSSO" runat="server" />
        <telerik:RadAsyncUpload ID="RadASyncUpload" runat="server" TargetFolder="../LinkPictures/temp" MaxFileInputsCount="1" />
        <asp:Label ID="lblFile" runat="server" />
        <asp:Button ID="btnUploadAnotherFile" runat="server" OnClick="btnUploadAnotherFile_Click" />
        <asp:TextBox ID="txtID" runat="server" style="display:none" />
        <asp:Button ID="btnSaveLink" runat="server" OnClick="btnSaveLink_Click" />
        <asp:Button ID="btnAbort" runat="server" OnClick="btnAbort_Click" />
      </ContentTemplate>
    </telerik:RadWindow>
    <telerik:RadWindow ID="CreateLinkSettingWindow" runat="server">
      <ContentTemplate>
        <asp:Label ID="lblCreateLinkSettingHeader" runat="server" /> <asp:Label ID="lblCreateLinkSettingHelpline" runat="server" />
        <telerik:RadDropDownList ID="ddlLinkSettings" runat="server" />
        <asp:Button ID="btnEditLinkSetting" runat="server" OnClick="btnEditLinkSetting_Click" />
        <asp:Button ID="btnDeleteLinkSetting" runat="server" OnClick="btnDeleteLinkSetting_Click" />
        <asp:TextBox ID="txtLinkSettingName" runat="server" />
        <asp:Button ID="btnCreateLinkSettingsAdd" runat="server" OnClick="btnCreateLinkSettingsAdd_Click" />
        <asp:HiddenField ID="hfLinkSettingsEdit" runat="server" />
      </ContentTemplate>
    </telerik:RadWindow>
    <telerik:RadWindow ID="ConnectLinkToLinkSettingWindow" runat="server">
      <ContentTemplate>
        <asp:Label ID="Label3" runat="server" /> <asp:Label ID="Label4" runat="server" />
        <telerik:RadDropDownList ID="ddlLinkSettingsForConnect" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlLinkSettingsForConnect_SelectedIndexChanged" />
        <table>
          <tr id="LinksRow" runat="server" visible="false"><td>
            <telerik:RadDropDownList ID="ddlLinksForConnectLinks" runat="server" />
            <asp:Button ID="btnAddLinkToLinkSettings" runat="server" Text="+" OnClick="btnAddLinkToLinkSettings_Click" />
            <asp:Repeater ID="repLinksOnLinkSetting" runat="server">
              <ItemTemplate><div><%# Eval("LinkText") %> <button type="button" onclick="document.getElementById('<%# hfDeleteLinkId.ClientID %>').value='<%# Eval("Id") %>';document.getElementById('<%# btnDeleteLinkIdFromLinkSettings.ClientID %>').click();">-</button></div></ItemTemplate>
            </asp:Repeater>
          </td></tr>
        </table>
        <asp:HiddenField ID="hfDeleteLinkId" runat="server" />
        <asp:Button ID="btnDeleteLinkIdFromLinkSettings" runat="server" style="display:none" OnClick="btnDeleteLinkIdFromLinkSettings_Click" />
      </ContentTemplate>
    </telerik:RadWindow>
    <telerik:RadWindow ID="ConnectLinkSettingToTemplateWindow" runat="server">
      <ContentTemplate>
        <asp:Label ID="lblConnectLinkSettingToTemplateHeader" runat="server" /> <asp:Label ID="lblConnectLinkSettingToTemplateHelpline" runat="server" />
        <telerik:RadDropDownList ID="ddlTemplateForConnectLinkSettings" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlTemplateForConnectLinkSettings_SelectedIndexChanged" />
        <table>
          <tr id="showLinkSettings" runat="server" visible="false"><td>
            <telerik:RadDropDownList ID="ddlLinkSettingsForConnectTemplate" runat="server" />
            <asp:Button ID="btnSelectLinkSettingsForConnectTemplate" runat="server" Text="OK" OnClick="btnSelectLinkSettingsForConnectTemplate_Click" />
          </td></tr>
        </table>
      </ContentTemplate>
    </telerik:RadWindow>
  </telerik:RadAjaxPanel>
  <telerik:RadWindow ID="InformationWindow" runat="server">
    <ContentTemplate>
      <asp:UpdatePanel ID="InformationPanel" runat="server" UpdateMode="Conditional"><ContentTemplate>
        <asp:Label ID="lblInformationWindowHeader" runat="server" /> <asp:Label ID="lblInformationWindowMessage" runat="server" />
        <asp:Button ID="btnInformationWindowOkay" runat="server" Text="OK" OnClick="btnInformationWindowOkay_Click" />
      </ContentTemplate></asp:UpdatePanel>
    </ContentTemplate>
  </telerik:RadWindow>
  <telerik:RadWindow ID="ErrorWindow" runat="server">
    <ContentTemplate>
      <asp:UpdatePanel ID="ErrorUpdatePanel" runat="server" UpdateMode="Conditional"><ContentTemplate>
        <asp:Panel ID="ErrorPanel" runat="server">
          <asp:Label ID="lblErrorHeadline" runat="server" /> <asp:Label ID="lblErrorDescription" runat="server" />
          <asp:ImageButton ID="ibtnShowFullErrorDescription" runat="server" OnClick="ibtnShowFullErrorDescription_Click" />
          <asp:Label ID="lblFullErrorDescription" runat="server" Visible="false" />
          <asp:Button ID="btnErrorOK" runat="server" Text="OK" OnClick="btnErrorOK_Click" />
        </asp:Panel>
      </ContentTemplate></asp:UpdatePanel>
    </ContentTemplate>
  </telerik:RadWindow>
  <asp:Button ID="NoneSelectedButton" runat="server" style="display:none" />
  <asp:Panel ID="NoneSelectedPopup" runat="server" style="display:none">
    <asp:Label ID="lblNoneSelectedHeader" runat="server" /> <asp:Label ID="lblNoneSelectedText" runat="server" />
    <asp:Button ID="NoneConfirm_Close" runat="server" Text="OK" />
  </asp:Panel>
  <ajaxToolkit:ModalPopupExtender ID="NoneSelectedDialog" runat="server" TargetControlID="NoneSelectedButton" PopupControlID="NoneSelectedPopup" CancelControlID="NoneConfirm_Close" />
</asp:Content>
