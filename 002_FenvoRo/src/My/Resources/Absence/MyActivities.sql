-- The activities (classes, teams) the teacher (@searchObject, his login) has lessons with over the period, with the day
-- of the latest.
Select Lessons.Activity, Max(Lessons.ActivityDescription) As ActivityDescription, Max(Lessons.ActivityType) As ActivityType,
    Max(Lessons.RealStartDate) As lastdate
From (
    {Lessons}
    And (Absence_Stat_TimeTableNewEntries.RealStartDate >= @startDate)
    And (Absence_Stat_TimeTableNewEntries.RealStartDate <= @endDate)
    And (Absence_Stat_TimeTableNewEntries.Teacher = @searchObject)
) As Lessons
Where (@activeOnly = 0 Or Lessons.SLI_Student_Active = 1) And (Lessons.Activity Is Not Null)
Group By Lessons.Activity
Order By Lessons.Activity
