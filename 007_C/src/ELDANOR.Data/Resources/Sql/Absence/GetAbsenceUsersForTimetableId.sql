-- the participants of a timetable block with their registered absence, notes, text messages and admin notices
-- (the caller reads the statistics tables, Absence_Stat_Register, for blocks before today)
Select
    Absence_TimeTable_Students.SLI_ID,
    SLI.SLI_ID_Student,
    SLI.GivenName,
    SLI.SurName,
    IsNull(Absence_Register.status, 0) As status,
    IsNull(Absence_Register.TooLate, IsNull(Absence_TimeTable_Students.TooLate, 0)) As toolate,
    Case When IsNull(Absence_Register.autoregister, 0) = 1 Then 'False' Else 'True' End As AllowChange,
    IsNull(Absence_Register.StudentReason, '') As StudentReason,
    IsNull(Absence_Notes.note, '') As note,
    Absence_Notes.note_date,
    Absence_Notes.note_time,
    Absence_Notes.note_type,
    Absence_Notes.owner,
    Absence_Notes.ownerdomain,
    IsNull(Absence_SMS.sms, '') As sms,
    Absence_SMS.sms_keyword,
    Absence_SMS.sms_receivetimestamp,
    Absence_SMS.sms_validtimestamp,
    IsNull(Absence_AdminAbsentNotices.Message, '') As Absence_AdminAbsentNotices_Message,
    Absence_AdminAbsentNotices.ID As Absence_AdminAbsentNotices_ID
From Absence_TimeTable_Students
Join SLI On SLI.ID = Absence_TimeTable_Students.SLI_ID
Join Students On Students.Studienr = SLI.SLI_ID_Student
Join Absence_TimeTableNewEntries On Absence_TimeTableNewEntries.SkemaBegivenhed_ID = Absence_TimeTable_Students.SkemaBegivenhed_ID
    And Absence_TimeTableNewEntries.SkemaBrikkerAdminServers_ID = Absence_TimeTable_Students.SkemaBrikkerAdminServers_ID
Left Join Absence_Register On Absence_Register.SLI_ID = Absence_TimeTable_Students.SLI_ID
    And Absence_Register.SkemaBegivenhed_ID = Absence_TimeTable_Students.SkemaBegivenhed_ID
    And Absence_Register.SkemaBrikkerAdminServers_ID = Absence_TimeTable_Students.SkemaBrikkerAdminServers_ID
Left Join Absence_Notes On Absence_Notes.SLI_ID = Absence_TimeTable_Students.SLI_ID
    And DateDiff(day, Absence_Notes.note_date, Absence_TimeTableNewEntries.RealStartDate) = 0
Left Join Absence_SMS On Absence_SMS.SLI_ID = Absence_TimeTable_Students.SLI_ID
    And Absence_TimeTableNewEntries.RealStartDate Between Absence_SMS.sms_receivetimestamp And Absence_SMS.sms_validtimestamp
Left Join Absence_AdminAbsentNotices On Absence_AdminAbsentNotices.SLI_ID = Absence_TimeTable_Students.SLI_ID
    And Absence_TimeTableNewEntries.RealStartDate Between Absence_AdminAbsentNotices.StartDate And Absence_AdminAbsentNotices.EndDate
Where
    Absence_TimeTable_Students.SkemaBegivenhed_ID = @timetableId
    And Absence_TimeTable_Students.SkemaBrikkerAdminServers_ID = @adminserverId
Order By SLI.SLI_ID_Student
