-- Tables of the UMS database that the site's start and log-in use, on top of 007_C/sql/schema.sql
-- (which holds Students and LicenseKeys).
CREATE TABLE UMSWebGeneralSettings (ID INT PRIMARY KEY, HostHeaderName NVARCHAR(500), LanguageID INT, DefaultDomain NVARCHAR(100),
    SchoolName NVARCHAR(200), DisplayName NVARCHAR(200), USMHomePageTitleDK NVARCHAR(200), USMHomePageTitleUS NVARCHAR(200),
    HeadLineDK NVARCHAR(200), HeadLineUS NVARCHAR(200), Address NVARCHAR(200), SupportMail NVARCHAR(200), PhoneNumber NVARCHAR(50),
    LogoFileName NVARCHAR(200), ShowLogoOnLogin BIT, Auth_Forms BIT, Auth_WIA BIT, ShowRememberMe BIT, UseLoginFrom INT,
    LicenseKeys_ID INT);

CREATE TABLE Translations (ID INT IDENTITY(1,1) PRIMARY KEY, TextKey NVARCHAR(200), LanguageID INT, Text NVARCHAR(MAX));

CREATE TABLE ErrorMessages (ID INT PRIMARY KEY, MessageDK NVARCHAR(MAX), MessageUS NVARCHAR(MAX));

ALTER TABLE Students ADD UserType NVARCHAR(50);
ALTER TABLE Students ADD InitialPassword NVARCHAR(100);
ALTER TABLE Students ADD LanguageID INT;

CREATE TABLE Languages (LCID INT PRIMARY KEY, Description NVARCHAR(100), Culture NVARCHAR(20), AllowedOnWeb BIT);
CREATE TABLE UMSWebGeneralSettings_Xref_Languages (ID INT IDENTITY(1,1) PRIMARY KEY, UMSWebGeneralSettings_ID INT, Languages_LCID INT);

-- Shared search (issue 6): activity rows of Students, guest and multiple users, sick-employee departments, timetable activities
ALTER TABLE Students ADD Aktivitet NVARCHAR(100);
ALTER TABLE Students ADD Kort_betegnelse NVARCHAR(200);
ALTER TABLE Students ADD CPR NVARCHAR(20);
ALTER TABLE Students ADD MobilePhone NVARCHAR(50);
CREATE TABLE IF NOT EXISTS GuestUsers (UserName NVARCHAR(100), FirstName NVARCHAR(100), LastName NVARCHAR(100), UserDomain NVARCHAR(100),
    MailAddress NVARCHAR(200), CompanyName NVARCHAR(200), Remarks NVARCHAR(500), StartDato DATETIME, EndDato DATETIME, ConfigurationTable_ID INT);
CREATE TABLE IF NOT EXISTS MultipleUsers (UserName NVARCHAR(100), UserDomain NVARCHAR(100), GroupName NVARCHAR(100), StartDato DATETIME, EndDato DATETIME,
    ConfigurationTable_ID INT);
CREATE TABLE IF NOT EXISTS Sick_Employee_Departments (DepartmentID NVARCHAR(50), Description NVARCHAR(200), ShowOnWeb BIT, Manager NVARCHAR(100));
CREATE TABLE IF NOT EXISTS ActivitiesWebMergeLists (ID INT IDENTITY(1,1) PRIMARY KEY, Description NVARCHAR(200), EntryType INT,
    PrintPreview VARBINARY);
CREATE TABLE IF NOT EXISTS SkemaBrikker_Activities (SkemaBrikkerAdminServers_ID INT, SkemaBegivenhed_ID NVARCHAR(100), Activity NVARCHAR(100),
    ActivityShortDescription NVARCHAR(200));
-- SMS: the modem/gateway settings, the SMS log, incoming SMS, templates, users' numbers and subscriptions, app push hubs
CREATE TABLE IF NOT EXISTS SMSSettings (ID INT IDENTITY(1,1) PRIMARY KEY, ModemType INT, ModemURL NVARCHAR(500), LocalCountryCode NVARCHAR(10),
    BlackListet NVARCHAR(MAX), AllowUCS2 BIT, SendTimeOut INT);
