using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using ELDANOR.Common;
using System.Data.Common;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Microsoft.Data.SqlClient;

namespace UserManagement
{
    /// <summary>
    /// The UMS routines the web site shares (Global_asax.userManagement): the connection to the UMS database
    /// named by the site's settings, and small helpers.
    /// </summary>
    public partial class UserManagement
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
            // A server given as a relative path of a file under the site's folder lies there; a server's host or instance name stays as it is.
            string server = StudentsServer;
            if (!string.IsNullOrEmpty(server) && !Path.IsPathRooted(server) && File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, server)))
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
            else
            {
                builder["Integrated Security"] = true;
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

        /// <summary>
        /// The address (GetImage.ashx) of a user's picture for the logged-in user: the picture type and the pictured user (id)
        /// encrypted with sPicHash, as the handler reads them; the small one with useThumbnail.
        /// </summary>
        public string GetImage(ELDANOR.Common.PictureTypes pictureType, string userName, bool useThumbnail) =>
            GetImage(pictureType, userName, useThumbnail ? ELDANOR.Common.PictureSize.Small : ELDANOR.Common.PictureSize.Original, useThumbnail);

        public string GetImage(ELDANOR.Common.PictureTypes pictureType, string userName, ELDANOR.Common.PictureSize pictureSize, bool useThumbnail)
        {
            string Encrypted(string value) => System.Web.HttpUtility.UrlEncode(ELDANOR.Data.Utilities.PasswordCrypto.Encrypt(value, sPicHash));
            return "/GetImage.ashx?type=" + Encrypted(pictureType.ToString()) + "&id=" + Encrypted(userName ?? "") +
                (pictureSize == ELDANOR.Common.PictureSize.Original ? "" : "&picturesize=" + Encrypted(((int)pictureSize).ToString()));
        }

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

        // ---- SMS: recipients, phone numbers and the modem's XML ----

        /// <summary>The longest SMS text a user may write (three joined messages).</summary>
        public const int MaxSMSLength = 459;

        /// <summary>What GenerateSMS takes besides the recipients: whether users who have not started yet are included, SQL added to the activity's user query.</summary>
        public class GenerateSMSOptions
        {
            public bool FutureUsers { get; set; }
            public string AddOnSQL { get; set; } = "";
            /// <summary>Send to the users' guardians (guardian 1 and 2 mobile numbers) instead of the users.</summary>
            public bool SendToGuardian { get; set; }
        }

        /// <summary>
        /// One SMS for each of the users named (or, when no users are named, for each user on the activity adGroupFilters names), with the user's
        /// mobile number (empty when none is registered), mail address and never-receive choice, the text's user variables filled in.
        /// </summary>
        public async Task<List<SMS>> GenerateSMS(string fromUserName, string message, string[] userNames, string adGroupFilters, GenerateSMSOptions options)
        {
            var result = new List<SMS>();
            options = options ?? new GenerateSMSOptions();
            using (SqlConnection connection = await Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
            {
                var command = new SqlCommand("", connection) { CommandTimeout = CommandTimeOut };
                string where;
                if (userNames != null)
                {
                    var names = new List<string>();
                    for (int i = 0; i < userNames.Length; i++)
                    {
                        names.Add("@UserName" + i);
                        command.Parameters.AddWithValue("@UserName" + i, userNames[i] ?? "");
                    }
                    if (names.Count == 0)
                    {
                        return result;
                    }
                    where = "(Students.StudieNr In (" + string.Join(", ", names) + "))";
                }
                else
                {
                    where = "(Students.Aktivitet = @Activity) " + UsersOnActivityStr + " " + options.AddOnSQL;
                }
                command.Parameters.AddWithValue("@Activity", adGroupFilters ?? "");
                if (!options.FutureUsers)
                {
                    where += " And ((Students.ELEV_I_SKOLEFORLOB_StartDato Is Null) Or (Students.ELEV_I_SKOLEFORLOB_StartDato <= GETDATE()))";
                }
                command.CommandText = @"
Select Students.StudieNr, Students.UserDomain, Students.FullName, IsNull(Students.MobilePhone, '') As MobilePhone
, IsNull(Students.NeverReceiveSMS, 0) As NeverReceiveSMS, IsNull(Students.PrivateMail, '') As PrivateMail
, IsNull(Students.Kort_Betegnelse, '') As Kort_Betegnelse
, IsNull(Students.Guardian1MobilePhoneNumber, '') As Guardian1MobilePhoneNumber, IsNull(Students.Guardian2MobilePhoneNumber, '') As Guardian2MobilePhoneNumber
From Students
Where " + where + @"
Order By Students.StudieNr";
                var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                using (SqlDataReader reader = await command.ExecuteReaderAsync())
                {
                    while (reader.Read())
                    {
                        string userName = Convert.ToString(reader["StudieNr"]);
                        if (!seen.Add(userName))
                        {
                            continue;
                        }
                        string text = message
                            .Replace("<Username>", userName)
                            .Replace("<Domain>", Convert.ToString(reader["UserDomain"]))
                            .Replace("<Name>", Convert.ToString(reader["FullName"]));
                        if (!string.IsNullOrEmpty(adGroupFilters))
                        {
                            text = text.Replace("<Activity>", adGroupFilters).Replace("<Activity description>", Convert.ToString(reader["Kort_Betegnelse"]));
                        }
                        var phoneNumbers = options.SendToGuardian
                            ? new[] { Convert.ToString(reader["Guardian1MobilePhoneNumber"]), Convert.ToString(reader["Guardian2MobilePhoneNumber"]) }.Where(x => x.Length > 0)
                            : new[] { Convert.ToString(reader["MobilePhone"]) };
                        foreach (string phoneNumber in phoneNumbers)
                        {
                            result.Add(new SMS
                            {
                                Username = userName,
                                Domain = Convert.ToString(reader["UserDomain"]),
                                PhoneNumber = phoneNumber,
                                EMail = options.SendToGuardian ? "" : Convert.ToString(reader["PrivateMail"]),
                                NeverReceiveSMS = !options.SendToGuardian && Convert.ToBoolean(reader["NeverReceiveSMS"]),
                                Message = text
                            });
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>The user (user name, domain) a mobile number is registered to; empty texts when nobody.</summary>
        public async Task<(string, string)> GetUsernameAndDomainFromMobilePhoneNumber(string phoneNumber)
        {
            using (SqlConnection connection = await Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
            {
                var command = new SqlCommand(@"
Select Top 1 StudieNr, UserDomain From Students
Where (MobilePhone = @PhoneNumber) Or (StudieNr In (Select UserName From ActivitiesSMSPhoneNumbers Where PhoneNumber = @PhoneNumber))", connection);
                command.Parameters.AddWithValue("@PhoneNumber", phoneNumber ?? "");
                using (SqlDataReader reader = await command.ExecuteReaderAsync())
                {
                    return reader.Read() ? (Convert.ToString(reader["StudieNr"]), Convert.ToString(reader["UserDomain"])) : ("", "");
                }
            }
        }

        /// <summary>Reads an XML text into an object of the type of the one given.</summary>
        public object ConvertToClass(string xml, object template)
        {
            using (var reader = new StringReader(xml))
            {
                return new XmlSerializer(template.GetType()).Deserialize(reader);
            }
        }

        public string ConvertObjectToXmlString(object value)
        {
            using (var writer = new StringWriter())
            {
                new XmlSerializer(value.GetType()).Serialize(writer, value);
                return writer.ToString();
            }
        }

        /// <summary>A text that came inside XML with its entities written out.</summary>
        public string ConvertXML2String(string text)
        {
            return (text ?? "").Replace("&lt;", "<").Replace("&gt;", ">").Replace("&quot;", "\"").Replace("&apos;", "'").Replace("&amp;", "&");
        }

        // ---- Mail ----

        /// <summary>Whether the settings the site keeps in the database are stored encrypted, and the salt they are encrypted with.</summary>
        public bool Encryption { get; set; }
        public byte[] LoginSaltBytes { get; set; } = new byte[0];

        /// <summary>Sends a mail through the mail account with the id given (Global_asax's domain or mail accounts), by SMTP or into a pickup folder.</summary>
        public async Task SendMailAsync(int mailAccountID, string from, string to, string subject, string body, bool isHtml)
        {
            MailAccount account = FenvoRo.Global_asax.domainAccounts.Select(x => x.MailAccount).Concat(FenvoRo.Global_asax.mailAccounts)
                .FirstOrDefault(x => x != null && x.ID == mailAccountID) ?? GetMailAccount(mailAccountID) ?? throw new Exception("Mail account " + mailAccountID + " not found");
            using (var client = new SmtpClient())
            using (var message = new MailMessage(from, to, subject, body) { IsBodyHtml = isHtml })
            {
                // A mail server given as a folder is a pickup folder: the mail is written there as a file.
                if (Path.IsPathRooted(account.MailServer))
                {
                    client.DeliveryMethod = SmtpDeliveryMethod.SpecifiedPickupDirectory;
                    client.PickupDirectoryLocation = account.MailServer;
                }
                else
                {
                    client.Host = account.MailServer;
                    client.Port = account.MailServerPort;
                }
                if (!string.IsNullOrEmpty(account.MailServerPassword))
                {
                    client.Credentials = new System.Net.NetworkCredential(account.MailServerUserName, account.MailServerPassword);
                }
                await client.SendMailAsync(message);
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

        /// <summary>A secret (an SSO certificate password) as the site stores it, encrypted with its salt when it encrypts its settings.</summary>
        public string SetEncryptedValue(string value) => ELDANOR.Data.Utilities.EncryptDecrypt.GetEncryptedValue(Encryption, LoginSaltBytes, value);

        /// <summary>A stored secret in clear text.</summary>
        public string GetDecryptedValue(string value) => ELDANOR.Data.Utilities.EncryptDecrypt.GetDecryptedValue(Encryption, LoginSaltBytes, value);
        // ---- Merge letters ----

        /// <summary>How a merge letter is made: with page breaks between the users' letters (for printing), for a mail.</summary>
        public partial class MergeLetterOptions
        {
            public bool IncludePageBreaks { get; set; } = true;
            public bool includeImagesInMails { get; set; }
            public string PrivateBinPath { get; set; }
        }

        /// <summary>What starts a new page between two letters when they are printed.</summary>
        public string PageBreakStr => "<p style=\"page-break-after: always\"></p>";

        /// <summary>
        /// The merge letter (ActivitiesWebMergeLists.HTML) made for each user: the users named, or else the participants of the
        /// activity (those who have not started yet only with includeFuture), in the sort order asked for. Each [Column] of the
        /// letter becomes the user's value of that column of Students; a CSV export gives one line per user, a letter is
        /// followed by a page break when the options ask for it. The flags and texts after csvExport are passed as false and
        /// empty here and change nothing. Empty when the letter or the users are not found.
        /// </summary>
        public async Task<string> GenerateWelcomeLetterV2(string[] userNames, int mergeListID, string activity, bool includeFuture, bool csvExport,
            bool option6, bool option7, bool option8, int languageID, string text10, string text11, SortOrder sortOrder, MergeLetterOptions options)
        {
            options = options ?? new MergeLetterOptions();
            var users = new System.Data.DataTable();
            string letter;
            using (SqlConnection connection = await Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
            {
                var command = new SqlCommand("Select HTML From ActivitiesWebMergeLists Where ID = @ID", connection);
                command.Parameters.AddWithValue("@ID", mergeListID);
                letter = Convert.ToString(await command.ExecuteScalarAsync());
                if (string.IsNullOrEmpty(letter))
                    return "";

                command = new SqlCommand("", connection);
                if (userNames != null && userNames.Length > 0)
                {
                    var names = userNames.Select((name, i) => { command.Parameters.AddWithValue("@User" + i, name ?? ""); return "@User" + i; });
                    command.CommandText = "Select Students.*, SLI.GivenName, SLI.SurName From Students Left Join SLI On (SLI.ID = Students.SLI_ID) Where Studienr In (" + string.Join(", ", names) + ")";
                }
                else
                {
                    command.CommandText = "Select Students.*, SLI.GivenName, SLI.SurName From Students Left Join SLI On (SLI.ID = Students.SLI_ID) Where (Aktivitet = @Activity)" +
                        (includeFuture ? "" : " And (ELEV_I_SKOLEFORLOB_StartDato Is Null Or ELEV_I_SKOLEFORLOB_StartDato <= GetDate())");
                    command.Parameters.AddWithValue("@Activity", activity ?? "");
                }
                command.CommandText += " Order By " + (sortOrder == SortOrder.SurName ? "SurName, GivenName" : sortOrder == SortOrder.UserName ? "Studienr"
                    : sortOrder == SortOrder.IdFromAdminSystem ? "SLI_ID" : "Fullname") + ", Studienr";
                new SqlDataAdapter(command).Fill(users);
            }

            var letters = new List<string>();
            var done = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (System.Data.DataRow user in users.Rows)
            {
                if (!done.Add(Convert.ToString(user["Studienr"])))
                    continue;
                letters.Add(System.Text.RegularExpressions.Regex.Replace(letter, @"\[(\w+)\]", tag => users.Columns.Contains(tag.Groups[1].Value)
                    ? System.Web.HttpUtility.HtmlEncode(Convert.ToString(user[tag.Groups[1].Value])) : tag.Value));
            }
            return string.Join(csvExport ? "\r\n" : options.IncludePageBreaks ? PageBreakStr : "", letters);
        }

        /// <summary>The user's first non-empty value of a column of the Students table; "" when he has none.</summary>
        public async Task<string> GetValueFromStudentsTable(string userName, string columnName)
        {
            string column = "[" + columnName.Replace("]", "]]") + "]";
            using (SqlConnection connection = await Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
            {
                var command = new SqlCommand("Select Top 1 " + column + " From Students Where StudieNr = @UserName And " + column + " Is Not Null And " + column + " <> '' Order By " + column, connection);
                command.Parameters.AddWithValue("@UserName", userName);
                return Convert.ToString(await command.ExecuteScalarAsync() ?? "");
            }
        }

        /// <summary>
        /// A password for each user (user name, password): made here when generateOnLocalServer is set, else the user's stored
        /// initial password, one being made and stored as his initial password when he has none. A password made has ten letters
        /// and digits with at least one capital letter, one small letter and one digit, drawn by a cryptographic random generator,
        /// without the signs that are easily mistaken (0 O 1 l I).
        /// </summary>
        public async Task<List<KeyValuePair<string, string>>> GeneratePassword(List<string> userNames, bool generateOnLocalServer, SqlConnection LocalSQLDBConnection)
        {
            const string capitals = "ABCDEFGHJKLMNPQRSTUVWXYZ", smalls = "abcdefghijkmnopqrstuvwxyz", digits = "23456789";
            var passwords = new List<KeyValuePair<string, string>>();
            using (var random = System.Security.Cryptography.RandomNumberGenerator.Create())
            {
                char Pick(string from)
                {
                    var b = new byte[4];
                    random.GetBytes(b);
                    return from[(int)(BitConverter.ToUInt32(b, 0) % (uint)from.Length)];
                }
                foreach (string userName in userNames)
                {
                    string password = "";
                    if (!generateOnLocalServer)
                    {
                        var read = new SqlCommand("Select Top 1 InitialPassword From Students Where StudieNr = @UserName And InitialPassword Is Not Null And InitialPassword <> ''", LocalSQLDBConnection);
                        read.Parameters.AddWithValue("@UserName", userName);
                        password = Convert.ToString(await read.ExecuteScalarAsync() ?? "");
                    }
                    if (password == "")
                    {
                        var made = new List<char> { Pick(capitals), Pick(smalls), Pick(digits) };
                        while (made.Count < 10)
                            made.Add(Pick(capitals + smalls + digits));
                        // the three required signs end up at random places
                        password = new string(made.OrderBy(_ => Pick(digits + smalls)).ToArray());
                        if (!generateOnLocalServer)
                        {
                            var store = new SqlCommand("Update Students Set InitialPassword = @Password Where StudieNr = @UserName", LocalSQLDBConnection);
                            store.Parameters.AddWithValue("@Password", password);
                            store.Parameters.AddWithValue("@UserName", userName);
                            await store.ExecuteNonQueryAsync();
                        }
                    }
                    passwords.Add(new KeyValuePair<string, string>(userName, password));
                }
            }
            return passwords;
        }

        /// <summary>The key the picture addresses for users who are not logged in are encrypted with, made at each start.</summary>
        public string sPicHash { get; set; } = Guid.NewGuid().ToString("N");

        /// <summary>
        /// The address (GetImage.ashx) of a user's picture that opens without a log-in: the picture type, the user it is
        /// shown to (id) and the pictured user encrypted with sPicHash; the small one with useThumbnail.
        /// </summary>
        public string GetImageAnonymous(string id, ELDANOR.Common.PictureTypes pictureType, string userName, bool useThumbnail) =>
            GetImageAnonymous(id, pictureType, userName, useThumbnail ? ELDANOR.Common.PictureSize.Small : ELDANOR.Common.PictureSize.Original, useThumbnail);

        public string GetImageAnonymous(string id, ELDANOR.Common.PictureTypes pictureType, string userName, ELDANOR.Common.PictureSize pictureSize, bool useThumbnail)
        {
            string Encrypted(string value) => System.Web.HttpUtility.UrlEncode(ELDANOR.Data.Utilities.PasswordCrypto.Encrypt(value, sPicHash));
            return "/GetImage.ashx?type=" + Encrypted(pictureType.ToString()) + "&id=" + Encrypted(id ?? "") + "&username=" + Encrypted(userName ?? "") +
                (pictureSize == ELDANOR.Common.PictureSize.Original ? "" : "&picturesize=" + Encrypted(((int)pictureSize).ToString()));
        }

        /// <summary>Whether the table is in the UMS database.</summary>
        public async Task<bool> DoesTableExist(string tableName)
        {
            using (SqlConnection connection = await Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
            {
                try
                {
                    await new SqlCommand("Select Count(*) From [" + tableName.Replace("]", "]]") + "] Where 1 = 0", connection).ExecuteScalarAsync();
                    return true;
                }
                catch (SqlException)
                {
                    return false;
                }
            }
        }
    }

    /// <summary>An SMS made for one recipient, before it goes to the modem (or by mail when the user has no number).</summary>
    public class SMS
    {
        public string Username { get; set; } = "";
        public string Domain { get; set; } = "";
        public string PhoneNumber { get; set; } = "";
        public string EMail { get; set; } = "";
        public string Message { get; set; } = "";
        public bool NeverReceiveSMS { get; set; }
        public bool ToSelf { get; set; }
    }
}
