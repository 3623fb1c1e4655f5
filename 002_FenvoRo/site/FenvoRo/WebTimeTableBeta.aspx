<%@ Page Language="C#" AutoEventWireup="false" Async="true" Inherits="FenvoRo.WebTimeTableBeta" %>
<%@ Register TagPrefix="telerik" Namespace="Telerik.Web.UI" Assembly="Telerik.Web.UI" %>
<!DOCTYPE html>
<html>
<head runat="server"><title></title>
<telerik:RadCodeBlock ID="RadCodeBlock1" runat="server"></telerik:RadCodeBlock>
</head>
<body>
<form id="form1" runat="server">
<telerik:RadScriptManager ID="ScriptManager1" runat="server" />
<div id="headerElement" runat="server"><asp:Label ID="lblHeader" runat="server" /></div>
<telerik:RadScheduler ID="Scheduler" runat="server" OnNavigationComplete="Scheduler_NavigationComplete" OnAppointmentContextMenuItemClicking="Scheduler_AppointmentContextMenuItemClicking" OnAppointmentDataBound="scheduler_AppointmentDataBound" />
<telerik:RadSchedulerContextMenu ID="CreateAll" runat="server" />
<telerik:RadSchedulerContextMenu ID="EditHomework" runat="server" />
<telerik:RadSchedulerContextMenu ID="EditNote" runat="server" />
<telerik:RadSchedulerContextMenu ID="EditAll" runat="server" />
<telerik:RadSchedulerContextMenu ID="SchedulerTimeSlotContextMenu" runat="server" />
<asp:HiddenField ID="weekNumber" runat="server" />
<telerik:RadToolTip ID="RadToolTip1" runat="server" />
<telerik:RadToolTipManager ID="tooltipmanager" runat="server" />
<asp:HiddenField ID="timetableblockid" runat="server" /><asp:HiddenField ID="timetableadminserver" runat="server" />
<asp:HiddenField ID="windowHeight" runat="server" /><asp:HiddenField ID="windowWidth" runat="server" />
<telerik:RadWindow ID="RadHomeWork" runat="server"><ContentTemplate>
  <asp:Label ID="lblHomeworkHeader" runat="server" /><asp:TextBox ID="txtHomework" runat="server" TextMode="MultiLine" />
  <asp:Label ID="lblHomeworkHelpline" runat="server" /><asp:Label ID="lblHomeworkHelplineTimetable" runat="server" />
  <asp:Button ID="btnSaveHomework" runat="server" OnClick="btnSaveHomework_Click" />
</ContentTemplate></telerik:RadWindow>
<telerik:RadWindow ID="RadComments" runat="server"><ContentTemplate>
  <asp:Label ID="lblCommentsHeadline" runat="server" /><asp:TextBox ID="txtComments" runat="server" TextMode="MultiLine" />
  <asp:Label ID="lblCommentsHelpline" runat="server" /><asp:Label ID="lblCommentsHelplineTimetable" runat="server" />
  <asp:Button ID="btnSaveComments" runat="server" OnClick="btnSaveComments_Click" />
</ContentTemplate></telerik:RadWindow>
<telerik:RadWindow ID="RadSendSMS" runat="server" />
<telerik:RadWindow ID="RadNewSendSMS" runat="server"><ContentTemplate>
  <asp:Label ID="lblSendSMSHeadline" runat="server" /><asp:Label ID="lblSendSMSWarning" runat="server" />
  <asp:Label ID="lblSelectSMSTemplateText" runat="server" /><asp:DropDownList ID="ddlSMSTemplates" runat="server" />
  <asp:Label ID="lblSendSMSContent" runat="server" /><asp:TextBox ID="txtSendSMSContent" runat="server" TextMode="MultiLine" />
  <asp:Button ID="btnSendSMS" runat="server" />
</ContentTemplate></telerik:RadWindow>
</form>
</body>
</html>
