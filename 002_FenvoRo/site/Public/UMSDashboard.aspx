<%@ Page Language="C#" AutoEventWireup="false" Async="true" MasterPageFile="~/FenvoRo/UMSDashboard.Master" Inherits="FenvoRo.UmsDashBoard" %>
<%@ Register TagPrefix="telerik" Namespace="Telerik.Web.UI" Assembly="Telerik.Web.UI" %>
<%@ Register TagPrefix="uc" TagName="Failsafe" Src="~/_cs/UMSDashBoard/Failsafe.ascx" %>
<%@ Register TagPrefix="uc" TagName="MissingUNILogin" Src="~/_cs/UMSDashBoard/MissingUNILogin.ascx" %>
<%@ Register TagPrefix="uc" TagName="WebActivityMicroChart" Src="~/_cs/UMSDashBoard/WebActivityMicroChart.ascx" %>
<%@ Register TagPrefix="uc" TagName="SMSOutMicroChart" Src="~/_cs/UMSDashBoard/SMSOutMicroChart.ascx" %>
<%@ Register TagPrefix="uc" TagName="SMSInMicroChart" Src="~/_cs/UMSDashBoard/SMSInMicroChart.ascx" %>
<%@ Register TagPrefix="uc" TagName="GetSkemabrikkerMicroChart" Src="~/_cs/UMSDashBoard/GetSkemabrikkerMicroChart.ascx" %>
<%@ Register TagPrefix="uc" TagName="GetStudentsMicroChart" Src="~/_cs/UMSDashBoard/GetStudentsMicroChart.ascx" %>
<%@ Register TagPrefix="uc" TagName="RunTemplatesMicroChart" Src="~/_cs/UMSDashBoard/RunTemplatesMicroChart.ascx" %>
<%@ Register TagPrefix="uc" TagName="UserCountInfoPanel" Src="~/_cs/UMSDashBoard/UserCountInfoPanel.ascx" %>
<%@ Register TagPrefix="uc" TagName="LastRunDetails" Src="~/_cs/UMSDashBoard/LastRunDetails.ascx" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <telerik:RadCodeBlock ID="CodeBlock" runat="server" />
  <uc:Failsafe ID="FailsafePanel" runat="server" Visible="false" />
  <uc:MissingUNILogin ID="UNILoginsPanel" runat="server" Visible="false" />
  <div id="microChartHolder" runat="server">
    <uc:WebActivityMicroChart ID="WebActivity_Count" runat="server" />
    <uc:SMSOutMicroChart ID="SMSOut_Count" runat="server" Visible="false" />
    <uc:SMSInMicroChart ID="SMSIn_Count" runat="server" Visible="false" />
    <uc:GetSkemabrikkerMicroChart ID="GetSkemabrikker_Log" runat="server" />
    <uc:GetStudentsMicroChart ID="GetStudents_Log" runat="server" />
    <uc:RunTemplatesMicroChart ID="RunTemplates_Log" runat="server" />
  </div>
  <uc:UserCountInfoPanel ID="UsercountPanel" runat="server" />
  <div id="JobStatusList_Holder" runat="server">
    <telerik:RadListView ID="RADJobStatusList" runat="server"><ItemTemplate><div class='<%# Eval("cssClass") %>' title='<%# Eval("ToolTip") %>'><%# Eval("ProgramName") %> <%# Eval("DisplayTime") %></div></ItemTemplate></telerik:RadListView>
  </div>
  <uc:LastRunDetails ID="RunDetails" runat="server" />
  <div id="ServiceStatusList_Holder" runat="server">
    <telerik:RadListView ID="RADServiceStatusList" runat="server"><ItemTemplate><div class='<%# Eval("cssClass") %>' title='<%# Eval("ToolTip") %>'><%# Eval("ProgramName") %> <%# Eval("DisplayTime") %></div></ItemTemplate></telerik:RadListView>
  </div>
  <div id="TemplateList_Holder" runat="server">
    <telerik:RadListView ID="RadTemplateList" runat="server"><ItemTemplate><div class='<%# Eval("Class") %>' title='<%# Eval("Title") %>'><%# Eval("Template") %> <%# Eval("UserCount") %></div></ItemTemplate></telerik:RadListView>
    <div id="NoActiveTemplateFound" runat="server" visible="false">No active template found</div>
    <asp:Button ID="btnExportTemplateCSV" runat="server" OnClick="btnExportTemplateCSV_Click" />
  </div>
  <asp:LinkButton ID="lblDisableAutoRefresh" runat="server" OnClick="lblDisableAutoRefresh_Click" />
  <asp:HiddenField ID="hfvAutoRefresh" runat="server" Value="1" />
  <telerik:RadToolTipManager ID="AutoTooltips" runat="server" />
  <asp:HiddenField ID="windowHeight" runat="server" />
  <asp:HiddenField ID="windowWidth" runat="server" />
  <telerik:RadWindow ID="LogWindow" runat="server" />
</asp:Content>
