-- Tables of ELDANOR.Data (part 007_C): the columns its SQL reads and writes.
-- T-SQL as for SQL Server; the SQL Server stand-in (stubs/Microsoft.Data.SqlClient) runs it on SQLite.

CREATE TABLE Students (SLI_ID INT, Studienr NVARCHAR(100), UserDomain NVARCHAR(100), MobilePhone NVARCHAR(50), PhoneNumber NVARCHAR(50),
    Adresse NVARCHAR(200), PostNummer NVARCHAR(20), Birthday NVARCHAR(10),
    Fullname NVARCHAR(200), PrivateMail NVARCHAR(200), Template NVARCHAR(50), TemplateNumber INT, ELEV_I_SKOLEFORLOB_StartDato DATETIME,
    UserTypes_ID INT, AdminSystems_ID INT, RowType NVARCHAR(100), Internship_MunicipalCode NVARCHAR(100), Internship_CategoryCode NVARCHAR(100),
    Internship_ContactName NVARCHAR(100), Internship_ContactSurName NVARCHAR(100), Internship_CompanyName NVARCHAR(200), Internship_Adress NVARCHAR(200),
    Internship_PostalCode NVARCHAR(20), Internship_City NVARCHAR(100), Internship_ContactMobilePhone NVARCHAR(50), Internship_ContactMail NVARCHAR(200),
    Guardian1Name NVARCHAR(100), Guardian1SurName NVARCHAR(100), Guardian1PhoneNumber NVARCHAR(50), Guardian2Name NVARCHAR(100), Guardian2SurName NVARCHAR(100),
    Guardian2PhoneNumber NVARCHAR(50), SchoolCommunityHomeRoomNumber NVARCHAR(50), SchoolCommunityHomeDepartment NVARCHAR(200),
    SchoolCommunityHomeStartDate DATETIME, SchoolCommunityHomeEndDate DATETIME, ExtraDateField1 DATETIME, Current_Education NVARCHAR(200),
    Current_Education_StartDate DATETIME, Current_Education_EndDate DATETIME, Current_SchoolPeriod_StartDate DATETIME, Current_SchoolPeriod_EndDate DATETIME,
    skolefag NVARCHAR(100), SkoleFag_betegnelse NVARCHAR(200), slutdato NVARCHAR(20));
CREATE TABLE Employees (UserName NVARCHAR(100), UserDomain NVARCHAR(100), Template NVARCHAR(50));
CREATE TABLE SLI (ID INT IDENTITY(1,1) PRIMARY KEY, SLI_ID_Student NVARCHAR(100), SLI_ID_Employee NVARCHAR(100), CPR NVARCHAR(20),
    GivenName NVARCHAR(100), SurName NVARCHAR(100), City NVARCHAR(100), IDFromAdministrativeSystem NVARCHAR(100));
CREATE TABLE ConfigurationTable (Number INT, Template NVARCHAR(50), Absence_ID INT, MIRETIASettings_ID INT, ParkZoneSettings_ID INT);
-- SMS alerts: the locations (their extra numbers and mail addresses, one a line; whether all employees are alerted) and the alert templates each offers
CREATE TABLE Location (ID INT IDENTITY(1,1) PRIMARY KEY, SMS_Alert_ExtraNumbers NVARCHAR(MAX), SMS_Alert_ExtraMails NVARCHAR(MAX),
    SMS_Alert_SendToAllEmployees BIT DEFAULT 0);
CREATE TABLE LocationSMSAlerts (LocationSettings_ID INT, SMSTemplates_ID INT);

CREATE TABLE AbsenceSettings (ID INT IDENTITY(1,1) PRIMARY KEY, AllowStudentsReason BIT, TooLate INT, ShowPercentOnStudentStat BIT,
    UseCutoffDay BIT, CutoffDayOfMonth INT, DaysBack INT, StudentReasonDaysBack INT, UseCards BIT, ShowCourse BIT, ShowActivity BIT,
    ShowGrades BIT, TimeIntervalForCalculation INT, ViewAccessDaysBack INT, ViewAccessDaysForward INT, ShowAdminTeacherNotesInApp BIT,
    SemesterStart DATETIME);
