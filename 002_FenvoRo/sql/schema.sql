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

-- Shared search: activity rows of Students, guest and multiple users, sick-employee departments, timetable activities
ALTER TABLE Students ADD Aktivitet NVARCHAR(100);
ALTER TABLE Students ADD Kort_betegnelse NVARCHAR(200);
ALTER TABLE Students ADD CPR NVARCHAR(20);
CREATE TABLE IF NOT EXISTS GuestUsers (UserName NVARCHAR(100), FirstName NVARCHAR(100), LastName NVARCHAR(100), UserDomain NVARCHAR(100),
    MailAddress NVARCHAR(200), CompanyName NVARCHAR(200), Remarks NVARCHAR(500), StartDato DATETIME, EndDato DATETIME, ConfigurationTable_ID INT);
CREATE TABLE IF NOT EXISTS MultipleUsers (UserName NVARCHAR(100), UserDomain NVARCHAR(100), GroupName NVARCHAR(100), StartDato DATETIME, EndDato DATETIME,
    ConfigurationTable_ID INT);
CREATE TABLE IF NOT EXISTS Sick_Employee_Departments (DepartmentID NVARCHAR(50), Description NVARCHAR(200), ShowOnWeb BIT, Manager NVARCHAR(100));
CREATE TABLE IF NOT EXISTS ActivitiesWebMergeLists (ID INT IDENTITY(1,1) PRIMARY KEY, Description NVARCHAR(200), EntryType INT,
    PrintPreview VARBINARY);
CREATE TABLE IF NOT EXISTS SkemaBrikker_Activities (SkemaBrikkerAdminServers_ID INT, SkemaBegivenhed_ID NVARCHAR(100), Activity NVARCHAR(100),
    ActivityShortDescription NVARCHAR(200));
CREATE TABLE IF NOT EXISTS Table_Aktivitet (Aktivitet NVARCHAR(100), Kort_betegnelse NVARCHAR(200));
ALTER TABLE Students ADD RecordType NVARCHAR(50);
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
    SubTimeTableHoursbefore INT DEFAULT 1, SMSSendCopyChecked BIT DEFAULT 0, SMSAllowReplyChecked BIT DEFAULT 0, AbsenceShowPicts BIT DEFAULT 0);
CREATE TABLE IF NOT EXISTS AppPushSettings (CustomerID INT, HubName NVARCHAR(200), HubConnectionString NVARCHAR(MAX));
-- SMS alerts: the location of a template's users and their app's push settings
ALTER TABLE ConfigurationTable ADD Location_ID INT;
ALTER TABLE ConfigurationTable ADD AppPushNotificationSettings_ID INT;
ALTER TABLE Students ADD NeverReceiveSMS BIT DEFAULT 0;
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
ALTER TABLE Absence_AdminAbsentNotices ADD LastUpdated DATETIMEOFFSET;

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

-- Passwords and user accounts
CREATE TABLE IF NOT EXISTS DomainAccounts (ID INT IDENTITY(1,1) PRIMARY KEY, Domain NVARCHAR(100), Username NVARCHAR(100), Password NVARCHAR(200));
CREATE TABLE IF NOT EXISTS Office365Settings (ID INT IDENTITY(1,1) PRIMARY KEY, TenantId NVARCHAR(100), ClientId NVARCHAR(100), ClientSecret NVARCHAR(200),
    Office365TenantSettings_ID INT);
CREATE TABLE IF NOT EXISTS Office365TenantSettings (ID INT IDENTITY(1,1) PRIMARY KEY);
ALTER TABLE ConfigurationTable ADD LiveAtEdu_ID INT;
-- each template's password settings: whether its users must change the password at their first log-on
CREATE TABLE IF NOT EXISTS PasswordSettings (ID INT IDENTITY(1,1) PRIMARY KEY, PasswordChangeAtFirstLogon BIT);
ALTER TABLE ConfigurationTable ADD PasswordSettings_ID INT;
ALTER TABLE Students ADD ObjectID NVARCHAR(100);
ALTER TABLE Students ADD Office365Settings_ID INT;
CREATE TABLE IF NOT EXISTS ITRulesHistory (ID INT IDENTITY(1,1) PRIMARY KEY, ITRule_ID INT, UserName NVARCHAR(100), Domain NVARCHAR(100),
    LogonTimesBeforeShowingRule INT, WebPageLastShown DATETIME, AcceptedRules BIT);
-- IT rules: each template's rule (its letter, the directory group of those who accept it, the sanction after too many log-ons)
CREATE TABLE IF NOT EXISTS ITRulesSettings (ID INT IDENTITY(1,1) PRIMARY KEY, ActivitiesWebMergeListsID INT, ADGroupName NVARCHAR(200),
    Sanction INT, LogonBeforeShowingRule INT, LogonAfterShowingRule INT, AcceptButtonText NVARCHAR(1000), DeclineButtonText NVARCHAR(1000));
ALTER TABLE ConfigurationTable ADD ITRules_ID INT;
ALTER TABLE ConfigurationTable ADD ADStringAddUser NVARCHAR(500);
ALTER TABLE ConfigurationTable ADD SecurityGroupOUAddUser NVARCHAR(200);
ALTER TABLE ActivitiesWebMergeLists ADD HTMLCode NVARCHAR(4000);
ALTER TABLE ActivitiesWebMergeLists ADD HTMLCodeDK NVARCHAR(4000);
-- who reset whose password (the search's change other password)
CREATE TABLE IF NOT EXISTS ResetPasswordLog (ID INT IDENTITY(1,1) PRIMARY KEY, ByUserName NVARCHAR(100), UserName NVARCHAR(100), TimeStamp DATETIME);
-- guest users: their templates' rules (user names, longest period, CSV import, printed letter, welcome SMS), their passwords, the log
ALTER TABLE ConfigurationTable ADD GUUsernamePrefix NVARCHAR(50);
ALTER TABLE ConfigurationTable ADD GUStartingNumber INT;
ALTER TABLE ConfigurationTable ADD GUMaxDays INT;
ALTER TABLE ConfigurationTable ADD GUUseCSV BIT;
ALTER TABLE ConfigurationTable ADD GUActivitiesWebMergeListsID INT;
ALTER TABLE ConfigurationTable ADD SMSWelcome_ID INT;
ALTER TABLE GuestUsers ADD InitialPassword NVARCHAR(100);
CREATE TABLE IF NOT EXISTS GuestUsersLog (ID INT IDENTITY(1,1) PRIMARY KEY, PerformedBy NVARCHAR(100), Action NVARCHAR(20), WhenPerformed DATETIME,
    UserName NVARCHAR(100), FirstName NVARCHAR(100), LastName NVARCHAR(100), PhoneNumber NVARCHAR(50), CompanyName NVARCHAR(200), Remarks NVARCHAR(500),
    MailAddress NVARCHAR(200), StartDato DATETIME, EndDato DATETIME, Template NVARCHAR(50));
-- multiple (mass) users: their templates' rules (user and group names, longest period), their passwords, the log
ALTER TABLE ConfigurationTable ADD MUUsernamePrefix NVARCHAR(50);
ALTER TABLE ConfigurationTable ADD MUGroupNamePrefix NVARCHAR(50);
ALTER TABLE ConfigurationTable ADD MUStartingNumber INT;
ALTER TABLE ConfigurationTable ADD MUMaxDays INT;
ALTER TABLE MultipleUsers ADD InitialPassword NVARCHAR(100);
CREATE TABLE IF NOT EXISTS MultipleUsersLog (ID INT IDENTITY(1,1) PRIMARY KEY, PerformedBy NVARCHAR(100), Action NVARCHAR(20), WhenPerformed DATETIME,
    UserName NVARCHAR(100), StartDato DATETIME, EndDato DATETIME, GroupName NVARCHAR(100), Template NVARCHAR(50));
-- group folders: each template's group-folder settings (service account, units, shares, prefixes), the group folders asked for
ALTER TABLE ConfigurationTable ADD GroupfolderADUsername NVARCHAR(100);
ALTER TABLE ConfigurationTable ADD GroupfolderADPassword NVARCHAR(200);
ALTER TABLE ConfigurationTable ADD GroupfolderADPermanentGroup NVARCHAR(200);
ALTER TABLE ConfigurationTable ADD GroupFolderADOUTemporary NVARCHAR(200);
ALTER TABLE ConfigurationTable ADD GroupFolderADOUPermanent NVARCHAR(200);
ALTER TABLE ConfigurationTable ADD GroupfolderUseAdministratorFunction BIT;
ALTER TABLE ConfigurationTable ADD GroupfolderADAdministratorGroup NVARCHAR(200);
ALTER TABLE ConfigurationTable ADD GroupFolderDisplayNameTemporary NVARCHAR(200);
ALTER TABLE ConfigurationTable ADD GroupFolderDisplayNamePermanent NVARCHAR(200);
ALTER TABLE ConfigurationTable ADD GroupFolderPrefixTemporary NVARCHAR(50);
ALTER TABLE ConfigurationTable ADD GroupFolderPrefixPermanent NVARCHAR(50);
ALTER TABLE ConfigurationTable ADD GroupFolderShareTemporary NVARCHAR(500);
ALTER TABLE ConfigurationTable ADD GroupFolderSharePermanent NVARCHAR(500);
ALTER TABLE ConfigurationTable ADD AutoCreateFoldersTemporary BIT;
ALTER TABLE ConfigurationTable ADD AutoCreateFoldersPermanent BIT;
CREATE TABLE IF NOT EXISTS GroupFolder (ID INT IDENTITY(1,1) PRIMARY KEY, GroupFolderName NVARCHAR(200), UserNames NVARCHAR(4000), Action NVARCHAR(20),
    Allow2BeAutoCreated BIT, Template NVARCHAR(50), GroupFolderType NVARCHAR(20));
CREATE TABLE IF NOT EXISTS Powersave_Settings (ID INT IDENTITY(1,1) PRIMARY KEY, description NVARCHAR(200), average_watt DECIMAL(18,2), kwh_cost DECIMAL(18,2),
    co2_kwh DECIMAL(18,2));
CREATE TABLE IF NOT EXISTS Powersave_Savings (ID INT IDENTITY(1,1) PRIMARY KEY, Powersave_Settings_ID INT, datetime DATETIME, saved_seconds BIGINT);
ALTER TABLE SLI ADD Primary_Template_Employees NVARCHAR(50);
ALTER TABLE SLI ADD Primary_Template_Students NVARCHAR(50);
CREATE TABLE IF NOT EXISTS DashboardApiKeys (ID INT IDENTITY(1,1) PRIMARY KEY, Description NVARCHAR(200), ApiKey NVARCHAR(100), ExpirationDate DATETIME,
    CreatedBy NVARCHAR(100));
CREATE TABLE IF NOT EXISTS UMSWebGlobalSettings (UseAuthForWebTimeTable BIT);
-- the user program's log of directory objects made and deleted (support center's user activity)
CREATE TABLE IF NOT EXISTS AddUserLog (ID INT IDENTITY(1,1) PRIMARY KEY, ObjectName NVARCHAR(200), Domain NVARCHAR(100), TimeStamp DATETIME,
    Created BIT, Deleted BIT, ObjectType INT);
