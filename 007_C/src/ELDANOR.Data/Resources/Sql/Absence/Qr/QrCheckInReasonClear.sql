-- checking in again clears the reason given at today's check-out
Update Absence_CardLog Set Reason = Null
Where SLI_ID = @sliId
And action = 2
And DateDiff(day, timestamp, GetDate()) = 0
