-- The school's absence day by day over the period; with @activeOnly only students still active.
Select Convert(Date, Lessons.RealStartDate) As realdate, Sum(Lessons.Minutes) As minutes, Sum((Case When Lessons.status In (2, 3) Then Lessons.Minutes When Lessons.status = 1 Then (Case When Lessons.TooLate > Lessons.Minutes Then Lessons.Minutes Else Lessons.TooLate End) Else 0 End)) As absminutes,
    Sum(Case When Lessons.status = 3 Then Lessons.Minutes Else 0 End) As Illegal,
    Sum(Case When Lessons.status = 2 Then Lessons.Minutes Else 0 End) As Legal,
    Sum(Case When Lessons.status = 1 Then (Case When Lessons.TooLate > Lessons.Minutes Then Lessons.Minutes Else Lessons.TooLate End) Else 0 End) As Late
From (
    {Lessons}
    And (Absence_Stat_TimeTableNewEntries.RealStartDate >= @startDate)
    And (Absence_Stat_TimeTableNewEntries.RealStartDate <= @endDate)
) As Lessons
Where (@activeOnly = 0 Or Lessons.SLI_Student_Active = 1)
Group By Convert(Date, Lessons.RealStartDate)
Having Sum(Lessons.Minutes) > 0
