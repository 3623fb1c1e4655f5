<%@ Page Language="C#" AutoEventWireup="false" Inherits="FenvoRo.WebTimeTable" %>
<%@ Register TagPrefix="ajaxToolkit" Namespace="AjaxControlToolkit" Assembly="AjaxControlToolkit" %>
<%@ Register TagPrefix="telerik" Namespace="Telerik.Web.UI" Assembly="Telerik.Web.UI" %>
<%@ Register TagPrefix="uc" TagName="PopupControls" Src="~/FenvoRo/PopupControls.ascx" %>
<!DOCTYPE html>
<html>
<head runat="server"><title></title>
<telerik:RadCodeBlock ID="rcbCssHandler" runat="server"></telerik:RadCodeBlock>
<script type="text/javascript">function openPrintWindow() { window.open('/FenvoRo/PrintCal.aspx'); }</script>
</head>
<body>
<form id="form1" runat="server">
<asp:TextBox ID="LanguageID" runat="server" Style="display:none" />
<asp:ScriptManager ID="ScriptManager1" runat="server" />
<telerik:RadAjaxLoadingPanel ID="RadAjaxLoadingPanel1" runat="server"><asp:Image ID="Image1" runat="server" /></telerik:RadAjaxLoadingPanel>
<telerik:RadAjaxPanel ID="RadAjaxPanel1" runat="server">
<input type="text" id="Login" runat="server" style="display:none" />
<input type="text" id="DisplayName" runat="server" style="display:none" />
<input type="text" id="Domain" runat="server" style="display:none" />
<input type="text" id="Type" runat="server" style="display:none" />
<input type="text" id="SearchPrefix" runat="server" style="display:none" />
<input type="checkbox" id="ShowActions" runat="server" style="display:none" />
<asp:TextBox ID="currentViewType" runat="server" Style="display:none" />
<asp:TextBox ID="currentViewDate" runat="server" Style="display:none" />
<asp:TextBox ID="ClickAction" runat="server" Style="display:none" />
<input type="hidden" id="txtDivCalendarWidth" runat="server" />
<asp:Label ID="debug" runat="server" /><asp:Label ID="debug_appointments" runat="server" />
<asp:Image ID="LogoImage" runat="server" />
<asp:Label ID="lblDisplaySchoolName" runat="server" /> <asp:Label ID="lblSchoolAddress" runat="server" />
<asp:Label ID="TopPeriodText" runat="server" />
<div id="PeriodPanel" runat="server">
  <asp:ImageButton ID="PeriodBackButton" runat="server" OnClick="PeriodBackButton_Click" />
  <asp:ImageButton ID="TodayButton" runat="server" OnClick="TodayButton_Click" />
  <asp:ImageButton ID="PeriodNextButton" runat="server" OnClick="PeriodNextButton_Click" />
  <asp:Label ID="PeriodText" runat="server" />
  <asp:ImageButton ID="DayViewButton" runat="server" OnClick="DayViewButton_Click" />
  <asp:ImageButton ID="SchemaViewButton" runat="server" OnClick="SchemaViewButton_Click" />
  <asp:ImageButton ID="WeekViewButton" runat="server" OnClick="WeekViewButton_Click" />
  <asp:ImageButton ID="MonthViewButton" runat="server" OnClick="MonthViewButton_Click" />
  <asp:ImageButton ID="PrintViewButton" runat="server" OnClick="PrintViewButton_Click" />
</div>
<asp:TextBox ID="SearchText" runat="server" oninput="document.getElementById('Login').value='';document.getElementById('DisplayName').value='';" />
<asp:DropDownList ID="SearchOption" runat="server" AutoPostBack="true" OnSelectedIndexChanged="SearchOption_SelectedIndexChanged">
  <asp:ListItem Value="all" /><asp:ListItem Value="course" /><asp:ListItem Value="student" /><asp:ListItem Value="teacher" /><asp:ListItem Value="room" /><asp:ListItem Value="autocomplete" />
</asp:DropDownList>
<asp:Button ID="StartSearch" runat="server" OnClick="StartSearch_Click" />
<asp:Button ID="StartSearchOnSelect" runat="server" Style="display:none" OnClick="StartSearchOnSelect_Click" />
<div id="SchemaPlaceHolder" runat="server">
<asp:Panel ID="CalendarPlaceHolder" runat="server">
  <asp:Table ID="HeaderTable" runat="server" />
  <asp:Table ID="DayViewAllDay" runat="server" />
  <asp:Table ID="SchemaViewAllDay" runat="server" />
  <asp:Table ID="WeekViewAllDay" runat="server" />
  <div id="innerCalendar">
  <asp:Table ID="DayViewTable" runat="server" Visible="false" />
  <asp:Table ID="SchemaViewTable" runat="server" Visible="false" />
  <asp:Table ID="WeekViewTable" runat="server" Visible="false" />
  <asp:Table ID="MonthViewTable" runat="server" Visible="false" />
  </div>