CREATE TABLE IF NOT EXISTS SMSLog (ID INT IDENTITY(1,1) PRIMARY KEY, SMS_ID NVARCHAR(100), SendToPhone NVARCHAR(50), SendToUserName NVARCHAR(100),
    SendToDomain NVARCHAR(100), SendFromUserName NVARCHAR(100), SendFromDomain NVARCHAR(200), Message NVARCHAR(MAX), ModemType INT,
    WhenSubmitted DATETIME, WhenSent DATETIME, SendStartTime DATETIME, SendEndTime DATETIME, AllowAnswerBack BIT, Confidential BIT,
    EntryType INT, UMSWebGeneralSettings_ID INT, Status INT, WhenSentFromGateway DATETIME);
CREATE TABLE IF NOT EXISTS SMSReceiveLog (ID INT IDENTITY(1,1) PRIMARY KEY, ReceivedFrom NVARCHAR(50), UserName NVARCHAR(100), Domain NVARCHAR(100),
    Message NVARCHAR(MAX), ReceivedFromGateway DATETIME, WhenWritten2DB DATETIME, OrgMessage NVARCHAR(MAX));
CREATE TABLE IF NOT EXISTS SMSTemplates (ID INT IDENTITY(1,1) PRIMARY KEY, Description NVARCHAR(200), TemplateText NVARCHAR(MAX), ADGroup NVARCHAR(200),
    EntryType INT, LanguageID INT, EntryID INT, DaysBeforeStart INT, confidential BIT);
CREATE TABLE IF NOT EXISTS ActivitiesSMSPhoneNumbers (UserName NVARCHAR(100), PhoneNumber NVARCHAR(50), Email NVARCHAR(200), NeverReceiveSMS BIT DEFAULT 0,
    Language INT DEFAULT 0, SubNews BIT DEFAULT 0, SubTimeTable BIT DEFAULT 0, SubTimeTableChanges BIT DEFAULT 0, SubGrades BIT DEFAULT 0,
    SubTimeTableHoursbefore INT DEFAULT 1, SMSSendCopyChecked BIT DEFAULT 0, SMSAllowReplyChecked BIT DEFAULT 0);
CREATE TABLE IF NOT EXISTS AppPushSettings (CustomerID INT, HubName NVARCHAR(200), HubConnectionString NVARCHAR(MAX));
ALTER TABLE Students ADD NeverReceiveSMS BIT;
ALTER TABLE Students ADD PrimaryTemplate NVARCHAR(50);
ALTER TABLE Students ADD PrimaryTemplateNumber INT;
ALTER TABLE Students ADD Guardian1MobilePhoneNumber NVARCHAR(50);
ALTER TABLE Students ADD Guardian2MobilePhoneNumber NVARCHAR(50);
ALTER TABLE News ADD SendDateTime DATETIME;
ALTER TABLE News ADD Message NVARCHAR(4000);
ALTER TABLE News ADD IsSent BIT DEFAULT 0;
ALTER TABLE News ADD CreatedByUserName NVARCHAR(100);
ALTER TABLE News ADD CreatedByDomain NVARCHAR(100);
ALTER TABLE News ADD EditedByUserName NVARCHAR(100);
ALTER TABLE News ADD EditedByDomain NVARCHAR(100);
CREATE TABLE IF NOT EXISTS SubscriptionSettings (ID INT IDENTITY(1,1) PRIMARY KEY, SMSSendStartTime DATETIME, SMSSendEndTime DATETIME);
-- Absence registration, administration and statistics: the lessons' activity and course, the exclusion rules
-- and the lessons they take out (SP_Absence_ActivateExcludeRules).
ALTER TABLE Absence_TimeTableNewEntries ADD Activity NVARCHAR(100);
ALTER TABLE Absence_TimeTableNewEntries ADD Course NVARCHAR(100);
ALTER TABLE Absence_TimeTableNewEntries ADD DescriptionShort NVARCHAR(100);
ALTER TABLE Absence_TimeTableNewEntries ADD Description NVARCHAR(200);
ALTER TABLE Absence_TimeTableNewEntries ADD RealStartDateTime DATETIME;
ALTER TABLE Absence_Stat_TimeTableNewEntries ADD Course NVARCHAR(100);
ALTER TABLE Absence_Stat_TimeTableNewEntries ADD RealStartDateTime DATETIME;
ALTER TABLE Absence_TimeTable_Students ADD Activity NVARCHAR(100);
ALTER TABLE Absence_Stat_TimeTable_Students ADD Activity NVARCHAR(100);
ALTER TABLE Absence_AdminAbsentNotices ADD AbsenceStatus INT;
ALTER TABLE Absence_AdminAbsentNotices ADD OverwriteManual BIT;
ALTER TABLE Absence_AdminAbsentNotices ADD OverwriteAutomatic BIT;
ALTER TABLE Absence_AdminAbsentNotices ADD LastUpdated DATETIME;

