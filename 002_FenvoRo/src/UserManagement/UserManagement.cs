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

        /// <summary>The connection string of the UMS database, for the code that opens its own connections.</summary>
        public string GetConnectionString(string applicationName = "") => ConnectionString(applicationName);
        /// <summary>The name of the programs' command-line parameter that names their ini file.</summary>
        public const string IniFileParameterName = "inifile";

        /// <summary>The site's offset from UTC as T-SQL's SWITCHOFFSET takes it (+01:00).</summary>
        public string TimeZoneOffsetString => ELDANOR.Data.Models.Helpers.DateTimeHelper.GetTimeZoneOffsetAsString();

        /// <summary>The condition (And ...) a search adds to find the users on an activity.</summary>
        public string UsersOnActivityStr { get; set; } = "";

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

        /// <summary>The length a text is cut to: the maximum, or the text's own length when shorter.</summary>
        public int LowestLength(int maximum, string text) => Math.Min(maximum, (text ?? "").Length);

        /// <summary>A user's mobile phone number.</summary>
        public async Task<string> GetPhoneNumber(string userName)
        {
            using (var connection = await Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
            {
                var command = new SqlCommand("Select Top 1 MobilePhone From Students Where Studienr = @UserName", connection);
                command.Parameters.AddWithValue("@UserName", userName ?? "");
                return Convert.ToString(await command.ExecuteScalarAsync());
            }
        }

        /// <summary>The mail account (MailAccounts) with the ID, or null when there is none.</summary>
        public ELDANOR.Common.MailAccount GetMailAccount(int mailID)
        {
            using (var connection = Connect2SQLServerNoErrorHandling("UMS Web"))
            {
                var command = new SqlCommand("Select ID, MailServer, MailServerUserName, MailServerPassword, MailAccountFrom From MailAccounts Where ID = @ID", connection);
                command.Parameters.AddWithValue("@ID", mailID);
                using (var reader = command.ExecuteReader())
                    return reader.Read()
                        ? new ELDANOR.Common.MailAccount
                        {
                            ID = Convert.ToInt32(reader["ID"]),
                            MailServer = Convert.ToString(reader["MailServer"]),
                            MailServerUserName = Convert.ToString(reader["MailServerUserName"]),
                            MailServerPassword = Convert.ToString(reader["MailServerPassword"]),
                            MailAccountFrom = Convert.ToString(reader["MailAccountFrom"])
                        }
                        : null;
            }
        }

        /// <summary>Sends a mail through the mail account's server (its login when it has one), as HTML when isHtml.</summary>
        public async Task SendMailAsync(int mailID, string from, string to, string subject, string body, bool isHtml)
        {
            var account = GetMailAccount(mailID) ?? throw new InvalidOperationException("Mail account " + mailID + " not found");
            using (var message = new System.Net.Mail.MailMessage(string.IsNullOrEmpty(from) ? account.MailAccountFrom : from, to, subject, body) { IsBodyHtml = isHtml })
            using (var client = new System.Net.Mail.SmtpClient(account.MailServer))
            {
                if (!string.IsNullOrEmpty(account.MailServerUserName))
                    client.Credentials = new System.Net.NetworkCredential(account.MailServerUserName, account.MailServerPassword);
                await client.SendMailAsync(message);
            }
        }
    }
}