-- internet blocks: the users blocked from when to when, put in their template's block group (WWWBlock)
ALTER TABLE ConfigurationTable ADD FQDNAddUser NVARCHAR(100);
ALTER TABLE ConfigurationTable ADD InternetBlockSettings_ID INT;
CREATE TABLE IF NOT EXISTS InternetBlockSettings (ID INT IDENTITY(1,1) PRIMARY KEY, PutInADGroup NVARCHAR(100));
CREATE TABLE IF NOT EXISTS InternetBlock (ID INT IDENTITY(1,1) PRIMARY KEY, UserName NVARCHAR(100), BlockFrom DATETIME, BlockTo DATETIME,
    ByUserName NVARCHAR(100), PutInADGroup NVARCHAR(100), RemovedFromADGroup BIT, Old BIT, Activity NVARCHAR(100), SkemaBegivenhed_ID NVARCHAR(100), SkemaBrikkerAdminServers_ID INT);
-- the service accounts by the number the kiosk and GetDomainAccount read them by
ALTER TABLE DomainAccounts ADD DomainAccounts_ID INT;
-- the mail account (MailAccounts) a domain's users send through
ALTER TABLE DomainAccounts ADD MailAccounts_ID INT;
-- the given names the password kiosk reads with a user found by his civil registration number
ALTER TABLE Students ADD FORNAVNE NVARCHAR(100);
-- users enabled and disabled, by whom and why (LibrarySite/DisableEnable)
CREATE TABLE IF NOT EXISTS DisableEnableLog (ID INT IDENTITY(1,1) PRIMARY KEY, ByUserName NVARCHAR(100), UserName NVARCHAR(100), Action NVARCHAR(20),
    Reason NVARCHAR(MAX), TimeStamp DATETIME);

-- Exams, timetable, grades and the user's own pages: the timetable's lessons with their students, teachers, rooms,
-- the site's homework and comments per lesson, the web timetable's settings
CREATE TABLE IF NOT EXISTS SkemaBrikkerNewEntries (SkemaBrikkerAdminServers_ID INT, SkemaBegivenhed_ID NVARCHAR(100), Subject NVARCHAR(200),
    Teacher NVARCHAR(100), Activity NVARCHAR(100), ActivityDescription NVARCHAR(200), LessonNumber NVARCHAR(20), Dato NVARCHAR(10),
    RealStartDate DATETIME, RealEndDate DATETIME, RealStartDateTime DATETIME, RealEndDateTime DATETIME, Location NVARCHAR(200), AllDayEvent BIT, RoomID NVARCHAR(50),
    StartTime NVARCHAR(10), EndTime NVARCHAR(10), CPR NVARCHAR(20), Initialer NVARCHAR(20), Fornavne NVARCHAR(100), Efternavn NVARCHAR(100), SKFA_ID NVARCHAR(100));
CREATE TABLE IF NOT EXISTS SkemaBrikker_Students (SkemaBrikkerAdminServers_ID INT, SkemaBegivenhed_ID NVARCHAR(100), CPR NVARCHAR(20));
CREATE TABLE IF NOT EXISTS SkemaBrikker_Teachers (SkemaBrikkerAdminServers_ID INT, SkemaBegivenhed_ID NVARCHAR(100), CPR NVARCHAR(20));
CREATE TABLE IF NOT EXISTS SkemaBrikker_Rooms (SkemaBrikkerAdminServers_ID INT, SkemaBegivenhed_ID NVARCHAR(100), RoomNumber NVARCHAR(50), RoomName NVARCHAR(200));
CREATE TABLE IF NOT EXISTS TimeTableBlocks_AddonInfo (SkemaBrikkerAdminServers_ID INT, SkemaBegivenhed_ID NVARCHAR(100), HomeWork NVARCHAR(MAX), Comments NVARCHAR(MAX));
CREATE TABLE IF NOT EXISTS WebSchemaSettings (StartWorkHour NVARCHAR(5), EndWorkHour NVARCHAR(5), SaturdayOffHour BIT, SundayOffHour BIT,
    StartupView NVARCHAR(20), ScrollToOnHour BIT, ShowTimeOnBlocks BIT);
CREATE TABLE IF NOT EXISTS Exams_Monitored (ID INT IDENTITY(1,1) PRIMARY KEY, Exam_ID NVARCHAR(100), ExamsAdminServers_ID INT, EventName NVARCHAR(200),
    ExamDate DATETIME, StartTime TIME, EndTime TIME, ExtendEndTime INT DEFAULT 0);
CREATE TABLE IF NOT EXISTS Exams_Monitored_ManualParticipants (ID INT IDENTITY(1,1) PRIMARY KEY, Exams_Monitored_ID INT, UserName NVARCHAR(100));
CREATE TABLE IF NOT EXISTS Exams_Monitored_ManualActivities (ID INT IDENTITY(1,1) PRIMARY KEY, Exams_Monitored_ID INT, Activity NVARCHAR(100));
CREATE TABLE IF NOT EXISTS Exams_ManualActivities_ExcludedParticipants (ID INT IDENTITY(1,1) PRIMARY KEY, Exams_Monitored_ManualActivities_ID INT, UserName NVARCHAR(100));
CREATE TABLE IF NOT EXISTS Exams_Participants (Exam_ID NVARCHAR(100), ExamsAdminServers_ID INT, SSN NVARCHAR(20));
CREATE TABLE IF NOT EXISTS MailAccounts (ID INT IDENTITY(1,1) PRIMARY KEY, MailServer NVARCHAR(200), MailServerUserName NVARCHAR(200),
    MailServerPassword NVARCHAR(200), MailAccountFrom NVARCHAR(200));
CREATE TABLE IF NOT EXISTS Table_DatabaseInformation (GlobalMailAddress INT);

-- Consent module: the questions of each template (ConfigurationTable.Number), their texts per language
-- (heading, text, option), the options, the students' answers and the module's settings per language.
CREATE TABLE IF NOT EXISTS ConsentTemplateQuestions (ID INT IDENTITY(1,1) PRIMARY KEY, ConfigurationTable_Number INT, MasterQuestionId INT,
    IsSingleAnswer BIT DEFAULT 0, IsTrueFalse BIT DEFAULT 0, IsMandatory BIT DEFAULT 0, IsDeleted BIT DEFAULT 0,
    CreatedBy NVARCHAR(100), Created DATETIME, ModifiedBy NVARCHAR(100), Modified DATETIME);
CREATE TABLE IF NOT EXISTS ConsentFieldsEnum (ID INT PRIMARY KEY, Description NVARCHAR(100));
INSERT INTO ConsentFieldsEnum (ID, Description) VALUES (1, 'ConsentTemplateQuestionsHeading'), (2, 'ConsentTemplateQuestionsText'), (3, 'ConsentTemplateQuestionsOptions');
CREATE TABLE IF NOT EXISTS ConsentLanguageText (ID INT IDENTITY(1,1) PRIMARY KEY, ConsentFieldsEnum_ID INT, ConsentTemplateQuestions_ID INT,
    ConsentQuestionOptions_ID INT, FieldValue NVARCHAR(MAX), LCID INT, CreatedBy NVARCHAR(100), Created DATETIME, ModifiedBy NVARCHAR(100), Modified DATETIME);
CREATE TABLE IF NOT EXISTS ConsentQuestionOptions (ID INT IDENTITY(1,1) PRIMARY KEY, ConsentTemplateQuestions_ID INT, IsDeleted BIT DEFAULT 0,
    CreatedBy NVARCHAR(100), Created DATETIME);
CREATE TABLE IF NOT EXISTS ConsentStudentAnswers (ID INT IDENTITY(1,1) PRIMARY KEY, UserName NVARCHAR(100), ConsentTemplateQuestions_ID INT,
    ConsentQuestionOptions_ID INT, TrueFalseAnswer BIT, IsDeleted BIT DEFAULT 0, Created DATETIME);
CREATE TABLE IF NOT EXISTS ConsentSettings (LCID INT PRIMARY KEY, InfoText NVARCHAR(MAX), AlertForNoConsent NVARCHAR(MAX), EmailSubject NVARCHAR(500),
    EmailBodyPre NVARCHAR(MAX), EmailBodyPost NVARCHAR(MAX));
