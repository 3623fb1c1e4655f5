/*
 * Serves two password endpoints for the calling web site: one returns the site's password policy
 * text in a requested language, the other lets a user change his own password. Both actions first
 * run two license checks, and every argument arrives Base64Url-encoded and is decoded before use.
 * A change is checked against the complexity rules and then applied to the directory domain or to
 * the cloud account, depending on the site's login source. Afterwards it is stored in the database
 * and the user's tokens are deleted. Failures become BadRequest bodies, and database errors are
 * reported only as a fixed text.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Web.Http;
using Microsoft.Data.SqlClient;
using ELDANOR.Common;
using ELDANOR.Common.SSO;
using ELDANOR.Data.Models;
using ELDANOR.Data.Models.Password;
using ELDANOR.Licenses;
using FenvoRo.Models;

namespace FenvoRo.Controllers;

using static ControllerBase;

public class PasswordController : ApiController
{
    /// <summary>
    /// Returns a new Settings object in which only the policy description for the caller's web site
    /// is set.
    /// </summary>
    public async Task<IHttpActionResult> GetChangePasswordSettings(string language)
    {
        using var localSqldbConnection = await GetSqlConnectionAsync();

        try
        {
            // Both checks run before any argument is decoded; if one throws HttpResponseException,
            // the first catch returns its response unchanged.
            CheckLicense(Request, LicenseTypes.STUDENT);
            CheckLicense(Request, LicenseTypes.NEW_API_AND_API_KEYS);

            language = Base64UrlDecode(language);


            var languageType = ControllerBase.StringLanguageToLanguageType(language);


            Settings sendObject = new();
            var webSiteId = GetWebSiteId(Request);
            // The DK description is chosen only when the language enum's numeric value is 0; every
            // other value falls back to the US description.
            if (((int)languageType).ToString().ToLower() == "0")
                sendObject.ResetPasswordPolicyDescription = Global_asax.WebSiteSettings[webSiteId].PasswordPolicyDescriptionDK;
            else
                sendObject.ResetPasswordPolicyDescription = Global_asax.WebSiteSettings[webSiteId].PasswordPolicyDescriptionUS;


            return Ok(sendObject);
        }
        catch (HttpResponseException ex)
        {
            return ResponseMessage(ex.Response);
        }
        catch (SqlException ex)
        {
            // SQL errors are logged in full, but the client only gets a fixed text, while other
            // exceptions expose their message.
            WriteEntry(Global_asax.userManagement.GetActualAsyncMethodName("GetChangePasswordSettings"), ex);
            return BadRequest("Database failure");
        }
        catch (Exception ex)
        {
            WriteEntry(Global_asax.userManagement.GetActualAsyncMethodName("GetChangePasswordSettings"), ex);
            return BadRequest(ex.Message);
        }
    }


    [HttpPost]
    public async Task<IHttpActionResult> ChangePassword(string username, string language, string oldPassword, string newPassword, string repeatNewPassword)
    {
        var webSiteId = GetWebSiteId(Request);

        try
        {
            CheckLicense(Request, LicenseTypes.STUDENT);
            CheckLicense(Request, LicenseTypes.NEW_API_AND_API_KEYS);

            // All five values must be valid Base64Url; a decoding failure ends in the general
            // catch with the raw username logged.
            username = Base64UrlDecode(username);
            language = Base64UrlDecode(language);
            oldPassword = Base64UrlDecode(oldPassword);
            newPassword = Base64UrlDecode(newPassword);
            repeatNewPassword = Base64UrlDecode(repeatNewPassword);

            // A non-empty message means the new password breaks the site's rules; it is returned
            // as a PasswordPolicy error before any account is touched.
            var message = await Global_asax.TestPasswordComplexity(newPassword, username, webSiteId);

            if (!String.IsNullOrEmpty(message))
            {
                ELDANOR.ELDANORException pe = new ELDANOR.ELDANORException(message, ELDANOR.ELDANORExceptionCode.PasswordPolicy);

                return BadRequest(Global_asax.GetELDANORErrorStr(pe.ExceptionCode, pe));
            }

            ELDANOR.Data.Models.UserVariables UserVariablesObject;
            var LoginFrom = Global_asax.WebSiteSettings[webSiteId].UseLoginFrom;


            if (LoginFrom == LoginFrom.DomainFile)
            {
                // The given username is resolved to the real account name and domain, which the
                // reset and the stored password then use.
                UserVariablesObject = await Global_asax.GetRealLoginInformation(ELDANORPrograms.ELDANORAcademic, username);
                var languageType = ControllerBase.StringLanguageToLanguageType(language);


                // Domains are compared in lower case, so the lookup ignores case; with no stored
                // entry the change stops with an AD_LDAP_Domain error.
                var domainAccount = Global_asax.domainAccounts.FirstOrDefault(f => f.Domain.ToLower() == UserVariablesObject.Domain.ToLower());
                if (domainAccount == null)
                {
                    ELDANOR.ELDANORException d = new ELDANOR.ELDANORException("No domain settings found in database for domain = " + UserVariablesObject.Domain,    ELDANOR.ELDANORExceptionCode.AD_LDAP_Domain);

                    return BadRequest(Global_asax.GetELDANORErrorStr(d.ExceptionCode, d));
                }

                // The reset runs with the domain's stored account credentials, and the old
                // password and the repeat are passed along to it.
                Global_asax.AD_WEB.ResetPassword(UserVariablesObject.UserName, newPassword, repeatNewPassword, oldPassword, UserVariablesObject.Domain, domainAccount.Username, domainAccount.Password, Global_asax.WebSiteSettings[webSiteId].IgnoreADLockout);
            }
            else if (LoginFrom == LoginFrom.Azure365)
            {
                // A cloud user's old password is Microsoft's to check: the user logged in to the app (his token) sets a new one, repeated alike.
                using (var tokenConnection = await GetSqlConnectionAsync())
                    if (!string.Equals(TokenManager.DecodeToken(tokenConnection, Request).GetUsername(), username, StringComparison.OrdinalIgnoreCase))
                        throw new ELDANOR.ELDANORException("Not the user logged in: " + username, ELDANOR.ELDANORExceptionCode.Username);
                // The repeat is compared here because the cloud reset call below receives only the
                // new password.
                if (newPassword != repeatNewPassword)
                    throw new ELDANOR.ELDANORException("The new password and its repeat differ", ELDANOR.ELDANORExceptionCode.PasswordsDoNotMatch);
                // The empty domain makes the success log below show a blank domain for cloud
                // users.
                UserVariablesObject = new ELDANOR.Data.Models.UserVariables { UserName = username, Domain = "" };
                await Global_asax.Office365ResetPasswordForUser(username, newPassword, false);
            }
            else
            {
                // NotSupportedException is not an ELDANORException, so it reaches the last catch
                // and its message is returned.
                throw new NotSupportedException("You can not use this feature when using " + Global_asax.WebSiteSettings[webSiteId].UseLoginFrom.ToString());
            }

            // This runs only after the account reset returned without throwing, and it records the
            // resolved name with "ELDANOR APP" as the source.
            await Global_asax.InsertPasswordIntoDB(UserVariablesObject.UserName, newPassword, "ELDANOR APP");

            using var eldanorConnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("");

            // Tokens are deleted for the decoded request username, not the resolved account name.
            TokenManager.DeleteAllTokenForUser(eldanorConnection, username);

            WriteEntry("(" + HttpContext.Current.Request.Url.AbsolutePath + ")(" + Global_asax.userManagement.GetActualAsyncMethodName("ChangePassword") + ")", "Reset own password.\r\n" +
            "User : " + UserVariablesObject.UserName + "\r\n" +
            "Domain : " + UserVariablesObject.Domain, EventLogEntryType.Information);

            // Success is reported through the same error-code body with the code None.
            return Ok(GetErrorCode(ELDANOR.ELDANORExceptionCode.None, "Password reset success"));
        }
        catch (ELDANOR.ELDANORException e)
        {
            // This is logged as a Warning, not an Error, because these are expected rule failures
            // such as a wrong old password.
            WriteEntry(Global_asax.userManagement.GetActualAsyncMethodName("ChangePassword") + " (" + username + ")", e, EventLogEntryType.Warning);

            var translatedMessage = e.Message;

            // Three codes get a translated text; any other code, such as PasswordsDoNotMatch,
            // keeps its own message. The new exception keeps the code and passes the original
            // along.
            switch (e.ExceptionCode)
            {
                case ELDANOR.ELDANORExceptionCode.Username:
                    translatedMessage = Global_asax.GetTranslationText("wrong_username");
                    break;
                case ELDANOR.ELDANORExceptionCode.PasswordIncorrect:
                    translatedMessage = Global_asax.GetTranslationText("wrong_old_password");
                    break;
                case ELDANOR.ELDANORExceptionCode.PasswordPolicyUnchanged:
                    translatedMessage = Global_asax.GetTranslationText("the_new_password_must_be_different_from_the_old_one");
                    break;
            }

            ELDANOR.ELDANORException pe = new ELDANOR.ELDANORException(translatedMessage, e.ExceptionCode, e);

            return BadRequest(Global_asax.GetELDANORErrorStr(pe.ExceptionCode, pe));
        }
        catch (HttpResponseException ex)
        {
            return ResponseMessage(ex.Response);
        }
        catch (SqlException ex)
        {
            WriteEntry(Global_asax.userManagement.GetActualAsyncMethodName("ChangePassword"), ex);
            return BadRequest("Database failure");
        }
        catch (Exception ex)
        {
            // Unexpected errors are logged at Error level with the request path and the username,
            // and the exception text goes to the client.
            WriteEntry("(" + HttpContext.Current.Request.Url.AbsolutePath + ")(" + Global_asax.userManagement.GetActualAsyncMethodName("ChangePassword") + ")", "Username : " + username + "\r\n" +
            string.Join("\r\n", ex), EventLogEntryType.Error);
            return BadRequest(ex.Message);
        }
    }
}
