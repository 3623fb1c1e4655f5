<%@ Page Language="C#" AutoEventWireup="false" Async="true" Inherits="FenvoRo.AssertionConsumerServiceUniLogin" %>
<!DOCTYPE html>
<html>
<body>
  <form id="form1" runat="server">
  </form>
</body>
</html>
