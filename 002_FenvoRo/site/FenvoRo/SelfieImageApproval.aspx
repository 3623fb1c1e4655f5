<%@ Page Language="C#" AutoEventWireup="false" Async="true" MasterPageFile="~/UserManagement/Site.Master" Inherits="FenvoRo.SelfieImageApproval" %>
<%@ Register TagPrefix="ajaxToolkit" Namespace="AjaxControlToolkit" Assembly="AjaxControlToolkit" %>
<%@ Register TagPrefix="telerik" Namespace="Telerik.Web.UI" Assembly="Telerik.Web.UI" %>
<%@ Register TagPrefix="uc" TagName="SearchControls" Src="~/FenvoRo/SearchControls.ascx" %>
<asp:Content ContentPlaceHolderID="DisplayResult" runat="server">
  <h1><asp:Label ID="lblModuleHeader" runat="server" /></h1>
  <p><asp:Label ID="lblWelcomeText" runat="server" /></p>
  <uc:SearchControls ID="searchcontrol" runat="server" />
  <telerik:RadCodeBlock ID="RadCodeBlock1" runat="server"><script type="text/javascript">
    function openWindow(id) { var w = document.getElementById(id); if (w) w.style.display = 'block'; }
    function closeWindow(id) { var w = document.getElementById(id); if (w) w.style.display = 'none'; }
  </script></telerik:RadCodeBlock>
  <telerik:RadAjaxManager ID="RadAjaxManager1" runat="server" />
  <telerik:RadAjaxLoadingPanel ID="RadAjaxLoadingPanel1" runat="server"><asp:Image ID="imgLoading" runat="server" /></telerik:RadAjaxLoadingPanel>
  <telerik:RadLightBox ID="NewPictures" runat="server" />
  <asp:Button ID="NoneSelectedButton" runat="server" style="display:none" />
  <asp:Panel ID="NoneSelectedPopup" runat="server"><asp:Label ID="NoneSelectedHeaderLbl" runat="server" /> <asp:Label ID="NoneSelectedTextLbl" runat="server" />
    <asp:Button ID="NoneConfirm_Close" runat="server" Text="OK" /></asp:Panel>
  <ajaxToolkit:ModalPopupExtender ID="NoneSelectedDialog" runat="server" TargetControlID="NoneSelectedButton" PopupControlID="NoneSelectedPopup" />
  <h2><asp:Label ID="lblHeader" runat="server" /></h2>
  <asp:LinkButton ID="linkShowRejected" runat="server" OnClick="linkShowRejected_Click" />
  <asp:LinkButton ID="linkShow" runat="server" OnClick="linkShowRejected_Click" Visible="false" />
  <asp:LinkButton ID="DeleteImageButton" runat="server" OnClick="DeleteImageButton_Click" Text="-" />
  <telerik:RadListView ID="GridListView" runat="server" AllowPaging="true" PageSize="20" ItemPlaceholderID="itemPlaceholder" OnPageIndexChanged="GridListView_PageIndexChanged">
    <LayoutTemplate><asp:Label ID="headerUsername" runat="server" /><asp:Label ID="headerActiveImage" runat="server" /><asp:Label ID="headerPendingImage" runat="server" /><asp:Label ID="headerTimeDate" runat="server" /><asp:Label ID="headerActions" runat="server" />
      <asp:PlaceHolder ID="itemPlaceholder" runat="server" /></LayoutTemplate>
    <ItemTemplate><div class="selfie">
      <span><%# Eval("Username") %></span> <img src='<%# Eval("OldImageHandler") %>' alt="" /> <img src='<%# Eval("NewImageHandler") %>' alt="" /> <span><%# Eval("RequestDate") %></span>
      <asp:HyperLink runat="server" Visible='<%# (string)Eval("view") == "approve" %>' NavigateUrl='<%# "SelfieImageApproval.aspx?aid=" + HttpUtility.UrlEncode((string)Eval("Username")) + "&fileext=" + HttpUtility.UrlEncode((string)Eval("Fileextension")) %>' Text="&#10004;" />
      <asp:HyperLink runat="server" Visible='<%# (string)Eval("view") == "approve" %>' NavigateUrl='<%# "SelfieImageApproval.aspx?rid=" + HttpUtility.UrlEncode((string)Eval("Username")) + "&fileext=" + HttpUtility.UrlEncode((string)Eval("Fileextension")) %>' Text="&#10008;" />
    </div></ItemTemplate>
    <EmptyDataTemplate> <asp:Label ID="lblNoImages" runat="server" /></EmptyDataTemplate>
  </telerik:RadListView>
  <telerik:RadWindow ID="RadRejectImage" runat="server"><ContentTemplate>
    <asp:Label ID="lblCreateRecipientsHeadline" runat="server" /> <asp:Label ID="lblCreateRecipientsHelpline" runat="server" />
    <asp:TextBox ID="txtRejectMessage" runat="server" TextMode="MultiLine" />
    <asp:Button ID="btnRejectImage" runat="server" OnClick="btnRejectImage_Click" /> <asp:Button ID="btnRejectCancel" runat="server" OnClick="btnRejectCancel_Click" />
    <asp:TextBox ID="txtRejectUsername" runat="server" style="display:none" /> <asp:TextBox ID="txtRejectFileext" runat="server" style="display:none" />
  </ContentTemplate></telerik:RadWindow>
  <telerik:RadWindow ID="RadRemoveImageFromStudent" runat="server"><ContentTemplate>
    <asp:UpdatePanel ID="updPnl" runat="server"><ContentTemplate>
      <asp:Label ID="lblRemoveImageFromStudentHeadline" runat="server" />
      <table>
        <tr id="searchbox" runat="server"><td><asp:Label ID="lblChooseType" runat="server" /> <asp:TextBox ID="txtUsername" runat="server" /> <asp:Button ID="btnSearchUser" runat="server" Text="OK" OnClick="btnSearchUser_Click" /></td></tr>
        <tr id="errorresult" runat="server" visible="false"><td><asp:Label ID="lblError" runat="server" /></td></tr>
        <tr id="searchboxresult" runat="server" visible="false"><td><asp:Label ID="lblResultSearchuser" runat="server" /> <asp:Label ID="lblSearchedUser" runat="server" />
          <asp:Image ID="imgRemoveImageFromStudentImage" runat="server" />
          <asp:Button ID="btnRemoveImageFromStudent" runat="server" Enabled="false" OnClick="btnRemoveImageFromStudent_Click" /> <asp:Button ID="btnRemoveImageFromStudentCancel" runat="server" Text="X" OnClick="btnRemoveImageFromStudentCancel_Click" /></td></tr>
      </table>
    </ContentTemplate></asp:UpdatePanel>
  </ContentTemplate></telerik:RadWindow>
</asp:Content>
