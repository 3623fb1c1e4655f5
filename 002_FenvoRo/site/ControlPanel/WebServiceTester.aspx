<%@ Page Language="C#" AutoEventWireup="false" Async="true" MasterPageFile="~/UserManagement/Site.Master" Inherits="FenvoRo.WebserviceTester" %>
<%@ Register TagPrefix="telerik" Namespace="Telerik.Web.UI" Assembly="Telerik.Web.UI" %>
<asp:Content ContentPlaceHolderID="DisplayResult" runat="server">
  <h2><asp:Label ID="lblModuleHeader" runat="server" /></h2>
  <h3><asp:Label ID="lblHeader" runat="server" /></h3>
  <asp:HiddenField ID="hfvID" runat="server" />
  <asp:Button ID="btnClick" runat="server" Text="Open" OnClick="btnClick_Click" />
  <asp:ImageButton ID="ibtnBoss" runat="server" AlternateText="Boss" OnClick="ibtnBoss_Click" />
  <asp:ImageButton ID="ibtnReindex" runat="server" AlternateText="reIndex" OnClick="ibtnReindex_Click" />
  <asp:ImageButton ID="ibtnEVfag" runat="server" AlternateText="E&amp;V" OnClick="ibtnEVfag_Click" />
  <asp:ImageButton ID="ibtnSafeticket" runat="server" AlternateText="SafeTicket" OnClick="ibtnSafeticket_Click" />
  <asp:ImageButton ID="ibtnEdCom" runat="server" AlternateText="edCom" OnClick="ibtnEdCom_Click" />
  <asp:ImageButton ID="ibtnIntraNote" runat="server" AlternateText="IntraNote" OnClick="ibtnIntraNote_Click" />
  <asp:ImageButton ID="ibtnUMSWeb" runat="server" AlternateText="UMS Web" OnClick="ibtnUMSWeb_Click" />

  <telerik:RadWindow ID="radBossWindow" runat="server" VisibleOnPageLoad="true">
    <ContentTemplate>
      <h4><asp:Label ID="lblBossWindowHeader" runat="server" /></h4>
      <asp:Label ID="lblBossDetails" runat="server" />
      <asp:DropDownList ID="ddlBossFunctions" runat="server" />
      <asp:CheckBox ID="chkBossDownloadFile" runat="server" Text="Download" />
      <asp:Button ID="btnBossConfirm" runat="server" Text="OK" OnClick="btnBossConfirm_Click" />
    </ContentTemplate>
  </telerik:RadWindow>

  <telerik:RadWindow ID="reIndexWindow" runat="server" VisibleOnPageLoad="true">
    <ContentTemplate>
      <h4><asp:Label ID="lblHeadline" runat="server" /></h4>
      <asp:Label ID="lblDescriptionText" runat="server" />
      <asp:TextBox ID="txtReindexCustomerID" runat="server" />
      <asp:CheckBox ID="chkReindexDownloadFile" runat="server" Text="Download" />
      <asp:Button ID="btnConfirm" runat="server" Text="OK" OnClick="btnConfirm_Click" />
    </ContentTemplate>
  </telerik:RadWindow>

  <telerik:RadWindow ID="radEVWindow" runat="server" VisibleOnPageLoad="true">
    <ContentTemplate>
      <h4><asp:Label ID="lblEVHeadline" runat="server" /></h4>
      <asp:Label ID="lblEVdetails" runat="server" />
      <asp:DropDownList ID="ddlEVcustomers" runat="server" />
      <asp:CheckBox ID="chkEVDownloadFile" runat="server" Text="Download" />
      <asp:Button ID="btnEVConfirm" runat="server" Text="OK" OnClick="btnEVConfirm_Click" />
    </ContentTemplate>
  </telerik:RadWindow>

  <telerik:RadWindow ID="radSafeTicketWindow" runat="server" VisibleOnPageLoad="true">
    <ContentTemplate>
      <h4><asp:Label ID="lblSafeTicketHeader" runat="server" /></h4>
      <asp:Label ID="lblSafeTicketDetails" runat="server" />
      <asp:Label ID="lblSTusername" runat="server" AssociatedControlID="txtUsername" /> <asp:TextBox ID="txtUsername" runat="server" />
      <asp:Label ID="lblSTpassword" runat="server" AssociatedControlID="txtPassword" /> <asp:TextBox ID="txtPassword" runat="server" TextMode="Password" />
      <asp:CheckBox ID="chkSafeTicketDownloadFile" runat="server" Text="Download" />
      <asp:Button ID="btnSafeTicketConfirm" runat="server" Text="OK" OnClick="btnSafeTicketConfirm_Click" />
    </ContentTemplate>
  </telerik:RadWindow>

  <telerik:RadWindow ID="radEdComWindow" runat="server" VisibleOnPageLoad="true">
    <ContentTemplate>
      <h4><asp:Label ID="lblEdComHeadline" runat="server" /></h4>
      <asp:Label ID="lblEdComDetails" runat="server" />
      <asp:DropDownList ID="ddlEdComDepartments" runat="server" />
      <asp:CheckBox ID="chkEdComDownloadFile" runat="server" Text="Download" />
      <asp:Button ID="btnEdComOK" runat="server" Text="OK" OnClick="btnEdComOK_Click" />
    </ContentTemplate>
  </telerik:RadWindow>

  <telerik:RadWindow ID="radWindowIntraNote" runat="server" VisibleOnPageLoad="true" Title="IntraNote">
    <ContentTemplate>
      <asp:DropDownList ID="ddlIntranoteFunctions" runat="server" />
      <asp:CheckBox ID="chkIntraNoteSelectAll" runat="server" Text="All" AutoPostBack="true" OnCheckedChanged="chkIntraNoteSelectAll_CheckedChanged" />
      <asp:DropDownList ID="ddlIntraNoteDepartments" runat="server" />
      <asp:CheckBox ID="chkIntraNoteDownloadFile" runat="server" Text="Download" />
      <asp:Button ID="btnTestIntraNote" runat="server" Text="OK" OnClick="btnTestIntraNote_Click" />
    </ContentTemplate>
  </telerik:RadWindow>

  <telerik:RadWindow ID="radUMSWeb" runat="server" VisibleOnPageLoad="true" Title="UMS Web">
    <ContentTemplate>
      <asp:DropDownList ID="ddlUMSWeb" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlUMSWeb_SelectedIndexChanged" />
      <asp:Panel ID="activityHolder" runat="server">
        <asp:TextBox ID="txtUMSWebActivity" runat="server" />
        <asp:CheckBox ID="chkAllActivities" runat="server" Text="All activities" />
        <asp:CheckBox ID="chkOnlyActiveActivities" runat="server" Text="Only active activities" />
        <asp:CheckBox ID="chkAllDepartments" runat="server" Text="All departments" />
        <asp:CheckBox ID="chkOnlyActiveUsers" runat="server" Text="Only active users" />
      </asp:Panel>
      <asp:Panel ID="studentHolder" runat="server" Visible="false">
        <asp:TextBox ID="txtUMSWebStudent" runat="server" />
        <asp:CheckBox ID="chkAllUsers" runat="server" Text="All users" />
        <asp:CheckBox ID="chkStudentOnlyActiveUsers" runat="server" Text="Only active users" />
        <asp:CheckBox ID="chkShowInitialPassword" runat="server" Text="Show initial password" />
      </asp:Panel>
      <asp:CheckBox ID="chkUMSDownloadFile" runat="server" Text="Download" />
      <asp:Button ID="btnTestUMSWeb" runat="server" Text="OK" OnClick="btnTestUMSWeb_Click" />
    </ContentTemplate>
  </telerik:RadWindow>
</asp:Content>
