-- adds the activity to the teacher's activities exported to Apple School Manager (once), and answers the teacher's activities
If Not Exists (Select * From AppleSchoolActivities Where UserName = @userName And Activity = @activity)
    Insert Into AppleSchoolActivities (UserName, Activity) Values (@userName, @activity);
Select AppleSchoolActivities.ID, AppleSchoolActivities.Activity,
    IsNull((Select Max(Students.Kort_betegnelse) From Students Where Students.Aktivitet = AppleSchoolActivities.Activity), '') As ActivityDescription
From AppleSchoolActivities
Where AppleSchoolActivities.UserName = @userName
Order By AppleSchoolActivities.Activity