-- Single sign-on: the SSO set-ups (SSOSettings), their identity providers (SSOSetting, enabled and forced per
-- set-up in SSOSettings_SSOSetting), the kinds of provider (SSOType), the set-up each web site uses; the OAuth users.
CREATE TABLE IF NOT EXISTS SSOSettings (ID INT IDENTITY(1,1) PRIMARY KEY, Description NVARCHAR(200));
CREATE TABLE IF NOT EXISTS SSOSetting (ID INT IDENTITY(1,1) PRIMARY KEY, Description NVARCHAR(200), Name NVARCHAR(500),
    SignAuthnRequest BIT, WantSAMLResponseSigned BIT, WantAssertionSigned BIT, WantAssertionEncrypted BIT,
    SingleSignOnServiceUrl NVARCHAR(500), SingleLogoutServiceUrl NVARCHAR(500), PartnerCertificateFile NVARCHAR(500), SSOType_ID INT,
    LocalCertificateFile NVARCHAR(500), LocalCertificatePassword NVARCHAR(500), SignLogoutRequest BIT, SingleLogoutServiceBinding NVARCHAR(200),
    SignLogoutResponse BIT, WantLogoutRequestSigned BIT, WantLogoutResponseSigned BIT);
CREATE TABLE IF NOT EXISTS SSOSettings_SSOSetting (SSOSettings_ID INT, SSOSetting_ID INT, Enable BIT, Force BIT);
CREATE TABLE IF NOT EXISTS SSOType (ID INT PRIMARY KEY, Description NVARCHAR(100));
ALTER TABLE UMSWebGeneralSettings ADD SSOSettings_ID INT;
CREATE TABLE IF NOT EXISTS LiveAtEdu_Users (UserName NVARCHAR(100), UPN NVARCHAR(200), ObjectID NVARCHAR(100));
CREATE TABLE IF NOT EXISTS GoogleApps_Learners (ID INT IDENTITY(1,1) PRIMARY KEY, UserName NVARCHAR(100), MailAlias NVARCHAR(200));
CREATE TABLE IF NOT EXISTS GoogleApps_Teachers (ID INT IDENTITY(1,1) PRIMARY KEY, UserName NVARCHAR(100), MailAlias NVARCHAR(200));
CREATE TABLE IF NOT EXISTS itslearning_Learners (UserName NVARCHAR(100), itslearningUserName NVARCHAR(100));
CREATE TABLE IF NOT EXISTS itslearning_Teachers (UserName NVARCHAR(100), itslearningUserName NVARCHAR(100));
-- Exams: what the exam overview and the exam pop-up keep of a monitored exam (its room, type, settings), the
-- site's exam settings, editor groups and the files copied to participants.
ALTER TABLE Exams_Monitored ADD RoomDescription NVARCHAR(200);
ALTER TABLE Exams_Monitored ADD EvaluationFormShortDescription NVARCHAR(200);
CREATE TABLE IF NOT EXISTS Exams_Monitored_Settings (ID INT IDENTITY(1,1) PRIMARY KEY, Exams_Monitored_ID INT, ActivitiesWebMergeListsID INT,
    Exams_InternetAccessGroups_ID INT, Exams_HomeDrives_ID INT, Exams_SharedFolders_ID INT, Exams_Printers_Settings_ID INT, ExamEditor_Groups_ID INT);
CREATE TABLE IF NOT EXISTS Exams_Settings (MinutesBeforeStart INT, MailGroup NVARCHAR(200));
CREATE TABLE IF NOT EXISTS ExamEditor_Groups (ID INT IDENTITY(1,1) PRIMARY KEY, Description NVARCHAR(200), GroupName NVARCHAR(200));
CREATE TABLE IF NOT EXISTS ExamsAdminServers (ExamsAdminServers_ID INT);
CREATE TABLE IF NOT EXISTS Exams_Monitored_CopiedParticipant_Files (Exams_Monitored_ID INT, UserName NVARCHAR(100), DeleteFiles BIT, UpdateFiles BIT);
-- the exam service (FenvoRo/Exams.asmx): an exam's printers, shared folder and the participants' drive of its editor group
CREATE TABLE IF NOT EXISTS Exams_Printers_Settings (ID INT IDENTITY(1,1) PRIMARY KEY, RemoveNetworkPrinters BIT, Description NVARCHAR(200), AccessADGroup NVARCHAR(200));
CREATE TABLE IF NOT EXISTS Exams_Printers (ID INT IDENTITY(1,1) PRIMARY KEY, Exams_Printers_Settings_ID INT, PrinterSharePath NVARCHAR(500), SetAsDefault BIT);
CREATE TABLE IF NOT EXISTS Exams_SharedFolders (ID INT IDENTITY(1,1) PRIMARY KEY, DriveLetter NVARCHAR(5), UNC NVARCHAR(500), Description NVARCHAR(200), AccessADGroup NVARCHAR(200));
-- the exam pop-up's internet blocks and participants' drives, each offered to the members of its access group; the directory groups
-- an exam's internet block puts its participants in until its end
CREATE TABLE IF NOT EXISTS Exams_InternetAccessGroups (ID INT IDENTITY(1,1) PRIMARY KEY, Description NVARCHAR(200), AccessADGroup NVARCHAR(200));
CREATE TABLE IF NOT EXISTS Exams_HomeDrives (ID INT IDENTITY(1,1) PRIMARY KEY, Description NVARCHAR(200), AccessADGroup NVARCHAR(200));
CREATE TABLE IF NOT EXISTS Exams_ADGroupsBlock (ID INT IDENTITY(1,1) PRIMARY KEY, Exams_Monitored_ID INT, InADGroup BIT, BlockTo DATETIME);
ALTER TABLE ExamEditor_Groups ADD UMSWebGeneralSettings_ID INT;
-- the exam overview's removal ("Yes") marks an exam's settings, which its list then leaves out; copying an exam copies them
ALTER TABLE Exams_Monitored_Settings ADD MarkedForDeletion BIT DEFAULT 0;
ALTER TABLE Exams_Monitored_Settings ADD RemovePermissions BIT;
ALTER TABLE UMSWebGeneralSettings ADD ExamDriveLetter NVARCHAR(5);
ALTER TABLE UMSWebGeneralSettings ADD ExamUNC NVARCHAR(500);
-- the selfie approval page (FenvoRo/SelfieImageApproval.aspx): each app selfie approved or rejected, by whom and with what message
CREATE TABLE IF NOT EXISTS AppSelfieImages (ID INT IDENTITY(1,1) PRIMARY KEY, Username NVARCHAR(100), Message NVARCHAR(1000), ApprovedBy NVARCHAR(100),
    Approved BIT DEFAULT 0, ApprovedTime DATETIME, domain NVARCHAR(100));
-- the MitID log-in (ELDANOR_web/Scrive.aspx): the MitID user linked to a person (SLI), and the person's parent log-in
CREATE TABLE IF NOT EXISTS SLI_MitID (SLI_ID INT, MitID UNIQUEIDENTIFIER);
ALTER TABLE SLI ADD SLI_ID_Parent NVARCHAR(100);
-- the Scrive settings a web site uses (UMSWebGeneralSettings.ScriveSettings_ID): the access token of the Scrive eID hub
CREATE TABLE IF NOT EXISTS ScriveSettings (ID INT IDENTITY(1,1) PRIMARY KEY, AccessToken NVARCHAR(1000));
ALTER TABLE UMSWebGeneralSettings ADD ScriveSettings_ID INT;
-- Lending: the items lent to each user (ELDANOR.Common.LendingType: the school's own or the library system's).
CREATE TABLE IF NOT EXISTS LendingItems (ID INT IDENTITY(1,1) PRIMARY KEY, UserName NVARCHAR(100), Title NVARCHAR(200), LendingType INT,
    LendingDate DATETIME, ReturnDate DATETIME, Recalled BIT);
-- Grades: the students' grades as the administrative system gives them.
CREATE TABLE IF NOT EXISTS Grades (UserName NVARCHAR(100), DueDate DATETIME, EducationDescription NVARCHAR(200), CourseDescription NVARCHAR(200),
    CourseLevel NVARCHAR(20), GradeValue NVARCHAR(20), EvaluationFormDescription NVARCHAR(200), EvaluationFormShortDescription NVARCHAR(50),
    Comment NVARCHAR(MAX), ECTS NVARCHAR(20));
-- Absence e-mail reports: the reports, their content elements and the order of the elements in each report;
-- the welcome-portal settings, styles and pages the report editor also reads
CREATE TABLE IF NOT EXISTS Absence_EmailReports (ID INT IDENTITY(1,1) PRIMARY KEY, ReportName NVARCHAR(200) UNIQUE, ReportDescription NVARCHAR(MAX), published BIT);
CREATE TABLE IF NOT EXISTS Absence_EmailReports_ContentElements (ID INT IDENTITY(1,1) PRIMARY KEY, Element_type INT, Element_Name_DK NVARCHAR(200),
    Element_Description_DK NVARCHAR(MAX), Element_Name_UK NVARCHAR(200), Element_Description_UK NVARCHAR(MAX));
CREATE TABLE IF NOT EXISTS Absence_EmailReports_Design (report_id INT, content_id INT, content_order INT);
CREATE TABLE IF NOT EXISTS Absence_EmailReports_Subscriptions (report_id INT, SLI_ID INT);
CREATE TABLE IF NOT EXISTS WelcomeSettings (ID INT IDENTITY(1,1) PRIMARY KEY, Description NVARCHAR(200), HeadlineDK NVARCHAR(200), HeadlineUS NVARCHAR(200), SloganDK NVARCHAR(200),
    SloganUS NVARCHAR(200), WelcomeStyles_ID INT);
CREATE TABLE IF NOT EXISTS WelcomeStyles (ID INT IDENTITY(1,1) PRIMARY KEY, Description NVARCHAR(200), IsSystem BIT, CSS NVARCHAR(MAX), BackGroundImage NVARCHAR(500));
CREATE TABLE IF NOT EXISTS WelcomePages (ID INT IDENTITY(1,1) PRIMARY KEY, Description NVARCHAR(200), HTML_DK NVARCHAR(MAX), HTML_US NVARCHAR(MAX),
    PageType INT, IsSystem BIT, AllowCopy BIT, UMSWebGeneralSettings_ID INT);
