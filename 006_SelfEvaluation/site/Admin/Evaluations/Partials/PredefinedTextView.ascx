<%@ Control Language="C#" Inherits="SelfEvaluation.Forms.Partials.PredefinedTextView" %>
<div class="form-object" style="<%= ObjectBoxStyles() %>">
  <%= EncodedBodyText() %>
</div>
