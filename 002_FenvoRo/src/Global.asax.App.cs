using System.Diagnostics;
using Microsoft.Data.SqlClient;
using ELDANOR;
using ELDANOR.Common;

namespace FenvoRo
{
    // The members of Global_asax the mobile app's API controllers call.
    public partial class Global_asax
    {
        /// <summary>The MitID (Scrive) log-ins begun and not yet finished.</summary>
        public static ScriveTransactionsService ScriveTransactionsService_RequestList = new ScriveTransactionsService();

        /// <summary>The app's texts: per language (LCID) each text by its key; loaded on the first ask.</summary>
        public static Dictionary<string, Dictionary<string, string>> Translations;

        public static void LoadAppTranslations()
        {
            var translations = new Dictionary<string, Dictionary<string, string>>();
            using (SqlConnection connection = userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
            using (SqlDataReader reader = new SqlCommand("Select TextKey, LanguageID, Text From Translations", connection).ExecuteReader())
            {
                while (reader.Read())
                {
                    string language = Convert.ToString(reader["LanguageID"]);
                    if (!translations.TryGetValue(language, out var texts)) translations[language] = texts = new Dictionary<string, string>();
                    texts[(string)reader["TextKey"]] = Convert.ToString(reader["Text"]);
                }
            }
            Translations = translations;
        }

        /// <summary>The text of a UMS error for the user: the error's message, or its code when it has none of its own.</summary>
        public static string GetUMSErrorStr(UMSExceptionCode code, Exception exception)
        {
            string message = exception?.Message;
            return string.IsNullOrEmpty(message) || message == code.ToString() ? code.ToString() : message;
        }

        /// <summary>The text of an ELDANOR error for the user: the error's message, or its code when it has none of its own.</summary>
        public static string GetELDANORErrorStr(ELDANORExceptionCode code, ELDANORException exception)
        {
            string message = exception?.Message;
            return string.IsNullOrEmpty(message) || message == code.ToString() ? code.ToString() : message;
        }

        /// <summary>The user's log-in from a program of the ELDANOR family (the app's password change), as the UMS programs look it up.</summary>
        public static Task<ELDANOR.Data.Models.UserVariables> GetRealLoginInformation(ELDANORPrograms program, string input) =>
            GetRealLoginInformation(UMSPrograms.UMSWebCore, input);

        /// <summary>Sets a Microsoft 365 user's password through the Graph client of the user's tenant.</summary>
        public static async Task Office365ResetPasswordForUser(string userName, string password, bool forceChangePasswordNextSignIn)
        {
            var users = await GetGraphClientsForUsers(new List<string> { userName });
            var user = users.FirstOrDefault(x => x.UserName == userName) ?? throw new UMSException("No Microsoft 365 user " + userName, UMSExceptionCode.UserNotFound);
            await new Graph.API.Users(user.GraphClient.graphClient).SetPasswordAsync(user.ObjectID, password, forceChangePasswordNextSignIn);
        }

        /// <summary>The domain a user name belongs to (Students.UserDomain).</summary>
        public static async Task<string> GetUserDomain(string userName)
        {
            using (SqlConnection connection = await userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
            {
                var command = new SqlCommand("Select Top 1 UserDomain From Students Where Studienr = @UserName", connection);
                command.Parameters.AddWithValue("@UserName", userName);
                return Convert.ToString(await command.ExecuteScalarAsync()) ?? "";
            }
        }

        /// <summary>
        /// The names (sAMAccountName, lower case) of the directory groups the user is a member of, read from the user's domain with
        /// its service account (DomainAccounts); null when the domain has no account or its directory can't be reached.
        /// </summary>
        public static List<string> LoadADGroupsJustSamAccountName(string userName, string domain)
        {
            var account = domainAccounts?.FirstOrDefault(x => string.Equals(x.Domain, domain, StringComparison.OrdinalIgnoreCase));
            if (account == null) return null;
            try
            {
                using (var root = new System.DirectoryServices.DirectoryEntry("LDAP://" + domain, account.Username, account.Password))
                {
                    var user = AD_WEB.GetUserInfoNew(userName, root);
                    if (user == null) return null;
                    var groups = new List<string>();
                    foreach (string group in user.Properties["memberOf"])
                    {
                        using (var entry = new System.DirectoryServices.DirectoryEntry("LDAP://" + domain + "/" + group, account.Username, account.Password))
                        {
                            groups.Add(Convert.ToString(entry.Properties["sAMAccountName"].Value).ToLower());
                        }
                    }
                    return groups;
                }
            }
            catch (Exception e) when (e is System.Runtime.InteropServices.COMException || e is System.DirectoryServices.DirectoryServicesCOMException || e is PlatformNotSupportedException)
            {
                objEventLog?.WriteEntry("(LoadADGroupsJustSamAccountName) " + e.Message, EventLogEntryType.Warning);
                return null;
            }
        }

        private static bool TableExists(string table)
        {
            using (SqlConnection connection = userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
            {
                try
                {
                    new SqlCommand("SELECT COUNT(*) FROM " + table + " WHERE 1 = 0", connection).ExecuteScalar();
                    return true;
                }
                catch (SqlException)
                {
                    return false;
                }
            }
        }

        /// <summary>Whether the database holds the RSS feeds (the app's news settings read them).</summary>
        public static bool RSSFeedTableExists => TableExists("RSSFeeds");

        /// <summary>Whether the database holds the absence registration's lessons.</summary>
        public static bool AbsenceTableExists => TableExists("Absence_TimeTableNewEntries");

        /// <summary>The mail address a parking permit of the place is sent to: the user's own (private) mail.</summary>
        public static async Task<string> GetMailForParking(int sliId, int parkingPlaceId)
        {
            using (SqlConnection connection = await userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
            {
                var command = new SqlCommand("Select Top 1 IsNull(PrivateMail, '') From Students Where SLI_ID = @SLI_ID", connection);
                command.Parameters.AddWithValue("@SLI_ID", sliId);
                return Convert.ToString(await command.ExecuteScalarAsync()) ?? "";
            }
        }
    }
}
