<%@ Page Language="C#" AutoEventWireup="false" Inherits="FenvoRo.DatePicker" %>
<!DOCTYPE html>
<html>
<head runat="server"><title></title></head>
<body>
<form id="form1" runat="server">
<asp:Calendar ID="Calendar1" runat="server" OnSelectionChanged="Calendar1_SelectionChanged" />
<asp:TextBox ID="minDate" runat="server" Style="display:none" />
<asp:TextBox ID="maxDate" runat="server" Style="display:none" />
</form>
</body>
</html>
