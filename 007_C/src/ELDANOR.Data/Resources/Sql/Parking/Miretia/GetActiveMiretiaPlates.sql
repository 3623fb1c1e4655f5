-- the student's license plates at a Miretia parking place
Select MIRETIA_Users.ID, MIRETIA_Users.RegNo, MIRETIA_Users.WhenCreated, MIRETIA_Users.WhenUpdated, 2 As SystemType
From MIRETIA_Users
Where MIRETIA_Users.SLI_ID = @sliId
And MIRETIA_Users.MIRETIASettings_ID = @placeId
Order By MIRETIA_Users.ID
