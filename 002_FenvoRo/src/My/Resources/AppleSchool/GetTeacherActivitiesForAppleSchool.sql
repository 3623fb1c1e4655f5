-- the teacher's activities exported to Apple School Manager
Select AppleSchoolActivities.ID, AppleSchoolActivities.Activity,
    IsNull((Select Max(Students.Kort_betegnelse) From Students Where Students.Aktivitet = AppleSchoolActivities.Activity), '') As ActivityDescription
From AppleSchoolActivities
Where AppleSchoolActivities.UserName = @userName
Order By AppleSchoolActivities.Activity