-- Absence notes: the notes' kind, day, visibility and lesson as the site writes them; the extended municipality
-- access dates saved with them
ALTER TABLE Absence_Notes ADD notetype INT;
ALTER TABLE Absence_Notes ADD notedate DATETIME;
ALTER TABLE Absence_Notes ADD createtime DATETIME DEFAULT CURRENT_TIMESTAMP;
ALTER TABLE Absence_Notes ADD isDeleted BIT DEFAULT 0;
ALTER TABLE Absence_Notes ADD userGroup NVARCHAR(100);
ALTER TABLE Absence_Notes ADD VisibleForStudent BIT DEFAULT 0;
ALTER TABLE Absence_Notes ADD SkemaBegivenhed_ID NVARCHAR(100);
ALTER TABLE Absence_Notes ADD SkemaBrikkerAdminServers_ID INT;
CREATE TABLE IF NOT EXISTS ExtendedMunicipalityAccess (SLI_ID INT PRIMARY KEY, SearchableCV DATE, SearchableCV_ModifiedBy INT,
    SearchableCV_LastModified DATETIME, IndependentUseOfJobLog DATE, IndependentUseOfJobLog_ModifiedBy INT, IndependentUseOfJobLog_LastModified DATETIME);
-- Merge letters: the letter's text, whether it is offered on the web and to which group; the Digital Post log
ALTER TABLE ActivitiesWebMergeLists ADD HTML NVARCHAR(4000);
ALTER TABLE ActivitiesWebMergeLists ADD ShowOnWeb BIT;
ALTER TABLE ActivitiesWebMergeLists ADD ADGroup NVARCHAR(200);
CREATE TABLE IF NOT EXISTS DigitalPostLog (ID INT IDENTITY(1,1) PRIMARY KEY, SLI_ID INT, SenderSLI_ID INT, Confidential BIT, Status INT, StatusMessage NVARCHAR(MAX),
    SendToMail NVARCHAR(200), WhenSubmitted DATETIMEOFFSET, WhenSent DATETIMEOFFSET, SendStartTime DATETIMEOFFSET, UUID UNIQUEIDENTIFIER, Label NVARCHAR(500),
    Message NVARCHAR(MAX), DigitalPostStatusMessage NVARCHAR(MAX), SenderSystem INT, DigitalPostSettings_ID INT);
