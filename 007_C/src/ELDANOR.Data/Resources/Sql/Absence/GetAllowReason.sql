-- a row when the user's template lets students write an absence reason
Select Top 1 AbsenceSettings.ID
From Students
Join ConfigurationTable On ConfigurationTable.Template = Students.Template
Join AbsenceSettings On AbsenceSettings.ID = ConfigurationTable.Absence_ID
Where Students.Studienr = @username
And AbsenceSettings.AllowStudentsReason = 1
