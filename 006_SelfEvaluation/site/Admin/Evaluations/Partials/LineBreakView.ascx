<%@ Control Language="C#" Inherits="SelfEvaluation.Forms.Partials.LineBreakView" %>
<div class="form-object <%= CssClass() %>" style="<%= ObjectBoxStyles() %>">
</div>
