<%@ Page Language="C#" AutoEventWireup="false" Async="true" Inherits="FenvoRo.ExamUsersPopup" %>
<%@ Register TagPrefix="telerik" Namespace="Telerik.Web.UI" Assembly="Telerik.Web.UI" %>
<!DOCTYPE html>
<html>
<head runat="server"><title></title>
<telerik:RadCodeBlock ID="rcbCssHandler" runat="server"></telerik:RadCodeBlock>
</head>
<body>
<form id="form1" runat="server">
<telerik:RadScriptManager ID="radScriptManager" runat="server" />
<div id="popupMainContent" runat="server">
  <asp:Label ID="SearchHeaderLbl" runat="server" /><asp:TextBox ID="SearchField" runat="server" />
  <asp:Button ID="SearchUserButton" runat="server" OnClick="SearchUserButton_Click" />
  <asp:Button ID="SearchActivityButton" runat="server" OnClick="SearchActivityButton_Click" />
  <asp:Label ID="SearchResultHedaerLbl" runat="server" /><asp:ListBox ID="SearchResult" runat="server" />
  <asp:GridView ID="ResultGridView" runat="server" />
  <asp:Label ID="AddResultLbl" runat="server" />
  <asp:Button ID="AddButton" runat="server" OnClick="AddButton_Click" />
</div>
<telerik:RadNotification ID="radShowInformation" runat="server"><ContentTemplate>
  <asp:Label ID="ActiveOnExamsIDs" runat="server" />
  <asp:Button ID="BtnAllowStudent" runat="server" OnClick="BtnAllowStudent_Click" />
  <asp:Button ID="btnMoveStudent" runat="server" OnClick="btnMoveStudent_Click" />
  <asp:Button ID="btnStudentCancel" runat="server" />
</ContentTemplate></telerik:RadNotification>
<telerik:RadNotification ID="RadActivity" runat="server"><ContentTemplate>
  <asp:Label ID="lblCantBeMoved" runat="server" /><asp:Label ID="lblCanBeMoved" runat="server" />
  <asp:Button ID="btnAllowActivity" runat="server" OnClick="btnAllowActivity_Click" />
  <asp:Button ID="btnMoveUserActivity" runat="server" OnClick="btnMoveUserActivity_Click" />
  <asp:Button ID="btnDontMoveUserActivity" runat="server" OnClick="btnDontMoveUserActivity_Click" />
  <asp:Button ID="btnActivityCancel" runat="server" />
</ContentTemplate></telerik:RadNotification>
</form>
</body>
</html>
