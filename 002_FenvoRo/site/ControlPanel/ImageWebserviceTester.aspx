<%@ Page Language="C#" AutoEventWireup="false" Inherits="FenvoRo.ImageWebserviceTester" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>UMS</title></head>
<body>
<form id="form1" runat="server">
  <asp:TextBox ID="txtUserName" runat="server" />
  <asp:Button ID="btnGeneratePictureURL" runat="server" Text="Generate picture URL" OnClick="btnGeneratePictureURL_Click" />
  <h3><asp:Label ID="lblPanelHeading" runat="server" /></h3>
  <asp:Label ID="lblPanelBody" runat="server" />
</form>
</body>
</html>
