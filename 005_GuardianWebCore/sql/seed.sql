-- The site's settings row (PAP_Settings): what the guardian site needs to start. No licence key is stored.
INSERT INTO PAP_Settings (LanguageID, DefaultDomain, HostHeaderName, USMHomePageTitleDK, USMHomePageTitleUS, HeadLineDK, HeadLineUS,
    SchoolName, DisplayName, Address, SupportMail, PhoneNumber, ViewAllUsersDBField, LegalNotice, SQLSentence, ShowStudentsAsPupil,
    Absence_ShowIllegal, Absence_ShowLate, Absence_ShowLegal, AllowCPR, ShowImages, LanguageCenter, TimeIntervalForCalculation,
    Mail_ID, LogoFileName, LicenseKeys_ID)
VALUES (0, '', '127.0.0.1', 'Værge', 'Guardian', 'Værge', 'Guardian',
    '', 'Skolen', '', '', '', NULL, 'Rapporten er udtrukket fra skolens fraværsregistrering.', '', 0,
    1, 1, 1, 1, 1, 0, 1,
    NULL, '', NULL);
