Select Top 1 Students.ELEV_I_SKOLEFORLOB_StartDato
From Students
Where Students.Studienr = @username
