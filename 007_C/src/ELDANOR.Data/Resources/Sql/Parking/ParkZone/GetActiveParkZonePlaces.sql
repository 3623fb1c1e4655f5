-- the ParkZone parking places of the student's template
Select ParkZoneSettings.ID, 1 As SystemType, ParkZoneSettings.Description, ParkZoneSettings.MaxLicensePlates, Null As ExternalParkingPlaceID
From Students
Join ConfigurationTable On ConfigurationTable.Template = Students.Template
Join ParkZoneSettings On ParkZoneSettings.ID = ConfigurationTable.ParkZoneSettings_ID
Where Students.SLI_ID = @sliId
