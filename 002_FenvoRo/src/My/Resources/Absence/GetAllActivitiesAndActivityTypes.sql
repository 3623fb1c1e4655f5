-- The activity types of the statistics' lessons: of the activity @searchObject, or of all activities when it is empty.
Select Distinct ActivityType
From Absence_Stat_TimeTableNewEntries
Where (ActivityType Is Not Null) And (ActivityType <> '') And (@searchObject = '' Or Activity = @searchObject)
Order By ActivityType
