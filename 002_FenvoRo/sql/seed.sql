-- What the site needs to start: one web site (no licence key: the site shows its licence refusal),
-- the error messages the start and log-in pages show, and users to log in with.
INSERT INTO UMSWebGeneralSettings (ID, HostHeaderName, LanguageID, DefaultDomain, SchoolName, DisplayName, USMHomePageTitleDK,
    USMHomePageTitleUS, HeadLineDK, HeadLineUS, Address, SupportMail, PhoneNumber, LogoFileName, ShowLogoOnLogin, Auth_Forms, Auth_WIA,
    ShowRememberMe, UseLoginFrom, LicenseKeys_ID)
VALUES (1, '127.0.0.1,localhost', 1, 'SCHOOL', 'school', 'The School', 'UMS - Skolen', 'UMS - The School',
    'Log ind på UMS', 'Log in to UMS', 'School Street 1', 'support@school.invalid', '12345678', '/logo.png', 1, 1, 0, 1, 1, NULL);

INSERT INTO ErrorMessages (ID, MessageDK, MessageUS) VALUES
    (1, 'Der kunne ikke oprettes forbindelse til databasen', 'Could not connect to the database'),
    (33, 'Hjemmesiden kunne ikke findes ud fra adressen, eller dens licens er ikke gyldig', 'The web site could not be found from its address, or its licence is not valid');

INSERT INTO SLI (ID, SLI_ID_Employee, SLI_ID_Student, GivenName, SurName) VALUES (1, 'teacher1', NULL, 'Tina', 'Teacher'), (2, NULL, 'student1', 'Sam', 'Student');
INSERT INTO Students (SLI_ID, Studienr, UserDomain, Fullname, UserType, InitialPassword) VALUES
    (1, 'teacher1', 'SCHOOL', 'Tina Teacher', 'employee', 'Teacher-2024'),
    (2, 'student1', 'SCHOOL', 'Sam Student', 'student', 'Student-2024');

-- SMS: the modem is the gateway stand-in that start.sh runs on 127.0.0.1:8097 (stubs/SmsGateway).
INSERT INTO SMSSettings (ModemType, ModemURL, LocalCountryCode, BlackListet, AllowUCS2, SendTimeOut)
VALUES (2, 'http://127.0.0.1:8097/send', '+45', '112;1813', 0, 30);
-- Absence registration, administration and statistics: the error messages its pages show.
IF NOT EXISTS (Select ID From ErrorMessages Where ID = 6)
    INSERT INTO ErrorMessages (ID, MessageDK, MessageUS) VALUES (6, 'Modulet er ikke omfattet af skolens licens', 'The module is not covered by the school''s licence');
IF NOT EXISTS (Select ID From ErrorMessages Where ID = 9)
    INSERT INTO ErrorMessages (ID, MessageDK, MessageUS) VALUES (9, 'Kontakt din administrator', 'Contact your administrator');
IF NOT EXISTS (Select ID From ErrorMessages Where ID = 23)
    INSERT INTO ErrorMessages (ID, MessageDK, MessageUS) VALUES (23, 'Du har ikke adgang til siden', 'You have no access to the page');
IF NOT EXISTS (Select ID From ErrorMessages Where ID = 40)
    INSERT INTO ErrorMessages (ID, MessageDK, MessageUS) VALUES (40, 'Du har ikke adgang til at registrere fravær', 'You have no access to register absence');
IF NOT EXISTS (Select ID From ErrorMessages Where ID = 41)
    INSERT INTO ErrorMessages (ID, MessageDK, MessageUS) VALUES (41, 'Du har ikke adgang til fraværsadministrationen', 'You have no access to the absence administration');
-- Single sign-on: the kinds of identity provider the SSO set-up page offers (ELDANOR.Common.SSO.SSOTypes).
INSERT INTO SSOType (ID, Description) VALUES (1, 'UNI-C'), (2, 'ADFS'), (3, 'UNI-Login'), (4, 'WAYF'), (5, 'Azure AD');
-- The search: the general search page refuses a user whose groups give him no search.
IF NOT EXISTS (Select ID From ErrorMessages Where ID = 34)
    INSERT INTO ErrorMessages (ID, MessageDK, MessageUS) VALUES (34, 'Du har ikke adgang til søgningen', 'You have no access to the search');
-- Group folders: the error messages their pages show.
IF NOT EXISTS (Select ID From ErrorMessages Where ID = 10)
    INSERT INTO ErrorMessages (ID, MessageDK, MessageUS) VALUES (10, 'En gruppe skal have mindst to medlemmer', 'A group must have at least two members');
IF NOT EXISTS (Select ID From ErrorMessages Where ID = 22)
    INSERT INTO ErrorMessages (ID, MessageDK, MessageUS) VALUES (22, 'Skabelonen har ingen konto til gruppemapper', 'The template has no account for group folders');
IF NOT EXISTS (Select ID From ErrorMessages Where ID = 25)
    INSERT INTO ErrorMessages (ID, MessageDK, MessageUS) VALUES (25, 'Gruppen findes allerede', 'The group already exists');
-- The web site's users log in from its domain's directory (LoginFrom.InternalAD), the log-in source the SMS pages handle;
-- the log-in reads the user from Students as before.
UPDATE UMSWebGeneralSettings SET UseLoginFrom = 2 WHERE ID = 1;
