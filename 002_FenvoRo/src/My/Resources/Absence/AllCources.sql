-- All courses of the school over the period, by activity, with the day of the latest lesson.
Select Lessons.Activity As activity, Max(Lessons.ActivityType) As activityType, Lessons.Course As course,
    Max(IsNull(Lessons.ActivityType, '')) As courseLevel, Max(IsNull(Lessons.ActivityDescription, Lessons.Subject)) As description,
    Max(Lessons.RealStartDate) As lastdate
From (
    {Lessons}
    And (Absence_Stat_TimeTableNewEntries.RealStartDate >= @startDate)
    And (Absence_Stat_TimeTableNewEntries.RealStartDate <= @endDate)
) As Lessons
Where (@activeOnly = 0 Or Lessons.SLI_Student_Active = 1) And (Lessons.Course Is Not Null)
Group By Lessons.Activity, Lessons.Course
Order By Lessons.Course, Lessons.Activity
