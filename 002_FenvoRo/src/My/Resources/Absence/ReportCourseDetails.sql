-- The students of the course (@searchObject) over the period, each with the minutes of its lessons by the status
-- registered, his age and birthday; the days of the follow-up steps (F1, F2, letter of concern, plan of action, accept,
-- school community home) are kept in no table of this schema, so they are empty.
Select Lessons.SLI_ID, Lessons.login, IsNull(Lessons.name, '') As name, Lessons.SLI_Student_Active,
    Sum(Lessons.Minutes) As TotalMinutes,
    Sum(Case When Lessons.status = 2 Then Lessons.Minutes Else 0 End) As Legal,
    Sum(Case When Lessons.status = 3 Then Lessons.Minutes Else 0 End) As Illegal,
    Sum(Case When Lessons.status = 1 Then (Case When Lessons.TooLate > Lessons.Minutes Then Lessons.Minutes Else Lessons.TooLate End) Else 0 End) As Late,
    Sum(Case When Lessons.status = 0 Then Lessons.Minutes
        When Lessons.status = 1 And Lessons.TooLate < Lessons.Minutes Then Lessons.Minutes - Lessons.TooLate Else 0 End) As Present,
    (Select Max(Students.Age) From Students Where Students.SLI_ID = Lessons.SLI_ID) As age,
    Cast(Null As DateTime) As Birthday, Cast(Null As DateTime) As F1, Cast(Null As DateTime) As F2, Cast(Null As DateTime) As Bekymringsbrev,
    Cast(Null As DateTime) As Handlingsplan, Cast(Null As DateTime) As Accept, Cast(Null As DateTime) As SchoolCommunityHome
From (
    {Lessons}
    And (Absence_Stat_TimeTableNewEntries.RealStartDate >= @startDate)
    And (Absence_Stat_TimeTableNewEntries.RealStartDate <= @endDate)
    And (Absence_Stat_TimeTableNewEntries.Course = @searchObject)
) As Lessons
Group By Lessons.SLI_ID, Lessons.login, Lessons.name, Lessons.SLI_Student_Active
Order By Lessons.name, Lessons.login
