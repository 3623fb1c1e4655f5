/*
 * Lets a user change their own domain password and optionally receive an SMS confirmation. Every
 * request maps the host header to a website, stops on an unknown host, a license error or an Azure
 * AD login setup, and stores the site ID in session. On first load the page is localized, and if
 * Session["ChangePasswordUsername"] was filled it shows an expired-password dialog.
 * btnChangePassword_Click runs changePassword, which resets the password and sets
 * Session["UserHasChangedPassword"]; SendSMSConfirmation_Click does nothing until that flag is
 * true. Results and errors appear through createErrorMessage in the radShowInformation window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Telerik.Web.UI;
using ELDANOR.Common;
using ELDANOR.Data.Models;

namespace FenvoRo
{
    public partial class ForgotPassword : UMSPage
    {
        /// <summary>
        /// Passes false to the UMSPage base constructor and attaches Page_Load to Load by hand, so
        /// it runs on every request, postbacks included.
        /// </summary>
        public ForgotPassword() : base(false)
        {
            this.Load += Page_Load;
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            txtUsername.Focus();

            int WebSiteID;

            // A result of -1 is treated below as a host that matches no configured website.
            WebSiteID = Global_asax.GetWebSiteIDFromHostHeaderName(Request.ServerVariables["HTTP_HOST"]);

            //The WebsiteID cannot be emtpy! (exit)
            int _WebSiteID = WebSiteID;
            // _WebSiteID swaps -1 for 0 so WebSiteSettings can still be indexed for the license
            // check and log text, while WebSiteID keeps -1 for the test itself.
            if (WebSiteID == -1)
                _WebSiteID = 0;

            // The non-short-circuit | evaluates both sides, which is why the license lookup must
            // use _WebSiteID and not WebSiteID.
            if (WebSiteID == -1 | !string.IsNullOrEmpty(Global_asax.WebSiteSettings[_WebSiteID].LicenseError))
            {
                if (WebSiteID == -1)
                {
                    // Unknown host: logs, puts error message 33 in session, redirects without
                    // ending the response, completes the request and returns, so nothing below
                    // indexes WebSiteSettings with -1.
                    Global_asax.objEventLog.WriteEntry("(" + Request.Url.AbsolutePath + ") - (WebSiteID) - " + WebSiteID.ToString() + "\r\n" + Request.ServerVariables["HTTP_HOST"] + "\r\n" + Global_asax.WebSiteSettings[_WebSiteID].LicenseError, System.Diagnostics.EventLogEntryType.Error);
                    Session["ErrorMessage"] = Global_asax.SetErrorMessage(33);

                    Response.Redirect("/ErrorMessage.aspx", false);
                    Context.ApplicationInstance.CompleteRequest();

                    return;
                }
                else if (!string.IsNullOrEmpty(Global_asax.WebSiteSettings[_WebSiteID].LicenseError))
                {
                    Global_asax.objEventLog.WriteEntry("(" + Request.Url.AbsolutePath + ") - (LicenseError) - " + WebSiteID.ToString() + "\r\n" + Request.ServerVariables["HTTP_HOST"] + "\r\n" + Global_asax.WebSiteSettings[_WebSiteID].LicenseError, System.Diagnostics.EventLogEntryType.Error);

                    // A license error aborts the page with an exception whose message is the
                    // license text.
                    throw new Exception(Global_asax.WebSiteSettings[_WebSiteID].LicenseError);
                }
            }

            // Reached only with a real WebSiteID; self-service password change is refused when the
            // site signs users in through Azure AD.
            if (Global_asax.WebSiteSettings[WebSiteID].UseLoginFrom == ELDANOR.Common.SSO.LoginFrom.AzureAD)
            {
                Global_asax.objEventLog.WriteEntry("(" + Request.Url.AbsolutePath + ") - (WebSiteID) - " + WebSiteID.ToString() + "\r\n" + Request.ServerVariables["HTTP_HOST"] + "\r\n" + "This is not allowed when using Azure AD", System.Diagnostics.EventLogEntryType.Error);
                throw new Exception("This is not allowed when using Azure AD");
            }

            // ASP.NET session keys are not case-sensitive, so the later reads of
            // Session["WebSiteID"] and Session["WebsiteID"] get this value.
            Session["websiteID"] = WebSiteID;

            // Postbacks stop here: the site checks above still run, but localization, logo,
            // background and the expiry dialog are set only on the first load.
            if (this.Page.IsPostBack == true)
                return;

            // Clears the flag so the SMS confirmation button does nothing until a change succeeds
            // on this visit.
            Session["UserHasChangedPassword"] = false;

            ChangeLanguage();

            if (Global_asax.WebSiteSettings[Convert.ToInt32(Session["websiteID"])].ShowLogoOnLogin == true)
            {
                imgLogo.ImageUrl = Global_asax.WebSiteSettings[Convert.ToInt32(Session["websiteID"])].LogoFileName;
            }
            else
            {
                imgLogo.Visible = false;
            }

            setBackgroudImage();

            // The login flow can pass a username in session when that user's password has expired;
            // this prefills it and explains why the page was shown.
            if (checkChangePassword() == true)
            {
                txtUsername.Text = Convert.ToString(Session["ChangePasswordUsername"]);
                LanguageTypes languageid = getUserLanguage();

                // English, the numeric language value 3081, Swedish and any unlisted language all
                // get the English text; only Danish and Norwegian are translated.
                if (languageid == LanguageTypes.English || (int)languageid == 3081)
                {
                    createErrorMessage("Your password has expired", "Your password is no longer valid. Please choose a new password.");
                }
                else if (languageid == LanguageTypes.Danish)
                {
                    createErrorMessage("Dit kodeord er udløbet.", "Dit kodeord er ikke længere gyldigt. Vælg venligst en ny adgangskode.");
                }
                else if (languageid == LanguageTypes.Norwegian)
                {
                    createErrorMessage("Ditt passord er utløpt", "Passordet ditt er ikke lenger gyldig. Vennligst velg et nytt passord.");
                }
                else if (languageid == LanguageTypes.Swedish)
                {
                    createErrorMessage("Your password has expired", "Your password is no longer valid. Please choose a new password.");
                }
                else
                {
                    createErrorMessage("Your password has expired", "Your password is no longer valid. Please choose a new password.");
                }

                txtOldPassword.Focus();
                // Cleared so a reload of the page does not show the expiry dialog again.
                Session["ChangePasswordUsername"] = null;
            }
        }

        private bool checkChangePassword()
        {
            // True only when the session value exists and its string form is not empty; the Equals
            // test runs first so ToString is never called on null.
            return !(object.Equals(Session["ChangePasswordUsername"], null) || Session["ChangePasswordUsername"].ToString() == "");
        }

        private void setBackgroudImage()
        {
            string backgroundfilename = "images/cover-background-custom.jpg";
            // Looks for a custom background in the UMSLogin folder one level above the private bin
            // path; if it is missing, the default image name is used.
            if (System.IO.File.Exists(AppDomain.CurrentDomain.SetupInformation.PrivateBinPath + "\\..\\UMSLogin\\" + backgroundfilename) == false)
                backgroundfilename = "images/cover-background.jpg";

            // The relative image path is assigned as-is to the body's background-image style.
            myBody.Style["background-image"] = backgroundfilename;
        }

        private void ChangeLanguage()
        {
            LanguageTypes LanguageID = getUserLanguage();
            // Removes any earlier placeholder so only the chosen language's one remains; a
            // language with no case below leaves the box without a placeholder.
            txtUsername.Attributes.Remove("placeholder");
            // Only Danish, English, Norwegian and German have cases; any other value leaves the
            // title, labels and hfvLanguage as they were.
            switch (LanguageID)
            {
                case LanguageTypes.Danish:

                    this.Page.Title = Global_asax.WebSiteSettings[Convert.ToInt32(Session["WebSiteID"])].USMHomePageTitleDK;
                    lblTitle.Text = Global_asax.WebSiteSettings[Convert.ToInt32(Session["WebSiteID"])].HeadLineDK;
                    txtUsername.Attributes.Add("placeholder", "Brugernavn");
                    txtUsername.ToolTip = "Indtast dit brugernavn";
                    txtPassword.ToolTip = "Indtast dit kodeord";
                    
                    lblBtnback.Text = "Tilbage";
                    lblForOldPassword.Text = "Nuværende kodeord";
                    lblForPassword.Text = "Nyt kodeord";
                    lblForReenteredPassword.Text = "Gentag nyt kodeord";
                    lblForUsername.Text = "Brugernavn";
                    lblHeadline.Text = "Skift kodeord";
                    btnChangePassword.Text = "Skift";

                    // hfvLanguage is what btnChangeLanguage_Click later turns back into a language
                    // through convertLanguageToEnum.
                    hfvLanguage.Value = "danish";

                    break;

                case LanguageTypes.English:

                    this.Page.Title = Global_asax.WebSiteSettings[Convert.ToInt32(Session["WebSiteID"])].USMHomePageTitleUS;
                    lblTitle.Text = Global_asax.WebSiteSettings[Convert.ToInt32(Session["WebSiteID"])].HeadLineUS;
                    txtUsername.Attributes.Add("placeholder", "Username");
                    txtUsername.ToolTip = "Enter your username";
                    txtPassword.ToolTip = "Enter your password";

                    lblBtnback.Text = "Back";
                    lblForOldPassword.Text = "Current password";
                    lblForPassword.Text = "New password";
                    lblForReenteredPassword.Text = "Repeat new password";
                    lblForUsername.Text = "Username";
                    lblHeadline.Text = "Change password";
                    btnChangePassword.Text = "Change";

                    hfvLanguage.Value = "english";
                    
                    break;

                case LanguageTypes.Norwegian:

                    // Only DK and US title and headline settings are read, so Norwegian and German
                    // use the US ones.
                    this.Page.Title = Global_asax.WebSiteSettings[Convert.ToInt32(Session["WebSiteID"])].USMHomePageTitleUS;
                    lblTitle.Text = Global_asax.WebSiteSettings[Convert.ToInt32(Session["WebSiteID"])].HeadLineUS;
                    txtUsername.Attributes.Add("placeholder", "Brukernavn");
                    txtUsername.ToolTip = "Skriv inn brukernavnet ditt";
                    txtPassword.ToolTip = "Indtast dit ditt passord";


                    lblBtnback.Text = "tilbake";
                    lblForOldPassword.Text = "Passord";
                    lblForPassword.Text = "Nytt passord";
                    lblForReenteredPassword.Text = "Gjenta nytt passord";
                    lblForUsername.Text = "brukernavn";
                    lblHeadline.Text = "Skift passord";
                    btnChangePassword.Text = "Endre";

                    hfvLanguage.Value = "no";

                    break;
                case LanguageTypes.German:

                    this.Page.Title = Global_asax.WebSiteSettings[Convert.ToInt32(Session["WebSiteID"])].USMHomePageTitleUS;
                    lblTitle.Text = Global_asax.WebSiteSettings[Convert.ToInt32(Session["WebSiteID"])].HeadLineUS;
                    txtUsername.Attributes.Add("placeholder", "Brukernavn");
                    txtUsername.ToolTip = "Skriv inn brukernavnet ditt";
                    txtPassword.ToolTip = "Indtast dit ditt passord";


                    lblBtnback.Text = "tilbake";
                    lblForOldPassword.Text = "Passord";
                    lblForPassword.Text = "Nytt passord";
                    lblForReenteredPassword.Text = "Gjenta nytt passord";
                    lblForUsername.Text = "brukernavn";
                    lblHeadline.Text = "Skift passord";
                    btnChangePassword.Text = "Endre";

                    hfvLanguage.Value = "german";

                    break;
            }

            // Set after the switch for every language; GetPasswordPolicyDescription returns an
            // empty string for anything but Danish and English.
            lblPasswordPolicy.Text = GetPasswordPolicyDescription(LanguageID);
        }

        /// <summary>
        /// Builds the dialog body as raw HTML: Title is trimmed and stripped of CRLF, Content goes
        /// in unchanged so it may carry markup such as &lt;br&gt;. With yesNo false one OK button
        /// is added; with yesNo true "Ja" and "Nej" buttons call the two client functions. No
        /// button posts back, so only the named client-side functions run.
        /// </summary>
        private void createErrorMessage(string Title, string Content, string Icon = "exclamation-circle", bool yesNo = false, string clientSideFunctionOnYes = "OnClientClicked", string clientSideFunctionOnNo = "OnClientNoClicked")
        {
            // Icon becomes a Font Awesome class, e.g. "check-circle" gives "fa fa-check-circle
            // fa-3x".
            LiteralControl message = new LiteralControl("<div class=\"row\"><div class=\"col-xs-12 col-sm-2 col-md-2\" style=\"text-align:center;margin-top:12px;\"><i class=\"fa fa-" + Icon + " fa-3x\"></i></div>" +
                                                            "<div class=\"col-xs-12 col-sm-10 col-md-10\"><h1>" + Title.Trim().Replace("\r\n", "") + "</h1></div></div>" +
                                                            "<div class=\"row\"><div class=\"col-xs-12 col-sm-12 col-md-10 col-md-offset-2\">" +
                                                            "<p>" + Content + "</p></div></div>");

            radShowInformation.ContentContainer.Controls.Add(message);

            HtmlGenericControl buttonRow = new HtmlGenericControl("DIV") { ID = "buttonRow" };
            buttonRow.Attributes.Add("class", "row");

            HtmlGenericControl buttonDiv = new HtmlGenericControl("DIV") { ID = "buttonDiv" };
            buttonDiv.Attributes.Add("class", "col-xs-12 col-sm-12 col-md-12");
            if (yesNo == false)
            {
                RadButton btnOk = new RadButton
                {
                    ID = "btnOk",
                    AutoPostBack = false,
                    OnClientClicked = clientSideFunctionOnYes,
                    Text = "OK",
                    Skin = "Metro",
                    RenderMode = RenderMode.Lightweight,
                    CssClass = "rbPrimaryButton"
                };
                btnOk.Style.Add("float", "right");
                buttonDiv.Controls.Add(btnOk);
            }
            else
            {
                RadButton btnOk = new RadButton
                {
                    ID = "btnOk",
                    AutoPostBack = false,
                    OnClientClicked = clientSideFunctionOnYes,
                    Text = "Ja",
                    Skin = "Bootstrap",
                    RenderMode = RenderMode.Lightweight,
                    CssClass = "rbPrimaryButton"
                };
                btnOk.Style.Add("float", "right");

                RadButton btnNo = new RadButton
                {
                    ID = "btnNo",
                    AutoPostBack = false,
                    OnClientClicked = clientSideFunctionOnNo,
                    Text = "Nej",
                    Skin = "Bootstrap",
                    RenderMode = RenderMode.Lightweight,
                    CssClass = "rbPrimaryButton"
                };
                btnNo.Style.Add("float", "right");
                btnNo.Style.Add("margin-left", "10px");
                // Both buttons float right and btnNo is added first, so btnNo sits at the right
                // edge with btnOk to its left, spaced by btnNo's 10px left margin.
                buttonDiv.Controls.Add(btnNo);
                buttonDiv.Controls.Add(btnOk);
            }
            buttonRow.Controls.Add(buttonDiv);

            radShowInformation.ContentContainer.Controls.Add(buttonRow);
            // Refreshes panel2 so the newly added dialog content reaches the browser when the
            // request is an asynchronous postback.
            panel2.Update();
            radShowInformation.Show();

        }        

        /// <summary>
        /// Reads the site's Danish or US policy text; every other language yields "". CRLF becomes
        /// &lt;br&gt; for HTML display, e.g. "Min 8 chars\r\nOne digit" turns into "Min 8
        /// chars&lt;br&gt;One digit".
        /// </summary>
        public string GetPasswordPolicyDescription(LanguageTypes LanguageID)
        {
            string Description = "";

            switch (LanguageID)
            {
                case LanguageTypes.Danish:
                    Description = Global_asax.WebSiteSettings[Convert.ToInt32(Session["WebSiteID"])].PasswordPolicyDescriptionDK;
                    break;

                case LanguageTypes.English:
                    Description = Global_asax.WebSiteSettings[Convert.ToInt32(Session["WebSiteID"])].PasswordPolicyDescriptionUS;
                    break;

            }
            Description = Description.Replace("\r\n", "<br>");
            return Description;
        }

        /// <summary>
        /// Returns a fixed Danish, English or Norwegian sentence, and an empty string for every
        /// other language.
        /// </summary>
        public string GetUnknownErrorMessage(LanguageTypes LanguageID)
        {
            string Description = "";

            switch (LanguageID)
            {
                case LanguageTypes.Danish:
                    Description = "Der er opstået en uventet fejl.";
                    break;

                case LanguageTypes.English:
                    Description = "An unexpected error occurred.";
                    break;

                case LanguageTypes.Norwegian:
                    Description = "Det var en uventet feil.";
                    break;

            }
            Description = Description.Replace("\r\n", "<br>");
            return Description;
        }

        /// <summary>
        /// Order of precedence: a non-blank "lang" query parameter, then the language of the
        /// UserVariables in session, then Session["LanguageID"], seeded from Global_asax.LanguageID
        /// on first use. A query value is also written to session, so it persists on later
        /// requests.
        /// </summary>
        private LanguageTypes getUserLanguage()
        {
            LanguageTypes LanguageID;
            if (Request.QueryString.Count > 0 && Request.QueryString["lang"] != null && !string.IsNullOrWhiteSpace(Request.QueryString["lang"]))
            {
                LanguageTypes uLanguageID;
                // Enum.TryParse takes names or numbers ("Danish" or "3"); when parsing fails it
                // leaves the enum's default value 0, which is still stored and returned.
                Enum.TryParse(Request.QueryString["lang"], out uLanguageID);
                Session["LanguageID"] = uLanguageID;
                return uLanguageID;
            }
            if (Session["UserVariables"] == null)
            {
                if (Session["LanguageID"] == null)
                {
                    // Seeding the session here keeps the language stable for the rest of this
                    // session.
                    Session["LanguageID"] = Global_asax.LanguageID;
                }
                LanguageID = (LanguageTypes)Convert.ToInt32(Session["LanguageID"]);
            }
            else
            {
                LanguageID = ((ELDANOR.Data.Models.UserVariables)Session["UserVariables"]).LanguageID;
            }
            return LanguageID;
        }

        /// <summary>
        /// Validates the form, resolves the user, checks complexity, resets the password with the
        /// domain service account, then records it in the database, so the database step runs only
        /// after the reset returns without throwing. Errors come back as exceptions for
        /// btnChangePassword_Click to translate.
        /// </summary>
        private async Task changePassword()
        {
            // All four fields must be filled; the | operator tests each one.
            if (string.IsNullOrEmpty(txtOldPassword.Text) | string.IsNullOrEmpty(txtPassword.Text) | string.IsNullOrEmpty(txtReenteredPassword.Text) | string.IsNullOrEmpty(txtUsername.Text))
            {
                createErrorMessage(Global_asax.GetTranslationText("error"), Global_asax.GetTranslationText("all_fields_must_be_completed"));
                return;
            }

            ELDANOR.Data.Models.UserVariables UserVariablesObject = null;
            try
            {
                UserVariablesObject = await Global_asax.GetRealLoginInformation(ELDANOR.Common.UMSPrograms.LoginPage, txtUsername.Text);
            }
            catch (Exception exp)
            {
                // Exceptions are recognised by exact message text; "Could not login" becomes
                // UserDoesNotExist, which the click handler shows as a wrong username.
                if (exp.Message == "Could not login")
                {
                    throw new ELDANOR.UMSException(ELDANOR.UMSExceptionCode.UserDoesNotExist, exp);
                }
                else if (exp.Message == "Username cant be null" | exp.Message == "Password cant be nothing")
                {
                    createErrorMessage(Global_asax.GetTranslationText("error"), Global_asax.GetTranslationText("all_fields_must_be_completed"));
                    return;
                }
                // Rethrows with the original stack so the generic handler in
                // btnChangePassword_Click logs the real cause.
                throw;
            }

            // Domains are matched without regard to case; if no stored account matches, a plain
            // Exception goes to the generic error path.
            ELDANOR.Common.DomainAccount _da = Global_asax.domainAccounts.FirstOrDefault(f => f.Domain.ToLower() == UserVariablesObject.Domain.ToLower()) ?? throw new Exception("No domain settings found in database for domain = " + UserVariablesObject.Domain);

            // An empty result means the password passes; any other text describes what failed.
            string complianceString = await Global_asax.TestPasswordComplexity(txtPassword.Text, UserVariablesObject.UserName, Convert.ToInt32(Session["WebsiteID"]));

            if (!string.IsNullOrEmpty(complianceString))
            {
                // The failure text rides in the inner exception so btnChangePassword_Click can
                // show it to the user.
                throw new ELDANOR.UMSException(Global_asax.GetTranslationText("error__password_not_strong_enough"), new Exception(complianceString), ELDANOR.UMSExceptionCode.PasswordNotStrongEnough);
            }

            // Any UMSException raised here is mapped by its code in btnChangePassword_Click; other
            // exceptions fall through to the generic handler.
            Global_asax.AD_WEB.ResetPassword(UserVariablesObject.UserName, txtPassword.Text, txtReenteredPassword.Text, txtOldPassword.Text, UserVariablesObject.Domain, _da.Username, _da.Password, Global_asax.WebSiteSettings[Convert.ToInt32(Session["WebSiteID"])].IgnoreADLockout);

            await Global_asax.InsertPasswordIntoDB(UserVariablesObject.UserName, txtPassword.Text);

            // Unlocks SendSMSConfirmation_Click for this session.
            Session["UserHasChangedPassword"] = true;

            Global_asax.objEventLog.WriteEntry("(" + Request.Url.AbsolutePath + ")(" + Global_asax.userManagement.GetActualAsyncMethodName() + ")\r\n" + "Reset own password.\r\n" + "User : " + UserVariablesObject.UserName + "\r\n" + "Domain : " + UserVariablesObject.Domain, System.Diagnostics.EventLogEntryType.Information);
            // The success dialog's OK button calls the client function SendBackToLogin.
            createErrorMessage(Global_asax.GetTranslationText("info"), Global_asax.GetTranslationText("password_changed_successfully"), "check-circle", false, "SendBackToLogin");
        }

        /// <summary>
        /// Looks up the user's phone number and the new password, which comes from txtPassword, or
        /// from Session["Password"] when the box is empty; that session value is blanked after
        /// reading. Nothing is sent unless WantSMSConfirmation is checked.
        /// </summary>
        private async Task SendSMStoUser(object username, int languageid)
        {
            //First, Get the phone number of the user
            string MobileNumber = await Global_asax.userManagement.GetPhoneNumber(Convert.ToString(username));

            //And get the new password
            string newpassword = txtPassword.Text;
            if (string.IsNullOrEmpty(newpassword))
            {
                newpassword = Convert.ToString(Session["Password"]);
                Session["Password"] = "";
            }

            //Send SMS if the SMS is chosen
            if (WantSMSConfirmation.Checked == true)
            {
                // Picks the SMS template whose language matches languageid; if none matches, Find
                // returns null and the member access throws, which the caller logs.
                string SMSMsg = await Global_asax.GenerateGlobalSMS(Global_asax.SMSGlobalStrings.Find(x => (int)x.LanguageID == languageid).NewPasswordSelf, Convert.ToInt32(Session["WebSiteID"]), Convert.ToString(username), newpassword);

                ELDANOR.Common.SMS.SMS globalSMS = new ELDANOR.Common.SMS.SMS {SendToPhone = MobileNumber, Message = SMSMsg };
                await Global_asax.SMS.SendSMS2User(Global_asax.SMSSettings, globalSMS);
                
                createErrorMessage(Global_asax.GetTranslationText("you_will_receive_an_sms_confirmation"), Global_asax.GetTranslationText("you_will_receive_an_sms_confirmation"), "check-circle", false, "SendBackToLogin");
            }
        }

        /// <summary>
        /// The language is read before the try so the generic error path can localize its message.
        /// </summary>
        protected async void btnChangePassword_Click(object sender, EventArgs e)
        {
            LanguageTypes LanguageID = getUserLanguage();

            try
            {
                await changePassword();
            }
            catch (ELDANOR.UMSException exp)
            {
                // Known codes each show a translated message; EmptyValue and any unlisted code
                // return without showing anything.
                switch (exp.ExceptionCode)
                {
                    case ELDANOR.UMSExceptionCode.UserDoesNotExist:
                        createErrorMessage(Global_asax.GetTranslationText("error"), Global_asax.GetTranslationText("wrong_username"));
                        return;

                    case ELDANOR.UMSExceptionCode.WriteToADException:
                        createErrorMessage(Global_asax.GetTranslationText("error"), Global_asax.GetTranslationText("wrong_old_password"));
                        return;

                    case ELDANOR.UMSExceptionCode.PasswordsEqual:
                        createErrorMessage(Global_asax.GetTranslationText("error"), Global_asax.GetTranslationText("the_new_password_must_be_different_from_the_old_one"));
                        return;
                    case ELDANOR.UMSExceptionCode.PasswordNotStrongEnough:
                        // Shows the complexity checker's own text when present, otherwise a
                        // general complexity message.
                        if (!string.IsNullOrEmpty(exp.InnerException.Message))
                        {
                            createErrorMessage(Global_asax.GetTranslationText("error"), exp.InnerException.Message);
                        }
                        else
                        {
                            createErrorMessage(Global_asax.GetTranslationText("error"), Global_asax.GetTranslationText("the_new_password_does_not_meet_the_complexity_standards_issued_by_the_domain"));
                        }
                        return;
                    case ELDANOR.UMSExceptionCode.EmptyValue:
                        return;
                }
                return;
            }
            catch (Exception exp)
            {
                // Unexpected errors show a generic message, log the full exception and register
                // client script that runs shakeForm and initLanguage on the page.
                createErrorMessage(Global_asax.GetTranslationText("error"), GetUnknownErrorMessage(LanguageID));
                Global_asax.objEventLog.WriteEntry("(" + Request.Url.AbsolutePath + ")(" + Global_asax.userManagement.GetActualAsyncMethodName() + ") Error - \r\n" + string.Join(",", exp), System.Diagnostics.EventLogEntryType.Error);
                string script = "shakeForm();initLanguage();";
                ScriptManager.RegisterStartupScript(Page, Page.GetType(), "ShakeScript", script, true);
            }
        }

        /// <summary>
        /// Works only after a successful change on this session; it needs a username, falls back to
        /// the website's default domain when the username carries none, then sends the SMS and
        /// returns to the login page.
        /// </summary>
        protected async void SendSMSConfirmation_Click(object sender, EventArgs e)
        {
            int LanguageID = 0;
            //First, Check if the user has pressed the Confirm button
            if ((bool)Session["UserHasChangedPassword"] == false)
                return;

            try
            {
                string domain;
                if (!string.IsNullOrWhiteSpace(txtUsername.Text))
                {
                    domain = Global_asax.GetDomainName(txtUsername.Text);
                }
                else
                {
                    // An empty username flags the user field through client script instead of
                    // posting an error dialog.
                    string script = "setHasError(\"user\");";
                    ScriptManager.RegisterStartupScript(Page, Page.GetType(), "ShakeScript", script, true);
                    return;
                }

                //Default Domain
                if (string.IsNullOrWhiteSpace(domain))
                {
                    int WebSiteID;

                    //get WebSiteID from HOST HEADER
                    WebSiteID = Global_asax.GetWebSiteIDFromHostHeaderName(Request.ServerVariables["HTTP_HOST"]);
                    
                    //The WebsiteID cannot be emtpy! (exit)

                    int _WebSiteID = WebSiteID;
                    if (WebSiteID == -1)
                        _WebSiteID = 0;

                    // Repeats Page_Load's host and license check so the default domain is taken
                    // only from a valid site.
                    if (WebSiteID == -1 | !string.IsNullOrEmpty(Global_asax.WebSiteSettings[_WebSiteID].LicenseError))
                    {
                        Global_asax.objEventLog.WriteEntry("(" + Request.Url.AbsolutePath + ") - (WebSiteID) - " + WebSiteID.ToString() + "\r\n" + Global_asax.WebSiteSettings[_WebSiteID].LicenseError, System.Diagnostics.EventLogEntryType.Error);
                        Session["ErrorMessage"] = Global_asax.SetErrorMessage(33);

                        // For a license error, the license text replaces the first element of the
                        // session error array and is also stored as the site's ErrorMessage.
                        if (!string.IsNullOrEmpty(Global_asax.WebSiteSettings[_WebSiteID].LicenseError))
                        {
                            ((string[])Session["ErrorMessage"])[0] = Global_asax.WebSiteSettings[_WebSiteID].LicenseError;
                            Global_asax.WebSiteSettings[_WebSiteID].ErrorMessage = Global_asax.WebSiteSettings[_WebSiteID].LicenseError;
                        }

                        Response.Redirect("/ErrorMessage.aspx", false);
                        Context.ApplicationInstance.CompleteRequest();

                        return;
                    }

                    domain = Global_asax.WebSiteSettings[WebSiteID].DefaultDomain;
                }

                LanguageID = (int)getUserLanguage();
            }
            catch (Exception exp)
            {
                Global_asax.objEventLog.WriteEntry("(" + Request.Url.AbsolutePath + ")(" + Global_asax.userManagement.GetActualAsyncMethodName() + ") Language and/or WebsiteID error - \r\n" + string.Join(",", exp), System.Diagnostics.EventLogEntryType.Error);
                notify.Show(Global_asax.GetTranslationText("error"));
                return;
            }

            // The flag is cleared before sending, so a second click cannot send again even when
            // this attempt fails.
            Session["UserHasChangedPassword"] = false;

            //Send SMS to user
            try
            {
                // Resolves the username again to pass the account's stored UserName to
                // SendSMStoUser.
                ELDANOR.Data.Models.UserVariables UserVariablesObject = await Global_asax.GetRealLoginInformation(ELDANOR.Common.UMSPrograms.LoginPage, txtUsername.Text);
                await SendSMStoUser(UserVariablesObject.UserName, LanguageID);
            }
            catch (Exception exp)
            {
                Global_asax.objEventLog.WriteEntry("(" + Request.Url.AbsolutePath + ")(" + Global_asax.userManagement.GetActualAsyncMethodName() + ") Error sending SMS or getting UserName - \r\n" + string.Join(",", exp), System.Diagnostics.EventLogEntryType.Error);
                notify.Show(Global_asax.GetTranslationText("error"));
                return;
            }

            // Reached even when the SMS checkbox is unchecked, in which case nothing was sent.
            Response.Redirect("WebLogin.aspx", false);
            Context.ApplicationInstance.CompleteRequest();
        }

        /// <summary>
        /// Stores the language chosen on the client, relocalizes and reloads the same URL; a "lang"
        /// query parameter in that URL still takes precedence on the reloaded page.
        /// </summary>
        protected void btnChangeLanguage_Click(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(hfvLanguage.Value))
            {
                Session["LanguageID"] = Global_asax.convertLanguageToEnum(hfvLanguage.Value);

                ChangeLanguage();
                Response.Redirect(Request.Url.AbsoluteUri, false);
                Context.ApplicationInstance.CompleteRequest();
            }
        }

        protected void btnGoToLogin_Click(object sender, EventArgs e)
        {
            Response.Redirect("WebLogin.aspx", false);
            Context.ApplicationInstance.CompleteRequest();
        }
    }
}
