<%@ Page Language="C#" AutoEventWireup="false" MasterPageFile="~/UMSStatistics/UMSStatistics/SickEmployeeMaster.Master" Inherits="FenvoRo.Sick_editor" %>
<%@ Register TagPrefix="telerik" Namespace="Telerik.Web.UI" Assembly="Telerik.Web.UI" %>
<%@ Register TagPrefix="uc" TagName="SearchControls" Src="~/FenvoRo/SearchControls.ascx" %>
<asp:Content ContentPlaceHolderID="FunctionMenu" runat="server">
<uc:SearchControls ID="searchcontrol" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="DisplayResult" runat="server">
<telerik:RadCodeBlock ID="rcbCssHandler" runat="server" />
<asp:Label ID="module_header" runat="server" />
<asp:Label ID="module_text" runat="server" />
<telerik:RadAjaxManager ID="radAjaxmanager" runat="server" />
<telerik:RadAjaxPanel ID="SickOnSelectedDayPanel" runat="server"></telerik:RadAjaxPanel>
<asp:Label ID="SickDayList_Header" runat="server" />
<telerik:RadCalendar ID="SickOverview_Calender" runat="server" OnSelectionChanged="SickOverview_Calender_SelectionChanged" OnDefaultViewChanged="SickEmployeeOverview_Calender_DefaultViewChanged" />
<telerik:RadDatePicker ID="CsvStartDate" runat="server" />
<telerik:RadDatePicker ID="CsvEndDate" runat="server" />
<asp:Button ID="btnGenerateCSV" runat="server" Text="btnGenerateCSV" OnClick="btnGenerateCSV_Click" />
<telerik:RadListView ID="RADSickEmployeeList4Day" runat="server"><ItemTemplate><div><%# Eval("FullName") %> (<%# Eval("StudieNr") %>) <%# Eval("StartDate", "{0:dd-MM-yyyy}") %> - <%# Eval("enddate") %></div></ItemTemplate></telerik:RadListView>
<div id="NoneFoundTextHolder" runat="server"></div>
<asp:Label ID="lblNoEmployeesFound" runat="server" />
<telerik:RadAjaxPanel ID="SickHistoryOverviewPanel" runat="server"></telerik:RadAjaxPanel>
<asp:Label ID="lblCreateEditSickPeriod" runat="server" />
<asp:Label ID="LblchkFlex" runat="server" />
<asp:CheckBox ID="chkFlex" runat="server" />
<asp:Label ID="lblemployeeEditSickDay_SickChildchk" runat="server" />
<asp:CheckBox ID="employeeEditSickDay_SickChildchk" runat="server" />
<telerik:RadDatePicker ID="employeeEditSickDay_startdate" runat="server" />
<telerik:RadDatePicker ID="radExpectedReturnDate" runat="server" />
<telerik:RadDatePicker ID="employeeEditSickDay_enddate" runat="server" />
<asp:TextBox ID="employeeEditSickDay_MessageText" runat="server" />
<asp:TextBox ID="employeeEditSickDay_MessageFromUser" runat="server" />
<asp:Button ID="employeeEditSickDay_MarkAsSickbtn" runat="server" Text="employeeEditSickDay_MarkAsSickbtn" OnClick="employeeEditSickDay_MarkAsSickbtn_Click" />
<asp:Button ID="employeeEditSickDay_EditSickbtn" runat="server" Text="employeeEditSickDay_EditSickbtn" OnClick="employeeEditSickDay_EditSickbtn_Click" />
<asp:Button ID="employeeEditSickDay_MarkAsWellNowbtn" runat="server" Text="employeeEditSickDay_MarkAsWellNowbtn" OnClick="employeeEditSickDay_MarkAsWellNowbtn_Click" />
<asp:Button ID="employeeEditSickDay_DeleteSickbtn" runat="server" Text="employeeEditSickDay_DeleteSickbtn" OnClick="employeeEditSickDay_DeleteSickbtn_Click" />
<asp:HiddenField ID="hiddenFlex" runat="server" />
<asp:HiddenField ID="hiddenChildSick" runat="server" />
<asp:HiddenField ID="hiddenStartDate" runat="server" />
<asp:HiddenField ID="hiddenEndDate" runat="server" />
<asp:HiddenField ID="SelectedSickID" runat="server" />
<asp:Label ID="SickHistory_Header" runat="server" />
<telerik:RadListView ID="RADListHistory4SelectedUser" runat="server"><ItemTemplate><div><%# Eval("FullName") %> (<%# Eval("StudieNr") %>) <%# Eval("StartDate", "{0:dd-MM-yyyy}") %> - <%# Eval("enddate") %></div></ItemTemplate></telerik:RadListView>
<div id="NoHistoryFoundTextHolder" runat="server"></div>
<asp:Label ID="lblNoHistory4EmployeeFound" runat="server" />
<telerik:RadAjaxPanel ID="ReportSickPanel" runat="server"></telerik:RadAjaxPanel>
<telerik:RadWindow ID="ErrorWindow" runat="server" />
<asp:UpdatePanel ID="ErrorUpdatePanel" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<asp:Panel ID="ErrorPanel" runat="server"></asp:Panel>
<asp:Label ID="lblErrorHeadline" runat="server" />
<asp:Label ID="lblErrorDescription" runat="server" />
<asp:ImageButton ID="ibtnShowFullErrorDescription" runat="server" OnClick="ibtnShowFullErrorDescription_Click" />
<asp:Label ID="lblFullErrorDescription" runat="server" />
<asp:Button ID="btnErrorOK" runat="server" Text="btnErrorOK" OnClick="btnErrorOK_Click" />
<asp:Button ID="btnHomeHelper" runat="server" Text="btnHomeHelper" OnClick="btnHomeHelper_Click" />
<asp:Button ID="btnSwitchSearchObject" runat="server" Text="btnSwitchSearchObject" OnClick="btnSwitchSearchObject_Click" />
<asp:Button ID="btnSwitchSickID" runat="server" Text="btnSwitchSickID" OnClick="btnSwitchSickID_Click" />
<input type="text" id="SelectedType" runat="server" style="display:none" />
<input type="text" id="SelectedLogin" runat="server" style="display:none" />
<input type="text" id="SelectedDisplayname" runat="server" style="display:none" />
<telerik:RadToolTipManager ID="AutoToolTip" runat="server" />
</asp:Content>
