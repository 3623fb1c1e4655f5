<%@ Control Language="C#" Inherits="SelfEvaluation.Forms.Partials.FileUploadView" %>
<div class="form-object" style="<%= ObjectBoxStyles() %>">
  <label class="<%= SelfEvaluation.Helpers.FormObjectHelper.LabelCssClass(ViewModel.Properties.LabelFormatting) %>" style="<%= LabelStyles() %>"><%= ViewModel.Properties.LabelText %><%= RequiredIndicatorMarkup() %></label>
  <asp:PlaceHolder ID="phField" runat="server" />
  <asp:PlaceHolder ID="phScripts" runat="server"><script type="text/javascript">var fieldInputId = '<asp:Literal ID="ltrFileInputId" runat="server" />';</script></asp:PlaceHolder>
</div>
