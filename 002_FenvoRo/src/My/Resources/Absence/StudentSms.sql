-- The SMS the student (@login) sent in about his absence over the period.
Select Absence_SMS.sms As Message, Absence_SMS.sms_receivetimestamp As receivetimestamp
From Absence_SMS
Join Students On (Students.SLI_ID = Absence_SMS.SLI_ID) And (Students.Studienr = @login)
Where (Absence_SMS.sms_receivetimestamp >= @startDate) And (Absence_SMS.sms_receivetimestamp <= @endDate)
Order By Absence_SMS.sms_receivetimestamp