CREATE TABLE Absence_Colors_Allowed (ID INT IDENTITY(1,1) PRIMARY KEY, htmlcolour NVARCHAR(20));
CREATE TABLE Absence_Color_settings (Type INT, Absence_Colors_Allowed_ID INT);
CREATE TABLE Absence_MobileAdminAccess (UserName NVARCHAR(100), Page INT);

CREATE TABLE Absence_TimeTableNewEntries (SkemaBegivenhed_ID NVARCHAR(100), SkemaBrikkerAdminServers_ID INT, Subject NVARCHAR(200),
    Teacher NVARCHAR(100), RealStartDate DATETIME, RealEndDate DATETIME, verified BIT);
CREATE TABLE Absence_Stat_TimeTableNewEntries (SkemaBegivenhed_ID NVARCHAR(100), SkemaBrikkerAdminServers_ID INT, Subject NVARCHAR(200),
    Teacher NVARCHAR(100), RealStartDate DATETIME, RealEndDate DATETIME, verified BIT, Activity NVARCHAR(200), ActivityType NVARCHAR(50));
CREATE TABLE Absence_TimeTable_Students (SkemaBegivenhed_ID NVARCHAR(100), SkemaBrikkerAdminServers_ID INT, SLI_ID INT, TooLate INT DEFAULT 0);
CREATE TABLE Absence_Stat_TimeTable_Students (SkemaBegivenhed_ID NVARCHAR(100), SkemaBrikkerAdminServers_ID INT, SLI_ID INT, TooLate INT DEFAULT 0);
CREATE TABLE Absence_Register (ID INT IDENTITY(1,1) PRIMARY KEY, owner NVARCHAR(100), ownerdomain NVARCHAR(100), SLI_ID INT,
    SkemaBegivenhed_ID NVARCHAR(100), SkemaBrikkerAdminServers_ID INT, status INT, send_sms BIT, export2adminsys BIT, autoregister BIT,
    timestamp DATETIME DEFAULT CURRENT_TIMESTAMP, TooLate INT, StudentReason NVARCHAR(500));
CREATE TABLE Absence_Stat_Register (ID INT IDENTITY(1,1) PRIMARY KEY, owner NVARCHAR(100), ownerdomain NVARCHAR(100), SLI_ID INT,
    SkemaBegivenhed_ID NVARCHAR(100), SkemaBrikkerAdminServers_ID INT, status INT, send_sms BIT, export2adminsys BIT, autoregister BIT,
    timestamp DATETIME DEFAULT CURRENT_TIMESTAMP, TooLate INT, StudentReason NVARCHAR(500));
CREATE TABLE Absence_Log (ID INT IDENTITY(1,1) PRIMARY KEY, owner NVARCHAR(100), ownerdomain NVARCHAR(100), SLI_ID INT, action INT,
    SkemaBegivenhed_ID NVARCHAR(100), SkemaBrikkerAdminServers_ID INT, timestamp DATETIME DEFAULT CURRENT_TIMESTAMP);
CREATE TABLE Absence_Viewlog (viewed_by NVARCHAR(100), viewed_domain NVARCHAR(100), SkemaBegivenhed_ID NVARCHAR(100),
    SkemaBrikkerAdminServers_ID INT, verified BIT, first_viewed DATETIME, last_viewed DATETIME);
CREATE TABLE Absence_Notes (ID INT IDENTITY(1,1) PRIMARY KEY, SLI_ID INT, note NVARCHAR(MAX), note_date DATETIME, note_time DATETIME,
    note_type INT, owner NVARCHAR(100), ownerdomain NVARCHAR(100));