CREATE TABLE Absence_ExcludeRules (ID INT IDENTITY(1,1) PRIMARY KEY, StartDate DATETIME, EndDate DATETIME,
    ObjectName NVARCHAR(200), ObjectType INT, ObjectDisplayName NVARCHAR(200), ExcludeFromAbsence BIT, DeleteOldRegistrations BIT,
    DefaultStatus INT, Owner NVARCHAR(100), OwnerDomain NVARCHAR(100), LastEditor NVARCHAR(100), LastEditorDomain NVARCHAR(100),
    whencreated DATETIME DEFAULT CURRENT_TIMESTAMP, LastEdit DATETIME DEFAULT CURRENT_TIMESTAMP, LastChecked DATETIME);
CREATE TABLE Absence_ExcludedTimeTableBlocks (SkemaBegivenhed_ID NVARCHAR(100), SkemaBrikkerAdminServers_ID INT,
    Absence_ExcludeRules_ID INT);
CREATE TABLE Absence_ExcludedTimeTableStudents (SkemaBegivenhed_ID NVARCHAR(100), SkemaBrikkerAdminServers_ID INT,
    SLI_ID INT, Absence_ExcludeRules_ID INT);

CREATE TABLE Absence_Reports_WarningsLog (ID INT IDENTITY(1,1) PRIMARY KEY, SLI_ID INT, SentDate DATETIMEOFFSET, EntryID INT);

-- Stored procedures: the T-SQL body of each, run by the SQL Server stand-in for a StoredProcedure command.
CREATE TABLE StoredProcedures (Name NVARCHAR(128) PRIMARY KEY, Body NVARCHAR(MAX));

