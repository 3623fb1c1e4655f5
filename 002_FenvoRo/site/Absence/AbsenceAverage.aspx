<%@ Page Language="C#" AutoEventWireup="false" Async="true" Inherits="FenvoRo.AbsenceAverage" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>UMS</title></head>
<body>
  <form id="form1" runat="server">
    <asp:Label ID="lblStatus" runat="server" />
    <asp:Label ID="lblShownPeriod" runat="server" />
    <asp:HyperLink ID="lblSeeMore" runat="server" />
    <asp:Label ID="lblLastUpdated" runat="server" />
  </form>
</body>
</html>
