-- The questions of the student's template (Students.TemplateNumber) with the student's answers, and the student's name
SELECT ConsentTemplateQuestions.ID AS QuestionId, ConsentTemplateQuestions.ConfigurationTable_Number AS TemplateId,
    ConsentTemplateQuestions.MasterQuestionId, ConsentTemplateQuestions.IsSingleAnswer, ConsentTemplateQuestions.IsTrueFalse,
    ConsentTemplateQuestions.IsMandatory, ConsentStudentAnswers.TrueFalseAnswer
FROM Students
JOIN ConsentTemplateQuestions ON ConsentTemplateQuestions.ConfigurationTable_Number = Students.TemplateNumber AND ConsentTemplateQuestions.IsDeleted = 0
LEFT JOIN ConsentStudentAnswers ON ConsentStudentAnswers.ConsentTemplateQuestions_ID = ConsentTemplateQuestions.ID
    AND ConsentStudentAnswers.UserName = @UserName AND ConsentStudentAnswers.IsDeleted = 0 AND ConsentStudentAnswers.ConsentQuestionOptions_ID IS NULL
WHERE Students.Studienr = @UserName
ORDER BY ConsentTemplateQuestions.ID;

SELECT ConsentLanguageText.ID AS QuestionHeadingId, ConsentLanguageText.ConsentTemplateQuestions_ID AS QuestionId,
    ConsentLanguageText.FieldValue AS QuestionHeading, ConsentLanguageText.LCID AS LanguageID
FROM Students
JOIN ConsentTemplateQuestions ON ConsentTemplateQuestions.ConfigurationTable_Number = Students.TemplateNumber AND ConsentTemplateQuestions.IsDeleted = 0
JOIN ConsentLanguageText ON ConsentLanguageText.ConsentTemplateQuestions_ID = ConsentTemplateQuestions.ID
JOIN ConsentFieldsEnum ON ConsentFieldsEnum.ID = ConsentLanguageText.ConsentFieldsEnum_ID
WHERE Students.Studienr = @UserName AND ConsentFieldsEnum.Description = 'ConsentTemplateQuestionsHeading';

SELECT ConsentLanguageText.ID AS QuestionTextId, ConsentLanguageText.ConsentTemplateQuestions_ID AS QuestionId,
    ConsentLanguageText.FieldValue AS QuestionText, ConsentLanguageText.LCID AS LanguageID
FROM Students
JOIN ConsentTemplateQuestions ON ConsentTemplateQuestions.ConfigurationTable_Number = Students.TemplateNumber AND ConsentTemplateQuestions.IsDeleted = 0
JOIN ConsentLanguageText ON ConsentLanguageText.ConsentTemplateQuestions_ID = ConsentTemplateQuestions.ID
JOIN ConsentFieldsEnum ON ConsentFieldsEnum.ID = ConsentLanguageText.ConsentFieldsEnum_ID
WHERE Students.Studienr = @UserName AND ConsentFieldsEnum.Description = 'ConsentTemplateQuestionsText';

SELECT ConsentQuestionOptions.ID AS QuestionOptionId, ConsentLanguageText.ID AS QuestionOptionTextId,
    ConsentLanguageText.FieldValue AS QuestionOption, ConsentLanguageText.LCID AS LanguageID,
    ConsentQuestionOptions.ConsentTemplateQuestions_ID AS QuestionId,
    CAST(CASE WHEN EXISTS (SELECT ID FROM ConsentStudentAnswers WHERE ConsentStudentAnswers.UserName = @UserName AND ConsentStudentAnswers.IsDeleted = 0
        AND ConsentStudentAnswers.ConsentQuestionOptions_ID = ConsentQuestionOptions.ID) THEN 1 ELSE 0 END AS BIT) AS IsSelectedOption
FROM Students
JOIN ConsentTemplateQuestions ON ConsentTemplateQuestions.ConfigurationTable_Number = Students.TemplateNumber AND ConsentTemplateQuestions.IsDeleted = 0
JOIN ConsentQuestionOptions ON ConsentQuestionOptions.ConsentTemplateQuestions_ID = ConsentTemplateQuestions.ID AND ConsentQuestionOptions.IsDeleted = 0
JOIN ConsentLanguageText ON ConsentLanguageText.ConsentQuestionOptions_ID = ConsentQuestionOptions.ID
WHERE Students.Studienr = @UserName;

SELECT Fullname AS StudentName FROM Students WHERE Studienr = @UserName;
