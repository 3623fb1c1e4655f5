using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Web;
using System.Web.Security;
using ComponentSpace.SAML2;
using ELDANOR;
using ELDANOR.Common;
using ELDANOR.Common.SSO;
using Microsoft.Data.SqlClient;
using static FenvoRo.WebSettings;

namespace FenvoRo
{
    // Single sign-on: the SSO settings of a web site (set up on the SSO set-up page), the end of a SAML log-in and its errors.
    public partial class Global_asax
    {
        /// <summary>
        /// The SSO settings of the SSO set-up (SSOSettings) a web site uses (UMSWebGeneralSettings.SSOSettings_ID): its
        /// identity providers (SSOSetting) with whether each is enabled and forced; none when the site uses no SSO set-up.
        /// </summary>
        public static List<ssoSetting> LoadSSOSettings(SqlConnection connection, object ssoSettingsID)
        {
            var settings = new List<ssoSetting>();
            if (ssoSettingsID == null || ssoSettingsID == DBNull.Value)
            {
                return settings;
            }
            var command = new SqlCommand(@"
Select SSOSetting.*, SSOSettings_SSOSetting.Enable, SSOSettings_SSOSetting.Force
From SSOSettings_SSOSetting
Join SSOSetting On (SSOSetting.ID = SSOSettings_SSOSetting.SSOSetting_ID)
Where
(SSOSettings_SSOSetting.SSOSettings_ID = @SSOSettingsID)
", connection);
            command.Parameters.AddWithValue("@SSOSettingsID", ssoSettingsID);
            using (SqlDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    settings.Add(new ssoSetting
                    {
                        ID = (int)reader["ID"],
                        Description = Convert.ToString(reader["Description"]),
                        Name = Convert.ToString(reader["Name"]),
                        SingleSignOnServiceUrl = Convert.ToString(reader["SingleSignOnServiceUrl"]),
                        SingleLogoutServiceUrl = Convert.ToString(reader["SingleLogoutServiceUrl"]),
                        SignAuthnRequest = reader["SignAuthnRequest"] as bool? ?? false,
                        WantSAMLResponseSigned = reader["WantSAMLResponseSigned"] as bool? ?? false,
                        WantAssertionSigned = reader["WantAssertionSigned"] as bool? ?? false,
                        WantAssertionEncrypted = reader["WantAssertionEncrypted"] as bool? ?? false,
                        PartnerCertificateFile = Convert.ToString(reader["PartnerCertificateFile"]),
                        SSOType = (SSOTypes)(reader["SSOType_ID"] as int? ?? 0),
                        Enabled = reader["Enable"] as bool? ?? false,
                        ForcedLogin = reader["Force"] as bool? ?? false,
                        LocalCertificateFile = Convert.ToString(reader["LocalCertificateFile"]),
                        LocalCertificatePassword = userManagement.GetDecryptedValue(Convert.ToString(reader["LocalCertificatePassword"]))
                    });
                }
            }
            return settings;
        }

        /// <summary>
        /// Logs in the user an identity provider vouched for, as the log-in page does: the user's variables in the session,
        /// the forms cookie, and on to the log-in page, which sends the user on to the address the log-in began from
        /// (the relay state). A user the site does not know ends on the error page.
        /// </summary>
        public static async Task CompleteSSOLogin(HttpResponse response, HttpContext context, string username, string relayState)
        {
            try
            {
                var userVariables = await GetRealLoginInformation(UMSPrograms.Login, username, null, true, LoginFrom.WebSSO, LoginProvider.Unknown);
                context.Session["UserVariables"] = userVariables;
                if (!string.IsNullOrEmpty(relayState))
                {
                    context.Session["FromHTTP"] = relayState;
                }
                FormsAuthentication.SetAuthCookie(userVariables.Domain + "\\" + userVariables.UserName, false);
                response.Redirect("/login/default.aspx", false);
                context.ApplicationInstance.CompleteRequest();
            }
            catch (Exception ex)
            {
                CheckSSOError(ex, context.Request, response, context, username, null);
            }
        }

        /// <summary>
        /// A single sign-on that failed (a SAML response refused, or a user the site does not know): logged, and the user
        /// sent to the error page with the reason.
        /// </summary>
        public static void CheckSSOError(Exception exception, HttpRequest request, HttpResponse response, HttpContext context, string username, string partnerIdpName)
        {
            objEventLog.WriteEntry("(SSO " + request.Url.AbsolutePath + ") the single sign-on of '" + username + "' failed; configuration: "
                + GetCurrentSamlConfiguration() + "; PartnerIDP: " + partnerIdpName + "\r\n" + string.Join(",", exception), EventLogEntryType.Error);

            string[] errorMessage = SetErrorMessage(9);
            errorMessage[0] = exception is UMSException userException && userException.ExceptionCode == UMSExceptionCode.UserNotFound
                ? "The user '" + username + "' is not known by UMS."
                : exception.Message;
            context.Session["ErrorMessage"] = errorMessage;
            response.Redirect("/ErrorMessage.aspx", false);
            context.ApplicationInstance.CompleteRequest();
        }
    }
}
