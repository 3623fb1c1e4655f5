<%@ Control Language="C#" Inherits="SelfEvaluation.Controls.AssessmentsPanel" %>
<asp:Panel ID="pnlYourAssessment" runat="server"><h3>Your assessment</h3><asp:PlaceHolder ID="phYourAssessment" runat="server" /></asp:Panel>
<asp:Panel ID="pnlAssessmentsFromOthers" runat="server"><h3>Assessments from others</h3><asp:PlaceHolder ID="phAssessmentsFromOthers" runat="server" /></asp:Panel>
<asp:Panel ID="pnlAllAssessments" runat="server"><h3>All assessments</h3><asp:PlaceHolder ID="phAllAssessments" runat="server" /></asp:Panel>
