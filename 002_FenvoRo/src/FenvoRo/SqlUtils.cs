using Microsoft.Data.SqlClient;

namespace FenvoRo
{
    /// <summary>Database helpers of the statistics pages and generators.</summary>
    public static partial class SqlUtils
    {
        /// <summary>An open connection to the site's database.</summary>
        public static SqlConnection GetConnection()
        {
            return Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web");
        }
    }
}
