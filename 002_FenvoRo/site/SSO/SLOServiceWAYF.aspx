<%@ Page Language="C#" AutoEventWireup="false" Inherits="FenvoRo.SLOServiceWAYF" %>
<!DOCTYPE html>
<html>
<body>
  <form id="form1" runat="server"></form>
</body>
</html>
