<%@ Control Language="C#" AutoEventWireup="false" Inherits="FenvoRo.SearchControls" ClientIDMode="Predictable" %>
<%@ Register TagPrefix="ajaxToolkit" Namespace="AjaxControlToolkit" Assembly="AjaxControlToolkit" %>
<asp:ScriptManager ID="ScriptManager" runat="server" />
<asp:TextBox ID="SearchText" runat="server" />
<asp:DropDownList ID="SearchOption" runat="server" OnSelectedIndexChanged="SearchOption_SelectedIndexChanged">
  <asp:ListItem Value="all">all</asp:ListItem>
  <asp:ListItem Value="student">student</asp:ListItem>
  <asp:ListItem Value="employee">employee</asp:ListItem>
  <asp:ListItem Value="course">course</asp:ListItem>
  <asp:ListItem Value="guest">guest</asp:ListItem>
  <asp:ListItem Value="mass">mass</asp:ListItem>
  <asp:ListItem Value="autocomplete">autocomplete</asp:ListItem>
</asp:DropDownList>
<asp:Button ID="StartSearch" runat="server" OnClick="StartSearch_Click" />
<asp:Button ID="StartSearchOnSelect" runat="server" OnClick="StartSearchOnSelect_Click" Style="display:none" />
<ajaxToolkit:AutoCompleteExtender ID="SearchAutoCompleteExtender" runat="server" TargetControlID="SearchText"
  ServicePath="~/FenvoRo/Search.asmx" ServiceMethod="SearchAll" ContextKey="all" />
<asp:TextBox ID="LanguageID" runat="server" Style="display:none" />
<input id="Login" runat="server" type="text" style="display:none" />
<input id="DisplayName" runat="server" type="text" style="display:none" />
<input id="Type" runat="server" type="text" />
<input id="SearchPrefix" runat="server" type="text" style="display:none" />
