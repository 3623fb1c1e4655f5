using System;
using System.DirectoryServices;
using System.Threading.Tasks;
using System.Web;
using Microsoft.Data.SqlClient;
using ELDANOR;
using ELDANOR.Common;
using ELDANOR.Common.SSO;
using ELDANOR.Data.Utilities;

namespace FenvoRo
{
    // The members the web services for other systems (Reindex, Safeticket, NorvoRix, DataExport, Bibliomatik) use to let a
    // calling system in: its web service user of the module, and (for a user's log-in) the user's own password.
    public partial class Global_asax
    {
        /// <summary>Error code of a web service call whose select failed.</summary>
        public const int SQLSelectErrorCode = 7;
        /// <summary>Error code of a web service call whose result could not be read.</summary>
        public const int ReadSQLResultErrorCode = 8;

        /// <summary>Error code when the site of the address called is unknown or its licence is not valid.</summary>
        public const int WebServiceSiteErrorCode = 1;
        /// <summary>Error code when the web service user or password is wrong for the module.</summary>
        public const int WebServiceLoginErrorCode = 2;
        /// <summary>Error code when the user's own log-in or password is wrong.</summary>
        public const int UserLoginErrorCode = 3;

        /// <summary>The site's own web service user, which its test benches call the services as: let in for every module,
        /// its password made anew at each start and known only inside the site.</summary>
        public static readonly string WebServiceAnonymousUserName = "UMSWebAnonymous";
        public static readonly string WebServiceAnonymousPassword = Guid.NewGuid().ToString("N");

        /// <summary>
        /// Lets a calling system in: the site of the address called must be known and licensed, the web service user and
        /// password must be a WebLogins row of the module, and when a user's log-in is given his password must be his (the
        /// site's log-in rule). On success errCode is 0, the connection to the database is open for the call and
        /// idFromWebLogins is the web service user's row; else errCode and errorMessage say why and no connection is open.
        /// </summary>
        public static void CheckUserAndPassword(string webServiceUser, string webServicePassword, string userLogin, string userPassword, int moduleType,
            out string errorMessage, out int errCode, out SqlConnection connection, out int idFromWebLogins)
        {
            errorMessage = "";
            errCode = 0;
            connection = null;
            idFromWebLogins = -1;

            int webSiteID = GetWebSiteIDFromHostHeaderName(HttpContext.Current.Request.ServerVariables["HTTP_HOST"]);
            if (webSiteID < 0 || !string.IsNullOrEmpty(WebSiteSettings[webSiteID].LicenseError))
            {
                errCode = WebServiceSiteErrorCode;
                errorMessage = webSiteID < 0 ? "Unknown web site" : WebSiteSettings[webSiteID].LicenseError;
                return;
            }

            try
            {
                connection = userManagement.Connect2SQLServerNoErrorHandling("UMS Web");
                if (webServiceUser == WebServiceAnonymousUserName && webServicePassword == WebServiceAnonymousPassword)
                {
                    idFromWebLogins = 0;
                }
                var command = new SqlCommand("Select ID, Password From WebLogins Where UserName = @UserName And ModuleType = @ModuleType", connection);
                command.Parameters.AddWithValue("@UserName", webServiceUser ?? "");
                command.Parameters.AddWithValue("@ModuleType", moduleType);
                using (SqlDataReader reader = command.ExecuteReader())
                {
                    if (idFromWebLogins < 0 && reader.Read() && Convert.ToString(reader["Password"]) == webServicePassword)
                    {
                        idFromWebLogins = Convert.ToInt32(reader["ID"]);
                    }
                }
                if (idFromWebLogins < 0)
                {
                    errCode = WebServiceLoginErrorCode;
                    errorMessage = "Wrong web service user or password for '" + webServiceUser + "'";
                }
                else if (userLogin != null)
                {
                    GetRealLoginInformation(UMSPrograms.Login, userLogin, userPassword ?? "", true, LoginFrom.Login, LoginProvider.AD).GetAwaiter().GetResult();
                }
            }
            catch (UMSException ex)
            {
                errCode = UserLoginErrorCode;
                errorMessage = ex.Message;
            }
            catch (SqlException ex)
            {
                errCode = SQLSelectErrorCode;
                errorMessage = ex.Message;
            }

            if (errCode != 0 && connection != null)
            {
                connection.Close();
                connection = null;
            }
        }

