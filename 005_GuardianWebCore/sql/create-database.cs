#:project ../../stubs/Microsoft.Data.SqlClient/Microsoft.Data.SqlClient.csproj
#:property PublishAot=false
// Creates the guardian site's database file on the SQL Server stand-in:
// dotnet run create-database.cs -- <database file> <T-SQL file>...
using Microsoft.Data.SqlClient;

using var connection = new SqlConnection("Data Source=" + args[0]);
connection.Open();
foreach (var file in args.Skip(1))
{
    new SqlCommand(File.ReadAllText(file), connection).ExecuteNonQuery();
}
