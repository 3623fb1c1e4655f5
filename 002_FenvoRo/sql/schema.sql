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

-- Absence registration, administration and statistics: the lessons' activity and course, the exclusion rules
-- and the lessons they take out (SP_Absence_ActivateExcludeRules).
ALTER TABLE Absence_TimeTableNewEntries ADD Activity NVARCHAR(100);
ALTER TABLE Absence_TimeTableNewEntries ADD Course NVARCHAR(100);
ALTER TABLE Absence_TimeTableNewEntries ADD DescriptionShort NVARCHAR(100);
ALTER TABLE Absence_TimeTableNewEntries ADD Description NVARCHAR(200);
ALTER TABLE Absence_TimeTableNewEntries ADD RealStartDateTime DATETIME;
ALTER TABLE Absence_Stat_TimeTableNewEntries ADD Activity NVARCHAR(100);
ALTER TABLE Absence_Stat_TimeTableNewEntries ADD Course NVARCHAR(100);
ALTER TABLE Absence_Stat_TimeTableNewEntries ADD RealStartDateTime DATETIME;
ALTER TABLE Absence_TimeTable_Students ADD Activity NVARCHAR(100);
ALTER TABLE Absence_Stat_TimeTable_Students ADD Activity NVARCHAR(100);
ALTER TABLE Absence_AdminAbsentNotices ADD AbsenceStatus INT;
ALTER TABLE Absence_AdminAbsentNotices ADD OverwriteManual BIT;
ALTER TABLE Absence_AdminAbsentNotices ADD OverwriteAutomatic BIT;
ALTER TABLE Absence_AdminAbsentNotices ADD LastUpdated DATETIME;
ALTER TABLE SLI ADD GivenName NVARCHAR(100);
ALTER TABLE SLI ADD SurName NVARCHAR(100);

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
