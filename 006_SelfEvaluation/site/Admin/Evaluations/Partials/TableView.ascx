<%@ Control Language="C#" Inherits="SelfEvaluation.Forms.Partials.TableView" %>
<div class="form-object" style="<%= ObjectBoxStyles() %>">
  <label class="<%= SelfEvaluation.Helpers.FormObjectHelper.LabelCssClass(ViewModel.Properties.LabelFormatting) %>"><%= ViewModel.Properties.LabelText %><%= RequiredIndicatorMarkup() %></label>
  <table class="table-object"><asp:Literal ID="ltrTableHead" runat="server" /><asp:PlaceHolder ID="phFields" runat="server" /></table>
</div>
