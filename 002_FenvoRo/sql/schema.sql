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
CREATE TABLE IF NOT EXISTS SkemaBrikker_Activities (SkemaBrikkerAdminServers_ID INT, SkemaBegivenhed_ID NVARCHAR(100), Activity NVARCHAR(100),
    ActivityShortDescription NVARCHAR(200));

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
ALTER TABLE Students ADD PrimaryTemplate NVARCHAR(50);
CREATE TABLE IF NOT EXISTS Exams_Monitored (ID INT IDENTITY(1,1) PRIMARY KEY, Exam_ID NVARCHAR(100), ExamsAdminServers_ID INT, EventName NVARCHAR(200),
    ExamDate DATETIME, StartTime NVARCHAR(5), EndTime NVARCHAR(5), ExtendEndTime INT);
CREATE TABLE IF NOT EXISTS Exams_Monitored_ManualParticipants (ID INT IDENTITY(1,1) PRIMARY KEY, Exams_Monitored_ID INT, UserName NVARCHAR(100));
CREATE TABLE IF NOT EXISTS Exams_Monitored_ManualActivities (ID INT IDENTITY(1,1) PRIMARY KEY, Exams_Monitored_ID INT, Activity NVARCHAR(100));
CREATE TABLE IF NOT EXISTS Exams_ManualActivities_ExcludedParticipants (ID INT IDENTITY(1,1) PRIMARY KEY, Exams_Monitored_ManualActivities_ID INT, UserName NVARCHAR(100));
CREATE TABLE IF NOT EXISTS Exams_Participants (Exam_ID NVARCHAR(100), ExamsAdminServers_ID INT, SSN NVARCHAR(20));
CREATE TABLE IF NOT EXISTS MailAccounts (ID INT IDENTITY(1,1) PRIMARY KEY, MailServer NVARCHAR(200), MailServerUserName NVARCHAR(200),
    MailServerPassword NVARCHAR(200), MailAccountFrom NVARCHAR(200));
CREATE TABLE IF NOT EXISTS Table_DatabaseInformation (GlobalMailAddress INT);
