<%@ Page Language="C#" AutoEventWireup="false" MasterPageFile="~/UserManagement/Site.Master" Inherits="FenvoRo.SmsFromCsv" %>
<%@ Register TagPrefix="telerik" Namespace="Telerik.Web.UI" Assembly="Telerik.Web.UI" %>
<asp:Content ContentPlaceHolderID="DisplayResult" runat="server">
  <telerik:RadCodeBlock ID="rcbCssHandler" runat="server"></telerik:RadCodeBlock>
  <h2><asp:Label ID="module_header" runat="server" /></h2>
  <asp:Label ID="module_text" runat="server" />
  <asp:HyperLink ID="CsvFile" runat="server" />
  <telerik:RadAjaxLoadingPanel ID="RadAjaxLoadingPanel1" runat="server"><asp:Image ID="Image1" runat="server" /></telerik:RadAjaxLoadingPanel>
  <div id="SettingsDiv" runat="server">
    <h3><asp:Label ID="lblWebsiteSettingsHeadline" runat="server" /></h3>
    <p><asp:Label ID="lblCsvHelpline" runat="server" /></p>
    <p><asp:Label ID="SendSMSStatus" runat="server" /> <asp:Label ID="ConfirmText" runat="server" /></p>
    <asp:FileUpload ID="csvFileUpload" runat="server" />
    <asp:RegularExpressionValidator ID="fileValidator" runat="server" ControlToValidate="csvFileUpload" ValidationExpression="^.*\.(csv|CSV|txt|TXT)$" ErrorMessage="CSV" />
    <asp:Button ID="btnUpload" runat="server" Text="Upload" OnClick="UploadCsv" />
    <asp:Button ID="BtnSendSms" runat="server" Visible="false" OnClick="SendSmsCsv" />
    <asp:GridView ID="GridViewCsv" runat="server" AutoGenerateColumns="true" />
  </div>
</asp:Content>
