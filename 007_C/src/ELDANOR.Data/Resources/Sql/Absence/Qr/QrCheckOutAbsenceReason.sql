-- the reason a student gives for leaving, kept with today's card log
Insert Into Absence_CardLog (SLI_ID, action, Reason, timestamp, create_timestamp)
Values (@sliId, 2, @reason, GetDate(), GetDate())
