-- The students of the activity (class) with lessons over the period: name, login, birthday, address, phone and mail;
-- with @activeOnly only students still active.
Select Distinct SLI.GivenName, SLI.SurName, Students.Studienr As StudieNr, IsNull(Students.Birthday, '') As BirthDay,
    IsNull(Students.Adresse, '') As Adresse, IsNull(Students.Sted, '') As Sted, IsNull(Students.PostNummer, '') As PostNummer,
    IsNull(Students.City, '') As City, IsNull(Students.PhoneNumber, '') As PhoneNumber, IsNull(Students.PrivateMail, '') As PrivateMail
From Absence_Stat_TimeTable_Students
Join Absence_Stat_TimeTableNewEntries On (Absence_Stat_TimeTableNewEntries.SkemaBegivenhed_ID = Absence_Stat_TimeTable_Students.SkemaBegivenhed_ID)
    And (Absence_Stat_TimeTableNewEntries.SkemaBrikkerAdminServers_ID = Absence_Stat_TimeTable_Students.SkemaBrikkerAdminServers_ID)
Join Students On (Students.SLI_ID = Absence_Stat_TimeTable_Students.SLI_ID)
Left Join SLI On (SLI.ID = Absence_Stat_TimeTable_Students.SLI_ID)
Where
(Absence_Stat_TimeTable_Students.Activity = @searchObject)
And (Absence_Stat_TimeTableNewEntries.RealStartDate >= @startDate)
And (Absence_Stat_TimeTableNewEntries.RealStartDate <= @endDate)
And (@activeOnly = 0 Or IsNull(SLI.SLI_Student_Active, 1) = 1)
Order By SLI.GivenName, SLI.SurName
