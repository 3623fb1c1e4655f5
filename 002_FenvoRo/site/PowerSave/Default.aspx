<%@ Page Language="C#" AutoEventWireup="false" MasterPageFile="~/UserManagement/Site.Master" Inherits="FenvoRo.PowerSave" %>
<%@ Register TagPrefix="telerik" Namespace="Telerik.Web.UI" Assembly="Telerik.Web.UI" %>
<asp:Content ContentPlaceHolderID="DisplayResult" runat="server">
  <telerik:RadScriptManager ID="rsm1" runat="server" />
  <asp:Label ID="module_header" runat="server" />
  <asp:Label ID="welcome_text" runat="server" />
  <div id="AbsenceLessonOverview" runat="server">
    <asp:Label ID="SavedAmount" runat="server" /> kr.
    <asp:Label ID="SavedkWh" runat="server" /> kWh
    <asp:Label ID="SavedCO2" runat="server" /> kg CO2
  </div>
  <asp:Label ID="GraphHeader" runat="server" />
  <telerik:RadHtmlChart ID="PowerSaveGraph" runat="server" />
  <asp:TextBox ID="txtDrillDownCategory" runat="server" style="display:none" />
  <asp:Button ID="btnDrillDown" runat="server" style="display:none" OnClick="btnDrillDown_Click" />
</asp:Content>
