-- Where the school's students live (Users_GeoCode), each with his minutes and absent minutes over the period; with
-- @activeOnly only students still active.
Select Lessons.SLI_ID, Users_GeoCode.lat As latitude, Users_GeoCode.long As longtitude,
    IsNull(Max(Students.PostNummer), '') As zipcode, IsNull(Max(Students.City), '') As city, Lessons.login As UserName,
    IsNull(Lessons.name, '') As FullName, Sum(Lessons.Minutes) As TotalMinutes, Sum((Case When Lessons.status In (2, 3) Then Lessons.Minutes When Lessons.status = 1 Then (Case When Lessons.TooLate > Lessons.Minutes Then Lessons.Minutes Else Lessons.TooLate End) Else 0 End)) As TotalMinutesAbsent
From (
    {Lessons}
    And (Absence_Stat_TimeTableNewEntries.RealStartDate >= @startDate)
    And (Absence_Stat_TimeTableNewEntries.RealStartDate <= @endDate)
) As Lessons
Join Users_GeoCode On (Users_GeoCode.SLI_ID = Lessons.SLI_ID)
Left Join Students On (Students.SLI_ID = Lessons.SLI_ID) And (Students.Studienr = Lessons.login)
Where (@activeOnly = 0 Or Lessons.SLI_Student_Active = 1) And (Users_GeoCode.lat Is Not Null) And (Users_GeoCode.long Is Not Null)
Group By Lessons.SLI_ID, Lessons.login, Lessons.name, Users_GeoCode.lat, Users_GeoCode.long
