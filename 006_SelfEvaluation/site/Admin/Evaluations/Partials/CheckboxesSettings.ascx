<%@ Control Language="C#" Inherits="SelfEvaluation.Forms.Partials.CheckboxesSettings" %>
<div class="form-object-settings">
  <div class="setting"><%= LabelFormattingControlsMarkup() %></div>
  <div class="setting">Layout <select id="field-layout-columns"><%= LayoutControlMarkup() %></select></div>
  <div class="setting"><%= ChoiceControlsMarkup() %></div>
  <div class="setting"><%= RequiredControlMarkup() %></div>
  <div class="setting"><%= PrivateControlMarkup() %></div>
  <div class="setting"><%= ShowWhenEmptyControlMarkup() %></div>
</div>
