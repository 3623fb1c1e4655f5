<%@ Page Language="C#" AutoEventWireup="false" Async="true" Inherits="FenvoRo.UMSLogin" %>
<%@ Register TagPrefix="telerik" Namespace="Telerik.Web.UI" Assembly="Telerik.Web.UI" %>
<%@ Register TagPrefix="html" Namespace="System.Web.UI.HtmlControls" Assembly="FenvoRo" %>
<!DOCTYPE html>
<html:HtmlElement ID="htmlMain" runat="server">
<head runat="server"><title>UMS</title></head>
<body id="myBody" runat="server">
  <telerik:RadCodeBlock ID="rcbCssHandler" runat="server"></telerik:RadCodeBlock>
  <form id="form1" runat="server">
    <telerik:RadScriptManager ID="RADScriptMan" runat="server" />
    <telerik:RadAjaxManager ID="RadAjaxManager" runat="server" />
    <telerik:RadAjaxLoadingPanel ID="RadAjaxLoadingPanel1" runat="server" />
    <telerik:RadAjaxPanel ID="RadAjaxPanel1" runat="server">
      <div id="loginForm" runat="server">
        <asp:Image ID="imgLogo" runat="server" AlternateText="Logo" />
        <h1><asp:Label ID="lblTitle" runat="server" /></h1>
        <asp:HiddenField ID="hfvLanguage" runat="server" />
        <asp:Button ID="btnChangeLanguage" runat="server" Text="Language" OnClick="btnChangeLanguage_Click" />
        <div id="forms_login" runat="server">
          <asp:Label ID="lblHelpTextForUsername" runat="server" AssociatedControlID="txtUsername" />
          <asp:TextBox ID="txtUsername" runat="server" />
          <asp:Label ID="lblHelpTextForPassword" runat="server" AssociatedControlID="txtPassword" />
          <asp:TextBox ID="txtPassword" runat="server" TextMode="Password" />
          <div id="divRememberMe" runat="server">
            <asp:CheckBox ID="chkRememberMe" runat="server" />
            <asp:Label ID="lblbRememberMe" runat="server" AssociatedControlID="chkRememberMe" />
          </div>
          <asp:Button ID="btnLogin" runat="server" Text="Login" OnClick="btnLogin_Click" />
        </div>
        <div id="WindowsAndSSO" runat="server">
          <asp:Label ID="lblSelectLoginMethod" runat="server" />
          <div id="WindowsAuth" runat="server">
            <asp:Button ID="btnWindowsAuth" runat="server" Text="Windows" OnClick="btnWindowsAuth_Click" />
          </div>
          <div id="ssoOptions" runat="server">
            <asp:Button ID="btnUniLogin" runat="server" Text="UNI-Login" OnClick="btnUniLogin_Click" />
            <asp:Button ID="btnWAYF" runat="server" Text="WAYF" OnClick="btnWAYF_Click" />
            <asp:Button ID="btnADFS" runat="server" Text="ADFS" OnClick="btnADFS_Click" />
            <asp:Button ID="btnAzureAd" runat="server" Text="Azure AD" OnClick="btnAzureAd_Click" />
          </div>
        </div>
        <div id="ScriveMitID_LoginHolder" runat="server">
          <div id="ScriveMitID" runat="server" visible="false">
            <asp:Button ID="btnScrive_MitID" runat="server" Text="MitID" OnClick="btnScrive_MitID_Click" />
          </div>
          <div id="ScriveMitID_Erhverv" runat="server" visible="false">
            <asp:Button ID="btnScrive_MitIDErhverv" runat="server" Text="MitID Erhverv" OnClick="btnScrive_MitIDErhverv_Click" />
          </div>
        </div>
        <div id="ForgotPassword" runat="server">
          <a id="ForgotPasswordHref" runat="server" href="ForgotPassword.aspx"><asp:Label ID="btnForgotPassword" runat="server" /></a>
        </div>
      </div>
    </telerik:RadAjaxPanel>
    <telerik:RadNotification ID="notify" runat="server" />
  </form>
</body>
</html:HtmlElement>
