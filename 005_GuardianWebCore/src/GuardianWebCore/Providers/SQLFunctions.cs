/*
 * Holds the guardian connection string and opens connections from it. Each Connect call returns a
 * new, already opened connection, and the caller must dispose it.
 */
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;

namespace GuardianWebCore.Providers
{
    public static class SQLFunctions
    {
        /// <summary>The guardian database (ConnectionStrings:Guardian), set at start.</summary>
        public static string ConnectionString { get; set; }

        public static async Task<SqlConnection> Connect()
        {
            var connection = new SqlConnection(ConnectionString);
            await connection.OpenAsync();
            return connection;
        }
    }
}