</asp:Panel>
</div>
<asp:Button ID="SearchResultsButton" runat="server" Style="display:none" />
<asp:Panel ID="SearchResultsPopup" runat="server">
  <asp:ImageButton ID="CloseButton" runat="server" OnClick="CloseButton_Click" />
  <asp:Label ID="SearchHeaderLbl" runat="server" /><asp:Label ID="SearchHits" runat="server" />
</asp:Panel>
<ajaxToolkit:ModalPopupExtender ID="SearchResultsDialog" runat="server" TargetControlID="SearchResultsButton" PopupControlID="SearchResultsPopup" />
<ajaxToolkit:AutoCompleteExtender ID="SearchAutoCompleteExtender" runat="server" TargetControlID="SearchText" ServicePath="/FenvoRo/Search.asmx" ServiceMethod="SearchAll" />
<div id="ActionDiv" runat="server">
  <asp:Table ID="ActionHeaderTabel" runat="server" />
  <div id="CloseActionPopup" runat="server"><asp:Image ID="ActionDivCloseButton" runat="server" /></div>
  <asp:Label ID="ActionHeaderActivity" runat="server" /><asp:Label ID="ActionHeaderTime" runat="server" />
  <asp:Table ID="ActionTabel" runat="server" />
  <asp:Table ID="HomeworkLinksTable" runat="server" />
  <asp:Label ID="lblHeadline" runat="server" ClientIDMode="Static" /><asp:Label ID="lblLinks" runat="server" ClientIDMode="Static" />
</div>
<input type="text" id="AppointmentID" runat="server" style="display:none" />
<asp:Button ID="SendSession" runat="server" Style="display:none" OnClick="SendSession_Click" />
<asp:Button ID="SelectButton" runat="server" Style="display:none" OnClick="SelectButton_Click" />
<asp:Button ID="ShowMultiPopupButton" runat="server" Style="display:none" />
<asp:Panel ID="MultiPopup" runat="server">
  <asp:Label ID="MultiHeaderLbl" runat="server" /><asp:ListBox ID="MultiListBox" runat="server" />
  <asp:Button ID="Multi_Close" runat="server" />
</asp:Panel>
<ajaxToolkit:ModalPopupExtender ID="MultiPopupDialog" runat="server" TargetControlID="ShowMultiPopupButton" PopupControlID="MultiPopup" />
<asp:Button ID="ShowNoHitsPopupButton" runat="server" Style="display:none" />
<asp:Panel ID="NoHitsPopup" runat="server">
  <asp:Label ID="NoneSelectedHeaderLbl" runat="server" /><asp:Label ID="NoneSelectedTextLbl" runat="server" />
  <asp:Button ID="NoneConfirm_Close" runat="server" OnClick="NoneConfirm_Close_Click" />
</asp:Panel>
<ajaxToolkit:ModalPopupExtender ID="NoHitsPopupDialog" runat="server" TargetControlID="ShowNoHitsPopupButton" PopupControlID="NoHitsPopup" />
<asp:Button ID="ShowWaitPopup" runat="server" Style="display:none" />
<asp:Panel ID="WaitPopup" runat="server"><asp:Label ID="WaitTextLbl" runat="server" /></asp:Panel>
<ajaxToolkit:ModalPopupExtender ID="WaitPopupDialog" runat="server" TargetControlID="ShowWaitPopup" PopupControlID="WaitPopup" />
<asp:HiddenField ID="timetableblockid" runat="server" /><asp:HiddenField ID="timetableadminserver" runat="server" />
<telerik:RadWindow ID="RadHomeWork" runat="server"><ContentTemplate>
  <asp:Label ID="lblHomeworkHeader" runat="server" /><asp:Label ID="lblHomeworkHelpline" runat="server" />
  <asp:TextBox ID="txtHomework" runat="server" TextMode="MultiLine" />
  <asp:Button ID="btnSaveHomework" runat="server" OnClick="btnSaveHomework_Click" />
</ContentTemplate></telerik:RadWindow>
<telerik:RadWindow ID="RadComments" runat="server"><ContentTemplate>
  <asp:Label ID="lblCommentsHeadline" runat="server" /><asp:Label ID="lblCommentsHelpline" runat="server" />
  <asp:TextBox ID="txtComments" runat="server" TextMode="MultiLine" />
  <asp:Button ID="btnSaveComments" runat="server" OnClick="btnSaveComments_Click" />
</ContentTemplate></telerik:RadWindow>
<uc:PopupControls ID="popupcontrol" runat="server" />
</telerik:RadAjaxPanel>
</form>
</body>
</html>
