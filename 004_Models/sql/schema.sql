-- Tables of the guardian site GuardianMVC (part 004_Models): the columns its SQL reads and writes beyond those of
-- 005_GuardianWebCore/sql/schema.sql (the same PAP_ tables), which runs first after 007_C/sql/schema.sql.
-- T-SQL as for SQL Server; the SQL Server stand-in (stubs/Microsoft.Data.SqlClient) runs it on SQLite.

ALTER TABLE PAP_Users ADD rfSalt VARBINARY(64);
ALTER TABLE PAP_Users ADD rfKey VARBINARY(64);
ALTER TABLE PAP_Users ADD PasswordExpires NVARCHAR(50);
ALTER TABLE PAP_Users ADD OldMobilePhone NVARCHAR(50);
ALTER TABLE PAP_Users ADD OldEmail NVARCHAR(200);
ALTER TABLE PAP_Users ADD Comment NVARCHAR(4000);
CREATE UNIQUE INDEX PAP_Users_UserName ON PAP_Users (UserName);

ALTER TABLE PAP_Connections_Log ADD GivenName NVARCHAR(100);
ALTER TABLE PAP_Connections_Log ADD SurName NVARCHAR(100);
ALTER TABLE PAP_Connections_Log ADD eMail NVARCHAR(200);
ALTER TABLE PAP_Connections_Log ADD MobilePhone NVARCHAR(50);
ALTER TABLE PAP_Connections_Log ADD LastUpdated DATETIME;

-- The students each guardian user sees: connected by hand (Automatic = 0) or through the user's grouping codes.
CREATE TABLE PAP_Connections (ID INT IDENTITY(1,1) PRIMARY KEY, PAP_Users_ID INT, SLI_ID INT, PAP_GroupingCodes_ID INT,
    CategoryCode NVARCHAR(100), Active BIT, Automatic BIT);

