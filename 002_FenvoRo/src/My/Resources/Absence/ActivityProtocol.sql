-- The activity's (class's) protocol: each student's status in each counted lesson over the period, with the lesson's
-- year, week and number in its day.
Select Lessons.SLI_ID, DatePart(year, Lessons.RealStartDate) As year, DatePart(iso_week, Lessons.RealStartDate) As WeekNumber,
    Lessons.RealStartDateTime As StartDate,
    (Select Count(*) From Absence_Stat_TimeTableNewEntries As Earlier
        Join Absence_Stat_TimeTable_Students As EarlierStudents On (EarlierStudents.SkemaBegivenhed_ID = Earlier.SkemaBegivenhed_ID)
            And (EarlierStudents.SkemaBrikkerAdminServers_ID = Earlier.SkemaBrikkerAdminServers_ID)
        Where (EarlierStudents.SLI_ID = Lessons.SLI_ID) And (Convert(Date, Earlier.RealStartDate) = Convert(Date, Lessons.RealStartDate))
        And (Earlier.RealStartDateTime <= Lessons.RealStartDateTime)) As LessonNumber,
    Lessons.status As Status, Lessons.name As studentname, IsNull(SLI.CPR, '') As cpr, Lessons.login
From (
    {Lessons}
    And (Absence_Stat_TimeTableNewEntries.RealStartDate >= @startDate)
    And (Absence_Stat_TimeTableNewEntries.RealStartDate <= @endDate)
    And (Absence_Stat_TimeTable_Students.Activity = @searchObject)
) As Lessons
Left Join SLI On (SLI.ID = Lessons.SLI_ID)
Order By Lessons.name, Lessons.RealStartDateTime
