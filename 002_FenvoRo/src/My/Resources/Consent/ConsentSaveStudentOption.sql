-- One answer of the student: a yes/no answer (no option) or a chosen option
INSERT INTO ConsentStudentAnswers (UserName, ConsentTemplateQuestions_ID, ConsentQuestionOptions_ID, TrueFalseAnswer, IsDeleted, Created)
VALUES (@UserName, @TemplateQuestionId, @OptionId, @TrueFalseAnswer, 0, GETDATE())
