<%@ Page Language="C#" AutoEventWireup="false" Async="true" Inherits="FenvoRo.AssertionConsumerService" %>
<!DOCTYPE html>
<html>
<body>
  <form id="form1" runat="server">
    <asp:Label ID="UserVariablesObject" runat="server" />
  </form>
</body>
</html>
