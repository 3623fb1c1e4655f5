-- the registered lessons in the period that the user teaches or takes part in, with whether they are verified
Select
    Absence_TimeTableNewEntries.SkemaBegivenhed_ID,
    Absence_TimeTableNewEntries.SkemaBrikkerAdminServers_ID,
    Absence_TimeTableNewEntries.Subject,
    Absence_TimeTableNewEntries.RealStartDate,
    Absence_TimeTableNewEntries.RealEndDate,
    Absence_TimeTableNewEntries.verified
From Absence_TimeTableNewEntries
Where
    Absence_TimeTableNewEntries.RealStartDate >= @fromDate
    And Absence_TimeTableNewEntries.RealStartDate < @toDate
    And (Absence_TimeTableNewEntries.Teacher = @username
        Or Exists (Select 1 From Absence_TimeTable_Students
            Join SLI On SLI.ID = Absence_TimeTable_Students.SLI_ID
            Where Absence_TimeTable_Students.SkemaBegivenhed_ID = Absence_TimeTableNewEntries.SkemaBegivenhed_ID
            And Absence_TimeTable_Students.SkemaBrikkerAdminServers_ID = Absence_TimeTableNewEntries.SkemaBrikkerAdminServers_ID
            And SLI.SLI_ID_Student = @username))
Order By Absence_TimeTableNewEntries.RealStartDate
