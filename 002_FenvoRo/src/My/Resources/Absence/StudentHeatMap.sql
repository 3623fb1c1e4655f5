-- The heat map of the student (@searchObject, his login) over the period: per weekday (1 Sunday .. 7 Saturday) and
-- lesson start time, his lessons and minutes, and those with absence.
Select Cast(DatePart(weekday, Lessons.RealStartDate) As Int) As DayNumber, Format(Lessons.RealStartDateTime, 'HH:mm') As StartTime,
    Cast(Count(*) As Int) As Lessons,
    Cast(Sum(Case When (Case When Lessons.status In (2, 3) Then Lessons.Minutes When Lessons.status = 1 Then (Case When Lessons.TooLate > Lessons.Minutes Then Lessons.Minutes Else Lessons.TooLate End) Else 0 End) > 0 Then 1 Else 0 End) As Int) As AbsenceLessons,
    Cast(Sum(Lessons.Minutes) As Int) As TotalMinutes,
    Cast(Sum((Case When Lessons.status In (2, 3) Then Lessons.Minutes When Lessons.status = 1 Then (Case When Lessons.TooLate > Lessons.Minutes Then Lessons.Minutes Else Lessons.TooLate End) Else 0 End)) As Int) As AbsentMinutes
From (
    {Lessons}
    And (Absence_Stat_TimeTableNewEntries.RealStartDate >= @startDate)
    And (Absence_Stat_TimeTableNewEntries.RealStartDate <= @endDate)
    And (Students.Studienr = @searchObject)
) As Lessons
Where (1 = 1)
Group By DatePart(weekday, Lessons.RealStartDate), Format(Lessons.RealStartDateTime, 'HH:mm')
Order By DayNumber, StartTime
