/*
 * Gives each test its own database file, built from schema.sql in the output folder and deleted on
 * Dispose.
 */
using System;
using System.IO;
using Microsoft.Data.SqlClient;

namespace ELDANOR.Data.Tests
{
    /// <summary>A fresh database file on the SQL Server stand-in, made from 007_C/sql/schema.sql.</summary>
    public sealed class TestDatabase : IDisposable
    {
        /// <summary>
        /// A new Guid for each instance keeps tests from sharing a file.
        /// </summary>
        private readonly string file = Path.Combine(Path.GetTempPath(), "eldanor-data-" + Guid.NewGuid().ToString("N") + ".db");

        public TestDatabase()
        {
            Connection = new SqlConnection("Data Source=" + file);
            Connection.Open();
            // The schema must run before a test's seed statements, which need its tables.
            Execute(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "schema.sql")));
        }

        public SqlConnection Connection { get; }

        public void Execute(string sql, params (string name, object value)[] parameters)
        {
            var cmd = new SqlCommand(sql, Connection);
            foreach (var (name, value) in parameters) cmd.Parameters.AddWithValue(name, value);
            cmd.ExecuteNonQuery();
        }

        public object Scalar(string sql) => new SqlCommand(sql, Connection).ExecuteScalar();

        public void Dispose()
        {
            Connection.Dispose();
            // The connection is disposed first so that the file is no longer held open when it is
            // deleted.
            File.Delete(file);
        }
    }
}
