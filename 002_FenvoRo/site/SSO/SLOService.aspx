<%@ Page Language="C#" AutoEventWireup="false" Inherits="FenvoRo.SLOServiceADFS" %>
<!DOCTYPE html>
<html>
<body>
  <form id="form1" runat="server"></form>
</body>
</html>
