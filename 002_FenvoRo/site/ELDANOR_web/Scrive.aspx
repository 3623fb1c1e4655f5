<%@ Page Language="C#" AutoEventWireup="false" Async="true" Inherits="FenvoRo.ScrivePage" %>
<%@ Register TagPrefix="telerik" Namespace="Telerik.Web.UI" Assembly="Telerik.Web.UI" %>
<!DOCTYPE html>
<html>
<head runat="server">
  <title>MitID</title>
  <telerik:RadCodeBlock ID="rcbCssHandler" runat="server" />
</head>
<body>
  <form id="form1" runat="server">
    <h1><asp:Label ID="lblTitle" runat="server" Text="MitID" /></h1>
    <p><asp:Label ID="lblStatus" runat="server" /></p>
    <div id="CPRGroup" runat="server" visible="false">
      <asp:Label ID="lblHelpTextForCPR" runat="server" Text="CPR" AssociatedControlID="txtCPR" />
      <asp:TextBox ID="txtCPR" runat="server" MaxLength="11" />
      <asp:RegularExpressionValidator ID="RegExValidator1" runat="server" ControlToValidate="txtCPR" ValidationExpression="^\d{6}-?\d{4}$" Display="Dynamic" Text="*" />
      <asp:Button ID="btnSubmitCPR" runat="server" Text="OK" OnClick="btnSubmitCPR_Click" />
    </div>
  </form>
</body>
</html>
