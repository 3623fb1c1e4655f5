<%@ Page Language="C#" Inherits="SelfEvaluation.Error" MasterPageFile="~/MasterPages/Main.master" Title="Error" %>
<asp:Content ContentPlaceHolderID="pageBodyContentPlaceHolder" runat="server">
  <asp:Panel ID="pnlGeneralError" runat="server" Visible="false"><h1>Error</h1><p>An error occurred while processing your request.</p></asp:Panel>
  <asp:Panel ID="pnlUserConfigError" runat="server" Visible="false"><h1>Account not set up</h1><p>Your account is not configured for the self-evaluation site. Please contact the administrator.</p></asp:Panel>
  <asp:Panel ID="pnlPermissionsError" runat="server" Visible="false"><h1>Not allowed</h1><p>You do not have permission to view this page.</p></asp:Panel>
</asp:Content>
