<%@ Page Language="C#" AutoEventWireup="false" Async="true" MasterPageFile="~/UserManagement/Site.Master" Inherits="FenvoRo.LanguageSelector" %>
<asp:Content ContentPlaceHolderID="DisplayResult" runat="server">
  <asp:Repeater ID="dataLanguages" runat="server" OnItemCommand="dataLanguages_ItemCommand">
    <HeaderTemplate><table></HeaderTemplate>
    <ItemTemplate>
      <tr><td><asp:CheckBox ID="chkSelected" runat="server" Checked='<%# Eval("Selected") %>' /></td><td><%# Eval("Name") %></td><td><%# Eval("Text") %>
        <asp:HiddenField ID="hfvLCID" runat="server" Value='<%# Eval("Value") %>' /></td></tr>
    </ItemTemplate>
    <FooterTemplate></table><asp:Button ID="btnSave" runat="server" Text="Save" CommandName="Save" /></FooterTemplate>
  </asp:Repeater>
</asp:Content>
