<%@ Page Language="C#" AutoEventWireup="false" MasterPageFile="~/UserManagement/Site.Master" Inherits="FenvoRo.UserActivity" %>
<%@ Register TagPrefix="telerik" Namespace="Telerik.Web.UI" Assembly="Telerik.Web.UI" %>
<asp:Content ContentPlaceHolderID="DisplayResult" runat="server">
  <telerik:RadDatePicker ID="logStartDate" runat="server" AutoPostBack="true" OnSelectedDateChanged="logStartDate_SelectedDateChanged" />
  <telerik:RadDatePicker ID="logEndDate" runat="server" AutoPostBack="true" OnSelectedDateChanged="logEndDate_SelectedDateChanged" />
  <asp:Label ID="lblStartdate" runat="server" /> - <asp:Label ID="lblEnddate" runat="server" />
  <telerik:RadTextBox ID="SearchValue" runat="server" />
  <asp:Button ID="startsearch" runat="server" Text="Search" OnClick="startsearch_Click" />
  <div id="JobStatusList_Holder" runat="server">
    <telerik:RadListView ID="RADUserChangeList4Dates" runat="server">
      <ItemTemplate><div class="<%# Eval("style") %>"><i class="fa <%# Eval("objectstyle") %>"></i> <%# Eval("ObjectName") %> <%# Eval("displayname") %> <%# Eval("template") %> <%# Eval("TimeStamp") %></div></ItemTemplate>
    </telerik:RadListView>
    <div id="nochangesfound" runat="server" visible="false"></div>
  </div>
  <telerik:RadHtmlChart ID="ADActivityChart" runat="server" />
  <div id="NoChartData" runat="server" visible="false"></div>
  <telerik:RadToolTipManager ID="AutoTooltipUserdetails" runat="server" />
</asp:Content>
