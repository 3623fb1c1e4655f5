-- The students (by part of the name or user name; a teacher's own students only when @teacherName is given) with each
-- question of their template, its heading and text in the language @languageId, their answer, and their activities
SELECT Students.Studienr AS UserName, Students.Fullname AS FullName, Students.SLI_ID AS StudentSliId,
    ConfigurationTable.Template, ConfigurationTable.Number AS TemplateId,
    ConsentTemplateQuestions.ID AS TemplateQuestionId, ConsentTemplateQuestions.MasterQuestionId,
    ConsentTemplateQuestions.IsTrueFalse, ConsentTemplateQuestions.IsSingleAnswer,
    Heading.ID AS LanguageTextId, Heading.FieldValue AS QuestionHeading, QuestionText.FieldValue AS QuestionText,
    ConsentStudentAnswers.ID AS StudentAnswerId, ConsentStudentAnswers.TrueFalseAnswer, OptionText.FieldValue AS AnswerOptionText,
    StudentActivities.Activity AS Aktivitet
FROM Students
JOIN ConfigurationTable ON ConfigurationTable.Number = Students.TemplateNumber
LEFT JOIN ConsentTemplateQuestions ON ConsentTemplateQuestions.ConfigurationTable_Number = ConfigurationTable.Number AND ConsentTemplateQuestions.IsDeleted = 0
LEFT JOIN ConsentLanguageText Heading ON Heading.ConsentTemplateQuestions_ID = ConsentTemplateQuestions.ID AND Heading.LCID = @languageId
    AND Heading.ConsentFieldsEnum_ID = (SELECT ID FROM ConsentFieldsEnum WHERE Description = 'ConsentTemplateQuestionsHeading')
LEFT JOIN ConsentLanguageText QuestionText ON QuestionText.ConsentTemplateQuestions_ID = ConsentTemplateQuestions.ID AND QuestionText.LCID = @languageId
    AND QuestionText.ConsentFieldsEnum_ID = (SELECT ID FROM ConsentFieldsEnum WHERE Description = 'ConsentTemplateQuestionsText')
LEFT JOIN ConsentStudentAnswers ON ConsentStudentAnswers.ConsentTemplateQuestions_ID = ConsentTemplateQuestions.ID
    AND ConsentStudentAnswers.UserName = Students.Studienr AND ConsentStudentAnswers.IsDeleted = 0
LEFT JOIN ConsentLanguageText OptionText ON OptionText.ConsentQuestionOptions_ID = ConsentStudentAnswers.ConsentQuestionOptions_ID
    AND OptionText.LCID = @languageId
LEFT JOIN (SELECT DISTINCT SLI_ID, Activity FROM Absence_TimeTable_Students) StudentActivities ON StudentActivities.SLI_ID = Students.SLI_ID
WHERE (@studentName = '' OR Students.Fullname LIKE '%' + @studentName + '%' OR Students.Studienr LIKE '%' + @studentName + '%')
    AND (@teacherName = '' OR Students.SLI_ID IN (
        SELECT Absence_TimeTable_Students.SLI_ID FROM Absence_TimeTable_Students
        JOIN Absence_TimeTableNewEntries ON Absence_TimeTableNewEntries.SkemaBegivenhed_ID = Absence_TimeTable_Students.SkemaBegivenhed_ID
            AND Absence_TimeTableNewEntries.SkemaBrikkerAdminServers_ID = Absence_TimeTable_Students.SkemaBrikkerAdminServers_ID
        WHERE Absence_TimeTableNewEntries.Teacher = @teacherName))
ORDER BY Students.Fullname, ConsentTemplateQuestions.ID
