<%@ Page Language="C#" AutoEventWireup="false" MasterPageFile="~/UserManagement/Site.Master" Async="true" Inherits="FenvoRo.SMSCenter.SMS" %>
<%@ Register TagPrefix="uc" TagName="SearchControls" Src="~/FenvoRo/SearchControls.ascx" %>
<%@ Register TagPrefix="uc" TagName="SearchResultControl" Src="~/FenvoRo/SearchResultControl.ascx" %>
<asp:Content ContentPlaceHolderID="FunctionMenu" runat="server">
  <uc:SearchControls ID="searchcontrol" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="DisplayResult" runat="server">
  <asp:Label ID="module_header" runat="server" />
  <asp:Label ID="module_text" runat="server" />
  <table id="SMSInfoTable" runat="server">
    <tr><td id="WarningCell" runat="server" visible="false"><asp:Image ID="WarningImg" runat="server" /></td>
      <td><asp:Label ID="SMSHeader" runat="server" /><asp:Label ID="SMSstatus_text" runat="server" />
        <asp:HyperLink ID="SMSLogLink" runat="server" NavigateUrl="~/garmeMex/UMSAcademic/2020_integration/FenvoRo/SMSLog/SMSLog.aspx" /></td></tr>
  </table>
  <uc:SearchResultControl ID="SearchResultCtl" runat="server" />
</asp:Content>
