-- the Miretia parking places of the student's template
Select MIRETIASettings.ID, 2 As SystemType, MIRETIASettings.Description, MIRETIASettings.MaxLicensePlates, Null As ExternalParkingPlaceID
From Students
Join ConfigurationTable On ConfigurationTable.Template = Students.Template
Join MIRETIASettings On MIRETIASettings.ID = ConfigurationTable.MIRETIASettings_ID
Where Students.SLI_ID = @sliId
