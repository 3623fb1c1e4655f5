-- the activities of the templates the user may search (the caller adds the user's access groups as "And (...)")
Select Distinct Students.Aktivitet As Activity, IsNull(Students.Kort_betegnelse, '') As ActivityDescription
From Students
Join ConfigurationTable On (Students.TemplateNumber = ConfigurationTable.Number)
Where Students.Aktivitet Is Not Null And Students.Aktivitet <> ''
