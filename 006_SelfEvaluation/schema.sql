-- Tables the site reads and writes through its own SQL (Microsoft.Data.SqlClient) rather than the NHibernate mappings;
-- start.sh runs this on every start, after the first request has created the mapped tables.
CREATE TABLE IF NOT EXISTS AuditEntries (Id INTEGER PRIMARY KEY AUTOINCREMENT, UserId INT, Action NVARCHAR(50), Timestamp DATETIME, Data TEXT);
