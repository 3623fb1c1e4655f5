<%@ Control Language="C#" Inherits="SelfEvaluation.Controls.FreeTextAssessmentQuestionControl" %>
