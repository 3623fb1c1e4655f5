<%@ Control Language="C#" Inherits="SelfEvaluation.Forms.Partials.CheckboxesView" %>
<div class="form-object" style="<%= ObjectBoxStyles() %>">
  <label class="<%= SelfEvaluation.Helpers.FormObjectHelper.LabelCssClass(ViewModel.Properties.LabelFormatting) %>"><%= ViewModel.Properties.LabelText %><%= RequiredIndicatorMarkup() %></label>
  <asp:PlaceHolder ID="phField" runat="server" />
</div>
