// Creates the site's SQLite database through the SQL Server stand-in, so the T-SQL files run as the site's own SQL does:
// UMS_DB=<file> UMS_SQL="<sql files>" csharp -r:<bin>/Microsoft.Data.SqlClient.dll createdb.cs
var connection = new Microsoft.Data.SqlClient.SqlConnection("Data Source=" + Environment.GetEnvironmentVariable("UMS_DB"));
connection.Open();
foreach (var file in Environment.GetEnvironmentVariable("UMS_SQL").Split(' '))
    new Microsoft.Data.SqlClient.SqlCommand(System.IO.File.ReadAllText(file), connection).ExecuteNonQuery();
connection.Close();
