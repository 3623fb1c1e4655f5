-- The heat map of the activity (class, @searchObject) over the period: per weekday (1 Sunday .. 7 Saturday) and lesson
-- start time, the students' lessons and minutes, and those with absence; with @activeOnly only students still active.
Select Cast(DatePart(weekday, Lessons.RealStartDate) As Int) As DayNumber, Format(Lessons.RealStartDateTime, 'HH:mm') As StartTime,
    Cast(Count(*) As Int) As Lessons,
    Cast(Sum(Case When (Case When Lessons.status In (2, 3) Then Lessons.Minutes When Lessons.status = 1 Then (Case When Lessons.TooLate > Lessons.Minutes Then Lessons.Minutes Else Lessons.TooLate End) Else 0 End) > 0 Then 1 Else 0 End) As Int) As AbsenceLessons,
    Cast(Sum(Lessons.Minutes) As Int) As TotalMinutes,
    Cast(Sum((Case When Lessons.status In (2, 3) Then Lessons.Minutes When Lessons.status = 1 Then (Case When Lessons.TooLate > Lessons.Minutes Then Lessons.Minutes Else Lessons.TooLate End) Else 0 End)) As Int) As AbsentMinutes
From (
    {Lessons}
    And (Absence_Stat_TimeTableNewEntries.RealStartDate >= @startDate)
    And (Absence_Stat_TimeTableNewEntries.RealStartDate <= @endDate)
    And (Absence_Stat_TimeTable_Students.Activity = @searchObject)
) As Lessons
Where (@activeOnly = 0 Or Lessons.SLI_Student_Active = 1)
Group By DatePart(weekday, Lessons.RealStartDate), Format(Lessons.RealStartDateTime, 'HH:mm')
Order By DayNumber, StartTime
