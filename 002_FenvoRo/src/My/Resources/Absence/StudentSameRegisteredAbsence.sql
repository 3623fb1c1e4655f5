-- The student's (@searchObject, his login) other lessons of the day of the lesson (@eventId, @adminId) registered as
-- it is (the same status), today's in Absence_Register and earlier ones in Absence_Stat_Register: a reason given for
-- the whole day is given for each of them.
Select Same.SkemaBrikkerAdminServers_ID, Same.SkemaBegivenhed_ID
From (
    {Lessons}
    And (Students.Studienr = @searchObject)
) As Same
Join (
    {Lessons}
    And (Students.Studienr = @searchObject)
    And (Absence_Stat_TimeTable_Students.SkemaBegivenhed_ID = @eventId)
    And (Absence_Stat_TimeTable_Students.SkemaBrikkerAdminServers_ID = @adminId)
) As Lesson
    On (Convert(Date, Same.RealStartDate) = Convert(Date, Lesson.RealStartDate)) And (Same.status = Lesson.status)
Order By Same.RealStartDateTime
