-- An option of a question saved: an existing one is kept (taken back if marked deleted), else a new one added; answers its id
DECLARE @ID INT = @TemplateQuestionOptionId
IF EXISTS (SELECT ID FROM ConsentQuestionOptions WHERE ID = @ID AND ConsentTemplateQuestions_ID = @TemplateQuestionId)
    UPDATE ConsentQuestionOptions SET IsDeleted = 0 WHERE ID = @ID
ELSE
BEGIN
    INSERT INTO ConsentQuestionOptions (ConsentTemplateQuestions_ID, IsDeleted, CreatedBy, Created)
    VALUES (@TemplateQuestionId, 0, @CreatedBy, GETDATE())
    SET @ID = SCOPE_IDENTITY()
END
SELECT ID AS OptionID FROM ConsentQuestionOptions WHERE ID = @ID
