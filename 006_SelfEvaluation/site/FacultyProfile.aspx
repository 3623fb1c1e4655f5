<%@ Page Language="C#" Inherits="SelfEvaluation.FacultyProfile" MasterPageFile="~/MasterPages/Main.master" Title="My Evaluations" %>
<%@ Register TagPrefix="telerik" Namespace="Telerik.Web.UI" Assembly="Telerik.Web.UI" %>
<asp:Content ContentPlaceHolderID="pageBodyContentPlaceHolder" runat="server">
  <h1>My evaluations</h1>
  <p><asp:HyperLink ID="hlDelegateQueueLink" runat="server" NavigateUrl="~/DelegateQueue.aspx" Text="Evaluations to review" /></p>
  <p>Login <asp:Label ID="lblUsername" runat="server" /> Name <asp:Label ID="lblDisplayName" runat="server" /> Rank <asp:Label ID="lblTorrelioRank" runat="server" /><br />
     Department <asp:Label ID="lblDepartment" runat="server" /> Division <asp:Label ID="lblPrimaryDivision" runat="server" /> Subdivision <asp:Label ID="lblPrimarySubdivision" runat="server" /></p>
  <telerik:RadScriptManager ID="rsmScripts" runat="server" />
  <telerik:RadGrid ID="rgQueue" runat="server" AutoGenerateColumns="false" OnNeedDataSource="rgQueue_NeedDataSource" OnItemDataBound="rgQueue_ItemDataBound">
    <MasterTableView>
      <Columns>
        <telerik:GridBoundColumn DataField="EvaluationYear" HeaderText="Year" />
        <telerik:GridBoundColumn DataField="ResponseType" HeaderText="Type" />
        <telerik:GridBoundColumn DataField="Level" HeaderText="At" />
        <telerik:GridBoundColumn DataField="Status" HeaderText="Status" />
        <telerik:GridTemplateColumn UniqueName="Actions">
          <ItemTemplate>
            <asp:HyperLink ID="hlCvDownload" runat="server" Text="CV" />
            <asp:HyperLink ID="hlViewLink" runat="server" />
            <asp:HyperLink ID="hlEditLink" runat="server" />
            <asp:LinkButton ID="lbRecallLink" runat="server" OnClick="recallLink_Click" />
          </ItemTemplate>
        </telerik:GridTemplateColumn>
      </Columns>
    </MasterTableView>
  </telerik:RadGrid>
</asp:Content>
