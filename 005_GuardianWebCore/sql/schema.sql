-- Tables of the guardian site (part 005_GuardianWebCore), the columns its SQL reads and writes.
-- Run after 007_C/sql/schema.sql (students, SLI, absence tables, licence keys).
-- T-SQL as for SQL Server; the SQL Server stand-in (stubs/Microsoft.Data.SqlClient) runs it on SQLite.

CREATE TABLE PAP_Users (ID INT IDENTITY(1,1) PRIMARY KEY, UserName NVARCHAR(100), Salt VARBINARY(64), [Key] VARBINARY(64),
    Password NVARCHAR(100), MobilePhone NVARCHAR(50), Email NVARCHAR(200), LanguageID INT, GivenName NVARCHAR(100), SurName NVARCHAR(100),
    IsAdmin BIT NOT NULL DEFAULT 0);
CREATE TABLE PAP_GroupingCodes (ID INT IDENTITY(1,1) PRIMARY KEY, Code NVARCHAR(100));
CREATE TABLE PAP_Users_Xref_PAP_GroupingCodes (PAP_Users_ID INT, PAP_GroupingCodes_ID INT, Automatic BIT);
CREATE TABLE PAP_Users_Xref_SLI (PAP_Users_ID INT, SLI_ID INT, PAP_GroupingCodes_ID INT, CategoryCode NVARCHAR(100), Active BIT);
CREATE TABLE PAP_Connections_Log (ID INT IDENTITY(1,1) PRIMARY KEY, PAP_Users_ID INT, SLI_ID INT, StartDate DATETIME, EndDate DATETIME,
    CategoryCode NVARCHAR(100));
CREATE TABLE PAP_Settings (ID INT IDENTITY(1,1) PRIMARY KEY, LanguageID INT, DefaultDomain NVARCHAR(100), HostHeaderName NVARCHAR(200),
    USMHomePageTitleDK NVARCHAR(200), USMHomePageTitleUS NVARCHAR(200), HeadLineDK NVARCHAR(200), HeadLineUS NVARCHAR(200),
    SchoolName NVARCHAR(200), DisplayName NVARCHAR(200), Address NVARCHAR(200), SupportMail NVARCHAR(200), PhoneNumber NVARCHAR(50),
    ViewAllUsersDBField NVARCHAR(100), LegalNotice NVARCHAR(MAX), SQLSentence NVARCHAR(MAX), ShowStudentsAsPupil BIT,
    Absence_ShowIllegal BIT, Absence_ShowLate BIT, Absence_ShowLegal BIT, AllowCPR BIT, ShowImages BIT, LanguageCenter BIT,
    TimeIntervalForCalculation INT, Mail_ID INT, LogoFileName NVARCHAR(200), LicenseKeys_ID INT);