-- Absence statistics: whether a student is still active
ALTER TABLE SLI ADD SLI_Student_Active BIT DEFAULT 1;
ALTER TABLE Students ADD ELEV_I_SKOLEFORLOB_SlutDato DATETIME;
-- Absence protocol's class list: the lessons' teachers, the students' CPR and card use, the lesson number, the
-- admin servers' default status, the SMS sick reports, students' reasons and announced future absence as the list reads them
CREATE TABLE IF NOT EXISTS Absence_TimeTable_Teachers (SkemaBegivenhed_ID NVARCHAR(100), SkemaBrikkerAdminServers_ID INT, SLI_ID INT, CPR NVARCHAR(20));
CREATE TABLE IF NOT EXISTS Absence_Stat_TimeTable_Teachers (SkemaBegivenhed_ID NVARCHAR(100), SkemaBrikkerAdminServers_ID INT, SLI_ID INT, CPR NVARCHAR(20));
ALTER TABLE Absence_TimeTable_Students ADD CPR NVARCHAR(20);
ALTER TABLE Absence_TimeTable_Students ADD UseCard BIT DEFAULT 0;
ALTER TABLE Absence_Stat_TimeTable_Students ADD CPR NVARCHAR(20);
ALTER TABLE Absence_Stat_TimeTable_Students ADD UseCard BIT DEFAULT 0;
ALTER TABLE Absence_TimeTableNewEntries ADD LEKTIONSNR NVARCHAR(20);
ALTER TABLE Absence_TimeTableNewEntries ADD NumberOfParticipants INT;
ALTER TABLE Absence_Stat_TimeTableNewEntries ADD LEKTIONSNR NVARCHAR(20);
CREATE TABLE IF NOT EXISTS SkemaBrikkerAdminServers (SkemaBrikkerAdminServers_ID INT PRIMARY KEY, DefaultAbsenceCode INT DEFAULT 0, AppendTeacherNoteToStudentReason BIT DEFAULT 0, AdminServers_ID INT);
CREATE TABLE IF NOT EXISTS AdminServers (ID INT IDENTITY(1,1) PRIMARY KEY, AdminSystems_ID INT);
ALTER TABLE ActivitiesSMSPhoneNumbers ADD PicturePrivacySetting INT;
ALTER TABLE Absence_SMS ADD message NVARCHAR(4000);
ALTER TABLE Absence_SMS ADD receivetimestamp DATETIME;
ALTER TABLE Absence_SMS ADD validtimestamp DATETIME;
ALTER TABLE Absence_AdminAbsentNotices ADD OverwriteStudentReason BIT;
-- the absence administration (AbsenceAdmin area's provider): who made and changed an absent notice and when it went to the
-- administrative system; an absence SMS's keyword and soft deletion; the registrations' export mark; the statistics' blocks
ALTER TABLE Absence_AdminAbsentNotices ADD createdBy NVARCHAR(100);
ALTER TABLE Absence_AdminAbsentNotices ADD WhenCreated DATETIMEOFFSET;
ALTER TABLE Absence_AdminAbsentNotices ADD UpdatedBy NVARCHAR(100);
ALTER TABLE Absence_AdminAbsentNotices ADD WhenWritten2AdminSystem DATETIME;
ALTER TABLE Absence_SMS ADD keyword NVARCHAR(100);
ALTER TABLE Absence_SMS ADD IsDeleted BIT DEFAULT 0;
ALTER TABLE Absence_Stat_Register ADD WhenWritten2AdminSystem DATETIME;
CREATE TABLE IF NOT EXISTS Absence_Stat_TimeTable (SkemaBegivenhed_ID NVARCHAR(100), SkemaBrikkerAdminServers_ID INT, StartDate DATETIME, EndDate DATETIME);
CREATE TABLE IF NOT EXISTS Absence_Students_Reason (ID INT IDENTITY(1,1) PRIMARY KEY, SkemaBegivenhed_ID NVARCHAR(100), SkemaBrikkerAdminServers_ID INT, SLI_ID INT,
    reason NVARCHAR(MAX), WhenCreated DATETIME);
CREATE TABLE IF NOT EXISTS Absence_FutureStudentAbsence (ID INT IDENTITY(1,1) PRIMARY KEY, SLI_ID INT, StartDateTime DATETIME, EndDateTime DATETIME, Reason NVARCHAR(MAX), WhenCalculated DATETIME);
-- the administration's handling of a future absence (the FutureAbsence area): its note, status (0 waiting, 1 being handled, 2 approved, 3 rejected), soft deletion
ALTER TABLE Absence_FutureStudentAbsence ADD AdminNote NVARCHAR(4000);
ALTER TABLE Absence_FutureStudentAbsence ADD AdminStatus INT DEFAULT 0;
ALTER TABLE Absence_FutureStudentAbsence ADD Deleted BIT DEFAULT 0;
ALTER TABLE Absence_TimeTableNewEntries ADD ActivityDescription NVARCHAR(200);
ALTER TABLE Absence_TimeTableNewEntries ADD LessonNumber NVARCHAR(20);
ALTER TABLE Absence_TimeTableNewEntries ADD RealEndDateTime DATETIME;
ALTER TABLE Absence_Stat_TimeTableNewEntries ADD ActivityDescription NVARCHAR(200);
ALTER TABLE Absence_Stat_TimeTableNewEntries ADD LessonNumber NVARCHAR(20);
ALTER TABLE Absence_Stat_TimeTableNewEntries ADD RealEndDateTime DATETIME;
CREATE TABLE IF NOT EXISTS TimeTable_PausesPrStudentPrBlock (SkemaBrikkerAdminServers_ID INT, SkemaBegivenhed_ID NVARCHAR(100), SLI_ID INT, StartTime DATETIME, EndTime DATETIME);
-- Integration web services for other systems: Reindex, Safeticket, NorvoRix, DataExport, Bibliomatik
CREATE TABLE IF NOT EXISTS WebLogins (ID INT IDENTITY(1,1) PRIMARY KEY, UserName NVARCHAR(100), Password NVARCHAR(100), ModuleType INT, Description NVARCHAR(200));
CREATE TABLE IF NOT EXISTS Reindex (ID INT IDENTITY(1,1) PRIMARY KEY, CustomerID INT, EmailType NVARCHAR(10), TAG NVARCHAR(100), ReindexMailAlias NVARCHAR(100), ReindexMailDomain NVARCHAR(100));
CREATE TABLE IF NOT EXISTS Safeticket (ID INT IDENTITY(1,1) PRIMARY KEY, EmailType INT, SafeticketMailAlias NVARCHAR(100), SafeticketMailDomain NVARCHAR(100));
CREATE TABLE IF NOT EXISTS BibliomatikSettings (ID INT IDENTITY(1,1) PRIMARY KEY, TAG NVARCHAR(100), EmailType NVARCHAR(10), MailAlias NVARCHAR(100), MailDomain NVARCHAR(100));
CREATE TABLE IF NOT EXISTS SLS_Users (SLS_ID INT, Username NVARCHAR(100));
ALTER TABLE ConfigurationTable ADD Reindex_ID INT;
ALTER TABLE ConfigurationTable ADD ActivitySettings_ID INT;
ALTER TABLE ConfigurationTable ADD Safeticket_ID INT;
ALTER TABLE ConfigurationTable ADD SLSSettings_ID INT;
ALTER TABLE ConfigurationTable ADD BibliomatikSettings_ID INT;
-- the Boss, edCom and Intranote (DocuNote) services and their test bench: the departments of edCom and DocuNote, set up per template
CREATE TABLE IF NOT EXISTS edComSettings (ID INT IDENTITY(1,1) PRIMARY KEY, Description NVARCHAR(200), DepartmentCode NVARCHAR(100));
CREATE TABLE IF NOT EXISTS DocuNoteSettings (ID INT IDENTITY(1,1) PRIMARY KEY, Description NVARCHAR(200), DepartmentCode NVARCHAR(100));
ALTER TABLE ConfigurationTable ADD edComSettings_ID INT;
ALTER TABLE ConfigurationTable ADD DocuNoteSettings_ID INT;
ALTER TABLE ConfigurationTable ADD UNICAccountSettings_ID INT;
ALTER TABLE Students ADD Efternavn NVARCHAR(100);
ALTER TABLE Students ADD PreferedName NVARCHAR(200);
ALTER TABLE Students ADD Sted NVARCHAR(100);
ALTER TABLE Students ADD City NVARCHAR(100);
ALTER TABLE Students ADD PrivateMobilePhone NVARCHAR(50);
ALTER TABLE Students ADD WorkPhoneNumber NVARCHAR(50);
ALTER TABLE Students ADD WorkMail NVARCHAR(200);
ALTER TABLE Students ADD HomeGroupName NVARCHAR(100);
ALTER TABLE Students ADD ActivityDisplayName NVARCHAR(200);
ALTER TABLE Students ADD ActivityDescription NVARCHAR(500);
ALTER TABLE Students ADD AfdelingsNavn NVARCHAR(200);
ALTER TABLE Students ADD Aktiviteter_StartDato NVARCHAR(20);
ALTER TABLE Students ADD Aktiviteter_SlutDato NVARCHAR(20);
ALTER TABLE Students ADD StartDato NVARCHAR(20);
ALTER TABLE Students ADD AdminSystem NVARCHAR(100);
ALTER TABLE Students ADD IDFromAdministrativeSystem NVARCHAR(100);
ALTER TABLE Students ADD AlternativID NVARCHAR(100);
ALTER TABLE Students ADD UNILogin NVARCHAR(100);
ALTER TABLE Students ADD Age INT;
ALTER TABLE Students ADD Employee_Type NVARCHAR(100);
ALTER TABLE Students ADD Skolekode NVARCHAR(50);
ALTER TABLE Students ADD ActiveDirectoryManagerSamAccountName NVARCHAR(100);
ALTER TABLE Students ADD ActiveDirectoryEmployeeNumber NVARCHAR(100);
ALTER TABLE Students ADD ActiveDirectoryEmployeeType NVARCHAR(100);
ALTER TABLE Students ADD ResponsebilityAccount NVARCHAR(100);
ALTER TABLE Students ADD PurposeAccount NVARCHAR(100);
ALTER TABLE Students ADD ProjectAccount NVARCHAR(100);
ALTER TABLE Students ADD Employee_Description NVARCHAR(500);
ALTER TABLE Students ADD AccountingStartDate DATETIME;
ALTER TABLE Students ADD AccountingEndDate DATETIME;
ALTER TABLE Students ADD ActivityDepartmentName NVARCHAR(200);
ALTER TABLE Students ADD ActivityDepartmentNumber NVARCHAR(100);
ALTER TABLE Students ADD EmployeeDepartmentStreet NVARCHAR(200);
ALTER TABLE Students ADD EmployeeDepartmentPostalCode NVARCHAR(20);
ALTER TABLE Students ADD EmployeeDepartmentCity NVARCHAR(100);
ALTER TABLE Students ADD PrimaryEmployment NVARCHAR(10);
ALTER TABLE Students ADD PicturePrivacySetting INT DEFAULT 0;
-- an activity's course as the data export lists it (UsersOnActivities)
ALTER TABLE Students ADD Course_ID NVARCHAR(100);
ALTER TABLE Students ADD Skolefag_Kort_Betegnelse NVARCHAR(200);
-- The Office 365, Google and PaperCut pages
CREATE TABLE IF NOT EXISTS Office365OneNoteClassNotebooks (ID INT IDENTITY(1,1) PRIMARY KEY, Title NVARCHAR(200), oneNoteWebUrl NVARCHAR(500), IsCreated BIT, NotActive DATETIME);
CREATE TABLE IF NOT EXISTS Office365OneNoteClassNotebook_Learners (ID INT IDENTITY(1,1) PRIMARY KEY, UserName NVARCHAR(100));
CREATE TABLE IF NOT EXISTS Office365OneNoteClassNotebook_Teachers (ID INT IDENTITY(1,1) PRIMARY KEY, UserName NVARCHAR(100));
CREATE TABLE IF NOT EXISTS Office365OneNoteClassNotebookXRef_Learners_OneNoteClassNotebook (Office365OneNoteClassNotebook_ID INT, Office365OneNoteClassNotebook_Learners_ID INT);
CREATE TABLE IF NOT EXISTS Office365OneNoteClassNotebookXRef_Teachers_OneNoteClassNotebook (Office365OneNoteClassNotebook_ID INT, Office365OneNoteClassNotebook_Teachers_ID INT);
CREATE TABLE IF NOT EXISTS Office365SharePointOrganizationSettings (ID INT IDENTITY(1,1) PRIMARY KEY, Description NVARCHAR(200));
CREATE TABLE IF NOT EXISTS Office365SharePointSettings (ID INT IDENTITY(1,1) PRIMARY KEY, Office365SharePointOrganizationSettings_ID INT);
CREATE TABLE IF NOT EXISTS Office365SharePoint_Sites (ID INT IDENTITY(1,1) PRIMARY KEY, Name NVARCHAR(200), Title NVARCHAR(200), Description NVARCHAR(500), URL NVARCHAR(500), IsCreated BIT, NotActive DATETIME, Office365SharePointSettings_ID INT);
CREATE TABLE IF NOT EXISTS Office365SharePoint_Learners (ID INT IDENTITY(1,1) PRIMARY KEY, UserName NVARCHAR(100));
CREATE TABLE IF NOT EXISTS Office365SharePoint_Teachers (ID INT IDENTITY(1,1) PRIMARY KEY, UserName NVARCHAR(100));
CREATE TABLE IF NOT EXISTS Office365SharePointXRef_Learners_Sites (Office365SharePoint_Sites_ID INT, Office365SharePoint_Learners_ID INT);
CREATE TABLE IF NOT EXISTS Office365SharePointXRef_Teachers_Sites (Office365SharePoint_Sites_ID INT, Office365SharePoint_Teachers_ID INT);
CREATE TABLE IF NOT EXISTS GoogleAppsOrganizationSettings (ID INT IDENTITY(1,1) PRIMARY KEY, Domain NVARCHAR(200));
CREATE TABLE IF NOT EXISTS GoogleAppsSettings (ID INT IDENTITY(1,1) PRIMARY KEY, OrganizationSettings_ID INT);
CREATE TABLE IF NOT EXISTS GoogleApps_Drives (ID INT IDENTITY(1,1) PRIMARY KEY, InternalUMSID NVARCHAR(100), Description NVARCHAR(500), GoogleID NVARCHAR(200), IsCreated BIT, NotActive DATETIME, GoogleAppsSettings_ID INT);
CREATE TABLE IF NOT EXISTS GoogleAppsXRef_Learners_Drives (GoogleApps_Drives_ID INT, GoogleApps_Learners_ID INT);
CREATE TABLE IF NOT EXISTS GoogleAppsXRef_Teachers_Drives (GoogleApps_Drives_ID INT, GoogleApps_Teachers_ID INT);
CREATE TABLE IF NOT EXISTS PaperCutSettings (ID INT IDENTITY(1,1) PRIMARY KEY, Description NVARCHAR(200), URL NVARCHAR(200), PortNumber INT, Token NVARCHAR(200));
ALTER TABLE ConfigurationTable ADD PaperCutSettings_ID INT;

-- Welcome portal, operations dashboard, employee sick leave and the admin pages
CREATE TABLE IF NOT EXISTS User_Login_Log (ID INT IDENTITY(1,1) PRIMARY KEY, UserName NVARCHAR(100), TimeStamp DATETIME, Success BIT);
CREATE TABLE IF NOT EXISTS SLI_UsersWihtNoUniLogin (ID INT IDENTITY(1,1) PRIMARY KEY, SSN NVARCHAR(20), BirthDay NVARCHAR(10), WhenAdded DATETIME);
-- the users the template program read before its criteria, which the dashboard names when they miss a UNI-Login and the progress check searches
CREATE TABLE IF NOT EXISTS Students_Before_Criteria (CPR NVARCHAR(20), STUDIENR NVARCHAR(100), Fornavne NVARCHAR(100), Efternavn NVARCHAR(100),
    PostNummer NVARCHAR(20), AfdelingsNavn NVARCHAR(200), SLUTDATO NVARCHAR(20));
CREATE TABLE IF NOT EXISTS JobLogs (ID INT IDENTITY(1,1) PRIMARY KEY, ProgramName NVARCHAR(100), RunDate DATETIME, RunStart DATETIME, RunEnd DATETIME, ElapsedSeconds INT, HasErrors BIT, Log NVARCHAR(MAX));
-- whether the template program maintains the directory for a template
CREATE TABLE IF NOT EXISTS RunTemplatesSettings (ConfigurationTable_ID INT, Enabled BIT);
ALTER TABLE Students ADD ID INT;
CREATE TABLE IF NOT EXISTS Sick_Employee_Systems (ID INT IDENTITY(1,1) PRIMARY KEY, Description NVARCHAR(100));
CREATE TABLE IF NOT EXISTS Sick_Employee_Registrations (ID INT IDENTITY(1,1) PRIMARY KEY, sli_id INT, systems_id INT, startdate DATETIME, enddate DATETIME, ExpectedReturnDate DATETIME,
    message NVARCHAR(MAX), status INT, sickchild BIT, flex BIT, last_modified DATETIME, checktimestamp DATETIME);
CREATE TABLE IF NOT EXISTS Sick_Employee_Notes (ID INT IDENTITY(1,1) PRIMARY KEY, Sick_Employee_RegistrationsID INT, Note NVARCHAR(MAX));
CREATE TABLE IF NOT EXISTS Sick_Employee_Log (ID INT IDENTITY(1,1) PRIMARY KEY, Log_Time DATETIME, SLI_ID INT, SystemID INT, EndDate DATETIME, StartDate DATETIME, Message NVARCHAR(MAX), Status INT, SickChild BIT, EditedBy INT);
CREATE TABLE IF NOT EXISTS AppNews_Recipients (ID INT IDENTITY(1,1) PRIMARY KEY, AppNews_ID INT, Activity NVARCHAR(100));
-- the sick leave module's set-up: its settings (the Students column of the departments, keywords, events, times, the watch
-- of sick periods), events and their settings, mail templates, recipients, SMS keywords and the departments' own choices
CREATE TABLE IF NOT EXISTS Sick_Employee_Settings (ID INT IDENTITY(1,1) PRIMARY KEY, Description NVARCHAR(200), DepartmentColumn NVARCHAR(100), DescriptionColumn NVARCHAR(100),
    URL NVARCHAR(200), AdminSystem NVARCHAR(100), ResetDepartments BIT, KeywordSettingsID INT, Sick_Employee_Settings_EventsSettingsID INT, Sick_Employee_MailTemplatesID INT,
    StartTime TIME, EndTime TIME, WatchInterval INT, WatchRecipientID INT, WatchSickPeriods INT, WatchCountChildSick BIT, WatchMailTemplatesID INT);
