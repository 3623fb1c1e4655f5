-- A question taken off its template
UPDATE ConsentTemplateQuestions SET IsDeleted = 1, ModifiedBy = @CreatedBy, Modified = GETDATE()
WHERE ID = @TemplateQuestionId
