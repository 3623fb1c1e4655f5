/*
 * Lets a signed-in user register, change or remove the mobile number that SMS messages are sent
 * to, and choose not to receive them. On the first request, Page_Load sends users without session
 * variables to the login page and hides controls according to site settings. ChangeLanguage then
 * fills the texts, and ChangeSMSEmailDialog loads the opt-out flag and the stored number. The
 * update handler normalises and validates the typed number, upserts it into the SMS and student
 * tables (and into the export table when licensed), then sends a welcome SMS unless the user opted
 * out. The remove handler sends a removal SMS and blanks the stored number. Both handlers end in a
 * dialog whose CloseConfirm flag decides whether CloseWindow_Click reloads the outer window.
 */
using System;
using Microsoft.Data.SqlClient;
using System.Web.UI;
using ELDANOR.Data.Models;
using System.Threading.Tasks;
using ELDANOR.Common.SMS;

namespace FenvoRo
{
    public partial class RegisterCellNumber : UMSPage
    {
        public RegisterCellNumber() : base(true)
        {
            // Page_Load is attached to Load here, so it runs on every load, postbacks included;
            // its own IsPostBack test limits the work to the first request.
            Load += Page_Load;
        }

        protected async void Page_Load(object sender, EventArgs e)
        {
            // When the session entry is missing, the cast of null gives null, and the first branch
            // below handles that.
            UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];
            
            // Controls are filled only on the first request, so on postback the button handlers
            // see what the user typed, not values reloaded from the database.
            if (!Page.IsPostBack)
            {
                if (UserVariablesObject == null)
                {
                    // The current path is saved in session under FromHTTP before processing passes
                    // to the login page.
                    Session["FromHTTP"] = System.Web.HttpContext.Current.Request.Url.AbsolutePath;
                    // Server.Transfer runs the login page on the server without a browser
                    // redirect, so the address bar keeps this page's URL; the return stops the
                    // null object from being used below.
                    Server.Transfer("/Login/Default.aspx");
                    return;
                }
                else
                {
                    // Clears any return path left from an earlier visit once the user has session
                    // variables.
                    Session["FromHTTP"] = "";
                }

                // hvis brugeren er sms-user, så skal brugeren være logeget ind for at kunne ændre sit telefon-nummer.
                if (!string.IsNullOrEmpty(UserVariablesObject.UserName))
                {
                    UsernameSection.Visible = false;   // hvis sms-brugeren er logget ind, skal brugernavn feltet ikke vises.   
                }

                // Site settings are indexed by the user's WebSiteID; when private mobile numbers
                // are not shown for the site, the number box stays visible but cannot be edited.
                if (!Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].ShowPrivateMobilePhone)
                {
                    ChangeSMSEmailCellNumber.Enabled = false;
                }

