<%@ Control Language="C#" Inherits="SelfEvaluation.Forms.Partials.SingleLineTextView" %>
<div class="form-object" style="<%= ObjectBoxStyles() %>">
  <label class="<%= SelfEvaluation.Helpers.FormObjectHelper.LabelCssClass(ViewModel.Properties.LabelFormatting) %>" style="<%= LabelStyles() %>"><%= ViewModel.Properties.LabelText %><%= RequiredIndicatorMarkup() %></label>
  <asp:PlaceHolder ID="phField" runat="server" />
</div>
