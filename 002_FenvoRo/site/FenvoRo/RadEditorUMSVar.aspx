<%@ Page Language="C#" AutoEventWireup="false" Inherits="FenvoRo.RadEditorUMSVar" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>UMS</title></head>
<body>
<form id="mainForm" runat="server">
  <ul>
    <li>[fullname]</li>
    <li>[username]</li>
  </ul>
  <div id="sickemployeediv" runat="server">
    <ul>
      <li>[startdate]</li>
      <li>[enddate]</li>
      <li>[message]</li>
    </ul>
  </div>
</form>
</body>
</html>
