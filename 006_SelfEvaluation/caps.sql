-- The CAPS applicant database that Services/SearchCAPS.aspx and Services/getCAPSApplicant.aspx read
-- (CAPSConnectionString): the tables and columns their queries name. start.sh creates it when absent; no rows.
CREATE TABLE IF NOT EXISTS Applicants (ApplicantID INT PRIMARY KEY, FirstName NVARCHAR(50), MiddleName NVARCHAR(50), LastName NVARCHAR(50),
  FirstName_other NVARCHAR(50), LastName_other NVARCHAR(50), DOB DATETIME, PHSID NVARCHAR(20), EmailAddress NVARCHAR(100));
CREATE TABLE IF NOT EXISTS Requests (RequestID INT PRIMARY KEY, ApplicantID INT, RequestDate DATETIME,
  RequestedGALROVIATitle NVARCHAR(100), RequestGALROVIATitleType NVARCHAR(50), CurrentGALROVIATitle NVARCHAR(100), CurrentGALROVIATitleType NVARCHAR(50));
CREATE TABLE IF NOT EXISTS hmsprocessing (RequestID INT PRIMARY KEY, HMSStatus NVARCHAR(20), ApprovedTORRELIOTitle NVARCHAR(100));
CREATE TABLE IF NOT EXISTS finalprocessing (RequestID INT PRIMARY KEY, FPStatus NVARCHAR(20));