CREATE TABLE Absence_SMS (ID INT IDENTITY(1,1) PRIMARY KEY, SLI_ID INT, sms NVARCHAR(MAX), sms_keyword NVARCHAR(100),
    sms_receivetimestamp DATETIME, sms_validtimestamp DATETIME);
CREATE TABLE Absence_AdminAbsentNotices (ID INT IDENTITY(1,1) PRIMARY KEY, SLI_ID INT, Message NVARCHAR(MAX), StartDate DATETIME, EndDate DATETIME);
CREATE TABLE Absence_CardLog (ID INT IDENTITY(1,1) PRIMARY KEY, SLI_ID INT, action INT, Reason NVARCHAR(500), timestamp DATETIME, create_timestamp DATETIME DEFAULT (GETDATE()));
-- a card reading's card server and terminal, and whether the student's presence has been calculated from it (SP_Absence_UpdateCurrentPresenceCard)
ALTER TABLE Absence_CardLog ADD Absence_CardServersSettings_ID INT;
ALTER TABLE Absence_CardLog ADD terminal_id NVARCHAR(100);
ALTER TABLE Absence_CardLog ADD isCalculated BIT DEFAULT 0;
-- the card terminals by the name a card reading gives (Absence_CardLog.terminal_id)
CREATE TABLE Absence_CardTerminals (Name NVARCHAR(100));

CREATE TABLE AppTokens (Id INT IDENTITY(1,1) PRIMARY KEY, UserName NVARCHAR(100), Token NVARCHAR(MAX), PushToken NVARCHAR(MAX),
    DeviceId NVARCHAR(200), DeviceName NVARCHAR(200), ExpirationDate DATETIME2, LastUpdated DATETIME, DeviceType INT, AppVersion NVARCHAR(50));
CREATE TABLE SubScriptions (UserName NVARCHAR(100), AppSubGrades BIT, AppSubNews BIT, AppSubTimeTable BIT, AppSubTimeTableChanges BIT,
    AppSubTimeTableHoursBefore INT);

CREATE TABLE News (ID INT IDENTITY(1,1) PRIMARY KEY, Template NVARCHAR(50), Title NVARCHAR(200), Description NVARCHAR(MAX),
    Link NVARCHAR(500), ImageURL NVARCHAR(500), LargePictureURL NVARCHAR(500), ELDANORAppNews BIT, PublishStartDate DATETIME, PublishEndDate DATETIME);
CREATE TABLE RSSFeeds (ID INT IDENTITY(1,1) PRIMARY KEY, Template NVARCHAR(50), FeedURL NVARCHAR(500), Description NVARCHAR(200),
    DaysBack INT, AccessToken NVARCHAR(200));
CREATE TABLE RSSFeedsDownloads (ID INT IDENTITY(1,1) PRIMARY KEY, RSSFeeds_ID INT, Title NVARCHAR(200), Description NVARCHAR(MAX),
    Link NVARCHAR(500), ImageURL NVARCHAR(500), LargePictureURL NVARCHAR(500), ELDANORAppNews BIT, PublishStartDate DATETIME, PublishEndDate DATETIME);

CREATE TABLE LicenseKeys (ID INT IDENTITY(1,1) PRIMARY KEY, LicenseKey NVARCHAR(100), CustomerID INT, CompanyName NVARCHAR(200),
    License NVARCHAR(MAX), LicenseText NVARCHAR(MAX), ExpirationDate DATETIME, LastUpdated DATETIMEOFFSET, Version INT);

CREATE TABLE MIRETIAClientKeys (ID INT IDENTITY(1,1) PRIMARY KEY, CompanyKey NVARCHAR(200), Password NVARCHAR(500));
CREATE TABLE MIRETIASettings (ID INT IDENTITY(1,1) PRIMARY KEY, MIRETIAClientKeys_ID INT, PermissionGroup INT, MailDomain NVARCHAR(100),
    Description NVARCHAR(200), MaxLicensePlates INT);
