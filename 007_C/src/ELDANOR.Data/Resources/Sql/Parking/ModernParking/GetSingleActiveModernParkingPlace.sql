-- one parking place of the student's template on parking systems without an own integration
Select ParkingPlaces.ID, ParkingAdminServers.SystemType, ParkingPlaces.Description, ParkingPlaces.MaxLicensePlates, ParkingPlaces.ExternalParkingPlaceID
From Students
Join ParkingSettings On ParkingSettings.Template = Students.Template
Join ParkingSettings_Xref_ParkingPlaces On ParkingSettings_Xref_ParkingPlaces.ParkingSettings_ID = ParkingSettings.ID
Join ParkingPlaces On ParkingPlaces.ID = ParkingSettings_Xref_ParkingPlaces.ParkingPlaces_ID
Join ParkingAdminServers On ParkingAdminServers.ID = ParkingPlaces.ParkingAdminServers_ID
Where Students.SLI_ID = @sliId
And ParkingPlaces.ID = @placeId
