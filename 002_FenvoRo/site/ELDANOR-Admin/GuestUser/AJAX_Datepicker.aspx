<%@ Page Language="C#" AutoEventWireup="false" Inherits="FenvoRo.AJAX_Datepicker" %>
<%@ Register TagPrefix="ajaxToolkit" Namespace="AjaxControlToolkit" Assembly="AjaxControlToolkit" %>
<!DOCTYPE html>
<html>
<head runat="server"><title></title></head>
<body>
<form id="form1" runat="server">
<asp:ScriptManager ID="manager" runat="server" />
<asp:TextBox ID="StartDate" runat="server" />
<asp:ImageButton ID="DatePickerButton" runat="server" />
<ajaxToolkit:CalendarExtender ID="DatePicker" runat="server" TargetControlID="StartDate" PopupButtonID="DatePickerButton" />
</form>
</body>
</html>
