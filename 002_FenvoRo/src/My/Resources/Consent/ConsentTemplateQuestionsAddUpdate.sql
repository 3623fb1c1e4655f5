-- A question of a template saved: a new one (an id the table does not hold, as the client's negative ids) is added,
-- an existing one changed; answers the question's id
DECLARE @ID INT = @TemplateQuestionId
IF EXISTS (SELECT ID FROM ConsentTemplateQuestions WHERE ID = @ID)
    UPDATE ConsentTemplateQuestions SET IsSingleAnswer = @IsSingleAnswer, IsTrueFalse = @IsTrueFalse, IsMandatory = @IsMandatory,
        ConfigurationTable_Number = @ConfigurationTableTemplateId, ModifiedBy = @CreatedBy, Modified = GETDATE()
    WHERE ID = @ID
ELSE
BEGIN
    INSERT INTO ConsentTemplateQuestions (ConfigurationTable_Number, IsSingleAnswer, IsTrueFalse, IsMandatory, IsDeleted, CreatedBy, Created)
    VALUES (@ConfigurationTableTemplateId, @IsSingleAnswer, @IsTrueFalse, @IsMandatory, 0, @CreatedBy, GETDATE())
    SET @ID = SCOPE_IDENTITY()
END
SELECT ID AS TemplateQuestionId FROM ConsentTemplateQuestions WHERE ID = @ID
