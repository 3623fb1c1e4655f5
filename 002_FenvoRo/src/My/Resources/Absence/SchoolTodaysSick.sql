-- The number of students who have called in sick for today: an absence of theirs (Absence_FutureStudentAbsence) that
-- takes in some of today.
Select Cast(Count(Distinct Absence_FutureStudentAbsence.SLI_ID) As Int) As sickstudents
From Absence_FutureStudentAbsence
Where (Absence_FutureStudentAbsence.StartDateTime < DateAdd(day, 1, Convert(Date, GetDate())))
And (Absence_FutureStudentAbsence.EndDateTime >= Convert(Date, GetDate()))
