-- The options of a question taken off before the ones still posted are saved again
UPDATE ConsentQuestionOptions SET IsDeleted = 1 WHERE ConsentTemplateQuestions_ID = @TemplateQuestionId
