<%@ Control Language="C#" Inherits="SelfEvaluation.Forms.Partials.SeparatorSettings" %>
<div class="form-object-settings">
</div>
