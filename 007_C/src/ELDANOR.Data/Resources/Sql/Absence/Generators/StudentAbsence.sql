-- The student's lessons in the period with the status registered for each (today's in Absence_Register, earlier
-- ones in Absence_Stat_Register), leaving out the lessons an exclusion rule takes out of the count.
Select
    Absence_Stat_TimeTableNewEntries.RealStartDate,
    Absence_Stat_TimeTableNewEntries.RealEndDate,
    (Case When Absence_Stat_TimeTableNewEntries.RealStartDate >= @today Then Absence_Register.status Else Absence_Stat_Register.status End) As status,
    (Case When Absence_Stat_TimeTableNewEntries.RealStartDate >= @today Then Absence_Register.TooLate Else Absence_Stat_Register.TooLate End) As TooLate
From Absence_Stat_TimeTable_Students
Join Absence_Stat_TimeTableNewEntries On (Absence_Stat_TimeTableNewEntries.SkemaBegivenhed_ID = Absence_Stat_TimeTable_Students.SkemaBegivenhed_ID)
    And (Absence_Stat_TimeTableNewEntries.SkemaBrikkerAdminServers_ID = Absence_Stat_TimeTable_Students.SkemaBrikkerAdminServers_ID)
Left Join Absence_Register On (Absence_Register.SkemaBegivenhed_ID = Absence_Stat_TimeTable_Students.SkemaBegivenhed_ID)
    And (Absence_Register.SkemaBrikkerAdminServers_ID = Absence_Stat_TimeTable_Students.SkemaBrikkerAdminServers_ID)
    And (Absence_Register.SLI_ID = Absence_Stat_TimeTable_Students.SLI_ID)
Left Join Absence_Stat_Register On (Absence_Stat_Register.SkemaBegivenhed_ID = Absence_Stat_TimeTable_Students.SkemaBegivenhed_ID)
    And (Absence_Stat_Register.SkemaBrikkerAdminServers_ID = Absence_Stat_TimeTable_Students.SkemaBrikkerAdminServers_ID)
    And (Absence_Stat_Register.SLI_ID = Absence_Stat_TimeTable_Students.SLI_ID)
Where
(Absence_Stat_TimeTable_Students.SLI_ID = @sliId)
And (Absence_Stat_TimeTableNewEntries.RealStartDate >= @fromDate)
And (Absence_Stat_TimeTableNewEntries.RealStartDate < @toDate)
And (Not Exists (Select SkemaBegivenhed_ID From Absence_ExcludedTimeTableBlocks
    Where (Absence_ExcludedTimeTableBlocks.SkemaBegivenhed_ID = Absence_Stat_TimeTable_Students.SkemaBegivenhed_ID)
    And (Absence_ExcludedTimeTableBlocks.SkemaBrikkerAdminServers_ID = Absence_Stat_TimeTable_Students.SkemaBrikkerAdminServers_ID)))
And (Not Exists (Select SkemaBegivenhed_ID From Absence_ExcludedTimeTableStudents
    Where (Absence_ExcludedTimeTableStudents.SkemaBegivenhed_ID = Absence_Stat_TimeTable_Students.SkemaBegivenhed_ID)
    And (Absence_ExcludedTimeTableStudents.SkemaBrikkerAdminServers_ID = Absence_Stat_TimeTable_Students.SkemaBrikkerAdminServers_ID)
    And (Absence_ExcludedTimeTableStudents.SLI_ID = Absence_Stat_TimeTable_Students.SLI_ID)))
