-- The students of the activity (class) over the period, each with the minutes of the activity's lessons by the status
-- registered; with @activeOnly only students still active.
Select Lessons.SLI_ID, Lessons.login, Lessons.name, Lessons.SLI_Student_Active, 1 As ActiveOnActivity,
    Sum(Lessons.Minutes) As TotalMinutes,
    Sum(Case When Lessons.status = 2 Then Lessons.Minutes Else 0 End) As Legal,
    Sum(Case When Lessons.status = 3 Then Lessons.Minutes Else 0 End) As Illegal,
    Sum(Case When Lessons.status = 1 Then (Case When Lessons.TooLate > Lessons.Minutes Then Lessons.Minutes Else Lessons.TooLate End) Else 0 End) As Late,
    Sum(Case When Lessons.status = 0 Then Lessons.Minutes
        When Lessons.status = 1 And Lessons.TooLate < Lessons.Minutes Then Lessons.Minutes - Lessons.TooLate Else 0 End) As Present
From (
    {Lessons}
    And (Absence_Stat_TimeTableNewEntries.RealStartDate >= @startDate)
    And (Absence_Stat_TimeTableNewEntries.RealStartDate <= @endDate)
    And (Absence_Stat_TimeTable_Students.Activity = @searchObject)
) As Lessons
Where (@activeOnly = 0 Or Lessons.SLI_Student_Active = 1)
Group By Lessons.SLI_ID, Lessons.login, Lessons.name, Lessons.SLI_Student_Active
Order By Lessons.name, Lessons.login
