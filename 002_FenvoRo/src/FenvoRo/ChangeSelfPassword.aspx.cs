/*
 * Lets a signed-in user change their own password, and routes the change to Active Directory or to
 * Azure AD through Microsoft Graph, depending on the site's configured login source. Page_Load
 * runs on every request and sets UsePWDReset and UseAzureAD from the session's UserVariables
 * before any click handler reads them. Users who log in by Email or SMS provider get a reset with
 * no old password. Other users do a verified change. ChangePassword_OKButton_Click checks the
 * form, calls the provider, records the new password through Global_asax.InsertPasswordIntoDB, and
 * reports every outcome in the ChangeConfirmDialog popup. CloseConfirm marks whether dismissing
 * that popup should also leave the page.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text.Json;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using ELDANOR.Data.Models;
using UMS.UI;
using static ELDANOR.GlobalDBMessages;
using static ELDANOR.Utilities;
using System.Net.Http;
using System.Net.Http.Headers;
using ELDANOR.Common.SSO;
using Graph.API;
using ELDANOR.Common;
using ELDANOR;
using UMS.API;

namespace FenvoRo
{
    public partial class ChangeSelfPassword : UMSPage
    {
        /// <summary>
        /// Filled only on the first Azure AD load, from the user's Graph connection, for use by the
        /// page outside this code-behind. These fields stay null on postbacks.
        /// </summary>
        public string _clientId;
        public string authority;
        public string redirectUri;
        public bool UseAzureAD = false;
        /// <summary>
        /// True when the session's login provider is Email or SMS. Page_Load sets it on every
        /// request, and the OK click handler reads it to skip the old-password check and to pick
        /// the reset call instead of the change call.
        /// </summary>
        public bool UsePWDReset = false;
        public bool UseUMSToChangePassword = true;

        public ChangeSelfPassword() : base(true) { Load += new EventHandler(Page_Load); }

        protected async void Page_Load(object sender, EventArgs e)
        {
            ChangeConfirmPopup.Height = new Unit(200, UnitType.Pixel);
            ChangeConfirmPopup.Width = new Unit(400, UnitType.Pixel);
            UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];
            if (!Page.IsPostBack)
            {
                // Azure AD sites must have UseUMSToChangePassword enabled. Otherwise the page logs
                // an error and throws on its first load.
                if (Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].UseLoginFrom == LoginFrom.AzureAD)
                {
                    UseUMSToChangePassword = Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].UseUMSToChangePassword;
                    if (UseUMSToChangePassword)
                    {
                        // The lookup is keyed by session user name. An empty result stops the page
                        // with an error popup whose CloseConfirm is checked, so dismissing it
                        // leaves the page.
                        List<Global_asax.Office365UserInfo> Users = await Global_asax.GetGraphClientsForUsers(new List<string> { UserVariablesObject.UserName });
                        if (Users.Count == 0)
                        {
                            Global_asax.objEventLog.WriteEntry($"(" + HttpContext.Current.Request.Url.AbsolutePath + ")(" + Global_asax.userManagement.GetActualAsyncMethodName() + ")\r\nCould not find user in UMS database.\r\nUser : " + UserVariablesObject.ExternalLoginID, EventLogEntryType.Information);
                            ConfirmHeaderText.Text = Global_asax.GetTranslationText("error");
                            ConfirmText.Text = "<span style='color:red;'>No user found for change password. Please try again.</span>";
                            CloseConfirm.Checked = true;
                            ChangeConfirmDialog.Show();
                            return;
                        }
                        UseAzureAD = true;
                        // First with a predicate throws if no returned entry has exactly this user
                        // name, even when Count is above zero, because == is case-sensitive.
                        Global_asax.Office365UserInfo User = Users.First(x => x.UserName == UserVariablesObject.UserName);
                        _clientId = User.GraphClient.connection.ClientId;
                        // The authority is the Microsoft login host followed by the tenant ID. The
                        // redirect is the current request host over https.
                        authority = "https://login.microsoftonline.com/" + User.GraphClient.connection.TenantId;
                        redirectUri = "https://" + Request.ServerVariables["HTTP_HOST"];
                    }
                    else
                    {
                        Global_asax.objEventLog.WriteEntry($"(" + HttpContext.Current.Request.Url.AbsolutePath + ")\r\n" + HttpContext.Current.Request.ServerVariables["HTTP_HOST"] + "\r\nThis is not allowed when using Azure AD", EventLogEntryType.Error);
                        throw new Exception("This is not allowed when using Azure AD");
                    }
                }
                ChangeLanguage();
            }
            // This check runs on postbacks too. The OK button stays disabled until the posted
            // txtGraphToken is non-empty, because that text is sent later as the Bearer token for
            // the Graph changePassword call.
            if (Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].UseLoginFrom == LoginFrom.AzureAD && Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].UseUMSToChangePassword)
            {
                ChangePassword_OKButton.Enabled = !string.IsNullOrEmpty(txtGraphToken.Text);
            }
            // This runs after the Azure AD block, so it can override it. For Email or SMS users
            // the old-password row is hidden and UseAzureAD is cleared.
            UsePWDReset = UserVariablesObject.LoginProvider == LoginProvider.Email || UserVariablesObject.LoginProvider == LoginProvider.SMS;
            if (UsePWDReset)
            {
                OldPasswordSection.Visible = false;
                UseAzureAD = false;
            }
        }

        private void ChangeLanguage()
        {
            ChangeYourPasswordPopupHeaderLbl.Text = Global_asax.GetTranslationText("change_your_password");
            // The policy text is HTML in a label, so CRLF becomes <br>. Tooltips are plain text,
            // so the lines below turn <br> back into CRLF.
            ChangeYourPasswordHelpTextLbl.Text = Global_asax.GetTranslationText("here_you_can_change_your_existing_password") + "<br>" + GetPasswordPolicyDescription().Replace("\r\n", "<br>");
            ChangeYourPasswordOldPassLbl.Text = Global_asax.GetTranslationText("old_password");
            ChangeYourPasswordNewPassLbl.Text = Global_asax.GetTranslationText("new_password");
            ChangeYourPasswordNewPassRepeatLbl.Text = Global_asax.GetTranslationText("repeat_new_password");
            ChangeYourPasswordOldPass.ToolTip = Global_asax.GetTranslationText("enter_your_current_password_this_field_is_required").Replace("<br>", "\r\n");
            ChangeYourPasswordNewPass.ToolTip = Global_asax.GetTranslationText("enter_your_new_password_remember_that_the_new_password_must_meet_the_rules_of_complexity_this_field_is_required").Replace("<br>", "\r\n");
            ChangeYourPasswordNewPassRepeat.ToolTip = Global_asax.GetTranslationText("reenter_your_new_password_this_field_is_required").Replace("<br>", "\r\n");
            CloseButton.ToolTip = Global_asax.GetTranslationText("cancel_all_changes_and_close_window").Replace("<br>", "\r\n");
            ChangePassword_OKButton.ToolTip = Global_asax.GetTranslationText("change_my_password").Replace("<br>", "\r\n");
            ChangePassword_OKButton.Text = Global_asax.GetTranslationText("change");
            WaitTextLbl.Text = Global_asax.GetTranslationText("please_wait");
        }

        public string GetPasswordPolicyDescription()
        {
            UserVariables userVariables = (UserVariables)Session["UserVariables"];
            // Danish users get the DK description. Every other language gets the US one.
            if (userVariables.LanguageID == LanguageTypes.Danish) return Global_asax.WebSiteSettings[userVariables.WebSiteID].PasswordPolicyDescriptionDK;
            else return Global_asax.WebSiteSettings[userVariables.WebSiteID].PasswordPolicyDescriptionUS;
        }

        protected void CloseButton_Click(object sender, ImageClickEventArgs e)
        {
            CloseThisWindow();
        }

        private void CloseThisWindow()
        {
            // location.replace on the top window swaps the page for default.aspx one level up,
            // without adding a browser history entry.
            Response.Write("<script>top.location.replace('../default.aspx');</script>");
        }

        protected void CloseWindow_Click(object sender, EventArgs e)
        {
            // CloseConfirm is checked only after a success or a failed user lookup. Dismissing an
            // ordinary error popup leaves the form open for another attempt.
            if (CloseConfirm.Checked) CloseThisWindow();
        }

        /// <summary>
        /// A single HttpClient is shared by all requests. The per-user Bearer token is set on each
        /// HttpRequestMessage rather than on DefaultRequestHeaders, so concurrent users never share
        /// a token.
        /// </summary>
        private static readonly HttpClient client = new HttpClient();
        public static readonly Uri RequestUri = new Uri(@"https://graph.microsoft.com/v1.0/me/changePassword");

        protected async void ChangePassword_OKButton_Click(object sender, EventArgs e)
        {
            UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];
            // Each click starts from a generic error text with CloseConfirm cleared. Any path that
            // shows the dialog without setting its own text shows this default.
            ConfirmHeaderText.Text = Global_asax.GetTranslationText("error");
            ConfirmText.Text = Global_asax.GetTranslationText("error");
            CloseConfirm.Checked = false;

            // The old password is required only in change mode. In reset mode its row is hidden
            // and may be empty.
            if (string.IsNullOrWhiteSpace(ChangeYourPasswordOldPass.Text) && !UsePWDReset)
            {
                if (string.IsNullOrWhiteSpace(ChangeYourPasswordOldPass.Text)) ChangeYourPasswordOldPassLbl.CssClass = "errorText_Dialogs";
                ConfirmText.Text = Global_asax.GetTranslationText("all_fields_must_be_completed");
                ChangeConfirmDialog.Show();
                return;
            }
            if (string.IsNullOrWhiteSpace(ChangeYourPasswordNewPass.Text) || string.IsNullOrWhiteSpace(ChangeYourPasswordNewPassRepeat.Text))
            {
                if (string.IsNullOrWhiteSpace(ChangeYourPasswordNewPass.Text)) ChangeYourPasswordNewPassLbl.CssClass = "errorText_Dialogs";
                if (string.IsNullOrWhiteSpace(ChangeYourPasswordNewPassRepeat.Text)) ChangeYourPasswordNewPassRepeatLbl.CssClass = "errorText_Dialogs";
                ConfirmText.Text = Global_asax.GetTranslationText("all_fields_must_be_completed");
                ChangeConfirmDialog.Show();
                return;
            }
            // Ordinal means an exact match: "Pass1" and "pass1" count as different entries.
            if (!ChangeYourPasswordNewPass.Text.Equals(ChangeYourPasswordNewPassRepeat.Text, StringComparison.Ordinal))
            {
                ConfirmText.Text = Global_asax.GetTranslationText("the_password_entered_are_not_identical");
                ChangeYourPasswordNewPassLbl.CssClass = "errorText_Dialogs";
                ChangeYourPasswordNewPassRepeatLbl.CssClass = "errorText_Dialogs";
                ChangeConfirmDialog.Show();
                return;
            }
            // This comparison ignores case, so new "Secret1" against old "secret1" is rejected. In
            // reset mode the old field is empty, and the new one was already checked as non-empty,
            // so this never matches.
            if (ChangeYourPasswordNewPass.Text.Equals(ChangeYourPasswordOldPass.Text, StringComparison.OrdinalIgnoreCase))
            {
                ConfirmText.Text = Global_asax.GetTranslationText("the_new_password_must_be_different_from_the_old_one");
                ChangeYourPasswordNewPassLbl.CssClass = "errorText_Dialogs";
                ChangeYourPasswordNewPassRepeatLbl.CssClass = "errorText_Dialogs";
                ChangeConfirmDialog.Show();
                return;
            }
            // The ordinal check above already passed, so this condition is true whenever it is
            // reached, and the site's complexity test always runs.
            if (ChangeYourPasswordNewPass.Text.Equals(ChangeYourPasswordNewPassRepeat.Text, StringComparison.OrdinalIgnoreCase))
            {
                string ErrorMessage = await Global_asax.TestPasswordComplexity(ChangeYourPasswordNewPass.Text, UserVariablesObject.UserName, UserVariablesObject.WebSiteID);
                if (!string.IsNullOrWhiteSpace(ErrorMessage))
                {
                    ConfirmHeaderText.Text = Global_asax.GetTranslationText("error__password_not_strong_enough");
                    ConfirmText.Text = "<span style='color:red;'>" + ErrorMessage + "</span>";
                    ChangeConfirmDialog.Show();
                    return;
                }
            }
            try
            {
                // A LoginFrom value other than these two matches no case. Execution then goes
                // straight to storing the password and reporting success.
                switch (Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].UseLoginFrom)
                {
                    case LoginFrom.ActiveDirectory:
                        // Domain credentials are matched to the session domain ignoring case. If
                        // none exist, the thrown Exception lands in the general catch, which keeps
                        // this message in ConfirmText.
                        DomainAccount da = Global_asax.domainAccounts.FirstOrDefault(x => x.Domain.Equals(UserVariablesObject.Domain, StringComparison.OrdinalIgnoreCase));
                        if (da == null)
                        {
                            Global_asax.objEventLog.WriteEntry($"(" + HttpContext.Current.Request.Url.AbsolutePath + ")(" + Global_asax.userManagement.GetActualAsyncMethodName() + ") No domain settings found in database for domain = " + UserVariablesObject.Domain, EventLogEntryType.Error);
                            ConfirmText.Text = "No domain settings found in database";
                            throw new Exception(ConfirmText.Text);
                        }
                        if (UsePWDReset)
                        {
                            // The reset call takes no old password and uses the stored domain
                            // account's credentials. The change call below passes the old
                            // password, both new entries and the site's IgnoreADLockout setting.
                            Global_asax.AD_WEB.ResetPassword4User(UserVariablesObject.UserName, ChangeYourPasswordNewPass.Text, false, da.Domain, da.Username, da.Password);
                        }
                        else
                        {
                            Global_asax.AD_WEB.ResetPassword(UserVariablesObject.UserName, ChangeYourPasswordNewPass.Text, ChangeYourPasswordNewPassRepeat.Text, ChangeYourPasswordOldPass.Text, da.Domain, da.Username, da.Password, Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].IgnoreADLockout);
                        }
                        break;
                    case LoginFrom.AzureAD:
                        if (UsePWDReset)
                        {
                            // In reset mode the password is set through the user's Graph client by
                            // object ID, with no token from the browser. An empty lookup becomes a
                            // UserNotFound UMSException.
                            List<Global_asax.Office365UserInfo> Users = await Global_asax.GetGraphClientsForUsers(new List<string> { UserVariablesObject.UserName });
                            if (Users.Count == 0) throw new UMSException("User not found in UMS database", UMSExceptionCode.UserNotFound);
                            Graph.API.Users Microsoft365Users = new Graph.API.Users(Users[0].GraphClient.graphClient);
                            await Microsoft365Users.SetPasswordAsync(Users[0].ObjectID, ChangeYourPasswordNewPass.Text, false);
                        }
                        else
                        {
                            // The body is declared outside the try so the catch can read it. If
                            // SendAsync itself throws, the body stays empty.
                            string responseBody = "";
                            try
                            {
                                string JsonContent = JsonSerializer.Serialize(new { currentPassword = ChangeYourPasswordOldPass.Text, newPassword = ChangeYourPasswordNewPass.Text });
                                StringContent stringContent = new StringContent(JsonContent, System.Text.Encoding.UTF8, "application/json");
                                var request = new HttpRequestMessage { Content = stringContent, Method = HttpMethod.Post, RequestUri = RequestUri };
                                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", txtGraphToken.Text);
                                HttpResponseMessage response = await client.SendAsync(request);
                                // The body is read before EnsureSuccessStatusCode, so a failure
                                // response's text is still available to the catch.
                                responseBody = await response.Content.ReadAsStringAsync();
                                response.EnsureSuccessStatusCode();
                            }
                            catch (HttpRequestException e2)
                            {
                                // A Graph error whose lowercased body mentions "paramname:
                                // oldpassword" becomes WrongOldPassword. Any other HTTP failure is
                                // rethrown with the body as its message and reaches the general
                                // catch.
                                if (responseBody.ToLower().Contains("paramname: oldpassword")) throw new UMSException(responseBody, UMSExceptionCode.WrongOldPassword);
                                else throw new HttpRequestException(responseBody, e2);
                            }
                        }
                        break;
                }
                // This is reached only after the provider call has returned without throwing. The
                // new password is stored with "UMS Web" as its source.
                await Global_asax.InsertPasswordIntoDB(UserVariablesObject.UserName, ChangeYourPasswordNewPass.Text, "UMS Web");
                Global_asax.objEventLog.WriteEntry($"(" + HttpContext.Current.Request.Url.AbsolutePath + ")(" + Global_asax.userManagement.GetActualAsyncMethodName() + ")\r\nReset own password.\r\nUser : " + UserVariablesObject.UserName + "\r\nDomain : " + UserVariablesObject.Domain, EventLogEntryType.Information);
                ConfirmHeaderText.Text = Global_asax.GetTranslationText("info");
                ConfirmText.Text = Global_asax.GetTranslationText("password_changed_successfully");
                // On success, dismissing the dialog closes the page.
                CloseConfirm.Checked = true;
            }
            catch (UMSException ex)
            {
                Global_asax.objEventLog.WriteEntry("Error when reset password. " + Environment.NewLine + string.Join(", ", ex));
                // Each known code sets a translated message and highlights the fields involved.
                // Other codes keep the generic error text and highlight the new-password labels.
                switch (ex.ExceptionCode)
                {
                    case UMSExceptionCode.UserNotFound:
                        ConfirmText.Text = Global_asax.GetTranslationText("wrong_username");
                        ChangeYourPasswordOldPassLbl.CssClass = "errorText_Dialogs";
                        break;
                    case UMSExceptionCode.WrongOldPassword:
                        ConfirmText.Text = Global_asax.GetTranslationText("wrong_old_password");
                        ChangeYourPasswordOldPassLbl.CssClass = "errorText_Dialogs";
                        break;
                    case UMSExceptionCode.WeakPassword:
                        ConfirmText.Text = Global_asax.GetTranslationText("the_new_password_does_not_meet_the_complexity_standards_issued_by_the_domain");
                        ChangeYourPasswordNewPassLbl.CssClass = "errorText_Dialogs";
                        ChangeYourPasswordNewPassRepeatLbl.CssClass = "errorText_Dialogs";
                        break;
                    default:
                        ChangeYourPasswordNewPassLbl.CssClass = "errorText_Dialogs";
                        ChangeYourPasswordNewPassRepeatLbl.CssClass = "errorText_Dialogs";
                        break;
                }
            }
            catch (Exception ex)
            {
                // Failures other than UMSException are only logged. The user sees the generic
                // error, or the domain-settings message when that was the cause.
                Global_asax.objEventLog.WriteEntry("Error when reset password. " + Environment.NewLine + string.Join(", ", ex));
            }
            // The dialog is shown after success and after every caught failure, with whatever
            // header and text were set last.
            ChangeConfirmDialog.Show();
        }

    }
}
