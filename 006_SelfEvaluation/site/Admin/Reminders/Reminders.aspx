<%@ Page Language="C#" Inherits="SelfEvaluation.Admin.Reminders.Reminders" MasterPageFile="~/MasterPages/Admin.master" Title="Reminders" ValidateRequest="false" %>
<%@ Register TagPrefix="telerik" Namespace="Telerik.Web.UI" Assembly="Telerik.Web.UI" %>
<asp:Content ContentPlaceHolderID="pageBodyContentPlaceHolder" runat="server">
  <h1>Reminders</h1>
  <p><asp:HyperLink ID="hlReturnLink" runat="server" NavigateUrl="~/Admin/Home.aspx" Text="Administration" /></p>
  <asp:Panel ID="pnlFlash" runat="server" CssClass="flash" />
  <asp:Panel ID="pnlSetup" runat="server">
    <p>Department <asp:DropDownList ID="ddlDepartment" runat="server" AutoPostBack="true" />
       Division <asp:DropDownList ID="ddlDivision" runat="server" AutoPostBack="true" />
       Subdivision <asp:DropDownList ID="ddlSubdivision" runat="server" /></p>
    <p><asp:CheckBox ID="cbSubmitters" runat="server" Text="Remind faculty members who have not submitted" /></p>
    <asp:Panel ID="pnlSubmittersTemplate" runat="server"><asp:TextBox ID="tbSubmittersTemplate" runat="server" TextMode="MultiLine" Rows="6" Columns="80" /></asp:Panel>
    <p><asp:CheckBox ID="cbReviewers" runat="server" Text="Remind reviewers with evaluations waiting" /></p>
    <asp:Panel ID="pnlReviewersTemplate" runat="server"><asp:TextBox ID="tbReviewersTemplate" runat="server" TextMode="MultiLine" Rows="6" Columns="80" /></asp:Panel>
    <asp:Button ID="btnSendReminders" runat="server" Text="Send reminders" OnClick="btnSendReminders_Click" />
  </asp:Panel>
  <asp:Panel ID="pnlResult" runat="server" Visible="false">
    <p>The reminders were sent.</p>
    <asp:Panel ID="pnlErrors" runat="server" Visible="false">
      <p>These reminders could not be sent:</p>
      <telerik:RadScriptManager ID="rsmScripts" runat="server" />
      <telerik:RadGrid ID="rgErrors" runat="server" AutoGenerateColumns="false">
        <MasterTableView>
          <Columns>
            <telerik:GridBoundColumn DataField="User.DisplayName" HeaderText="Name" />
            <telerik:GridBoundColumn DataField="User.Email" HeaderText="E-mail" />
            <telerik:GridBoundColumn DataField="Status" HeaderText="Problem" />
          </Columns>
        </MasterTableView>
      </telerik:RadGrid>
    </asp:Panel>
    <asp:Button ID="btnDone" runat="server" Text="Done" OnClick="btnDone_Click" />
  </asp:Panel>
</asp:Content>
