<%@ Control Language="C#" Inherits="SelfEvaluation.Controls.SingleAnswerAssessmentQuestionControl" %>
