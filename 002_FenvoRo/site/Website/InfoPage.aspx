<%@ Page Language="C#" AutoEventWireup="false" Async="true" Inherits="FenvoRo.InfoPage" %>
<%@ Register TagPrefix="telerik" Namespace="Telerik.Web.UI" Assembly="Telerik.Web.UI" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Info</title>
  <telerik:RadCodeBlock ID="rcbCssHandler" runat="server"></telerik:RadCodeBlock>
</head>
<body>
  <form id="form1" runat="server">
    <table id="TableInfoHolder" runat="server"><tr><td>
      <img id="pictureHolder" runat="server" alt="" />
      <asp:Label ID="lblDisplayname" runat="server" />
      <asp:Label ID="lblLogin" runat="server" />
      <asp:Label ID="lblType" runat="server" />
      <div id="UniloginContainer" runat="server"></div>
      <asp:Label ID="lblUnilogin" runat="server" />
      <div id="HomeGroup" runat="server"></div>
      <asp:Label ID="lblHomeGroup" runat="server" />
      <div id="UPNDiv" runat="server"></div>
      <asp:Label ID="lblUPNName" runat="server" />
      <div id="DatesDiv" runat="server"></div>
      <asp:Label ID="lblDates" runat="server" />
      <div id="PasswordDiv" runat="server"></div>
      <asp:Label ID="LblPassword" runat="server" />
      <div id="CellNumberDiv" runat="server"></div>
      <asp:Label ID="lblCellNumber" runat="server" />
      <asp:Label ID="lblWorkPhone" runat="server" />
      <asp:Label ID="lblWorkMobilePhone" runat="server" />
      <div id="MailDiv" runat="server"></div>
      <asp:Label ID="lblMail" runat="server" />
      <div id="SSNDiv" runat="server"></div>
      <asp:Label ID="lblSSN" runat="server" />
      <div id="GuestCompanyDiv" runat="server"></div>
      <asp:Label ID="LblCompanyName" runat="server" />
      <div id="BlockedDiv" runat="server"></div>
      <asp:Label ID="LblBlocked" runat="server" />
      <div id="SchoolComunity" runat="server"></div>
      <asp:Label ID="LblSchoolComunity" runat="server" />
      <asp:Label ID="lblIDFromAdminSystem" runat="server" />
    </td></tr></table>
  </form>
</body>
</html>
