-- The attendance export of an institute: each lesson of its students (of the categories asked for) in the period, with the
-- lesson's minutes and the minutes absent (all of it for legal or illegal absence, status 2 and 3; the minutes too late for
-- a late arrival, status 1), the student's reason and the notes written on the lesson (by its teacher or by others), and
-- whether the student still has lessons of the activity from today on.
Select Absence_Stat_TimeTable_Students.SLI_ID
, Absence_Stat_TimeTableNewEntries.Activity As Activity
, Cast((Case When Exists (Select Future.SkemaBegivenhed_ID From Absence_Stat_TimeTable_Students As FutureStudents
    Join Absence_Stat_TimeTableNewEntries As Future On (Future.SkemaBegivenhed_ID = FutureStudents.SkemaBegivenhed_ID)
        And (Future.SkemaBrikkerAdminServers_ID = FutureStudents.SkemaBrikkerAdminServers_ID)
    Where (FutureStudents.SLI_ID = Absence_Stat_TimeTable_Students.SLI_ID) And (Future.Activity = Absence_Stat_TimeTableNewEntries.Activity)
    And (Future.RealStartDate >= Convert(Date, GetDate()))) Then 1 Else 0 End) As Bit) As IsActivityActive
, Students.Department As AfdelingsNavnInsitution
, IsNull(SLI.CPR, IsNull(Students.CPR, '')) As cpr
, IsNull(SLI.IDFromAdministrativeSystem, '') As IDFromAdministrativeSystem
, Students.Fullname As FullName
, IsNull(Students.Internship_CategoryCode, '') As InternshipCategoryCode
, IsNull(Students.Internship_MunicipalCode, '') As Internship_MunicipalCode
, LTrim(IsNull(Students.Internship_ContactName, '') + ' ' + IsNull(Students.Internship_ContactSurName, '')) As ContactName
, Cast(Convert(Date, Absence_Stat_TimeTableNewEntries.RealStartDate) As DateTime) As StartDate
, Absence_Stat_TimeTableNewEntries.RealStartDate As StartDateTime
, Cast(DateDiff(minute, Absence_Stat_TimeTableNewEntries.RealStartDate, Absence_Stat_TimeTableNewEntries.RealEndDate) As Int) As minutes
, Cast((Case
    When IsNull(Absence_Stat_Register.status, 0) In (2, 3) Then DateDiff(minute, Absence_Stat_TimeTableNewEntries.RealStartDate, Absence_Stat_TimeTableNewEntries.RealEndDate)
    When Absence_Stat_Register.status = 1 And IsNull(Absence_Stat_Register.TooLate, 0) > DateDiff(minute, Absence_Stat_TimeTableNewEntries.RealStartDate, Absence_Stat_TimeTableNewEntries.RealEndDate)
        Then DateDiff(minute, Absence_Stat_TimeTableNewEntries.RealStartDate, Absence_Stat_TimeTableNewEntries.RealEndDate)
    When Absence_Stat_Register.status = 1 Then IsNull(Absence_Stat_Register.TooLate, 0)
    Else 0 End) As Int) As absminutes
, IsNull(Absence_Stat_Register.StudentReason, '') As Reason
, IsNull((Case When Absence_Notes.owner = Absence_Stat_TimeTableNewEntries.Teacher Then '' Else Absence_Notes.note End), '') As AdminNote
, IsNull((Case When Absence_Notes.owner = Absence_Stat_TimeTableNewEntries.Teacher Then Absence_Notes.note Else '' End), '') As TeacherNote
From Absence_Stat_TimeTable_Students
Join Absence_Stat_TimeTableNewEntries On (Absence_Stat_TimeTableNewEntries.SkemaBegivenhed_ID = Absence_Stat_TimeTable_Students.SkemaBegivenhed_ID)
    And (Absence_Stat_TimeTableNewEntries.SkemaBrikkerAdminServers_ID = Absence_Stat_TimeTable_Students.SkemaBrikkerAdminServers_ID)
Join Students On (Students.SLI_ID = Absence_Stat_TimeTable_Students.SLI_ID) And (Students.UserTypes_ID = 1)
Left Join SLI On (SLI.ID = Absence_Stat_TimeTable_Students.SLI_ID)
Left Join Absence_Stat_Register On (Absence_Stat_Register.SLI_ID = Absence_Stat_TimeTable_Students.SLI_ID)
    And (Absence_Stat_Register.SkemaBegivenhed_ID = Absence_Stat_TimeTable_Students.SkemaBegivenhed_ID)
    And (Absence_Stat_Register.SkemaBrikkerAdminServers_ID = Absence_Stat_TimeTable_Students.SkemaBrikkerAdminServers_ID)
Left Join Absence_Notes On (Absence_Notes.SLI_ID = Absence_Stat_TimeTable_Students.SLI_ID)
    And (Absence_Notes.SkemaBegivenhed_ID = Absence_Stat_TimeTable_Students.SkemaBegivenhed_ID)
    And (Absence_Notes.SkemaBrikkerAdminServers_ID = Absence_Stat_TimeTable_Students.SkemaBrikkerAdminServers_ID) And (IsNull(Absence_Notes.isDeleted, 0) = 0)
Where
(Students.Department = @CompanyName)
And ((IsNull(@categories, '') = '') Or (',' + Replace(@categories, ' ', '') + ',' Like '%,' + IsNull(Students.Internship_CategoryCode, '') + ',%'))
And (Absence_Stat_TimeTableNewEntries.RealStartDate >= @startDate)
And (Absence_Stat_TimeTableNewEntries.RealStartDate <= @endDate)
Order By Students.Fullname, Absence_Stat_TimeTable_Students.SLI_ID, Absence_Stat_TimeTableNewEntries.RealStartDate
