-- The student's current education (the latest school course he is in, Students' ELEV_I_SKOLEFORLOB dates) and current
-- school period (from his first to his last lesson of the timetable).
Select Top 1 ELEV_I_SKOLEFORLOB_StartDato As current_education_startdate, ELEV_I_SKOLEFORLOB_SlutDato As current_education_enddate
From Students
Where (Studienr = @searchObject) And (ELEV_I_SKOLEFORLOB_StartDato Is Not Null) And (ELEV_I_SKOLEFORLOB_SlutDato Is Not Null)
Order By ELEV_I_SKOLEFORLOB_StartDato Desc

Select Min(Absence_Stat_TimeTableNewEntries.RealStartDate) As current_schoolperiod_startdate, Max(Absence_Stat_TimeTableNewEntries.RealEndDate) As current_schoolperiod_enddate
From Absence_Stat_TimeTable_Students
Join Absence_Stat_TimeTableNewEntries On (Absence_Stat_TimeTableNewEntries.SkemaBegivenhed_ID = Absence_Stat_TimeTable_Students.SkemaBegivenhed_ID)
    And (Absence_Stat_TimeTableNewEntries.SkemaBrikkerAdminServers_ID = Absence_Stat_TimeTable_Students.SkemaBrikkerAdminServers_ID)
Join Students On (Students.SLI_ID = Absence_Stat_TimeTable_Students.SLI_ID)
Where (Students.Studienr = @searchObject)
Having Count(*) > 0
