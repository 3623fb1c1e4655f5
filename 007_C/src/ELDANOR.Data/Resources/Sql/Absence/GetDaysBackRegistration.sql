-- how many days back the employee may register absence (by the employee's template)
Select Top 1 AbsenceSettings.DaysBack
From Employees
Join ConfigurationTable On ConfigurationTable.Template = Employees.Template
Join AbsenceSettings On AbsenceSettings.ID = ConfigurationTable.Absence_ID
Where Employees.UserName = @username