CREATE TABLE IF NOT EXISTS Sick_Employee_Events (ID INT IDENTITY(1,1) PRIMARY KEY, Description NVARCHAR(200), Event INT, Days INT, MailTemplateID INT);
CREATE TABLE IF NOT EXISTS Sick_Employee_EventsSettings (ID INT IDENTITY(1,1) PRIMARY KEY, Description NVARCHAR(200), Sick_Employee_MailTemplatesID INT, Sick_Employee_RecipientsID INT);
CREATE TABLE IF NOT EXISTS Sick_Employee_MailTemplates (ID INT IDENTITY(1,1) PRIMARY KEY, Description NVARCHAR(200), MailSubject NVARCHAR(500), MailBody NVARCHAR(MAX));
CREATE TABLE IF NOT EXISTS Sick_Employee_Recepients (ID INT IDENTITY(1,1) PRIMARY KEY, Description NVARCHAR(200), MailAdress NVARCHAR(200));
CREATE TABLE IF NOT EXISTS Sick_Employee_SMSkeywords (ID INT IDENTITY(1,1) PRIMARY KEY, Description NVARCHAR(200), Sick_DK NVARCHAR(50), Sick_UK NVARCHAR(50),
    Child_DK NVARCHAR(50), Child_UK NVARCHAR(50), Healthy_DK NVARCHAR(50), Healthy_UK NVARCHAR(50));
CREATE TABLE IF NOT EXISTS Sick_Employee_Xref_Event_EventsSettings_MailTemplates (ID INT IDENTITY(1,1) PRIMARY KEY, Sick_Employee_EventsSettingsID INT, Sick_Employee_EventID INT,
    Sick_Employee_MailTemplatesID INT);
CREATE TABLE IF NOT EXISTS Sick_Employee_Xref_Recipients_MailTemplates_XrefTable (ID INT IDENTITY(1,1) PRIMARY KEY, Sick_Employee_Xref_Event_EventsSettings_MailTemplatesID INT,
    Sick_Employee_RecipientsID INT);
ALTER TABLE Sick_Employee_Departments ADD ID INT;
ALTER TABLE Sick_Employee_Departments ADD Sick_Employee_Settings_EventsSettingsID INT;
ALTER TABLE Sick_Employee_Departments ADD Sick_Employee_MailTemplatesID INT;
ALTER TABLE Sick_Employee_Departments ADD Sick_Employee_RecipientsID INT;
-- the sick leave statistics: the managers of the departments and the figures per department and day
CREATE TABLE IF NOT EXISTS Sick_Employee_Departments_Managers (ID INT IDENTITY(1,1) PRIMARY KEY, Sick_Employee_Departments_ID INT, UserName NVARCHAR(100), UserDomain NVARCHAR(100));
CREATE TABLE IF NOT EXISTS Sick_Employee_Stat_Calculated (ID INT IDENTITY(1,1) PRIMARY KEY, Date DATETIME, Department_ID INT, NumberOfEmployees INT, Sick_Employees INT, ChildSick_Employees INT);
-- the welcome portal's admin: the German texts, the site a page belongs to, pages kept for copying only, and the pages of each portal in their order
ALTER TABLE WelcomePages ADD HTML_DE NVARCHAR(4000);
ALTER TABLE WelcomePages ADD ELDANORWebGeneralSettings_ID INT;
ALTER TABLE WelcomePages ADD CopyOnly BIT DEFAULT 0;
ALTER TABLE WelcomeSettings ADD HeadLineDE NVARCHAR(200);
ALTER TABLE WelcomeSettings ADD SloganDE NVARCHAR(200);
CREATE TABLE IF NOT EXISTS WelcomeSettingsPages (ID INT IDENTITY(1,1) PRIMARY KEY, WelcomeSettings_ID INT, WelcomePages_ID INT, ShowOnWeb BIT, OrderNumber INT);
-- the attendance export's files: the institute and period exported, where the file was written and its state
CREATE TABLE IF NOT EXISTS ExportedFiles (ID INT IDENTITY(1,1) PRIMARY KEY, EntityName NVARCHAR(200), FilePath NVARCHAR(1000), FromDate DATETIME, ToDate DATETIME, Status INT, CreatedDate DATETIME);
-- the app news the app news editor writes (its recipients above)
CREATE TABLE IF NOT EXISTS AppNews (ID INT IDENTITY(1,1) PRIMARY KEY, Title NVARCHAR(200), PublishStartDate DATETIME, PublishEndDate DATETIME, Description NVARCHAR(MAX),
    CreatedByUserName NVARCHAR(100), CreatedByDomain NVARCHAR(100), EditedByUserName NVARCHAR(100), EditedByDomain NVARCHAR(100), HostHeaderName NVARCHAR(200),
    Published BIT, SendNotification BIT);
-- the link collection: the links with their pictures, the link settings (sets of links) and the template each is given to
CREATE TABLE IF NOT EXISTS Links (ID INT IDENTITY(1,1) PRIMARY KEY, Description NVARCHAR(500), LinkText NVARCHAR(200), URL NVARCHAR(1000), Picture VARBINARY, SSO BIT, Written2WebFolder BIT);
CREATE TABLE IF NOT EXISTS LinksSettings (ID INT IDENTITY(1,1) PRIMARY KEY, Description NVARCHAR(200));
CREATE TABLE IF NOT EXISTS LinksSettings_Links_Xref (ID INT IDENTITY(1,1) PRIMARY KEY, LinksSettings_ID INT, Links_ID INT, SortOrder INT);
ALTER TABLE ConfigurationTable ADD LinksSettings_ID INT;
-- MVC areas: the absence warning log, Digital Post log, STIL roles and web rights
ALTER TABLE Students ADD DepartmentCode NVARCHAR(100);
ALTER TABLE Students ADD Department NVARCHAR(200);
ALTER TABLE Students ADD AktivitetsID NVARCHAR(100);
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

