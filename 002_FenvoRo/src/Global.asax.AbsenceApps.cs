using System;
using System.Threading.Tasks;
using System.Web;
using Microsoft.Data.SqlClient;

namespace FenvoRo
{
    // The hosts of the absence apps and the user look-ups of the absence services.
    public partial class Global_asax
    {
        /// <summary>Whether the site is served on a developer's own machine (the request's host is localhost), where the apps' tokens live longer.</summary>
        public static bool IsdalleFenLocalhostDevMachine()
        {
            return string.Equals(HttpContext.Current?.Request.Url.Host, "localhost", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>The SLI id of the user with the user name (Students); 0 when there is none.</summary>
        public static async Task<int> GetSLIFromUsername(string userName)
        {
            using (SqlConnection connection = await userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
            {
                var command = new SqlCommand("Select Top 1 SLI_ID From Students Where (Studienr = @UserName) And (SLI_ID Is Not Null)", connection);
                command.Parameters.AddWithValue("@UserName", userName ?? "");
                return Convert.ToInt32(await command.ExecuteScalarAsync() ?? 0);
            }
        }
    }
}
