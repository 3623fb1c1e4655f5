using System.Threading.Tasks;
using Microsoft.Data.SqlClient;

namespace ELDANOR.Data.Controllers
{
    /// <summary>The UMS database of the program using ELDANOR.Data; the program sets its connection string at its start.</summary>
    public static class DBController
    {
        public static string UMSConnectionString { get; set; }

        /// <summary>An open connection to the UMS database.</summary>
        public static async Task<SqlConnection> CreateUMSConnection()
        {
            var connection = new SqlConnection(UMSConnectionString);
            await connection.OpenAsync();
            return connection;
        }
    }
}
