-- The student's earlier answers taken off before the new ones are saved
UPDATE ConsentStudentAnswers SET IsDeleted = 1 WHERE UserName = @UserName AND IsDeleted = 0