-- SP_Absence_ActivateExcludeRules @Rule_ID, @Excluded, @DeleteRule: takes the lessons of the rule's object in the rule's
-- period out of registration and statistics (@Excluded = 1) or puts them back (@Excluded = 0); @DeleteRule = 1 also
-- deletes the rule. Object types: 0 a class (activity), 1 a person (user name), 2 a course.
INSERT INTO StoredProcedures (Name, Body) VALUES ('SP_Absence_ActivateExcludeRules', '
Declare @ObjectType Int = (Select ObjectType From Absence_ExcludeRules Where ID = @Rule_ID)
Declare @ObjectName NVarChar(200) = (Select ObjectName From Absence_ExcludeRules Where ID = @Rule_ID)
Declare @StartDate DateTime = (Select StartDate From Absence_ExcludeRules Where ID = @Rule_ID)
Declare @EndDate DateTime = (Select EndDate From Absence_ExcludeRules Where ID = @Rule_ID)

Delete From Absence_ExcludedTimeTableBlocks Where Absence_ExcludeRules_ID = @Rule_ID
Delete From Absence_ExcludedTimeTableStudents Where Absence_ExcludeRules_ID = @Rule_ID

IF @Excluded = 1 And @ObjectType = 0
    Insert Into Absence_ExcludedTimeTableBlocks (SkemaBegivenhed_ID, SkemaBrikkerAdminServers_ID, Absence_ExcludeRules_ID)
    Select Distinct SkemaBegivenhed_ID, SkemaBrikkerAdminServers_ID, @Rule_ID From Absence_Stat_TimeTableNewEntries
    Where Activity = @ObjectName And RealStartDate >= @StartDate And RealStartDate < DateAdd(day, 1, @EndDate)

IF @Excluded = 1 And @ObjectType = 2
    Insert Into Absence_ExcludedTimeTableBlocks (SkemaBegivenhed_ID, SkemaBrikkerAdminServers_ID, Absence_ExcludeRules_ID)
    Select Distinct SkemaBegivenhed_ID, SkemaBrikkerAdminServers_ID, @Rule_ID From Absence_Stat_TimeTableNewEntries
    Where Course = @ObjectName And RealStartDate >= @StartDate And RealStartDate < DateAdd(day, 1, @EndDate)

IF @Excluded = 1 And @ObjectType = 1
    Insert Into Absence_ExcludedTimeTableStudents (SkemaBegivenhed_ID, SkemaBrikkerAdminServers_ID, SLI_ID, Absence_ExcludeRules_ID)
    Select Distinct Absence_Stat_TimeTable_Students.SkemaBegivenhed_ID, Absence_Stat_TimeTable_Students.SkemaBrikkerAdminServers_ID, Absence_Stat_TimeTable_Students.SLI_ID, @Rule_ID
    From Absence_Stat_TimeTable_Students
    Join Absence_Stat_TimeTableNewEntries On Absence_Stat_TimeTableNewEntries.SkemaBegivenhed_ID = Absence_Stat_TimeTable_Students.SkemaBegivenhed_ID
        And Absence_Stat_TimeTableNewEntries.SkemaBrikkerAdminServers_ID = Absence_Stat_TimeTable_Students.SkemaBrikkerAdminServers_ID
    Join Students On Students.SLI_ID = Absence_Stat_TimeTable_Students.SLI_ID
    Where Students.Studienr = @ObjectName And Absence_Stat_TimeTableNewEntries.RealStartDate >= @StartDate
        And Absence_Stat_TimeTableNewEntries.RealStartDate < DateAdd(day, 1, @EndDate)

Update Absence_ExcludeRules Set LastChecked = GetDate() Where ID = @Rule_ID

IF @DeleteRule = 1
    Delete From Absence_ExcludeRules Where ID = @Rule_ID
');

-- Passwords and user accounts (issue 9)
CREATE TABLE IF NOT EXISTS DomainAccounts (ID INT IDENTITY(1,1) PRIMARY KEY, Domain NVARCHAR(100), Username NVARCHAR(100), Password NVARCHAR(200));
CREATE TABLE IF NOT EXISTS Office365Settings (ID INT IDENTITY(1,1) PRIMARY KEY, TenantId NVARCHAR(100), ClientId NVARCHAR(100), ClientSecret NVARCHAR(200));
ALTER TABLE Students ADD ObjectID NVARCHAR(100);
ALTER TABLE Students ADD Office365Settings_ID INT;
CREATE TABLE IF NOT EXISTS ITRulesHistory (ID INT IDENTITY(1,1) PRIMARY KEY, ITRule_ID INT, UserName NVARCHAR(100), Domain NVARCHAR(100),
    LogonTimesBeforeShowingRule INT, WebPageLastShown DATETIME, AcceptedRules BIT);
CREATE TABLE IF NOT EXISTS Powersave_Settings (ID INT IDENTITY(1,1) PRIMARY KEY, description NVARCHAR(200), average_watt DECIMAL(18,2), kwh_cost DECIMAL(18,2),
    co2_kwh DECIMAL(18,2));
CREATE TABLE IF NOT EXISTS Powersave_Savings (ID INT IDENTITY(1,1) PRIMARY KEY, Powersave_Settings_ID INT, datetime DATETIME, saved_seconds BIGINT);
ALTER TABLE SLI ADD Primary_Template_Employees NVARCHAR(50);
ALTER TABLE SLI ADD Primary_Template_Students NVARCHAR(50);
CREATE TABLE IF NOT EXISTS DashboardApiKeys (ID INT IDENTITY(1,1) PRIMARY KEY, Description NVARCHAR(200), ApiKey NVARCHAR(100), ExpirationDate DATETIME,
    CreatedBy NVARCHAR(100));
CREATE TABLE IF NOT EXISTS UMSWebGlobalSettings (UseAuthForWebTimeTable BIT);

-- Exams, timetable, grades and the user's own pages (issue 11): the timetable's lessons with their students, teachers, rooms,
-- the site's homework and comments per lesson, the web timetable's settings
CREATE TABLE IF NOT EXISTS SkemaBrikkerNewEntries (SkemaBrikkerAdminServers_ID INT, SkemaBegivenhed_ID NVARCHAR(100), Subject NVARCHAR(200),
    Teacher NVARCHAR(100), Activity NVARCHAR(100), ActivityDescription NVARCHAR(200), LessonNumber NVARCHAR(20), Dato NVARCHAR(10),
    RealStartDate DATETIME, RealEndDate DATETIME, RealStartDateTime DATETIME, RealEndDateTime DATETIME, Location NVARCHAR(200), AllDayEvent BIT, RoomID NVARCHAR(50));
CREATE TABLE IF NOT EXISTS SkemaBrikker_Students (SkemaBrikkerAdminServers_ID INT, SkemaBegivenhed_ID NVARCHAR(100), CPR NVARCHAR(20));
CREATE TABLE IF NOT EXISTS SkemaBrikker_Teachers (SkemaBrikkerAdminServers_ID INT, SkemaBegivenhed_ID NVARCHAR(100), CPR NVARCHAR(20));
CREATE TABLE IF NOT EXISTS SkemaBrikker_Rooms (SkemaBrikkerAdminServers_ID INT, SkemaBegivenhed_ID NVARCHAR(100), RoomNumber NVARCHAR(50), RoomName NVARCHAR(200));
CREATE TABLE IF NOT EXISTS TimeTableBlocks_AddonInfo (SkemaBrikkerAdminServers_ID INT, SkemaBegivenhed_ID NVARCHAR(100), HomeWork NVARCHAR(MAX), Comments NVARCHAR(MAX));
CREATE TABLE IF NOT EXISTS WebSchemaSettings (StartWorkHour NVARCHAR(5), EndWorkHour NVARCHAR(5), SaturdayOffHour BIT, SundayOffHour BIT,
    StartupView NVARCHAR(20), ScrollToOnHour BIT, ShowTimeOnBlocks BIT);
CREATE TABLE IF NOT EXISTS Exams_Monitored (ID INT IDENTITY(1,1) PRIMARY KEY, Exam_ID NVARCHAR(100), ExamsAdminServers_ID INT, EventName NVARCHAR(200),
    ExamDate DATETIME, StartTime NVARCHAR(5), EndTime NVARCHAR(5), ExtendEndTime INT);
CREATE TABLE IF NOT EXISTS Exams_Monitored_ManualParticipants (ID INT IDENTITY(1,1) PRIMARY KEY, Exams_Monitored_ID INT, UserName NVARCHAR(100));
CREATE TABLE IF NOT EXISTS Exams_Monitored_ManualActivities (ID INT IDENTITY(1,1) PRIMARY KEY, Exams_Monitored_ID INT, Activity NVARCHAR(100));
CREATE TABLE IF NOT EXISTS Exams_ManualActivities_ExcludedParticipants (ID INT IDENTITY(1,1) PRIMARY KEY, Exams_Monitored_ManualActivities_ID INT, UserName NVARCHAR(100));
CREATE TABLE IF NOT EXISTS Exams_Participants (Exam_ID NVARCHAR(100), ExamsAdminServers_ID INT, SSN NVARCHAR(20));
CREATE TABLE IF NOT EXISTS MailAccounts (ID INT IDENTITY(1,1) PRIMARY KEY, MailServer NVARCHAR(200), MailServerUserName NVARCHAR(200),
    MailServerPassword NVARCHAR(200), MailAccountFrom NVARCHAR(200));
CREATE TABLE IF NOT EXISTS Table_DatabaseInformation (GlobalMailAddress INT);

-- MVC areas: the absence warning log, Digital Post log, STIL roles and web rights (issue 13)
ALTER TABLE Students ADD Skolekode NVARCHAR(100);
ALTER TABLE Students ADD DepartmentCode NVARCHAR(100);
ALTER TABLE Students ADD Department NVARCHAR(200);
ALTER TABLE Students ADD AktivitetsID NVARCHAR(100);
ALTER TABLE Students ADD ActivityDisplayName NVARCHAR(200);
CREATE TABLE IF NOT EXISTS DigitalPostLog (ID INT IDENTITY(1,1) PRIMARY KEY, SLI_ID INT, SenderSLI_ID INT, Confidential BIT, Status INT,
    StatusMessage NVARCHAR(MAX), SendToMail NVARCHAR(200), WhenSubmitted DATETIMEOFFSET, WhenSent DATETIMEOFFSET, SendStartTime DATETIMEOFFSET,
    UUID UNIQUEIDENTIFIER, Label NVARCHAR(500), Message NVARCHAR(MAX), DigitalPostStatusMessage NVARCHAR(MAX), SenderSystem INT);
CREATE TABLE IF NOT EXISTS UNICAccountSettings (ID INT IDENTITY(1,1) PRIMARY KEY, InstitutionNumber NVARCHAR(50));
CREATE TABLE IF NOT EXISTS STILInstitutionRoles (UNICAccountSettings_ID INT, SLI_ID INT, Role INT, UserType INT, ExcludeFromInstitution BIT);
CREATE TABLE IF NOT EXISTS UMSWebRightsAccessGroups (ID INT IDENTITY(1,1) PRIMARY KEY, Name NVARCHAR(200), Description NVARCHAR(500));
CREATE TABLE IF NOT EXISTS UMSWebRightsUsers (ID INT IDENTITY(1,1) PRIMARY KEY, UMSWebRightsAccessGroups_ID INT, SLI_ID INT, UserName NVARCHAR(100), Domain NVARCHAR(100));
CREATE TABLE IF NOT EXISTS UMSWebRightsActivities (ID INT IDENTITY(1,1) PRIMARY KEY, UMSWebRightsAccessGroups_ID INT, Activity_ID NVARCHAR(100));
CREATE TABLE IF NOT EXISTS UMSWebRightsAccessGroups_ConfigurationTable (ID INT IDENTITY(1,1) PRIMARY KEY, UMSWebRightsAccessGroups_ID INT, ConfigurationTable_ID INT);
CREATE TABLE IF NOT EXISTS UMSWebRightsCustomGroups (ID INT IDENTITY(1,1) PRIMARY KEY, Name NVARCHAR(200), Description NVARCHAR(500));
CREATE TABLE IF NOT EXISTS UMSWebRightsCustomGroups_AccessGroups (ID INT IDENTITY(1,1) PRIMARY KEY, UMSWebRightsAccessGroups_ID INT, UMSWebRightsCustomGroups_ID INT);
CREATE TABLE IF NOT EXISTS UMSWebRightsCustomGroups_Users (ID INT IDENTITY(1,1) PRIMARY KEY, UMSWebRightsCustomGroups_ID INT, SLI_ID INT, UserName NVARCHAR(100), Domain NVARCHAR(100));
CREATE TABLE IF NOT EXISTS UMSWebRightsCustomGroups_Activities (ID INT IDENTITY(1,1) PRIMARY KEY, UMSWebRightsCustomGroups_ID INT, Activity_ID NVARCHAR(100));
CREATE TABLE IF NOT EXISTS UMSWebRightsCustomGroups_ConfigurationTable (ID INT IDENTITY(1,1) PRIMARY KEY, UMSWebRightsCustomGroups_ID INT, ConfigurationTable_ID INT);

-- The mobile app's API (issue 13): its menus and each user's order, the database version, the app's pictures and colours,
-- the school information pages, the students' grades, the reasons of calling in sick
CREATE TABLE IF NOT EXISTS AppMenus (ID INT IDENTITY(1,1) PRIMARY KEY, Name NVARCHAR(100), SortOrder INT, LicenseType INT);
CREATE TABLE IF NOT EXISTS AppMenuOrder (UserName NVARCHAR(100), AppMenus_ID INT, SortOrder INT);
CREATE TABLE IF NOT EXISTS DatabaseVersion (ID INT IDENTITY(1,1) PRIMARY KEY, Version NVARCHAR(50));
CREATE TABLE IF NOT EXISTS AppImages (Resource INT, Image VARBINARY(8000), LastChanged DATETIME);
ALTER TABLE UMSWebGeneralSettings ADD AppColorPrimary NVARCHAR(20);
ALTER TABLE UMSWebGeneralSettings ADD AppColorSecondary NVARCHAR(20);
CREATE TABLE IF NOT EXISTS AppSchoolInformation (ID INT IDENTITY(1,1) PRIMARY KEY, Title NVARCHAR(200), Text NVARCHAR(MAX), PictureFileName NVARCHAR(200), SortOrder INT);
CREATE TABLE IF NOT EXISTS Grades (UserName NVARCHAR(100), DueDate DATETIME, ExamType NVARCHAR(100), Description NVARCHAR(200), EvaluationForm NVARCHAR(100),
    Grade NVARCHAR(20), Comment NVARCHAR(500), ECTS NVARCHAR(20));
CREATE TABLE IF NOT EXISTS Absence_CallInSickReasons (Reason NVARCHAR(200), LanguageID INT, SortOrder INT);
-- Apple School Manager (issue 13): the activities each teacher exports; the directory groups of the templates
CREATE TABLE IF NOT EXISTS AppleSchoolActivities (ID INT IDENTITY(1,1) PRIMARY KEY, UserName NVARCHAR(100), Activity NVARCHAR(100));
ALTER TABLE ConfigurationTable ADD ActivitiesADGroupName NVARCHAR(200);
ALTER TABLE ConfigurationTable ADD TypeOfStudent NVARCHAR(50);
ALTER TABLE ConfigurationTable ADD GUADGroup NVARCHAR(200);
ALTER TABLE ConfigurationTable ADD MUADGroup NVARCHAR(200);
