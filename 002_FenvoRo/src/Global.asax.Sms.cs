using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using ELDANOR.Common;
using ELDANOR.Data.Models;
using SMSFunctions;
using System.DirectoryServices;
using System.Web;
using ELDANOR.Common.SSO;

namespace FenvoRo
{
    // The SMS members of the site: the modem/gateway and its settings, the SMS texts, the SMS log counts.
    public partial class Global_asax
    {
        /// <summary>The SMS modem/gateway the pages send through.</summary>
        public static SMSModem SMS = new SMSModem();

        private static SMSSettings smsSettings;

        /// <summary>The modem's settings (table SMSSettings), read on first use.</summary>
        public static SMSSettings SMSSettings
        {
            get
            {
                if (smsSettings == null)
                {
                    using (SqlConnection connection = userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
                    {
                        smsSettings = SMSSettings.Load(connection);
                    }
                }
                return smsSettings;
            }
            set => smsSettings = value;
        }

        /// <summary>The password-reset requests made by SMS, waiting for the user to confirm them.</summary>
        public static SMS_ResetPassword SMS_RequestPasswordList = new SMS_ResetPassword();

        /// <summary>The SMS and mail texts of the programs, one set for each language.</summary>
        public static List<SMS_Global_Strings> SMSGlobalStrings = Enum.GetValues(typeof(LanguageTypes)).Cast<LanguageTypes>().Distinct()
            .Select(x => new SMS_Global_Strings { LanguageID = x }).ToList();

        /// <summary>A text with the site's variables filled in: the school's display name and name.</summary>
        public static string SMSReplaceWebVariables(string text, int webSiteID)
        {
            WebSettings site = WebSiteSettings[webSiteID];
            return (text ?? "").Replace("<School displayname>", site.DisplayName).Replace("<School name>", site.SchoolName);
        }

        /// <summary>One of the SMS texts with the site's and the user's variables filled in (user name, domain, password).</summary>
        public static async Task<string> GenerateGlobalSMS(string text, int webSiteID, string userName, string password)
        {
            string domain = "";
            using (SqlConnection connection = await userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
            {
                var command = new SqlCommand("Select Top 1 UserDomain From Students Where StudieNr = @UserName", connection);
                command.Parameters.AddWithValue("@UserName", userName ?? "");
                domain = Convert.ToString(await command.ExecuteScalarAsync());
            }
            return SMSReplaceWebVariables(text, webSiteID).Replace("<Username>", userName).Replace("<Domain>", domain).Replace("<Password>", password);
        }

        /// <summary>The SQL added to GenerateSMS's query of an activity's users: only users of the templates the site is set up with (ConfigurationTable).</summary>
        public static string GenerateTemplateNumbersString(UserVariables userVariables)
        {
            return "And (Students.TemplateNumber In (Select Number From ConfigurationTable))";
        }

        /// <summary>The SMS a user has sent within the days back.</summary>
        public static Task<int> SMSCount(string userName, string domain, int daysBack)
        {
            return CountSMSLog(userName, domain, false, daysBack, false);
        }

        /// <summary>The SMS a user (or everybody) has sent within the days back that did not reach the gateway or failed there.</summary>
        public static Task<int> CountErrorSMS(string userName, string domain, bool showAll, int daysBack)
        {
            return CountSMSLog(userName, domain, showAll, daysBack, true);
        }

        /// <summary>All the SMS a user (or everybody) has sent.</summary>
        public static Task<int> SMSTotalCount(string userName, string domain, bool showAll)
        {
            return CountSMSLog(userName, domain, showAll, 0, false);
        }

        /// <summary>The SMS not sent, of all time (days back 0) or within the days back.</summary>
        public static Task<int> CountNotSentSMS(string userName, string domain, bool showAll, int daysBack)
        {
            return CountSMSLog(userName, domain, showAll, daysBack, true);
        }

        private static async Task<int> CountSMSLog(string userName, string domain, bool showAll, int daysBack, bool errorsOnly)
        {
            string sql = "Select Count(*) From SMSLog Where (1 = 1)";
            if (!showAll)
            {
                sql += " And (SendFromUserName = @UserName) And (SendFromDomain = @Domain)";
            }
            if (daysBack > 0)
            {
                sql += " And (DateDiff(day, WhenSubmitted, GETDATE()) <= @DaysBack)";
            }
            if (errorsOnly)
            {
                // The log page's error statuses: not sent to the gateway, not sent, no status found.
                sql += " And (Status In (-1, 4, 5, 101))";
            }
            using (SqlConnection connection = await userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
            {
                var command = new SqlCommand(sql, connection);
                command.Parameters.AddWithValue("@UserName", userName ?? "");
                command.Parameters.AddWithValue("@Domain", domain ?? "");
                command.Parameters.AddWithValue("@DaysBack", daysBack);
                return Convert.ToInt32(await command.ExecuteScalarAsync());
            }
        }
            // ---- Mail: what the SMS pages send by mail to users without a mobile number ----

        /// <summary>The domains' service accounts with their mail accounts.</summary>
        public static List<DomainAccount> domainAccounts = new List<DomainAccount>();

        /// <summary>The mail accounts not tied to a domain (e.g. the Office 365 account).</summary>
        public static List<MailAccount> mailAccounts = new List<MailAccount>();

        /// <summary>
        /// The sender of mail sent on a user's behalf: through Office 365 only the account's own address may send;
        /// otherwise the user's own address, or the account's when the user has none.
        /// </summary>
        public static string ReturnMailSenderBasedOnMailProvider(string absolutePath, UserVariables userVariables, MailAccount mailAccount, string mailServerUserName, string userName, string domain)
        {
            if (mailAccount.MailProvider == MailProvider.Office365)
            {
                return mailServerUserName;
            }
            string address = GetEMailFromAD(absolutePath, userVariables, userName, domain);
            return string.IsNullOrWhiteSpace(address) ? mailServerUserName : address;
        }

        /// <summary>The mail address Active Directory holds for the user; empty when the directory has none or cannot be reached.</summary>
        public static string GetEMailFromAD(string absolutePath, UserVariables userVariables, string userName, string domain)
        {
            try
            {
                DomainAccount account = domainAccounts.FirstOrDefault(x => x.Domain.Equals(domain, StringComparison.OrdinalIgnoreCase));
                using (var entry = account == null ? new DirectoryEntry("LDAP://" + domain) : new DirectoryEntry("LDAP://" + domain, account.Username, account.Password))
                using (var searcher = new DirectorySearcher(entry, "(&(objectClass=user)(sAMAccountName=" + userName.Replace("(", "").Replace(")", "").Replace("*", "") + "))", new[] { "mail" }))
                {
                    SearchResult found = searcher.FindOne();
                    return found != null && found.Properties["mail"].Count > 0 ? Convert.ToString(found.Properties["mail"][0]) : "";
                }
            }
            catch (Exception ex)
            {
                objEventLog?.WriteEntry("(" + absolutePath + ")(GetEMailFromAD) " + domain + "\\" + userName + ": " + ex.Message, System.Diagnostics.EventLogEntryType.Warning);
                return "";
            }
        }
            /// <summary>
        /// The start of a web service call from another system: the caller's user name and password are checked by the
        /// site's log-in rule on the web site of the address called, whose licence must be valid; on success the connection
        /// to the database is opened for the call, else the error code is 1 and the message says why.
        /// </summary>
        public static void WebServiceCallInit(string userName, string password, ref SqlConnection connection, ref string errorMessage, ref int errCode, ref int webSiteID)
        {
            webSiteID = GetWebSiteIDFromHostHeaderName(HttpContext.Current.Request.ServerVariables["HTTP_HOST"]);
            if (webSiteID < 0 || !string.IsNullOrEmpty(WebSiteSettings[webSiteID].LicenseError))
            {
                errCode = 1;
                errorMessage = webSiteID < 0 ? "Unknown web site" : WebSiteSettings[webSiteID].LicenseError;
                return;
            }
            try
            {
                GetRealLoginInformation(UMSPrograms.Login, userName, password ?? "", true, LoginFrom.Login, LoginProvider.AD).GetAwaiter().GetResult();
                connection = userManagement.Connect2SQLServerNoErrorHandling("UMS Web");
                errCode = 0;
            }
            catch (Exception ex)
            {
                errCode = 1;
                errorMessage = ex.Message;
            }
        }
    }
}
