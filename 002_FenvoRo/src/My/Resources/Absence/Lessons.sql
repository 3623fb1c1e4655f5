-- Lessons: each counted lesson of a student (today's registrations in Absence_Register, earlier ones in
-- Absence_Stat_Register; a lesson without a registration counts as present; lessons an exclusion rule takes out are left out).
    Select Absence_Stat_TimeTable_Students.SLI_ID,
        Absence_Stat_TimeTable_Students.SkemaBegivenhed_ID,
        Absence_Stat_TimeTable_Students.SkemaBrikkerAdminServers_ID,
        Students.Studienr As login,
        Students.Fullname As name,
        IsNull(SLI.SLI_Student_Active, 1) As SLI_Student_Active,
        Absence_Stat_TimeTable_Students.Activity As StudentActivity,
        Absence_Stat_TimeTableNewEntries.Activity,
        Absence_Stat_TimeTableNewEntries.ActivityType,
        Absence_Stat_TimeTableNewEntries.ActivityDescription,
        Absence_Stat_TimeTableNewEntries.Course,
        Absence_Stat_TimeTableNewEntries.Subject,
        Absence_Stat_TimeTableNewEntries.Teacher,
        Absence_Stat_TimeTableNewEntries.RealStartDate,
        Absence_Stat_TimeTableNewEntries.RealStartDateTime,
        DateDiff(minute, Absence_Stat_TimeTableNewEntries.RealStartDateTime, Absence_Stat_TimeTableNewEntries.RealEndDateTime) As Minutes,
        IsNull((Case When Absence_Stat_TimeTableNewEntries.RealStartDate >= Convert(Date, GetDate()) Then Absence_Register.status Else Absence_Stat_Register.status End), 0) As status,
        IsNull((Case When Absence_Stat_TimeTableNewEntries.RealStartDate >= Convert(Date, GetDate()) Then Absence_Register.TooLate Else Absence_Stat_Register.TooLate End), 0) As TooLate
    From Absence_Stat_TimeTable_Students
    Join Absence_Stat_TimeTableNewEntries On (Absence_Stat_TimeTableNewEntries.SkemaBegivenhed_ID = Absence_Stat_TimeTable_Students.SkemaBegivenhed_ID)
        And (Absence_Stat_TimeTableNewEntries.SkemaBrikkerAdminServers_ID = Absence_Stat_TimeTable_Students.SkemaBrikkerAdminServers_ID)
    Join Students On (Students.SLI_ID = Absence_Stat_TimeTable_Students.SLI_ID)
    Left Join SLI On (SLI.ID = Absence_Stat_TimeTable_Students.SLI_ID)
    Left Join Absence_Register On (Absence_Register.SkemaBegivenhed_ID = Absence_Stat_TimeTable_Students.SkemaBegivenhed_ID)
        And (Absence_Register.SkemaBrikkerAdminServers_ID = Absence_Stat_TimeTable_Students.SkemaBrikkerAdminServers_ID)
        And (Absence_Register.SLI_ID = Absence_Stat_TimeTable_Students.SLI_ID)
    Left Join Absence_Stat_Register On (Absence_Stat_Register.SkemaBegivenhed_ID = Absence_Stat_TimeTable_Students.SkemaBegivenhed_ID)
        And (Absence_Stat_Register.SkemaBrikkerAdminServers_ID = Absence_Stat_TimeTable_Students.SkemaBrikkerAdminServers_ID)
        And (Absence_Stat_Register.SLI_ID = Absence_Stat_TimeTable_Students.SLI_ID)
    Where
    (Not Exists (Select SkemaBegivenhed_ID From Absence_ExcludedTimeTableBlocks
        Where (Absence_ExcludedTimeTableBlocks.SkemaBegivenhed_ID = Absence_Stat_TimeTable_Students.SkemaBegivenhed_ID)
        And (Absence_ExcludedTimeTableBlocks.SkemaBrikkerAdminServers_ID = Absence_Stat_TimeTable_Students.SkemaBrikkerAdminServers_ID)))
    And (Not Exists (Select SkemaBegivenhed_ID From Absence_ExcludedTimeTableStudents
        Where (Absence_ExcludedTimeTableStudents.SkemaBegivenhed_ID = Absence_Stat_TimeTable_Students.SkemaBegivenhed_ID)
        And (Absence_ExcludedTimeTableStudents.SkemaBrikkerAdminServers_ID = Absence_Stat_TimeTable_Students.SkemaBrikkerAdminServers_ID)
        And (Absence_ExcludedTimeTableStudents.SLI_ID = Absence_Stat_TimeTable_Students.SLI_ID)))
