<%@ Page Language="C#" AutoEventWireup="false" MasterPageFile="~/UMSStatistics/UMSStatistics/SickEmployeeMaster.Master" Inherits="FenvoRo.Admin_stat_new" %>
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
  <telerik:RadAjaxPanel ID="AllStatPanel" runat="server" />
  <div id="department_container" runat="server"></div>
  <asp:Label ID="AllStat_Header" runat="server" />
  <telerik:RadHtmlChart ID="SickChartDepartments" runat="server" />
  <asp:Label ID="School_stat_header" runat="server" />
  <telerik:RadHtmlChart ID="SickChartSchool" runat="server" />
  <telerik:RadAjaxPanel ID="EmployeePanel" runat="server" />
  <div id="Div2" runat="server"></div>
  <asp:Label ID="EmployeeHeader" runat="server" />
  <telerik:RadHtmlChart ID="SickChartEmployee" runat="server" />
  <telerik:RadAjaxPanel ID="DepartmentPanel" runat="server" />
  <div id="Div1" runat="server"></div>
  <asp:Label ID="SingleDepartmentHeader" runat="server" />
  <telerik:RadHtmlChart ID="SickChartSingleDepartment" runat="server" />
  <telerik:RadWindow ID="ErrorWindow" runat="server" />
  <asp:UpdatePanel ID="ErrorUpdatePanel" runat="server" UpdateMode="Conditional"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
  <asp:Panel ID="ErrorPanel" runat="server" />
  <asp:Label ID="lblErrorHeadline" runat="server" />
  <asp:Label ID="lblErrorDescription" runat="server" />
  <asp:ImageButton ID="ibtnShowFullErrorDescription" runat="server" />
  <asp:Label ID="lblFullErrorDescription" runat="server" />
  <asp:Button ID="btnErrorOK" runat="server" />
  <asp:Button ID="btnHomeHelper" runat="server" OnClick="btnHomeHelper_Click" />
  <asp:Button ID="btnSwitchSearchObject" runat="server" />
  <telerik:RadToolTipManager ID="AutoToolTip" runat="server" />
  <input type="text" id="SelectedType" runat="server" style="display:none" />
  <input type="text" id="SelectedLogin" runat="server" style="display:none" />
  <input type="text" id="SelectedDisplayname" runat="server" style="display:none" />
</asp:Content>
