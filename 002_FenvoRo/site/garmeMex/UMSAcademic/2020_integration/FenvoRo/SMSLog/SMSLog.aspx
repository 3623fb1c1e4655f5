<%@ Page Language="C#" AutoEventWireup="false" MasterPageFile="~/UserManagement/Site.Master" Inherits="FenvoRo.SMSLog" %>
<asp:Content ContentPlaceHolderID="FunctionMenu" runat="server">
  <asp:TextBox ID="Search" runat="server" CssClass="StartSearchStyle" />
  <asp:DropDownList ID="SearchOption" runat="server" />
  <asp:TextBox ID="SearchCriteria" runat="server" />
  <asp:Button ID="SearchButton" runat="server" OnClick="SearchButton_Click" />
</asp:Content>
<asp:Content ContentPlaceHolderID="DisplayResult" runat="server">
  <asp:ScriptManager ID="ToolkitScriptManager1" runat="server" />
  <h2><asp:Label ID="module_header" runat="server" /></h2>
  <asp:Label ID="module_text" runat="server" />
  <h3><asp:Label ID="SMSCountHeader" runat="server" /></h3>
  <p><asp:Label ID="SMSTotalCount_text" runat="server" /></p>
  <p><asp:Label ID="SMSErrorCount_text" runat="server" /></p>
  <p><asp:Label ID="SMSErrorCountLastest_text" runat="server" /></p>
  <h3><asp:Label ID="SMSLogHeader" runat="server" /></h3>
  <asp:GridView ID="SMSLogGridView" runat="server" AutoGenerateColumns="true" />
  <div id="NoResults" runat="server"></div>
</asp:Content>