-- The mobile app's API: its menus and each user's order, the database version, the app's pictures and colours,
-- the school information pages, the reasons of calling in sick
CREATE TABLE IF NOT EXISTS AppMenus (ID INT IDENTITY(1,1) PRIMARY KEY, Name NVARCHAR(100), SortOrder INT, LicenseType INT);
CREATE TABLE IF NOT EXISTS AppMenuOrder (UserName NVARCHAR(100), AppMenus_ID INT, SortOrder INT);
CREATE TABLE IF NOT EXISTS DatabaseVersion (ID INT IDENTITY(1,1) PRIMARY KEY, Version NVARCHAR(50));
CREATE TABLE IF NOT EXISTS AppImages (Resource INT, Image VARBINARY(8000), LastChanged DATETIME);
ALTER TABLE UMSWebGeneralSettings ADD AppColorPrimary NVARCHAR(20);
ALTER TABLE UMSWebGeneralSettings ADD AppColorSecondary NVARCHAR(20);
-- The log-in: the site's groups whose members get a role, and the settings the logged-in user is given
ALTER TABLE UMSWebGeneralSettings ADD GlobalAdmin NVARCHAR(200);
ALTER TABLE UMSWebGeneralSettings ADD WelcomeAdmin NVARCHAR(200);
ALTER TABLE UMSWebGeneralSettings ADD SickEmployee_Admin NVARCHAR(200);
ALTER TABLE UMSWebGeneralSettings ADD EmployeeSick_Statistics_Group NVARCHAR(200);
ALTER TABLE UMSWebGeneralSettings ADD LinkCollectionAdmin NVARCHAR(200);
ALTER TABLE UMSWebGeneralSettings ADD SmsCsvAdmin NVARCHAR(200);
ALTER TABLE UMSWebGeneralSettings ADD SMSAccessGroup NVARCHAR(200);
ALTER TABLE UMSWebGeneralSettings ADD SMSLogAccessGroup NVARCHAR(200);
ALTER TABLE UMSWebGeneralSettings ADD AbsenceAdminGroup NVARCHAR(200);
ALTER TABLE UMSWebGeneralSettings ADD AbsenceIgnoreSearchRestrictionsGroup NVARCHAR(200);
ALTER TABLE UMSWebGeneralSettings ADD AbsenceStatHeadmasterGroup NVARCHAR(200);
ALTER TABLE UMSWebGeneralSettings ADD AbsenceStatCounselorGroup NVARCHAR(200);
ALTER TABLE UMSWebGeneralSettings ADD AbsenceStatStandardGroup NVARCHAR(200);
ALTER TABLE UMSWebGeneralSettings ADD AbsenceStatTeacherGroup NVARCHAR(200);
ALTER TABLE UMSWebGeneralSettings ADD AbsenceRegisterGroup NVARCHAR(200);
ALTER TABLE UMSWebGeneralSettings ADD AbsenceAllowFutureRegistrationsGroup NVARCHAR(200);
ALTER TABLE UMSWebGeneralSettings ADD AbsenceAllowExcludeCourseForeverGroup NVARCHAR(200);
ALTER TABLE UMSWebGeneralSettings ADD AppSelfieAccessGroup NVARCHAR(200);
ALTER TABLE UMSWebGeneralSettings ADD PhotoBoothAccessGroup NVARCHAR(200);
ALTER TABLE UMSWebGeneralSettings ADD DigitalPostAccessGroup NVARCHAR(200);
ALTER TABLE UMSWebGeneralSettings ADD ConsentAdmin NVARCHAR(200);
ALTER TABLE UMSWebGeneralSettings ADD ConsentViewAll NVARCHAR(200);
ALTER TABLE UMSWebGeneralSettings ADD AbsenceLessonLength INT DEFAULT 45;
ALTER TABLE UMSWebGeneralSettings ADD AbsenceDefaultCalculationView INT DEFAULT 0;
ALTER TABLE UMSWebGeneralSettings ADD ShowPicturePrivacySetting BIT DEFAULT 0;
ALTER TABLE UMSWebGeneralSettings ADD ShowPrivateMail BIT DEFAULT 1;
ALTER TABLE UMSWebGeneralSettings ADD ShowPrivatePhone BIT DEFAULT 1;
ALTER TABLE UMSWebGeneralSettings ADD ShowPrivateMobilePhone BIT DEFAULT 1;
ALTER TABLE UMSWebGeneralSettings ADD ShowWorkPhone BIT DEFAULT 1;
ALTER TABLE UMSWebGeneralSettings ADD ShowWorkMobilePhone BIT DEFAULT 1;
ALTER TABLE UMSWebGeneralSettings ADD ShowAllowNeverReceiveSMS BIT DEFAULT 1;
-- The rights and settings of the site: per template the groups whose members may reset its users' passwords, disable
-- and enable them and block their internet; the site's groups whose members get the kiosk, power-save, group folders, SMS news and
-- my-info picture; the STIL institutions' administrator groups; the values given to the user; the site's own settings (NULL: the default)
ALTER TABLE ConfigurationTable ADD CSPADGroup NVARCHAR(200);
ALTER TABLE ConfigurationTable ADD DisableEnableADGroup NVARCHAR(200);
ALTER TABLE ConfigurationTable ADD InternetBlockADGroup NVARCHAR(200);
ALTER TABLE UNICAccountSettings ADD STILADGroup NVARCHAR(200);
ALTER TABLE UMSWebGeneralSettings ADD KioskModeGroup NVARCHAR(200);
ALTER TABLE UMSWebGeneralSettings ADD PowersaveGroup NVARCHAR(200);
ALTER TABLE UMSWebGeneralSettings ADD GroupFoldersGroup NVARCHAR(200);
ALTER TABLE UMSWebGeneralSettings ADD Subscription_SendNewsGroup NVARCHAR(200);
ALTER TABLE UMSWebGeneralSettings ADD UserInfoSelfieEnabledGroup NVARCHAR(200);
ALTER TABLE UMSWebGeneralSettings ADD Kiosk_AllowPasswordChangeGroup NVARCHAR(200);
ALTER TABLE UMSWebGeneralSettings ADD CSP_MaxUsers INT;
ALTER TABLE UMSWebGeneralSettings ADD UserinfoMailSetting INT;
ALTER TABLE UMSWebGeneralSettings ADD ExamDomainAccounts_ID INT;
ALTER TABLE UMSWebGeneralSettings ADD AppSelfieDomainAccounts_ID INT;
ALTER TABLE UMSWebGeneralSettings ADD MinimumPasswordLength INT;
ALTER TABLE UMSWebGeneralSettings ADD MaximumPasswordLength INT;
ALTER TABLE UMSWebGeneralSettings ADD RequireAtLeast INT;
ALTER TABLE UMSWebGeneralSettings ADD SMSMinNationalNumberLength INT;
ALTER TABLE UMSWebGeneralSettings ADD SMSMaxNationalNumberLength INT;
ALTER TABLE UMSWebGeneralSettings ADD SMSMinInternationalNumberLength INT;
ALTER TABLE UMSWebGeneralSettings ADD SMSMaxInternationalNumberLength INT;
ALTER TABLE UMSWebGeneralSettings ADD SMSLogViewDaysBack INT;
ALTER TABLE UMSWebGeneralSettings ADD AppDefaultGradeView INT;
ALTER TABLE UMSWebGeneralSettings ADD AppForceLanguage INT;
ALTER TABLE UMSWebGeneralSettings ADD Scrive_Enviroment INT;
ALTER TABLE UMSWebGeneralSettings ADD DigitalPostDownloadOptions INT;
ALTER TABLE UMSWebGeneralSettings ADD CSP_ShowChangePasswordAtNextLogon BIT;
ALTER TABLE UMSWebGeneralSettings ADD CSP_ForceChangePasswordAtNextLogon BIT;
ALTER TABLE UMSWebGeneralSettings ADD KioskSSNClearText BIT;
ALTER TABLE UMSWebGeneralSettings ADD ShowMobilephoneStudent BIT;
ALTER TABLE UMSWebGeneralSettings ADD ShowMobilephoneEmployee BIT;
ALTER TABLE UMSWebGeneralSettings ADD ShowWorkphoneEmployee BIT;
ALTER TABLE UMSWebGeneralSettings ADD ShowWorkmobilephoneEmployee BIT;
ALTER TABLE UMSWebGeneralSettings ADD ShowUniLoginEmployees BIT;
ALTER TABLE UMSWebGeneralSettings ADD ShowUniLoginStudents BIT;
ALTER TABLE UMSWebGeneralSettings ADD ShowEmployeeSSN BIT;
ALTER TABLE UMSWebGeneralSettings ADD ShowCPR BIT;
ALTER TABLE UMSWebGeneralSettings ADD ShowBirthdayEmployees BIT;
ALTER TABLE UMSWebGeneralSettings ADD ShowBirthdayStudents BIT;
ALTER TABLE UMSWebGeneralSettings ADD ShowUPN BIT;
ALTER TABLE UMSWebGeneralSettings ADD ShowStudentPictures BIT;
ALTER TABLE UMSWebGeneralSettings ADD ShowEmployeePictures BIT;
ALTER TABLE UMSWebGeneralSettings ADD Subscription_ShowNews BIT;
ALTER TABLE UMSWebGeneralSettings ADD Subscription_ShowTimeTable BIT;
ALTER TABLE UMSWebGeneralSettings ADD Subscription_ShowTimeTableChanges BIT;
ALTER TABLE UMSWebGeneralSettings ADD Subscription_ShowGrades BIT;
ALTER TABLE UMSWebGeneralSettings ADD AllowEmployeesToChangeAbsenceStatus BIT;
ALTER TABLE UMSWebGeneralSettings ADD AppSelfieAutoApprovePictures BIT;
ALTER TABLE UMSWebGeneralSettings ADD SavePicturesWithSSN BIT;
ALTER TABLE UMSWebGeneralSettings ADD RequireAlpha BIT;
ALTER TABLE UMSWebGeneralSettings ADD RequireNumeric BIT;
ALTER TABLE UMSWebGeneralSettings ADD RequireNonAlphaNumeric BIT;
ALTER TABLE UMSWebGeneralSettings ADD RequireCapitalAndNonCapital BIT;
ALTER TABLE UMSWebGeneralSettings ADD RequireMinimumLength BIT;
ALTER TABLE UMSWebGeneralSettings ADD RequireMaximumLength BIT;
ALTER TABLE UMSWebGeneralSettings ADD DoNotContainFirstName BIT;
ALTER TABLE UMSWebGeneralSettings ADD DoNotContainLastName BIT;
ALTER TABLE UMSWebGeneralSettings ADD DoNotContainUsername BIT;
ALTER TABLE UMSWebGeneralSettings ADD OnlyUKLetters BIT;
ALTER TABLE UMSWebGeneralSettings ADD AlwaysResetPasswordInAD BIT;
ALTER TABLE UMSWebGeneralSettings ADD IgnoreADLockout BIT;
ALTER TABLE UMSWebGeneralSettings ADD SMSAllowInternationalNumber BIT;
ALTER TABLE UMSWebGeneralSettings ADD AllowCustomTextInSMSAlert BIT;
ALTER TABLE UMSWebGeneralSettings ADD SendPushOnSMSAlert BIT;
ALTER TABLE UMSWebGeneralSettings ADD AppleSchoolManager BIT;
ALTER TABLE UMSWebGeneralSettings ADD AbsenceShowWeekends BIT;
ALTER TABLE UMSWebGeneralSettings ADD ExtendedMunicipalityAccess BIT;
ALTER TABLE UMSWebGeneralSettings ADD SLI BIT;
ALTER TABLE UMSWebGeneralSettings ADD STILSettings BIT;
ALTER TABLE UMSWebGeneralSettings ADD SetSSO BIT;
ALTER TABLE UMSWebGeneralSettings ADD UMSWebRightsForceShow BIT;
ALTER TABLE UMSWebGeneralSettings ADD AppSelfieUNC NVARCHAR(500);
ALTER TABLE UMSWebGeneralSettings ADD AppForceLanguageCulture NVARCHAR(500);
ALTER TABLE UMSWebGeneralSettings ADD AppGradeColumns NVARCHAR(500);
ALTER TABLE UMSWebGeneralSettings ADD AppPrivacyPolicyUrl NVARCHAR(500);
ALTER TABLE UMSWebGeneralSettings ADD PasswordPolicyDescriptionDK NVARCHAR(MAX);
ALTER TABLE UMSWebGeneralSettings ADD PasswordPolicyDescriptionUS NVARCHAR(MAX);
ALTER TABLE UMSWebGeneralSettings ADD SMSWelComeMessageDK NVARCHAR(MAX);
ALTER TABLE UMSWebGeneralSettings ADD SMSWelComeMessageUS NVARCHAR(MAX);
-- the name a location of SMS alerts is offered by
ALTER TABLE Location ADD Description NVARCHAR(200);
CREATE TABLE IF NOT EXISTS AppSchoolInformation (ID INT IDENTITY(1,1) PRIMARY KEY, Title NVARCHAR(200), Text NVARCHAR(MAX), PictureFileName NVARCHAR(200), SortOrder INT);
CREATE TABLE IF NOT EXISTS Absence_CallInSickReasons (Reason NVARCHAR(200), LanguageID INT, SortOrder INT);
CREATE TABLE IF NOT EXISTS Services (ID INT IDENTITY(1,1) PRIMARY KEY, Name NVARCHAR(100), RunOnServer NVARCHAR(100));
CREATE TABLE IF NOT EXISTS Failsafe (GetStudentsAllow2Run INT);
CREATE TABLE IF NOT EXISTS Failsafe_Log (ID INT IDENTITY(1,1) PRIMARY KEY, UMSProgram NVARCHAR(100), ErrorText NVARCHAR(MAX), WhenCreated DATETIME);
CREATE TABLE IF NOT EXISTS UniSyncSettings (ID INT IDENTITY(1,1) PRIMARY KEY, UseUniSync BIT);
ALTER TABLE SLI ADD SLI_Employee_Active BIT;
-- Apple School Manager: the activities each teacher exports; the directory groups of the templates
CREATE TABLE IF NOT EXISTS AppleSchoolActivities (ID INT IDENTITY(1,1) PRIMARY KEY, UserName NVARCHAR(100), Activity NVARCHAR(100));
ALTER TABLE ConfigurationTable ADD ActivitiesADGroupName NVARCHAR(200);
ALTER TABLE ConfigurationTable ADD TypeOfStudent NVARCHAR(50);
ALTER TABLE ConfigurationTable ADD GUADGroup NVARCHAR(200);
ALTER TABLE ConfigurationTable ADD MUADGroup NVARCHAR(200);
-- The absence statistics: the students a user watches, and each student's contact teacher (his CPR)
CREATE TABLE IF NOT EXISTS Absence_MonitorStudents (owner_sli INT, monitored_sli INT, Reason NVARCHAR(MAX), TooLate BIT, Lagal BIT, illegal BIT,
    enddate DATETIME, WantEmails BIT, WantSMS BIT, isAbsenceLimit BIT, absenceLimit INT, absenceLimitFrom DATETIME, absenceLimitTo DATETIME);