                // Order matters: ChangeLanguage sets the update button to "save", and
                // ChangeSMSEmailDialog then replaces that with "update" when a number is already
                // stored.
                ChangeLanguage();
                await ChangeSMSEmailDialog();
            }
        }
        private void CloseThisWindow()
        {
            // replace loads the top window's own URL again without adding a history entry, which
            // drops this page when it is shown inside that window.
            Response.Write("<script>top.location.replace(top.location.href);</script>");
        }
        protected void CloseButton_Click(object sender, ImageClickEventArgs e)
        {
            CloseThisWindow();
        }

        /// <summary>
        /// Sets every visible text from translation keys and hides the email section, so only the
        /// username, number and opt-out controls remain.
        /// </summary>
        private void ChangeLanguage()
        {
            UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];
            
            EmailSection.Visible = false;
            ChangeSMSEmailPopupHeaderLbl.Text = Global_asax.GetTranslationText("register_your_mobile_number");
            ChangeSMSEmailPopupHelpLbl.Text = Global_asax.GetTranslationText("enter_the_number_you_wish_to_use_when_receiving_an_sms");
            ChangeSMSEmailUsernameLbl.Text = Global_asax.GetTranslationText("username");
            ChangeSMSEmailCellNumberLbl.Text = Global_asax.GetTranslationText("mobile_number");
            ChangeSMSEmailCellNumber.ToolTip = Global_asax.GetTranslationText("enter_your_mobile_number");
            ChangeSMSEmailRemoveButton.Text = Global_asax.GetTranslationText("delete");
            ChangeSMSEmailUpdateButton.Text = Global_asax.GetTranslationText("save");
            // Tooltips are plain text, so any <br> tags in the translation are turned into CRLF
            // line breaks.
            CloseButton.ToolTip = Global_asax.GetTranslationText("cancel_all_changes_and_close_window").Replace("<br>", "\r\n");
            ChangeSMSEmailRemoveButton.ToolTip = Global_asax.GetTranslationText("delete_my_info");
            ChangeSMSEmailUpdateButton.ToolTip = Global_asax.GetTranslationText("update_my_info_and_close_window");
            DontAllowSMSCheckbox.Text = Global_asax.GetTranslationText("i_do_not_want_to_receive_sms_messages_from_the_school");

            // The opt-out checkbox is offered only when the user's settings allow users to refuse
            // SMS.
            if (!UserVariablesObject.SMSAllowUsers2DenySMS)
            {
                AllowSMSSection.Visible = false;
            }
        }
        /// <summary>
        /// Fills the form from stored data: the opt-out flag from the SMS phone table, then the
        /// current number from GetPhoneNumber.
        /// </summary>
        private async Task ChangeSMSEmailDialog()
        {
            UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];
            
            // The hint about entering a country code appears only on sites that accept
            // international numbers.
            if (Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].SMSAllowInternationalNumber)
            {
                ChangeSMSEmailCellNumberInternationalLbl.Text = Global_asax.GetTranslationText("to_use_an_international_number_please_enter__country_code_before_the_number");
            }
            else
            {
                ChangeSMSEmailCellNumberInternationalLbl.Visible = false;
            }

            // The using block closes the connection as soon as the opt-out flag has been read.
            using (SqlConnection uconn = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
            {
                SqlCommand cmdNeverReceive = new SqlCommand("Select NeverReceiveSMS From ActivitiesSMSPhoneNumbers Where (UserName = @Username)", uconn);
                cmdNeverReceive.Parameters.AddWithValue("Username", UserVariablesObject.UserName);
                SqlDataReader kse = cmdNeverReceive.ExecuteReader();
                // Only the first row for the username is read; with no row, the checkbox keeps its
                // default state.
                if (kse.Read())
                {
                    DontAllowSMSCheckbox.Checked = Convert.ToBoolean(kse["NeverReceiveSMS"]);
                }
                kse.Close();
            }

            // The number comes from a separate awaited call, not from the reader above.
            string numberFound = await Global_asax.userManagement.GetPhoneNumber(UserVariablesObject.UserName);

            // With no stored number there is nothing to delete, so the remove button is hidden.
            if (string.IsNullOrEmpty(numberFound))
            {
                ChangeSMSEmailCurrentUsernameLbl.Text = UserVariablesObject.UserName;
                ChangeSMSEmailRemoveButton.Visible = false;
            }
            else
            {
                // The stored number is copied only into an empty box, so text already in the box
                // is kept; the button caption then changes from "save" to "update".
                if (!string.IsNullOrEmpty(numberFound) & string.IsNullOrEmpty(ChangeSMSEmailCellNumber.Text))
                {
                    ChangeSMSEmailCellNumber.Text = numberFound;
                    ChangeSMSEmailUpdateButton.Text = Global_asax.GetTranslationText("update");
                }

                ChangeSMSEmailCurrentUsernameLbl.Text = UserVariablesObject.UserName;
            }
        }
        /// <summary>
        /// Normalises the typed number, validates it against the site's rules and the blacklist,
        /// and then either shows an error dialog or saves the number and sends a welcome SMS.
        /// </summary>
        protected async void ChangeSMSEmailUpdateButton_Click(object sender, EventArgs e)                     // When the update-button is clicked   
        {
            // This connection is not in a using block; it is closed by the last statement of the
            // method.
            SqlConnection LocalSQLDBConnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web");
            bool isErrorsFound = false;
            // ConfirmText collects the error or status message shown in the dialog, so it starts
            // empty on each click.
            ConfirmText.Text = "";
            UserVariables UserVariablesObject = (UserVariables) Session["UserVariables"];
            
            // Error styling from an earlier failed attempt is removed before the number is
            // validated again.
            ChangeSMSEmailCellNumberLbl.CssClass = "";
            ChangeSMSEmailExtEmailLbl.CssClass = "";

            bool isInternationalNumber = false;
            bool isNumeric = true;
            string smsEmailPhoneNumber = ChangeSMSEmailCellNumber.Text;
            // Only spaces are removed, so "12 34 56 78" becomes "12345678".
            smsEmailPhoneNumber = smsEmailPhoneNumber.Replace(" ", "");

            // Three input forms are handled: a leading "+", a leading "00", or a plain national
            // number.
            if (smsEmailPhoneNumber.StartsWith("+"))
            {
                isInternationalNumber = true;
                // The "+" stays in the value; only the part after it is checked as numeric.
                if (!Global_asax.userManagement.IsNumeric(smsEmailPhoneNumber.Substring(1)))
                {
                    isNumeric = false;
                }
            }else if(smsEmailPhoneNumber.StartsWith("00"))
            {
                isInternationalNumber = true;
                // "004612345678" becomes "4612345678" for the numeric check and then
                // "+4612345678", so both international forms end up with a leading "+".
                smsEmailPhoneNumber = smsEmailPhoneNumber.Substring(2);
                isNumeric = Global_asax.userManagement.IsNumeric(smsEmailPhoneNumber);
                smsEmailPhoneNumber = "+" + smsEmailPhoneNumber;
            }
            else
            {
                isNumeric = Global_asax.userManagement.IsNumeric(smsEmailPhoneNumber);
            }

            bool numberOK;
            // Which length range applies depends on whether the site accepts international
            // numbers; both ranges include their limits.
            if (!Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].SMSAllowInternationalNumber)
            {
                // The local country code is stripped before the national length check, so the
                // result is measured as a national number; with min 8 and max 8, "12345678" passes
                // and "123456789" fails.
                smsEmailPhoneNumber=Global_asax.SMS.SMSStripLocalCountryCode(Global_asax.SMSSettings, smsEmailPhoneNumber);
                if (smsEmailPhoneNumber.Length < Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].SMSMinNationalNumberLength | smsEmailPhoneNumber.Length > Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].SMSMaxNationalNumberLength) 
                {
                    numberOK = false;
                }
                else
                {
                    numberOK = true;
                }
            }
            else if (smsEmailPhoneNumber.Length < Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].SMSMinInternationalNumberLength | smsEmailPhoneNumber.Length > Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].SMSMaxInternationalNumberLength)
            {
                // This length counts the whole string, the "+" included, so "+4512345678" counts
                // as 11.
                numberOK = false;
            }
            else
            {
                numberOK = true;
            }

            // The blacklist is compared with the normalised form, so its entries must use the same
            // form ("+" prefix, or with the country code stripped).
            if (Global_asax.SMSSettings.BlackListet.Contains(smsEmailPhoneNumber))
            {
                numberOK = false;
            }

            // A non-numeric number is rejected whatever its length.
            if (!isNumeric)
            {
                numberOK = false;
            }

            // The normalised number is written back into the box, so the user sees the value that
            // was checked and will be saved.
            ChangeSMSEmailCellNumber.Text = smsEmailPhoneNumber;
            if (!numberOK)
            {
                ChangeSMSEmailCellNumberLbl.CssClass = "errorText_Dialogs";
                if (Global_asax.SMSSettings.BlackListet.Contains(smsEmailPhoneNumber))
                {
                    ConfirmText.Text = Global_asax.GetTranslationText("the_number_entered_is_not_allowed");
                }
                if (!Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].SMSAllowInternationalNumber)
                {
                    // When min equals max, the message names one exact count; otherwise it names a
                    // range, e.g. min 8 and max 10 give the texts for "between", 8, "and", 10 and
                    // "digits" joined together.
                    if (Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].SMSMinNationalNumberLength == Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].SMSMaxNationalNumberLength)
                    {
                        ConfirmText.Text = Global_asax.GetTranslationText("the_mobile_number_must_have") + Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].SMSMaxNationalNumberLength.ToString() + Global_asax.GetTranslationText("digits");
                    }
                    else
                    {
                        ConfirmText.Text = Global_asax.GetTranslationText("the_mobile_number_must_have_between") + Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].SMSMinNationalNumberLength.ToString() + Global_asax.GetTranslationText("and") + Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].SMSMaxNationalNumberLength.ToString() + Global_asax.GetTranslationText("digits");
                    }
                }
                else
                {
                    if (Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].SMSMinInternationalNumberLength == Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].SMSMaxInternationalNumberLength)
                    {
                        ConfirmText.Text = Global_asax.GetTranslationText("the_mobile_number_must_have") + Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].SMSMaxInternationalNumberLength.ToString() + Global_asax.GetTranslationText("digits");
                    }
                    else
                    {
                        ConfirmText.Text = Global_asax.GetTranslationText("the_mobile_number_must_have_between") + Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].SMSMinInternationalNumberLength.ToString() + Global_asax.GetTranslationText("and") + Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].SMSMaxInternationalNumberLength.ToString() + Global_asax.GetTranslationText("digits");
                    }
                }
                // Any failed check sets this flag, which skips saving and opens the dialog as an
                // error.
                isErrorsFound = true;
            }

            // Runs only when no earlier error exists, so a length message takes precedence; the
            // international flag comes from the typed "+" or "00" prefix.
            if (!isErrorsFound & isInternationalNumber & !Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].SMSAllowInternationalNumber)
            {
                ChangeSMSEmailCellNumberLbl.CssClass = "errorText_Dialogs";
                ConfirmText.Text = Global_asax.GetTranslationText("only_national_mobile_numbers_are_allowed");
                isErrorsFound = true;
            }

            if (!isErrorsFound)
            {
                // Upsert keyed on UserName: @@ROWCOUNT reflects the UPDATE just before it, so the
                // INSERT runs only when no row exists. The batch then copies the number and
                // opt-out flag to the students row whose StudieNr equals the username; with no
                // such row, nothing is changed there.
                string sqlErrSMS = "\nUPDATE ActivitiesSMSPhoneNumbers SET PhoneNumber = @PhoneNumber, NeverReceiveSMS=@NeverReceiveSMS, Language=@Language WHERE (UserName = @Username) \nIF @@ROWCOUNT=0 \nINSERT INTO ActivitiesSMSPhoneNumbers (UserName,  PhoneNumber, NeverReceiveSMS, Language) VALUES (@Username, @PhoneNumber, @NeverReceiveSMS, @Language) \nUPDATE students SET MobilePhone=@PhoneNumber, NeverReceiveSMS=@NeverReceiveSMS WHERE (StudieNr = @Username) ";

                SqlCommand cmdReceipt = new SqlCommand(sqlErrSMS, LocalSQLDBConnection);
                cmdReceipt.Parameters.AddWithValue("Username", UserVariablesObject.UserName);
                cmdReceipt.Parameters.AddWithValue("PhoneNumber", smsEmailPhoneNumber);
                cmdReceipt.Parameters.AddWithValue("NeverReceiveSMS", DontAllowSMSCheckbox.Checked);                       
                // The user's language is stored with the number.
                cmdReceipt.Parameters.AddWithValue("Language", UserVariablesObject.LanguageID);
                cmdReceipt.ExecuteNonQuery();

                // The export table is written only when the site's license flag for exporting user
                // info is set.
                if (Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].ExportUserInfoToAdminSystemLicense)
                {
                    // Employees' numbers go to MobileNumber; every other user type goes to
                    // PrivateMobileNumber. Both statements follow the same upsert pattern, keyed
                    // on username and domain.
                    if (UserVariablesObject.UserType == "employee")
                    {
                        sqlErrSMS = "\nUPDATE ExportUserInfoToAdminSystems SET MobileNumber = @PhoneNumber, DateTimeStamp=GETDATE() WHERE (UserName = @Username) and (Domain = @Domain) \nIF @@ROWCOUNT=0 \nINSERT INTO ExportUserInfoToAdminSystems (UserName, Domain, MobileNumber, DateTimeStamp) VALUES (@Username, @Domain, @PhoneNumber, GETDATE())";
                    }
                    else
                    {
                        sqlErrSMS = "\nUPDATE ExportUserInfoToAdminSystems SET PrivateMobileNumber = @PhoneNumber, DateTimeStamp=GETDATE() WHERE (UserName = @Username) and (Domain = @Domain) \nIF @@ROWCOUNT=0 \nINSERT INTO ExportUserInfoToAdminSystems (UserName, Domain, PrivateMobileNumber, DateTimeStamp) VALUES (@Username, @Domain, @PhoneNumber, GETDATE())";
                    }
                    SqlCommand cmdErr = new SqlCommand(sqlErrSMS, LocalSQLDBConnection);
                    cmdErr.Parameters.AddWithValue("Username", UserVariablesObject.UserName);
                    cmdErr.Parameters.AddWithValue("Domain", UserVariablesObject.Domain);
                    cmdErr.Parameters.AddWithValue("PhoneNumber", smsEmailPhoneNumber);
                    cmdErr.Parameters.AddWithValue("NeverReceiveSMS", DontAllowSMSCheckbox.Checked);
                    cmdErr.ExecuteNonQuery();
                }

                string sMessage = "";
                // The welcome text is chosen by language; any language other than Danish or
                // English leaves sMessage as "".
                switch (UserVariablesObject.LanguageID)
                {
                    case ELDANOR.Common.LanguageTypes.Danish:
                        sMessage = Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].SMSWelComeMessageDK;
                        break;
                    case ELDANOR.Common.LanguageTypes.English:
                        sMessage = Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].SMSWelComeMessageUS;
                        break;
                }
                // The welcome SMS is sent only when the user has not opted out.
                if (!DontAllowSMSCheckbox.Checked)      // Send confirm-SMS
                {
                    try
                    {
                        // The user is both sender and recipient of the welcome SMS.
                        SMS sms = new SMS
                        {
                            SendToPhone = smsEmailPhoneNumber,
                            Message = sMessage,
                            ModemType = Global_asax.SMSSettings.ModemType,
                            SendToUserName = UserVariablesObject.UserName,
                            SendToDomain = UserVariablesObject.Domain,
                            SendFromUserName = UserVariablesObject.UserName,
                            SendFromDomain = UserVariablesObject.Domain,
                            WhenSubmitted = DateTime.Now,
                            AllowAnswerBack = false,
                            Confidential = false,
                            EntryType = ELDANOR.Common.SMS.EntryTypes.OutGoing,
                            UMSWebGeneralSettings_ID = Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].UMSWebGeneralSettings_ID
                        };
                        // The log entry is written only after SendSMS2User returns without
                        // throwing; the returned id, the success status and the sent time are
                        // recorded on it first.
                        string smsId = await Global_asax.SMS.SendSMS2User(Global_asax.SMSSettings, sms);
                        sms.SMS_ID = smsId;
                        sms.Status = SMSStatus.Success;
                        sms.WhenSent = DateTime.Now;

                        await Global_asax.SMS.WriteSMS2Log(Global_asax.SMSSettings, sms);
                    }
                    catch (ELDANOR.UMSException ume)
                    {
                    
                        // A NETSMS_ConnectionFailed error is caught with no log entry and no
                        // message; every other code is logged and reported.
                        if(ume.ExceptionCode != ELDANOR.UMSExceptionCode.NETSMS_ConnectionFailed)
                        {
                            string strLog = "Username = " + UserVariablesObject.UserName + 
                                "\r\nDomain = " + UserVariablesObject.Domain + 
                                "\r\nSender number : " + smsEmailPhoneNumber + 
                                "\r\nDate : " + Convert.ToString(DateTime.Now) + 
                                "\r\nMessage : " + sMessage;

                            Global_asax.objEventLog.WriteEntry("(SMSAbonnement) (SendConfirmationSMS) Error sending SMS = \r\n" + strLog, System.Diagnostics.EventLogEntryType.Error);

                            // ConfirmText may already hold text, so the new message is appended
                            // after a <br>.
                            if (!string.IsNullOrEmpty(ConfirmText.Text))
                            {
                                ConfirmText.Text = ConfirmText.Text + "<br>" + Global_asax.GetTranslationText("your_number_is_now_updated_but_it_was_not_possible_to_send_a_confirmation_sms");
                            }
                            else
                            {
                                ConfirmText.Text = Global_asax.GetTranslationText("your_number_is_now_updated_but_it_was_not_possible_to_send_a_confirmation_sms");
                            }
                        }
                        
                    }
                    catch (Exception)
                    {
                        // Any other exception gets the same logging and notice as a reported SMS
                        // error.
                        string strLog = "Username = " + UserVariablesObject.UserName + 
                            "\r\nDomain = " + UserVariablesObject.Domain + 
                            "\r\nSender number : " + smsEmailPhoneNumber + 
                            "\r\nDate : " + Convert.ToString(DateTime.Now) + 
                            "\r\nMessage : " + sMessage;

                        Global_asax.objEventLog.WriteEntry("(SMSAbonnement) (SendConfirmationSMS) Error sending SMS = \r\n" + strLog, System.Diagnostics.EventLogEntryType.Error);

                        if (!string.IsNullOrEmpty(ConfirmText.Text))
                        {
                            ConfirmText.Text = ConfirmText.Text + "<br>" + Global_asax.GetTranslationText("your_number_is_now_updated_but_it_was_not_possible_to_send_a_confirmation_sms");
                        }
                        else
                        {
                            ConfirmText.Text = Global_asax.GetTranslationText("your_number_is_now_updated_but_it_was_not_possible_to_send_a_confirmation_sms");
                        }
                    }

                    // This notice is appended after any failure note from the catch blocks.
                    if (!string.IsNullOrEmpty(ConfirmText.Text))
                    {
                        ConfirmText.Text = ConfirmText.Text + "<br>" + Global_asax.GetTranslationText("you_will_receive_an_sms_confirmation");
                    }
                    else
                    {
                        ConfirmText.Text = Global_asax.GetTranslationText("you_will_receive_an_sms_confirmation");
                    }

                    ConfirmHeaderText.Text = Global_asax.GetTranslationText("info");
                    // A checked CloseConfirm makes CloseWindow_Click reload the outer window when
                    // the dialog is closed.
                    CloseConfirm.Checked = true;
                    ChangeConfirmDialog.Show();
                }
                else
                {
                    ConfirmHeaderText.Text = Global_asax.GetTranslationText("info");
                    // This text is fixed in Danish and is not taken from the translations.
                    ConfirmText.Text = "Du vil ikke længere modtage SMS''er fra skolen.\r\nDog vil du stadig modtage SMS''er fra abbonoment services,hvis du er tilmeldt disse.";
                    CloseConfirm.Checked = true;
                    ChangeConfirmDialog.Show();
                }                       
            }
            else
            {
                ConfirmHeaderText.Text = Global_asax.GetTranslationText("error");  
                // After an error, closing the dialog leaves the page open so the user can correct
                // the number.
                CloseConfirm.Checked = false;
                ChangeConfirmDialog.Show();
            }
            // Closes the connection opened at the start of the method.
            LocalSQLDBConnection.Close();
        }
        /// <summary>
        /// Sends a removal SMS to the number in the box, then blanks the stored phone number and
        /// email, and shows a confirmation dialog.
        /// </summary>
        protected async void ChangeSMSEmailRemoveButton_Click(object sender, EventArgs e)
        {
            UserVariables UserVariablesObject = (UserVariables) Session["UserVariables"];
            
            try
            {
                // List.Find returns null when no entry matches the user's language; the
                // NullReferenceException at the dereference below is then caught by the inner
                // catch, like a send failure.
                SMS_Global_Strings smsGetSubscription =
                    Global_asax.SMSGlobalStrings.Find(sgs => sgs.LanguageID == UserVariablesObject.LanguageID);

                using (SqlConnection LocalSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
                {
                    try
                    {
                        // The message is built from the removal template for the user's language,
                        // site and username.
                        string ConfirmationText = await Global_asax.GenerateGlobalSMS(smsGetSubscription.RemoveSubScription, UserVariablesObject.WebSiteID, UserVariablesObject.UserName, "");

                        // The SMS goes to the number currently in the text box, not necessarily
                        // the stored one.
                        SMS sms = new SMS
                        {
                            SendToPhone = ChangeSMSEmailCellNumber.Text,
                            Message = ConfirmationText,
                            ModemType = Global_asax.SMSSettings.ModemType,
                            SendToUserName = UserVariablesObject.UserName,
                            SendToDomain = UserVariablesObject.Domain,
                            SendFromUserName = UserVariablesObject.UserName,
                            SendFromDomain = UserVariablesObject.Domain,
                            WhenSubmitted = DateTime.Now,
                            AllowAnswerBack = false,
                            Confidential = false,
                            EntryType = ELDANOR.Common.SMS.EntryTypes.OutGoing,
                            UMSWebGeneralSettings_ID = Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].UMSWebGeneralSettings_ID
                        };
                        string smsId = await Global_asax.SMS.SendSMS2User(Global_asax.SMSSettings, sms);
                        sms.SMS_ID = smsId;
                        sms.Status = ELDANOR.Common.SMS.SMSStatus.Success;
                        sms.WhenSent = DateTime.Now;

                        await Global_asax.SMS.WriteSMS2Log(Global_asax.SMSSettings, sms);

                        ConfirmText.Text = Global_asax.GetTranslationText("you_will_receive_an_sms_confirmation");
                    }
                    catch (Exception)
                    {
                        // When sending fails, the dialog reports the deletion instead, and the
                        // code below still runs.
                        ConfirmText.Text = Global_asax.GetTranslationText("your_number_has_now_been_deleted");

                        ChangeConfirmDialog.Show();
                    }

                    // Runs whether or not the SMS was sent; the row itself is kept, with only its
                    // phone number and email emptied, so its other columns, such as the opt-out
                    // flag, are preserved.
                    SqlCommand cmdq = new SqlCommand("Update ActivitiesSMSPhoneNumbers Set PhoneNumber = '', Email = '' Where (UserName = @Username)", LocalSQLDBConnection);
                    cmdq.Parameters.AddWithValue("Username", UserVariablesObject.UserName);
                    await cmdq.ExecuteNonQueryAsync();
                }

                ChangeSMSEmailCellNumber.Text = "";
                ChangeSMSEmailExtEmail.Text = "";
                // The header is set after both branches above, so the dialog shows it whether or
                // not the SMS was sent.
                ConfirmHeaderText.Text = Global_asax.GetTranslationText("information_deleted");
                CloseConfirm.Checked = true;
                ChangeConfirmDialog.Show();
            }
            catch (SqlException te)
            {
                // Database errors are written to the event log with the page path and method name;
                // no dialog is shown in this case.
                Global_asax.objEventLog.WriteEntry("(" + System.Web.HttpContext.Current.Request.Url.AbsolutePath + ")(" + Global_asax.userManagement.GetActualAsyncMethodName() + ") SQL error -\r\n" + te.Message, System.Diagnostics.EventLogEntryType.Error);
            }
            catch (Exception te)
            {
                Global_asax.objEventLog.WriteEntry("(" + System.Web.HttpContext.Current.Request.Url.AbsolutePath + ")(" + Global_asax.userManagement.GetActualAsyncMethodName() + ") Error -\r\n" + te.Message, System.Diagnostics.EventLogEntryType.Error);
            }

        }
        protected void CloseWindow_Click(object sender, EventArgs e)
        {
            // The flag was set by the last handler run: checked after a successful save or
            // removal, unchecked after a validation error.
            if (CloseConfirm.Checked)
            {
                CloseThisWindow();
            }
        }
    }
}
