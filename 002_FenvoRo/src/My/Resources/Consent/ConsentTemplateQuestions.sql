-- The questions of the template @TemplateId: the questions, their headings, texts and options
SELECT ID AS QuestionId, ConfigurationTable_Number AS TemplateId, MasterQuestionId, IsSingleAnswer, IsTrueFalse, IsMandatory,
    CAST(NULL AS BIT) AS TrueFalseAnswer
FROM ConsentTemplateQuestions
WHERE ConfigurationTable_Number = @TemplateId AND IsDeleted = 0
ORDER BY ID;

SELECT ConsentLanguageText.ID AS QuestionHeadingId, ConsentLanguageText.ConsentTemplateQuestions_ID AS QuestionId,
    ConsentLanguageText.FieldValue AS QuestionHeading, ConsentLanguageText.LCID AS LanguageID
FROM ConsentLanguageText
JOIN ConsentFieldsEnum ON ConsentFieldsEnum.ID = ConsentLanguageText.ConsentFieldsEnum_ID
JOIN ConsentTemplateQuestions ON ConsentTemplateQuestions.ID = ConsentLanguageText.ConsentTemplateQuestions_ID
WHERE ConsentFieldsEnum.Description = 'ConsentTemplateQuestionsHeading'
    AND ConsentTemplateQuestions.ConfigurationTable_Number = @TemplateId AND ConsentTemplateQuestions.IsDeleted = 0;

SELECT ConsentLanguageText.ID AS QuestionTextId, ConsentLanguageText.ConsentTemplateQuestions_ID AS QuestionId,
    ConsentLanguageText.FieldValue AS QuestionText, ConsentLanguageText.LCID AS LanguageID
FROM ConsentLanguageText
JOIN ConsentFieldsEnum ON ConsentFieldsEnum.ID = ConsentLanguageText.ConsentFieldsEnum_ID
JOIN ConsentTemplateQuestions ON ConsentTemplateQuestions.ID = ConsentLanguageText.ConsentTemplateQuestions_ID
WHERE ConsentFieldsEnum.Description = 'ConsentTemplateQuestionsText'
    AND ConsentTemplateQuestions.ConfigurationTable_Number = @TemplateId AND ConsentTemplateQuestions.IsDeleted = 0;

SELECT ConsentQuestionOptions.ID AS QuestionOptionId, ConsentLanguageText.ID AS QuestionOptionTextId,
    ConsentLanguageText.FieldValue AS QuestionOption, ConsentLanguageText.LCID AS LanguageID,
    ConsentQuestionOptions.ConsentTemplateQuestions_ID AS QuestionId, CAST(0 AS BIT) AS IsSelectedOption
FROM ConsentQuestionOptions
JOIN ConsentLanguageText ON ConsentLanguageText.ConsentQuestionOptions_ID = ConsentQuestionOptions.ID
JOIN ConsentTemplateQuestions ON ConsentTemplateQuestions.ID = ConsentQuestionOptions.ConsentTemplateQuestions_ID
WHERE ConsentTemplateQuestions.ConfigurationTable_Number = @TemplateId AND ConsentTemplateQuestions.IsDeleted = 0
    AND ConsentQuestionOptions.IsDeleted = 0;
