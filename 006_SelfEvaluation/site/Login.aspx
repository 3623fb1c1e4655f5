<%@ Page Language="C#" Inherits="SelfEvaluation.Login" MasterPageFile="~/MasterPages/Main.master" Title="Sign in" %>
<asp:Content ContentPlaceHolderID="pageBodyContentPlaceHolder" runat="server">
  <h1>Sign in</h1>
  <asp:Panel ID="pnlError" runat="server" CssClass="error">The login or password is not correct.</asp:Panel>
  <p><label for="tbLogin">Login</label> <asp:TextBox ID="tbLogin" runat="server" /></p>
  <p><label for="tbPassword">Password</label> <asp:TextBox ID="tbPassword" runat="server" TextMode="Password" /></p>
  <asp:Button ID="btnLogin" runat="server" Text="Sign in" OnClick="btnLogin_Click" />
</asp:Content>