ALTER TABLE Students ADD ContactTeacherSSN NVARCHAR(20);
-- the statistics' missing registrations read the lesson's times, names and exclusion, and the school's map the students' places
ALTER TABLE Absence_Stat_TimeTableNewEntries ADD StartTime NVARCHAR(10);
ALTER TABLE Absence_Stat_TimeTableNewEntries ADD EndTime NVARCHAR(10);
ALTER TABLE Absence_Stat_TimeTableNewEntries ADD Dato DATETIME;
ALTER TABLE Absence_Stat_TimeTableNewEntries ADD CPR NVARCHAR(20);
ALTER TABLE Absence_Stat_TimeTableNewEntries ADD DescriptionShort NVARCHAR(100);
ALTER TABLE Absence_Stat_TimeTableNewEntries ADD ActivityDisplayName NVARCHAR(200);
ALTER TABLE Absence_Stat_TimeTableNewEntries ADD ActivityShortDescription NVARCHAR(200);
ALTER TABLE Absence_Stat_TimeTableNewEntries ADD Excluded BIT DEFAULT 0;
ALTER TABLE Absence_Stat_TimeTable_Students ADD Excluded BIT DEFAULT 0;
CREATE TABLE IF NOT EXISTS Users_GeoCode (SLI_ID INT, lat DECIMAL(9,6), long DECIMAL(9,6));
-- The app's absence: the absence SMS keywords (kind 0 sick, 1 available; a student's or an employee's) and the
-- municipality's Danish education module test status of a student
CREATE TABLE IF NOT EXISTS AbsenceSMSSettings (ID INT IDENTITY(1,1) PRIMARY KEY, Keyword NVARCHAR(50), AbsenceType INT, Employee BIT DEFAULT 0);
ALTER TABLE ExtendedMunicipalityAccess ADD DanishEducationModuleTestStatus NVARCHAR(100);
-- The welcome portal's wizard: the portals a user has accepted, one id a line
ALTER TABLE ActivitiesSMSPhoneNumbers ADD WelcomeAccepted_IDs NVARCHAR(4000);
-- my info (the user's own info page): the work mobile, the employee's note, the mail forwardings to the private mail and the changes queued for the admin system
ALTER TABLE Students ADD WorkMobilePhone NVARCHAR(50);
ALTER TABLE ActivitiesSMSPhoneNumbers ADD UserInfo_Note1 NVARCHAR(4000);
CREATE TABLE IF NOT EXISTS MailForwardings (ID INT IDENTITY(1,1) PRIMARY KEY, UserName NVARCHAR(100), Domain NVARCHAR(100), Email NVARCHAR(200),
    CreateForwarding BIT, DeleteForwarding BIT);
CREATE TABLE IF NOT EXISTS ExportUserInfoToAdminSystems (UserName NVARCHAR(100), Domain NVARCHAR(100), MobileNumber NVARCHAR(50),
    PrivateMobileNumber NVARCHAR(50), PrivateMail NVARCHAR(200), DateTimeStamp DATETIME);
-- the info card: whether a student lives in the school's community home
ALTER TABLE Students ADD SchoolCommunityHome BIT DEFAULT 0;
-- SP_Absence_UpdateCurrentPresenceCard @SLI_ID: after a card reading (a check-in or check-out of Absence_CardLog, action 1 or 2)
-- the student's presence in the lessons that count card readings (Absence_TimeTable_Students.UseCard) is calculated again, for
-- each day of readings not yet calculated (Absence_CardLog.isCalculated): a lesson is attended when the last check-in before its
-- end is not followed by a check-out before its start, too late (the minutes after its start) when that check-in came after
-- its start, else it has the admin server's default status. Registrations made by hand (autoregister False) are kept.
INSERT INTO StoredProcedures (Name, Body) VALUES ('SP_Absence_UpdateCurrentPresenceCard', '
Declare @Day DateTime = (Select Min(Convert(Date, timestamp)) From Absence_CardLog Where SLI_ID = @SLI_ID And IsNull(isCalculated, 0) = 0)

While @Day Is Not Null
Begin
    If (EXISTS(select name from tempdb.sys.tables where object_id = object_id(''tempdb..#Lessons'')))
        Drop Table #Lessons

    Select Absence_TimeTableNewEntries.SkemaBegivenhed_ID, Absence_TimeTableNewEntries.SkemaBrikkerAdminServers_ID
    , Absence_TimeTableNewEntries.RealStartDateTime, Absence_TimeTableNewEntries.RealEndDateTime
    , (Select Max(timestamp) From Absence_CardLog Where SLI_ID = @SLI_ID And action = 1 And Convert(Date, timestamp) = @Day
        And timestamp < Absence_TimeTableNewEntries.RealEndDateTime) As CheckIn
    , SkemaBrikkerAdminServers.DefaultAbsenceCode As Status, 0 As TooLate
    Into #Lessons
    From Absence_TimeTableNewEntries
    Join Absence_TimeTable_Students On Absence_TimeTable_Students.SkemaBegivenhed_ID = Absence_TimeTableNewEntries.SkemaBegivenhed_ID
        And Absence_TimeTable_Students.SkemaBrikkerAdminServers_ID = Absence_TimeTableNewEntries.SkemaBrikkerAdminServers_ID
    Join SkemaBrikkerAdminServers On SkemaBrikkerAdminServers.SkemaBrikkerAdminServers_ID = Absence_TimeTableNewEntries.SkemaBrikkerAdminServers_ID
    Where Absence_TimeTable_Students.SLI_ID = @SLI_ID And Absence_TimeTable_Students.UseCard = 1
    And Convert(Date, Absence_TimeTableNewEntries.RealStartDateTime) = @Day

    Update #Lessons Set Status = (Case When CheckIn > RealStartDateTime Then 1 Else 0 End)
    , TooLate = (Case When CheckIn > RealStartDateTime Then DateDiff(minute, RealStartDateTime, CheckIn) Else 0 End)
    Where CheckIn Is Not Null
    And Not Exists (Select ID From Absence_CardLog Where SLI_ID = @SLI_ID And action = 2 And timestamp > #Lessons.CheckIn And timestamp <= #Lessons.RealStartDateTime)

    Update Absence_Register Set status = #Lessons.Status, TooLate = #Lessons.TooLate, owner = ''autocheck'', ownerdomain = '''', autoregister = ''True'', export2adminsys = ''True'', timestamp = GetDate()
    From Absence_Register
    Join #Lessons On #Lessons.SkemaBegivenhed_ID = Absence_Register.SkemaBegivenhed_ID And #Lessons.SkemaBrikkerAdminServers_ID = Absence_Register.SkemaBrikkerAdminServers_ID
    Where Absence_Register.SLI_ID = @SLI_ID And (Absence_Register.autoregister Is Null Or Absence_Register.autoregister = 1)

    Insert Into Absence_Register (owner, ownerdomain, SLI_ID, SkemaBegivenhed_ID, SkemaBrikkerAdminServers_ID, status, send_sms, export2adminsys, autoregister, timestamp, TooLate)
    Select ''autocheck'', '''', @SLI_ID, SkemaBegivenhed_ID, SkemaBrikkerAdminServers_ID, Status, 0, 1, 1, GetDate(), TooLate
    From #Lessons
    Where Not Exists (Select ID From Absence_Register Where Absence_Register.SLI_ID = @SLI_ID
        And Absence_Register.SkemaBegivenhed_ID = #Lessons.SkemaBegivenhed_ID And Absence_Register.SkemaBrikkerAdminServers_ID = #Lessons.SkemaBrikkerAdminServers_ID)

    Update Absence_CardLog Set isCalculated = 1 Where SLI_ID = @SLI_ID And Convert(Date, timestamp) = @Day

    Set @Day = (Select Min(Convert(Date, timestamp)) From Absence_CardLog Where SLI_ID = @SLI_ID And IsNull(isCalculated, 0) = 0)
End
');
