-- the student's license plates at a parking place
Select Parking_Users.ID, Parking_Users.RegNo, Parking_Users.WhenCreated, Parking_Users.WhenUpdated, ParkingAdminServers.SystemType
From Parking_Users
Join ParkingPlaces On ParkingPlaces.ID = Parking_Users.ParkingPlaces_ID
Join ParkingAdminServers On ParkingAdminServers.ID = ParkingPlaces.ParkingAdminServers_ID
Where Parking_Users.SLI_ID = @sliId
And Parking_Users.ParkingPlaces_ID = @placeId
Order By Parking_Users.ID
