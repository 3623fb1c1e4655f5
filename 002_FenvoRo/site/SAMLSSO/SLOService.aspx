<%@ Page Language="C#" AutoEventWireup="false" Inherits="FenvoRo.SLOService" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>UMS</title></head>
<body><form id="form1" runat="server"></form></body>
</html>
