-- the absence settings of the user's template
Select Top 1 AbsenceSettings.*
From Students
Join ConfigurationTable On ConfigurationTable.Template = Students.Template
Join AbsenceSettings On AbsenceSettings.ID = ConfigurationTable.Absence_ID
Where Students.Studienr = @username;

-- the colours of the absence states
Select Absence_Color_settings.Type, Absence_Colors_Allowed.htmlcolour
From Absence_Color_settings
Join Absence_Colors_Allowed On Absence_Colors_Allowed.ID = Absence_Color_settings.Absence_Colors_Allowed_ID
Order By Absence_Color_settings.Type;

-- the absence pages of the app the user may administer
Select Absence_MobileAdminAccess.Page
From Absence_MobileAdminAccess
Where Absence_MobileAdminAccess.UserName = @username
Order By Absence_MobileAdminAccess.Page;
