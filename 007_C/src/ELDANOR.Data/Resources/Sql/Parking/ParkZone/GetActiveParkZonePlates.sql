-- the student's license plates at a ParkZone parking place
Select ParkZone_Users.ID, ParkZone_Users.RegNo, ParkZone_Users.WhenCreated, ParkZone_Users.WhenUpdated, 1 As SystemType
From ParkZone_Users
Where ParkZone_Users.SLI_ID = @sliId
And ParkZone_Users.ParkZoneSettings_ID = @placeId
Order By ParkZone_Users.ID
