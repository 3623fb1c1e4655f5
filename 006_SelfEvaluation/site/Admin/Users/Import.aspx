<%@ Page Language="C#" Inherits="SelfEvaluation.Admin.Users.Import" MasterPageFile="~/MasterPages/Admin.master" Title="Import Users" %>
<asp:Content ContentPlaceHolderID="pageBodyContentPlaceHolder" runat="server">
  <h1><asp:Literal ID="ltrPageTitle" runat="server" Text="Import users" /></h1>
  <p><asp:HyperLink ID="hlReturnLink" runat="server" NavigateUrl="~/Admin/Home.aspx" Text="Administration" /></p>
  <asp:ValidationSummary ID="vsErrors" runat="server" />
  <asp:Panel ID="pnlInputForm" runat="server">
    <asp:FileUpload ID="fuUserFile" runat="server" />
    <asp:RequiredFieldValidator ID="rfvUserFile" runat="server" ControlToValidate="fuUserFile" ErrorMessage="Choose an Excel file." Display="None" />
    <asp:Button ID="btnImportUsers" runat="server" Text="Import" OnClick="btnImportUsers_Click" />
  </asp:Panel>
  <asp:Panel ID="pnlResults" runat="server" Visible="false"><p>The users were imported.</p></asp:Panel>
</asp:Content>
