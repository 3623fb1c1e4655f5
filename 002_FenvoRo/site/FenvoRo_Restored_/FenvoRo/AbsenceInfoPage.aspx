<%@ Page Language="C#" AutoEventWireup="false" Inherits="FenvoRo.AbsenceInfoPage" %>
<%@ Register TagPrefix="telerik" Namespace="Telerik.Web.UI" Assembly="Telerik.Web.UI" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>UMS</title>
  <telerik:RadCodeBlock ID="rcbCssHandler" runat="server" />
</head>
<body>
  <form id="form1" runat="server">
    <table id="TableInfoHolder" runat="server">
      <tr><td><img id="userpicture" runat="server" /></td>
        <td><asp:Label ID="absencereason" runat="server" /><br /><asp:Label ID="absenceowner" runat="server" /></td></tr>
    </table>
  </form>
</body>
</html>
