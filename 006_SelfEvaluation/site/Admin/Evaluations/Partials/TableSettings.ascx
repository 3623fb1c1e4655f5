<%@ Control Language="C#" Inherits="SelfEvaluation.Forms.Partials.TableSettings" %>
<div class="form-object-settings">
  <div class="setting"><%= LabelFormattingControlsMarkup() %></div>
  <div class="setting"><%= ColumnControls() %></div>
  <div class="setting"><%= RequiredControlMarkup() %></div>
  <div class="setting"><%= ShowWhenEmptyControlMarkup() %></div>
</div>
