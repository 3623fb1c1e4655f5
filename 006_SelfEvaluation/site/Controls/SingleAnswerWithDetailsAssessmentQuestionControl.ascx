<%@ Control Language="C#" Inherits="SelfEvaluation.Controls.SingleAnswerWithDetailsAssessmentQuestionControl" %>
