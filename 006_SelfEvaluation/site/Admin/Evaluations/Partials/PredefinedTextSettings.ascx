<%@ Control Language="C#" Inherits="SelfEvaluation.Forms.Partials.PredefinedTextSettings" %>
<div class="form-object-settings">
</div>
