-- What the site needs to start: one department and the system administrator who signs in first
-- (his password is in App_Data/passwords.txt, written by start.sh). Runs once, on an empty Users table.
INSERT INTO Departments (Name) VALUES ('Administration');
INSERT INTO Users (Login, Email, FirstName, LastName, UserType, CanBeLinkedUser, ExcludeFromWorkflow, EvaluationRequired, DepartmentId)
VALUES ('usr0001', 'admin@localhost', 'System', 'Administrator', 'System Administrator', 0, 1, 'No', (SELECT Id FROM Departments WHERE Name = 'Administration'));
INSERT INTO EmailTemplates ([Key], Text) VALUES ('ReminderToSubmitters', '<p>Dear {name},</p><p>your self-evaluation has not been submitted yet.</p>');
INSERT INTO EmailTemplates ([Key], Text) VALUES ('ReminderToReviewers', '<p>Dear {name},</p><p>self-evaluations are waiting for your review.</p>');
