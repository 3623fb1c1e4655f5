-- A text of a question (heading, text or option by @FieldsEnum) in one language saved: the text with the id is changed,
-- else a new one added; the question is linked to its master question (NULL: none)
DECLARE @FieldsEnumID INT = (SELECT ID FROM ConsentFieldsEnum WHERE Description = @FieldsEnum)
IF EXISTS (SELECT ID FROM ConsentLanguageText WHERE ID = @LanguageTextId AND ConsentTemplateQuestions_ID = @RelationId)
    UPDATE ConsentLanguageText SET FieldValue = @FieldValue, LCID = @LCID, ConsentQuestionOptions_ID = @ConsentQuestionOptions_ID,
        ModifiedBy = @CreatedBy, Modified = GETDATE()
    WHERE ID = @LanguageTextId
ELSE
    INSERT INTO ConsentLanguageText (ConsentFieldsEnum_ID, ConsentTemplateQuestions_ID, ConsentQuestionOptions_ID, FieldValue, LCID, CreatedBy, Created)
    VALUES (@FieldsEnumID, @RelationId, @ConsentQuestionOptions_ID, @FieldValue, @LCID, @CreatedBy, GETDATE())
UPDATE ConsentTemplateQuestions SET MasterQuestionId = @MasterQuestionId WHERE ID = @RelationId
