<%@ Page Language="C#" AutoEventWireup="false" Async="true" Inherits="FenvoRo.AppSearchGroups" %>
<%@ Register TagPrefix="telerik" Namespace="Telerik.Web.UI" Assembly="Telerik.Web.UI" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>UMS</title></head>
<body>
<form id="form1" runat="server">
  <telerik:RadCodeBlock ID="rcbCssHandler" runat="server" />
  <div id="popupMainContent" runat="server">
    <asp:Label ID="SearchHeaderLbl" runat="server" /> <asp:TextBox ID="SearchField" runat="server" />
    <asp:Button ID="SearchUserButton" runat="server" OnClick="SearchUserButton_Click" />
    <asp:Button ID="SearchActivityButton" runat="server" OnClick="SearchActivityButton_Click" />
    <asp:Label ID="SearchResultHedaerLbl" runat="server" />
    <asp:ListBox ID="SearchResult" runat="server" />
    <asp:GridView ID="ResultGridView" runat="server" />
    <asp:Label ID="AddResultLbl" runat="server" />
    <asp:Button ID="AddButton" runat="server" OnClick="AddButton_Click" />
  </div>
</form>
</body>
</html>
