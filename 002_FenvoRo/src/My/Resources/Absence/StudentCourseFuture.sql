-- The student's (@searchObject, his login) courses over the period, each with its minutes by the status registered.
Select Lessons.Course As course, Max(IsNull(Lessons.ActivityDescription, Lessons.Subject)) As description, Max(IsNull(Lessons.ActivityType, '')) As courselevel,
    Sum(Lessons.Minutes) As totalMinutes,
    Sum(Case When Lessons.status = 2 Then Lessons.Minutes Else 0 End) As legal,
    Sum(Case When Lessons.status = 3 Then Lessons.Minutes Else 0 End) As illegal,
    Sum(Case When Lessons.status = 1 Then (Case When Lessons.TooLate > Lessons.Minutes Then Lessons.Minutes Else Lessons.TooLate End) Else 0 End) As late,
    Sum(Case When Lessons.status = 0 Then Lessons.Minutes
        When Lessons.status = 1 And Lessons.TooLate < Lessons.Minutes Then Lessons.Minutes - Lessons.TooLate Else 0 End) As present
From (
    {Lessons}
    And (Absence_Stat_TimeTableNewEntries.RealStartDate >= @startDate)
    And (Absence_Stat_TimeTableNewEntries.RealStartDate <= @endDate)
    And (Students.Studienr = @searchObject)
) As Lessons
Group By Lessons.Course
Order By Lessons.Course
