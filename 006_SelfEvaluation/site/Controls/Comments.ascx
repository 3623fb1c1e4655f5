<%@ Control Language="C#" Inherits="SelfEvaluation.Controls.Comments" %>
<%@ Register TagPrefix="telerik" Namespace="Telerik.Web.UI" Assembly="Telerik.Web.UI" %>
<asp:CustomValidator ID="cvComments" runat="server" OnServerValidate="ValidateRequiredComments" ErrorMessage="Please enter a comment." Display="Dynamic" />
<asp:Panel ID="pnlComments" runat="server" CssClass="comments">
  <h3><%= Title %></h3>
  <asp:HiddenField ID="hfResponseId" runat="server" />
  <telerik:RadGrid ID="rgComments" runat="server" Visible="false" />
  <table>
    <asp:Repeater ID="rptComments" runat="server" OnItemDataBound="rptComments_ItemDataBound">
      <ItemTemplate>
        <tr data-comment-id="<%# Eval("Id") %>">
          <td><%# Server.HtmlEncode(((SelfEvaluation.Domain.Entities.Comment)Container.DataItem).User.DisplayName) %><br /><%# FormatDate(Eval("ModifiedOn")) %></td>
          <td><asp:Literal ID="ltrComment" runat="server" /></td>
          <td><asp:LinkButton ID="lbEdit" runat="server" Text="Edit" /> <asp:HyperLink ID="hlDelete" runat="server" Text="Delete" /></td>
        </tr>
      </ItemTemplate>
    </asp:Repeater>
    <tr id="commentInput" runat="server">
      <td colspan="3">
        <asp:Panel ID="pnlCommentInput" runat="server">
          <asp:TextBox ID="tbCommentText" runat="server" TextMode="MultiLine" Rows="5" Columns="80" />
          <asp:Panel ID="pnlCharacterCount" runat="server" />
          <asp:HiddenField ID="hfCommentId" runat="server" />
          <asp:CheckBox ID="cbVisibleToFacultyMember" runat="server" Text="Visible to the faculty member" />
          <asp:Button ID="btnSaveComment" runat="server" Text="Save comment" />
          <asp:Button ID="btnSubmitComment" runat="server" Text="Submit comment" />
        </asp:Panel>
      </td>
    </tr>
  </table>
</asp:Panel>
