<%@ Page Language="C#" AutoEventWireup="false" MasterPageFile="~/ControlPanel/ControlPanel.Master" Inherits="FenvoRo.SSOSettingsPage" %>
<%@ Register TagPrefix="telerik" Namespace="Telerik.Web.UI" Assembly="Telerik.Web.UI" %>
<asp:Content ContentPlaceHolderID="mainContent" runat="server">
  <div id="mainSSOConfig" runat="server">
    <asp:DropDownList ID="ddlSSOSettings" runat="server" />
    <asp:Button ID="btnAddSSO" runat="server" Text="+" OnClick="btnAddSSO_Click" />
    <asp:Button ID="btnEditSSO" runat="server" Text="Edit" OnClick="btnEditSSO_Click" />
    <asp:Button ID="btnDeleteSSO" runat="server" Text="Delete" OnClick="btnDeleteSSO_Click" />
    <asp:Button ID="btnAddToWebsite" runat="server" Text="Websites" OnClick="btnAddToWebsite_Click" />
    <div id="sso_idp_settings" runat="server" visible="false">
      <asp:Label ID="lblNewSSOTitle" runat="server" />
      <asp:TextBox ID="txtSSODescription" runat="server" />
      <asp:Repeater ID="listOfSSO" runat="server" OnItemCommand="listOfSSO_ItemCommand">
        <ItemTemplate>
          <div><%# Eval("description") %> <%# Eval("Enable") %> <%# Eval("Force") %>
            <asp:LinkButton runat="server" Text="Edit" CommandName="edit" CommandArgument='<%# Eval("id") %>' />
            <asp:LinkButton runat="server" Text="Delete" CommandName="delete" CommandArgument='<%# Eval("id") %>' />
            <asp:LinkButton runat="server" Text="Enable" CommandName="enable" CommandArgument='<%# Eval("id") %>' />
            <asp:LinkButton runat="server" Text="Disable" CommandName="disable" CommandArgument='<%# Eval("id") %>' />
            <asp:LinkButton runat="server" Text="Force" CommandName="force" CommandArgument='<%# Eval("id") %>' />
            <asp:LinkButton runat="server" Text="No force" CommandName="noforce" CommandArgument='<%# Eval("id") %>' />
            <asp:LinkButton runat="server" Text="Metadata" CommandName="meta" CommandArgument='<%# Eval("id") %>' /></div>
        </ItemTemplate>
      </asp:Repeater>
      <asp:Button ID="btnAddSP" runat="server" Text="+" OnClick="btnAddSP_Click" />
      <asp:Button ID="btnSaveSSO" runat="server" Text="Close" OnClick="btnSaveSSO_Click" />
    </div>
    <div id="sso_idp" runat="server" visible="false">
      <asp:Label ID="lblSSOinstanceHeader" runat="server" />
      <asp:HiddenField ID="hfvID" runat="server" />
      <asp:TextBox ID="txtSPdescription" runat="server" />
      <asp:TextBox ID="txtName" runat="server" />
      <asp:DropDownList ID="ddlSSOType" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlSSOType_SelectedIndexChanged" />
      <asp:CheckBox ID="chkSignAuthnRequest" runat="server" />
      <asp:CheckBox ID="chkWantSAMLResponseSigned" runat="server" />
      <asp:CheckBox ID="chkWantAssertionSigned" runat="server" />
      <asp:CheckBox ID="chkWantAssertionEncrypted" runat="server" />
      <asp:TextBox ID="txtSingleSignOnServiceUrl" runat="server" />
      <asp:TextBox ID="txtSingleLogoutServiceUrl" runat="server" />
      <asp:TextBox ID="txtPartnerCertificateFile" runat="server" />
      <asp:TextBox ID="txtLocalCertificateFile" runat="server" />
      <asp:TextBox ID="txtLocalCertificatePassword" runat="server" />
      <asp:TextBox ID="txtSingleLogoutServiceBinding" runat="server" />
      <asp:CheckBox ID="chkSignLogoutRequest" runat="server" />
      <asp:CheckBox ID="chkSignLogoutResponse" runat="server" />
      <asp:CheckBox ID="chkWantLogoutRequestSigned" runat="server" />
      <asp:CheckBox ID="chkWantLogoutResponseSigned" runat="server" />
      <asp:Button ID="btnSaveSP" runat="server" Text="Save" OnClick="btnSaveSP_Click" />
      <asp:Button ID="btnCancelSP" runat="server" Text="Cancel" OnClick="btnCancelSP_Click" />
    </div>
  </div>
  <telerik:RadWindow ID="CreateNewSettingsWindow" runat="server">
    <ContentTemplate>
      <asp:TextBox ID="txtSettingsName" runat="server" />
      <asp:Button ID="btnCreateSetting" runat="server" Text="Create" OnClick="btnCreateSetting_Click" />
      <asp:Button ID="btnCancelSetting" runat="server" Text="Cancel" />
    </ContentTemplate>
  </telerik:RadWindow>
  <telerik:RadWindow ID="AddToWebsite" runat="server">
    <ContentTemplate>
      <asp:Label ID="lblAddToWebsiteHeader" runat="server" />
      <telerik:RadListView ID="radWebsites" runat="server" OnItemCommand="radWebsites_ItemCommand">
        <ItemTemplate>
          <div><%# Eval("WebsiteName") %> <asp:LinkButton runat="server" Text="X" CommandName="delete" CommandArgument='<%# Eval("id") %>' /></div>
        </ItemTemplate>
      </telerik:RadListView>
      <asp:DropDownList ID="ddlWebsites" runat="server" />
      <asp:Button ID="btnAddWebsite" runat="server" Text="Add" OnClick="btnAddWebsite_Click" />
      <asp:Button ID="btnCancelWebsite" runat="server" Text="Cancel" />
    </ContentTemplate>
  </telerik:RadWindow>
</asp:Content>
