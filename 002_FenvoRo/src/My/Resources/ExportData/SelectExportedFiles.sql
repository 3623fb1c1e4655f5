-- The exported files, the newest first.
Select ID, EntityName, FilePath, FromDate, ToDate, Status, CreatedDate
From ExportedFiles
Order By CreatedDate Desc, ID Desc
