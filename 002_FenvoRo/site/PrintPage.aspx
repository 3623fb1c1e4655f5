<%@ Page Language="C#" AutoEventWireup="false" Inherits="FenvoRo.PrintPagePrint" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Print</title></head>
<body>
  <form id="form1" runat="server"></form>
</body>
</html>
