<%@ Page Language="C#" AutoEventWireup="false" Async="true" Inherits="FenvoRo.ForgotPassword" %>
<%@ Register TagPrefix="telerik" Namespace="Telerik.Web.UI" Assembly="Telerik.Web.UI" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>UMS</title>
  <telerik:RadCodeBlock ID="rcbCssHandler" runat="server"></telerik:RadCodeBlock>
</head>
<body id="myBody" runat="server">
<form id="form1" runat="server">
  <telerik:RadScriptManager ID="RADScriptMan" runat="server" />
  <telerik:RadAjaxManager ID="RadAjaxManager" runat="server" />
  <telerik:RadAjaxLoadingPanel ID="RadAjaxLoadingPanel1" runat="server" />
  <telerik:RadAjaxPanel ID="RadAjaxPanel1" runat="server">
    <asp:Image ID="imgLogo" runat="server" Visible="false" />
    <h1><asp:Label ID="lblTitle" runat="server" /></h1>
    <asp:HiddenField ID="hfvLanguage" runat="server" />
    <asp:Button ID="btnChangeLanguage" runat="server" OnClick="btnChangeLanguage_Click" />
    <div id="ForgotPasswordDiv" runat="server">
      <h2><asp:Label ID="lblHeadline" runat="server" /></h2>
      <p><asp:Label ID="lblPasswordPolicy" runat="server" /></p>
      <asp:Label ID="lblForUsername" runat="server" AssociatedControlID="txtUsername" /> <asp:TextBox ID="txtUsername" runat="server" /><br />
      <asp:Label ID="lblForOldPassword" runat="server" AssociatedControlID="txtOldPassword" /> <asp:TextBox ID="txtOldPassword" runat="server" TextMode="Password" /><br />
      <asp:Label ID="lblForPassword" runat="server" AssociatedControlID="txtPassword" /> <asp:TextBox ID="txtPassword" runat="server" TextMode="Password" /><br />
      <asp:Label ID="lblForReenteredPassword" runat="server" AssociatedControlID="txtReenteredPassword" /> <asp:TextBox ID="txtReenteredPassword" runat="server" TextMode="Password" /><br />
      <asp:Button ID="btnChangePassword" runat="server" OnClick="btnChangePassword_Click" />
      <asp:UpdatePanel ID="panel2" runat="server" UpdateMode="Conditional"><ContentTemplate>
        <asp:CheckBox ID="WantSMSConfirmation" runat="server" />
        <asp:Button ID="SendSMSConfirmation" runat="server" OnClick="SendSMSConfirmation_Click" />
      </ContentTemplate></asp:UpdatePanel>
    </div>
    <asp:Button ID="btnGoToLogin" runat="server" OnClick="btnGoToLogin_Click" /> <asp:Label ID="lblBtnback" runat="server" />
    <telerik:RadNotification ID="notify" runat="server" />
    <telerik:RadNotification ID="radShowInformation" runat="server" />
  </telerik:RadAjaxPanel>
</form>
</body>
</html>
