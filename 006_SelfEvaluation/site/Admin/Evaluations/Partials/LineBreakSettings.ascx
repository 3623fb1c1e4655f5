<%@ Control Language="C#" Inherits="SelfEvaluation.Forms.Partials.LineBreakSettings" %>
<div class="form-object-settings">
</div>
