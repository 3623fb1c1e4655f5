/*
 * Signs a user in from an OAuth access token issued by Microsoft 365 or Google. The token comes
 * from the query string or the Authorization header. It is sent as a bearer token to Microsoft
 * Graph's /me or Google's userinfo endpoint, selected by the callersystem value. The returned
 * userPrincipalName or email is mapped to a local user name through SQL tables. The user's login
 * information is then stored in Session, a forms authentication cookie is set, and the user is
 * redirected to the login page with an optional target URL. The page does nothing without an SSO
 * license.
 */
using System;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using System.Net;
using System.Web;
using System.Web.UI;
using ELDANOR.Common;
using System.Data.Common;

namespace FenvoRo
{
    public partial class oauth : UMSPage
    {
        private const string WEBSERVICE_URL_MSo365 = "https://graph.microsoft.com/v1.0/me";
        private const string WEBSERVICE_URL_GOOGLE = "https://www.googleapis.com/oauth2/v1/userinfo?alt=json";
        public oauth() : base(false)
        {
            Load += Page_Load;
        }

        protected async void Page_Load(object sender, EventArgs e)
        {
            if (!LicenseCheck())
                return;
            string token = Request.QueryString["token"];
            string targetUrl = Request.QueryString["targeturl"];
            // A missing callersystem converts to 0. A non-numeric value throws a FormatException
            // that this page does not catch.
            ELDANOR.Common.ExternalPrograms callerSystem = (ELDANOR.Common.ExternalPrograms)Convert.ToInt32(Request.QueryString["callersystem"]);

            if (string.IsNullOrWhiteSpace(token))
                token = GetAuthHeaderFromRequest();

            if (token != null && !String.IsNullOrEmpty(token))
            {
                WebRequest webRequest;
                // Only these two caller systems create a request. Any other value leaves
                // webRequest null, and the page ends without output or redirect.
                if (callerSystem == ELDANOR.Common.ExternalPrograms.MSOffice365)
                {
                    webRequest = WebRequest.Create(WEBSERVICE_URL_MSo365);
                }
                else if (callerSystem == ELDANOR.Common.ExternalPrograms.GoogleApps)
                {
                    webRequest = WebRequest.Create(WEBSERVICE_URL_GOOGLE);
                }
                else
                {
                    webRequest = null;
                }

                if (webRequest != null)
                {
                    webRequest.Method = "GET";
                    // The timeout is in milliseconds, so 60000 is one minute.
                    webRequest.Timeout = 60000;
                    webRequest.ContentType = "application/json";
                    // The provider validates the token. A rejected token returns a non-success
                    // status, which makes GetResponse throw a WebException.
                    webRequest.Headers.Add("Authorization", "Bearer " + token);

                    using (System.IO.Stream stream = webRequest.GetResponse().GetResponseStream())
                    {
                        using (var oStreamReader = new System.IO.StreamReader(stream))
                        {
                            string upn;
                            // parseResult will hold the content of the requested web service
                            var parseResult = JsonNode.Parse(oStreamReader.ReadToEnd()).AsObject();
                            

                            // Google's userinfo response names the address "email", while Graph
                            // names the account "userPrincipalName". Every non-Google caller
                            // reaching here is Microsoft 365, because other values never build a
                            // request.
                            if (callerSystem == ELDANOR.Common.ExternalPrograms.GoogleApps)
                            {
                                parseResult.TryGetPropertyValue("email", out var upnGoogle);
                                upn = upnGoogle.ToString();
                            }
                                
                            else
                            {
                                parseResult.TryGetPropertyValue("userPrincipalName", out var upnLiveAtEdu);
                                upn = upnLiveAtEdu.ToString();
                            }

                            string username = await ResolveUsername(upn, callerSystem);
                            // An empty result covers both an address with no matching row and a
                            // caller system with no lookup query.
                            if (string.IsNullOrEmpty(username))
                            throw new Exception("User not found in UMS.");

                            // Get user info and save it to the user variables
                            var userVariables = await Global_asax.GetRealLoginInformation(ELDANOR.Common.UMSPrograms.oauth, username);
                            Session["UserVariables"] = userVariables;
                            // The cookie name has the form Domain\UserName and is not persistent,
                            // so it lasts only for the browser session.
                            System.Web.Security.FormsAuthentication.SetAuthCookie(userVariables.Domain + "\\" + userVariables.UserName, false);

                            if (!string.IsNullOrEmpty(targetUrl))
                            {
                                // The path is made relative to the parent folder and then
                                // URL-encoded. For example, "/portal/" becomes "../portal/", and
                                // "portal" becomes "../portal", stored as "..%2fportal".
                                if (targetUrl.EndsWith("/"))
                                {
                                    Session["FromHTTP"] = HttpUtility.UrlEncode(".." + targetUrl);
                                }
                                else
                                {
                                    Session["FromHTTP"] = HttpUtility.UrlEncode("../" + targetUrl);
                                }
                            }
                            
                            // Passing false avoids ending the thread, and CompleteRequest then
                            // skips the rest of the pipeline so the redirect is sent cleanly.
                            Response.Redirect(@"..\login\default.aspx", false);
                            this.Context.ApplicationInstance.CompleteRequest();
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the header value with a leading "Bearer " removed, matched case-insensitively.
        /// Any other scheme is returned unchanged, including its scheme word.
        /// </summary>
        private string GetAuthHeaderFromRequest()
        {
            var authorizationHeader = HttpContext.Current.Request.Headers.Get("Authorization");
            if (String.IsNullOrWhiteSpace(authorizationHeader))
                throw new Exception("Auth header is missing in oauth");
            if (authorizationHeader.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
                authorizationHeader = authorizationHeader.Substring("Bearer ".Length).Trim();

            return authorizationHeader;
        }

        /// <summary>
        /// Uses the ssoLicense flag of the site matched by the Host header. Without the license it
        /// stores message 6 and redirects to /ErrorMessage.aspx. The caller must stop when this
        /// returns false.
        /// </summary>
        private bool LicenseCheck()
        {
            if (!Global_asax.WebSiteSettings[Global_asax.GetWebSiteIDFromHostHeaderName(Request.ServerVariables["HTTP_HOST"])].ssoLicense)
            {
                Session["ErrorMessage"] = Global_asax.SetErrorMessage(6);
                Response.Redirect("/ErrorMessage.aspx", false);
                this.Context.ApplicationInstance.CompleteRequest();
                return false;
            }
            return true;
        }
        /// <summary>
        /// Maps the address from the provider to a local user name with a parameterised query and
        /// returns "" when nothing matches. For Google, the learners table is checked first and the
        /// teachers table only if no learner has that MailAlias. The connection is always disposed
        /// in the finally block, including on the early returns.
        /// </summary>
        private async Task<string> ResolveUsername(string upn, ELDANOR.Common.ExternalPrograms CallerSystem)
        {
            var localSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web");
            try
            {
                string sqlCommandText = "";
                if (CallerSystem == ELDANOR.Common.ExternalPrograms.MSOffice365)
                {
                    sqlCommandText =
                    @"
select top 1 UserName from LiveAtEdu_Users where UPN = @UPN
";
                }
                else if (CallerSystem == ELDANOR.Common.ExternalPrograms.GoogleApps)
                {
                    sqlCommandText =
                    @"
if Exists(select top 1 1 from GoogleApps_Learners where MailAlias = @UPN)
	Select top 1 UserName from GoogleApps_Learners where MailAlias = @UPN
Else
	Select top 1 UserName from GoogleApps_Teachers where MailAlias = @UPN
";
                }

                if (string.IsNullOrEmpty(sqlCommandText))
                    return "";

                Microsoft.Data.SqlClient.SqlCommand sqlCommand = new Microsoft.Data.SqlClient.SqlCommand(sqlCommandText, localSQLDBConnection);
                // The address is bound as the @UPN parameter rather than pasted into the SQL text.
                sqlCommand.Parameters.AddWithValue("UPN", upn);

                var dr = await sqlCommand.ExecuteReaderAsync();
                if (dr.HasRows == false)
                {
                    dr.Close();
                    return "";
                }
                else
                {
                    // Only the first row is read. "top 1" without ORDER BY returns an arbitrary
                    // single match when several rows share the address.
                    dr.Read();
                    var username = Convert.ToString((dr["UserName"]));
                    dr.Close();
                    return username;
                }
            }
            finally
            {
                localSQLDBConnection?.Dispose();
            }
        }
    }
}
