using System;
using System.Data.Common;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;

namespace UserManagement
{
    /// <summary>
    /// The UMS routines the web site shares (Global_asax.userManagement): the connection to the UMS database
    /// named by the site's settings, and small helpers.
    /// </summary>
    public class UserManagement
    {
        public string StudentsServer { get; set; } = "";
        public string StudentsServerDataBaseName { get; set; } = "";
        public string StudentsServerUser { get; set; } = "";
        public string StudentsServerPassword { get; set; } = "";
        public bool SQLConnectionEncryption { get; set; }
        public bool SQLConnectionTrustServerCertificate { get; set; }
        public int CommandTimeOut { get; set; } = 30;
        public string PrivateBinPath { get; set; } = "";

        private string ConnectionString(string applicationName)
        {
            // A server given as a relative path lies under the site's folder.
            string server = StudentsServer;
            if (!string.IsNullOrEmpty(server) && !Path.IsPathRooted(server))
            {
                server = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, server);
            }

            var builder = new DbConnectionStringBuilder
            {
                ["Server"] = server,
                ["Database"] = StudentsServerDataBaseName,
                ["Encrypt"] = SQLConnectionEncryption,
                ["TrustServerCertificate"] = SQLConnectionTrustServerCertificate
            };
            if (!string.IsNullOrEmpty(StudentsServerUser))
            {
                builder["User ID"] = StudentsServerUser;
                builder["Password"] = StudentsServerPassword;
            }
            if (!string.IsNullOrEmpty(applicationName))
            {
                builder["Application Name"] = applicationName;
            }
            return builder.ConnectionString;
        }

        /// <summary>Opens a connection to the UMS database; errors are left to the caller.</summary>
        public SqlConnection Connect2SQLServerNoErrorHandling(string applicationName = "")
        {
            var connection = new SqlConnection(ConnectionString(applicationName));
            connection.Open();
            return connection;
        }

        public async Task<SqlConnection> Connect2SQLServerNoErrorHandlingAsync(string applicationName = "")
        {
            var connection = new SqlConnection(ConnectionString(applicationName));
            await connection.OpenAsync();
            return connection;
        }

        /// <summary>The name of the calling method, for log entries written from async methods.</summary>
        public string GetActualAsyncMethodName([CallerMemberName] string name = null)
        {
            return name;
        }

        public bool IsNumeric(string value)
        {
            return long.TryParse(value, out _);
        }

        /// <summary>Whether the text is a whole number (with a minus sign only when negative numbers are allowed).</summary>
        public bool IsNumber(string value, bool allowNegative)
        {
            return long.TryParse(value, out long number) && (allowNegative || number >= 0);
        }

        /// <summary>The name of the programs' command-line parameter that names their ini file.</summary>
        public const string IniFileParameterName = "inifile";

        /// <summary>The site's offset from UTC as T-SQL's SWITCHOFFSET takes it (+01:00).</summary>
        public string TimeZoneOffsetString => ELDANOR.Data.Models.Helpers.DateTimeHelper.GetTimeZoneOffsetAsString();

        /// <summary>The condition (And ...) a search adds to find the users on an activity.</summary>
        public string UsersOnActivityStr { get; set; } = "And (Students.PrimaryTemplateNumber = Students.TemplateNumber)";

        /// <summary>A service account of the DomainAccounts table.</summary>
        public ELDANOR.Common.DomainAccount GetDomainAccount(int domainAccountsID)
        {
            using (var connection = Connect2SQLServerNoErrorHandling("UMS Web"))
            {
                var command = new SqlCommand("Select Domain, UserName, Password From DomainAccounts Where DomainAccounts_ID = @ID", connection);
                command.Parameters.AddWithValue("@ID", domainAccountsID);
                using (var reader = command.ExecuteReader())
                    return reader.Read()
                        ? new ELDANOR.Common.DomainAccount { Domain = Convert.ToString(reader["Domain"]), Username = Convert.ToString(reader["UserName"]), Password = Convert.ToString(reader["Password"]) }
                        : null;
            }
        }

        /// <summary>The address (GetImage.ashx) of a user's picture, the small one with useThumbnail.</summary>
        public string GetImage(ELDANOR.Common.PictureTypes pictureType, string userName, bool useThumbnail) =>
            GetImage(pictureType, userName, useThumbnail ? ELDANOR.Common.PictureSize.Small : ELDANOR.Common.PictureSize.Original, useThumbnail);

        public string GetImage(ELDANOR.Common.PictureTypes pictureType, string userName, ELDANOR.Common.PictureSize pictureSize, bool useThumbnail) =>
            "/GetImage.ashx?type=" + (int)pictureType + "&username=" + System.Web.HttpUtility.UrlEncode(userName ?? "") +
            (pictureSize == ELDANOR.Common.PictureSize.Original ? "" : "&picturesize=" + (int)pictureSize);

        public int LowestLength(int length, string text)
        {
            return Math.Min(length, text.Length);
        }

        public async Task<string> GetPhoneNumber(string userName)
        {
            using (SqlConnection connection = await Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
            {
                var command = new SqlCommand(@"
Select IsNull((Select Top 1 PhoneNumber From ActivitiesSMSPhoneNumbers Where (UserName = @UserName) And (IsNull(PhoneNumber, '') <> '')), '')", connection);
                command.Parameters.AddWithValue("@UserName", userName ?? "");
                return Convert.ToString(await command.ExecuteScalarAsync());
            }
        }
    }
}
