<%@ Control Language="C#" Inherits="SelfEvaluation.Controls.Comments" %>
<%@ Register TagPrefix="telerik" Namespace="Telerik.Web.UI" Assembly="Telerik.Web.UI" %>
<asp:CustomValidator ID="cvComments" runat="server" OnServerValidate="ValidateRequiredComments" ErrorMessage="Please enter a comment." Display="Dynamic" />
<asp:Panel ID="pnlComments" runat="server" CssClass="comments">
  <h3 data-direction="<%= (int)Direction %>"><%= Title %></h3>
  <asp:HiddenField ID="hfResponseId" runat="server" />
  <telerik:RadGrid ID="rgComments" runat="server" Visible="false" />
  <table>
    <asp:Repeater ID="rptComments" runat="server" OnItemDataBound="rptComments_ItemDataBound">
      <ItemTemplate>
        <tr data-comment-id="<%# Eval("Id") %>" data-visible-to-faculty-member="<%# Eval("VisibleToFacultyMember") %>">
          <td><%# Server.HtmlEncode(((SelfEvaluation.Domain.Entities.Comment)Container.DataItem).User.DisplayName) %><br /><%# FormatDate(Eval("ModifiedOn")) %></td>
          <td><asp:Literal ID="ltrComment" runat="server" /></td>
          <td><asp:LinkButton ID="lbEdit" runat="server" Text="Edit" OnClientClick="return editComment(this);" /> <asp:HyperLink ID="hlDelete" runat="server" Text="Delete" NavigateUrl="#" onclick="return deleteComment(this);" /></td>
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
          <asp:Button ID="btnSaveComment" runat="server" Text="Save comment" OnClientClick="return saveComment(this, 1);" />
          <asp:Button ID="btnSubmitComment" runat="server" Text="Submit comment" OnClientClick="return saveComment(this, 2);" />
        </asp:Panel>
      </td>
    </tr>
  </table>
</asp:Panel>
<script type="text/javascript">
  // the comment typed here is saved as a draft (1) or submitted (2) through the page's HTTP actions CreateComment and
  // UpdateComment (an edited one keeps its id in hfCommentId; no "<" is posted, which the site would refuse as markup); the page
  // is then shown again
  function commentsOf(element) {
    while (element.className != 'comments') element = element.parentNode;
    return element;
  }
  function commentField(comments, name) {
    return comments.querySelector('[id$="' + name + '"]');
  }
  function commentAction(parameters) {
    var request = new XMLHttpRequest();
    request.open('POST', '<%= ResolveUrl("~/HttpActionHandler.aspx") %>');
    request.setRequestHeader('Content-Type', 'application/x-www-form-urlencoded');
    request.onload = function () { window.location.href = window.location.href; };
    request.send(parameters);
  }
  function saveComment(button, status) {
    var comments = commentsOf(button);
    var comment = {
      id: parseInt(commentField(comments, 'hfCommentId').value, 10) || 0, status: status,
      direction: parseInt(comments.querySelector('h3').getAttribute('data-direction'), 10),
      text: commentField(comments, 'tbCommentText').value, visibleToFacultyMember: commentField(comments, 'cbVisibleToFacultyMember').checked
    };
    commentAction('action=' + (comment.id ? 'UpdateComment' : 'CreateComment')
      + '&response=' + encodeURIComponent(JSON.stringify({ id: parseInt(commentField(comments, 'hfResponseId').value, 10) }))
      + '&comment=' + encodeURIComponent(JSON.stringify(comment).replace(/</g, '\\u003c')));
    return false;
  }
  // Edit puts the comment in the input area, Delete takes it away (DeleteComment, the system administrator's)
  function editComment(link) {
    var row = link.parentNode.parentNode;
    var comments = commentsOf(row);
    commentField(comments, 'hfCommentId').value = row.getAttribute('data-comment-id');
    commentField(comments, 'tbCommentText').value = row.cells[1].textContent;
    commentField(comments, 'cbVisibleToFacultyMember').checked = row.getAttribute('data-visible-to-faculty-member') == 'True';
    commentField(comments, 'commentInput').setAttribute('style', 'display: table-row');
    return false;
  }
  function deleteComment(link) {
    if (confirm('Delete this comment?')) commentAction('action=DeleteComment&commentId=' + link.parentNode.parentNode.getAttribute('data-comment-id'));
    return false;
  }
</script>
