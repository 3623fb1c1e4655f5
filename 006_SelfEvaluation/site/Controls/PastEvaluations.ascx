<%@ Control Language="C#" Inherits="SelfEvaluation.Controls.PastEvaluations" %>
<div class="past-evaluations"><h3>Past evaluations</h3><asp:PlaceHolder ID="phPastEvaluations" runat="server" /></div>