CREATE TABLE MIRETIA_Users (ID INT IDENTITY(1,1) PRIMARY KEY, SLI_ID INT, RegNo NVARCHAR(20), MIRETIASettings_ID INT, UserIDFromMIRETIA INT,
    WhenCreated DATETIME, WhenUpdated DATETIME, NeedToBeUpdated BIT);
CREATE TABLE MIRETIA_Log (ID INT IDENTITY(1,1) PRIMARY KEY, UserIDFromMIRETIA INT, SLI_ID INT, RegNo NVARCHAR(20), PermissionGroup INT,
    MIRETIASettings_ID INT, MIRETIAClientKeys_ID INT, WhenCreated DATETIME, WhenUpdated DATETIME, WhenDeleted DATETIME, ELDANORProgram INT);

CREATE TABLE ParkZoneClientKeys (ID INT IDENTITY(1,1) PRIMARY KEY, ClientKey NVARCHAR(500));
CREATE TABLE ParkZoneSettings (ID INT IDENTITY(1,1) PRIMARY KEY, ParkZoneClientKeys_ID INT, PermissionGroup NVARCHAR(50),
    Description NVARCHAR(200), MaxLicensePlates INT);
CREATE TABLE ParkZone_Users (ID INT IDENTITY(1,1) PRIMARY KEY, SLI_ID INT, RegNo NVARCHAR(20), ParkZoneSettings_ID INT, UserIDFromParkZone INT,
    WhenCreated DATETIME, WhenUpdated DATETIME, NeedToBeUpdated BIT);
CREATE TABLE ParkZone_Log (ID INT IDENTITY(1,1) PRIMARY KEY, UserIDFromParkZone INT, SLI_ID INT, RegNo NVARCHAR(20), PermissionGroup NVARCHAR(50),
    ParkZoneSettings_ID INT, ParkZoneClientKeys_ID INT, WhenCreated DATETIME, WhenUpdated DATETIME, WhenDeleted DATETIME, ELDANORProgram INT);

CREATE TABLE ParkingAdminServers (ID INT IDENTITY(1,1) PRIMARY KEY, SystemType INT, Url NVARCHAR(500), UserName NVARCHAR(100), Password NVARCHAR(500));
CREATE TABLE ParkingPlaces (ID INT IDENTITY(1,1) PRIMARY KEY, ParkingAdminServers_ID INT, Description NVARCHAR(200), MaxLicensePlates INT,
    ExternalParkingPlaceID NVARCHAR(100));
CREATE TABLE ParkingSettings (ID INT IDENTITY(1,1) PRIMARY KEY, Template NVARCHAR(50));
CREATE TABLE ParkingSettings_Xref_ParkingPlaces (ParkingSettings_ID INT, ParkingPlaces_ID INT);
CREATE TABLE Parking_Users (ID INT IDENTITY(1,1) PRIMARY KEY, SLI_ID INT, RegNo NVARCHAR(20), ParkingPlaces_ID INT,
    UserIDFromParkingSystem NVARCHAR(100), WhenCreated DATETIME, WhenUpdated DATETIME);
CREATE TABLE Parking_Log (ID INT IDENTITY(1,1) PRIMARY KEY, SLI_ID INT, RegNo NVARCHAR(20), ParkingPlaces_ID INT,
    UserIDFromParkingSystem NVARCHAR(100), WhenCreated DATETIME, WhenUpdated DATETIME, WhenDeleted DATETIME, ELDANORProgram INT);

-- The follow-up of the students' absence: each message sent (SMS, e-mail or CSV file), when, from and to whom, and by whom
CREATE TABLE Absence_FollowUpLog (ID INT IDENTITY(1,1) PRIMARY KEY, SLI_ID INT, Message NVARCHAR(MAX), Subject NVARCHAR(500), IsEmail BIT,
    IsCSV BIT, SentDate DATETIME, MessageFrom NVARCHAR(200), MessageTo NVARCHAR(200), Sender_SLI_ID INT);