        /// <summary>
        /// The log-in check of a calling system for a user: the web service user and password and the user's log-in and
        /// password come encrypted with the service's hash. Returns the result as XML with error code 0; a refusal is thrown as
        /// a UMSException whose message is the result with the error code and message.
        /// </summary>
        public static string CheckADLogin(string hash, string webServiceUser, string webServicePassword, string userLogin, string userPassword, int moduleType)
        {
            CheckUserAndPassword(PasswordCrypto.Decrypt(webServiceUser, hash), PasswordCrypto.Decrypt(webServicePassword, hash),
                PasswordCrypto.Decrypt(userLogin, hash), PasswordCrypto.Decrypt(userPassword, hash), moduleType,
                out string errorMessage, out int errCode, out SqlConnection connection, out _);
            connection?.Close();

            string result = "<CheckUserAndPasswordResult>\r\n<ErrorCode>" + errCode + "</ErrorCode>\r\n<ErrorMessage>" + HttpUtility.HtmlEncode(errorMessage)
                + "</ErrorMessage>\r\n</CheckUserAndPasswordResult>";
            if (errCode != 0)
            {
                throw new UMSException(result);
            }
            return result;
        }

        /// <summary>Whether the table is in the database of the connection.</summary>
        public static async Task<bool> DoesTableExist(string tableName, SqlConnection connection)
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

        /// <summary>A UserManagement of its own for a program, on the site's database.</summary>
        public static Task<UserManagement.UserManagement> GetUserManagementInstance(string applicationName)
        {
            return Task.FromResult(new UserManagement.UserManagement
            {
                StudentsServer = userManagement.StudentsServer,
                StudentsServerDataBaseName = userManagement.StudentsServerDataBaseName,
                StudentsServerUser = userManagement.StudentsServerUser,
                StudentsServerPassword = userManagement.StudentsServerPassword,
                SQLConnectionEncryption = userManagement.SQLConnectionEncryption,
                SQLConnectionTrustServerCertificate = userManagement.SQLConnectionTrustServerCertificate,
                CommandTimeOut = userManagement.CommandTimeOut,
                PrivateBinPath = userManagement.PrivateBinPath
            });
        }

        /// <summary>
        /// The address of a Microsoft 365 page (SharePoint site, OneNote class notebook) that signs the user in with his own
        /// account: his user principal name handed to the sign-in as the login hint.
        /// </summary>
        public static string ConvertURLToMSSSOUrl(string url, int webSiteID, string upn)
        {
            if (string.IsNullOrEmpty(url) || string.IsNullOrEmpty(upn))
            {
                return url;
            }
            return url + (url.Contains("?") ? "&" : "?") + "login_hint=" + HttpUtility.UrlEncode(upn);
        }

        public static partial class AD_WEB
        {
            /// <summary>Checks a user's password in his domain by binding to the directory as him; throws when it fails.</summary>
            public static void CheckLogin(string userName, string password, string domain)
            {
                // a bind with a name and no password is an anonymous bind, which the directory lets through
                if (string.IsNullOrEmpty(password))
                    throw new Novell.Directory.Ldap.LdapException("Invalid Credentials", Novell.Directory.Ldap.LdapException.INVALID_CREDENTIALS, null);
                SearchResult user = GetUserInfoNew(userName, userManagement.Connect2Domain(domain)) ?? throw new UMSException("User '" + userName + "' not found in " + domain, UMSExceptionCode.UserNotFound);
                string dn = Convert.ToString(user.Properties["distinguishedName"][0]);
                BindAndModify(domain, dn, password, dn);
            }
        }
    }
}
