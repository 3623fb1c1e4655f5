using System;
using System.IO;
using Microsoft.Data.SqlClient;

namespace FenvoRo.Tests
{
    /// <summary>A fresh UMS database file on the SQL Server stand-in, made from the schemas only; tests add their own rows.</summary>
    public sealed class TestDatabase : IDisposable
    {
        public string File { get; } = Path.Combine(Path.GetTempPath(), "fenvoro-" + Guid.NewGuid().ToString("N") + ".db");

        public TestDatabase()
        {
            foreach (var schema in new[] { "eldanor-schema.sql", "schema.sql" })
            {
                Execute(System.IO.File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sql", schema)));
            }
        }

        public void Execute(string sql)
        {
            using (var connection = new SqlConnection("Data Source=" + File))
            {
                connection.Open();
                new SqlCommand(sql, connection).ExecuteNonQuery();
            }
        }

        public void Dispose()
        {
            System.IO.File.Delete(File);
        }
    }
}
