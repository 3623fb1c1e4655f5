-- The record of a file just exported.
Insert Into ExportedFiles (EntityName, FilePath, FromDate, ToDate, Status, CreatedDate)
Values (@EntityName, @filePath, @FromDate, @ToDate, @Status, GetDate())
