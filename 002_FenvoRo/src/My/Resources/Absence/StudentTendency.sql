-- The student's (@searchObject, his login) absence day by day over the period.
-- 1: the students' minutes and absent minutes of the lessons held over the period; 2: the same per day; 3: the lessons
-- still to come (their number, minutes and last day); 4: the trend, the absence percent of the period less that of its last 14 days.
Select IsNull(Sum(Lessons.Minutes), 0) As minutes, IsNull(Sum((Case When Lessons.status In (2, 3) Then Lessons.Minutes When Lessons.status = 1 Then (Case When Lessons.TooLate > Lessons.Minutes Then Lessons.Minutes Else Lessons.TooLate End) Else 0 End)), 0) As absminutes
From (
    {Lessons}
    And (Absence_Stat_TimeTableNewEntries.RealStartDate >= @startDate)
    And (Absence_Stat_TimeTableNewEntries.RealStartDate <= @endDate)
    And (Students.Studienr = @searchObject)
) As Lessons
Where (1 = 1) And (Lessons.RealStartDateTime <= GetDate())

Select Convert(Date, Lessons.RealStartDate) As realdate, Sum(Lessons.Minutes) As minutes, Sum((Case When Lessons.status In (2, 3) Then Lessons.Minutes When Lessons.status = 1 Then (Case When Lessons.TooLate > Lessons.Minutes Then Lessons.Minutes Else Lessons.TooLate End) Else 0 End)) As absminutes,
    Sum(Case When Lessons.status = 3 Then Lessons.Minutes Else 0 End) As Illegal,
    Sum(Case When Lessons.status = 2 Then Lessons.Minutes Else 0 End) As Legal,
    Sum(Case When Lessons.status = 1 Then (Case When Lessons.TooLate > Lessons.Minutes Then Lessons.Minutes Else Lessons.TooLate End) Else 0 End) As Late
From (
    {Lessons}
    And (Absence_Stat_TimeTableNewEntries.RealStartDate >= @startDate)
    And (Absence_Stat_TimeTableNewEntries.RealStartDate <= @endDate)
    And (Students.Studienr = @searchObject)
) As Lessons
Where (1 = 1) And (Lessons.RealStartDateTime <= GetDate())
Group By Convert(Date, Lessons.RealStartDate)
Having Sum(Lessons.Minutes) > 0

Select IsNull(Sum(Future.Minutes), 0) As minutes, Count(*) As lessoncount, Max(Future.RealStartDate) As maxdate
From (Select Distinct Lessons.SkemaBegivenhed_ID, Lessons.SkemaBrikkerAdminServers_ID, Lessons.Minutes, Lessons.RealStartDate
    From (
    {Lessons}
    And (Students.Studienr = @searchObject)
    And (Absence_Stat_TimeTableNewEntries.RealStartDateTime > GetDate())
) As Lessons
    Where (1 = 1)) As Future

Select 100.0 * Sum((Case When Lessons.status In (2, 3) Then Lessons.Minutes When Lessons.status = 1 Then (Case When Lessons.TooLate > Lessons.Minutes Then Lessons.Minutes Else Lessons.TooLate End) Else 0 End)) / Sum(Lessons.Minutes)
    - 100.0 * Sum(Case When Lessons.RealStartDate >= DateAdd(day, -13, Convert(Date, @endDate)) Then (Case When Lessons.status In (2, 3) Then Lessons.Minutes When Lessons.status = 1 Then (Case When Lessons.TooLate > Lessons.Minutes Then Lessons.Minutes Else Lessons.TooLate End) Else 0 End) Else 0 End)
        / Sum(Case When Lessons.RealStartDate >= DateAdd(day, -13, Convert(Date, @endDate)) Then Lessons.Minutes Else 0 End) As trend
From (
    {Lessons}
    And (Absence_Stat_TimeTableNewEntries.RealStartDate >= @startDate)
    And (Absence_Stat_TimeTableNewEntries.RealStartDate <= @endDate)
    And (Students.Studienr = @searchObject)
) As Lessons
Where (1 = 1) And (Lessons.RealStartDateTime <= GetDate())
Having (Sum(Lessons.Minutes) > 0) And (Sum(Case When Lessons.RealStartDate >= DateAdd(day, -13, Convert(Date, @endDate)) Then Lessons.Minutes Else 0 End) > 0)
