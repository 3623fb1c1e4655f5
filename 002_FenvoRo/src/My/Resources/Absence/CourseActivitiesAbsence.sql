-- The students of the activity (@activity) in the course (@searchObject) over the period: each one's minutes, absent
-- minutes and absence percent.
Select Lessons.name As StudentName, Sum(Lessons.Minutes) As AvailableMinutes, Sum((Case When Lessons.status In (2, 3) Then Lessons.Minutes When Lessons.status = 1 Then (Case When Lessons.TooLate > Lessons.Minutes Then Lessons.Minutes Else Lessons.TooLate End) Else 0 End)) As AbsenceMinutes,
    Cast(Round(100.0 * Sum((Case When Lessons.status In (2, 3) Then Lessons.Minutes When Lessons.status = 1 Then (Case When Lessons.TooLate > Lessons.Minutes Then Lessons.Minutes Else Lessons.TooLate End) Else 0 End)) / Sum(Lessons.Minutes), 0) As Int) As AbsencePercent
From (
    {Lessons}
    And (Absence_Stat_TimeTableNewEntries.RealStartDate >= @startDate)
    And (Absence_Stat_TimeTableNewEntries.RealStartDate <= @endDate)
    And (Absence_Stat_TimeTableNewEntries.Course = @searchObject)
    And (Absence_Stat_TimeTableNewEntries.Activity = @activity)
) As Lessons
Group By Lessons.SLI_ID, Lessons.name
Having Sum(Lessons.Minutes) > 0
Order By Lessons.name
