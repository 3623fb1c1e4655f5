/*
 * Lets a logged-in user choose SMS subscription services, stores the choices in the
 * ActivitiesSMSPhoneNumbers table and texts a confirmation message to the user's registered phone
 * number. On the first request Page_Load checks the session and the site's SMS license, translates
 * the labels, shows the sections the user may use, reads the phone number and then loads the
 * user's subscription row, creating it if it is missing. The update button writes the checkbox and
 * dropdown values back to that row, fills a language-specific message template and passes it to
 * SendConfirmationSMS. All steps read the user from the "UserVariables" session entry. The wait
 * popup is shown by the load and update handlers and hidden again in Page_LoadComplete.
 */
using Microsoft.Data.SqlClient;
using System;
using System.Threading.Tasks;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using ELDANOR;
using ELDANOR.Common;
using ELDANOR.Common.SMS;
using ELDANOR.Data.Models;

namespace FenvoRo
{
    /// <summary>
    /// Page behind the SMS subscription form; the protected fields below are the form's controls,
    /// matched to the markup by their IDs.
    /// </summary>
    public class SMSAbonnement  : UMSPage
    {
        /// <summary>
        /// SetupAccess only ever sets the section rows below to visible and never hides them, so
        /// their starting visibility comes from the markup.
        /// </summary>
        protected Telerik.Web.UI.RadCodeBlock rcbCssHandler;
        protected HtmlForm form1;
        protected ScriptManager ToolkitScriptManager1;
        protected Label LanguageLbl;
        protected DropDownList DropDownLanguage;
        protected ImageButton CloseButton;
        protected Label SMSSubcriptionPopupHeaderLbl;
        protected Label SMSSubcriptionPopupHelpLbl;
        protected HtmlTableRow SMSNewsSection;
        protected CheckBox NewsCheckBox;
        protected Label SMSNewsSubscriptionHeader;
        protected Label SMSNewsSubscriptionHeaderInfo;
        protected HtmlTableRow SMSSkemaSectionSpacer;
        protected HtmlTableRow SMSSkemaSection;
        protected CheckBox TimeTableCheckBox;
        protected Label SMSSkemaupSubscriptionHeader;
        protected Label SMSSkemaupSubscriptionInfo;
        protected HtmlTableRow SMSSkemaHoursSection;
        protected Label SMSSkemaupSubscriptionHoursbeforeLbl;
        protected DropDownList SMSSkemaupSubscriptionHoursbeforeDropdown;
        protected HtmlTableRow SMSSkemaChangesSectionSpacer;
        protected HtmlTableRow SMSSkemaChangesSection;
        protected CheckBox TimetableChangesCheckBox;
        protected Label SMSSkemaChangesHeader;
        protected Label SMSSkemaChangesHeaderInfo;
        protected HtmlTableRow SMSGradesSectionSpacer;
        protected HtmlTableRow SMSGradesSection;
        protected CheckBox GradesCheckBox;
        protected Label SMSGradesHeader;
        protected Label SMSGradesHeaderInfo;
        protected HtmlTableRow currentNumber;
        protected Label CurrentNumberText;
        protected Label CurrentSMSNumber;
        protected Button SMSSubcriptionUpdateButton;
        protected Button ChangeConfirmOK;
        protected Panel ChangeConfirmPopup;
        protected Label ConfirmHeaderText;
        protected Label ConfirmText;
        protected Button ChangeConfirm_Close;
        protected AjaxControlToolkit.ModalPopupExtender ChangeConfirmDialog;
        protected Button ShowWaitPopup;
        protected Panel WaitPopup;
        protected Label WaitTextLbl;
        protected AjaxControlToolkit.ModalPopupExtender WaitPopupDialog;
        protected CheckBox CloseConfirm;
        protected Button CloseWindow;

        /// <summary>
        /// Passes true to the base page and wires the load handlers in code rather than through
        /// markup attributes.
        /// </summary>
        public SMSAbonnement() : base(true)
        {
            Load += Page_Load;
            LoadComplete += Page_LoadComplete;
        }

        protected async void Page_Load(object sender, EventArgs e)
        {
            // Shown on every load, postbacks included; Page_LoadComplete hides it again.
            WaitPopupDialog.Show();
            UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];
            // Setup runs only on the first request, so the language items are added once and kept
            // across postbacks by view state.
            if (!IsPostBack)
            {
                if (UserVariablesObject == null)
                {
                    // Records the requested path in session under FromHTTP before handing the
                    // request to the login page.
                    Session["FromHTTP"] = HttpContext.Current.Request.Url.AbsolutePath;
                    Server.Transfer("/Login/Default.aspx");
                    return;
                }
                else
                {
                    Session["FromHTTP"] = "";
                    // The license check uses the site ID held in the user's session, so each site
                    // can switch the SMS subscription feature off on its own.
                    if (Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].SMSSubscriptionLicense == false)
                    {
                        Session["ErrorMessage"] = Global_asax.SetErrorMessage(6);
                        // Replacing top.location sends the whole browser window to the error page,
                        // even when this page is shown inside a frame.
                        Response.Write("<script>top.location.replace('/ErrorMessage.aspx');</script>");
                        return;
                    }

                    // The order matters: ChangeLanguage adds the language items before
                    // GetCurrentSubscriptions selects one, and the subscription row is read or
                    // created only when GetCurrentNumber found a number.
                    ChangeLanguage();
                    SetupAccess();
                    await GetCurrentNumber();
                    if (string.IsNullOrEmpty(CurrentSMSNumber.Text) == false)
                    {
                        await GetCurrentSubscriptions();
                    }
                }
            }
        }
        /// <summary>
        /// Reads the user's subscription row into the form; when no row exists it inserts one,
        /// because the update handler only issues an UPDATE and changes nothing without an existing
        /// row.
        /// </summary>
        private async Task GetCurrentSubscriptions()
        {
            using (SqlConnection LocalSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
            {
                UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];
                SqlCommand SQLSelect = new SqlCommand("select * from ActivitiesSMSPhoneNumbers where UserName=@UserName", LocalSQLDBConnection);
                SQLSelect.Parameters.AddWithValue("UserName", UserVariablesObject.UserName);
                using (SqlDataReader myReader = await SQLSelect.ExecuteReaderAsync())
                {
                    if (myReader.HasRows == true)
                    {
                        // Only the first row for the user name is read; any further rows are
                        // ignored.
                        myReader.Read();
                        // The stored Language value is used as an item position, so a stored 1
                        // selects the second item added by ChangeLanguage, English.
                        DropDownLanguage.SelectedIndex = Convert.ToInt32(myReader["Language"]);
                        NewsCheckBox.Checked = Convert.ToBoolean(myReader["SubNews"]);
                        TimeTableCheckBox.Checked = Convert.ToBoolean(myReader["SubTimeTable"]);
                        TimetableChangesCheckBox.Checked = Convert.ToBoolean(myReader["SubTimeTableChanges"]);
                        GradesCheckBox.Checked = Convert.ToBoolean(myReader["SubGrades"]);
                        // The stored hours value has to equal the Value of an item in the hours
                        // dropdown, whose items come from the markup.
                        SMSSkemaupSubscriptionHoursbeforeDropdown.SelectedValue = Convert.ToString(myReader["SubTimeTableHoursbefore"]);
                    }
                    else
                    {
                        // The new row gets only the user name and language; the subscription
                        // columns keep whatever defaults the table gives them, and the checkboxes
                        // keep their markup state.
                        SqlCommand SQLInsert = new SqlCommand("insert into ActivitiesSMSPhoneNumbers (UserName, language) values (@UserName, @Language)", LocalSQLDBConnection);
                        SQLInsert.Parameters.AddWithValue("UserName", UserVariablesObject.UserName);
                        SQLInsert.Parameters.AddWithValue("Language", (int)UserVariablesObject.LanguageID);
                        await SQLInsert.ExecuteNonQueryAsync();
                    }
                }
            }
        }
        /// <summary>
        /// Puts the user's phone number into CurrentSMSNumber; when none is found the label is left
        /// as it is and the no-number dialog opens. Page_Load and the update handler both test that
        /// label's text to decide whether a number exists.
        /// </summary>
        private async Task GetCurrentNumber()
        {
            UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];
            string result = await Global_asax.userManagement.GetPhoneNumber(UserVariablesObject.UserName);
            if (string.IsNullOrEmpty(result) == false)
            { 
                CurrentSMSNumber.Text = result;
            }
            else
            {
                ShowNoNumberDialog();
            }
        }
        /// <summary>
        /// Reuses the confirmation popup to explain that a mobile number has to be registered
        /// first.
        /// </summary>
        private void ShowNoNumberDialog()
        {
            ConfirmHeaderText.Text = Global_asax.GetTranslationText("info");
            ConfirmText.Text = Global_asax.GetTranslationText("you_cannot_use_sms_subscription_before_you_have_registered_a_mobile_number");
            ChangeConfirm_Close.Text = Global_asax.GetTranslationText("ok");
            // CloseConfirm acts as a flag: when it is checked, CloseWindow_Click closes the window
            // once the user dismisses the dialog.
            CloseConfirm.Checked = true;
            ChangeConfirmDialog.Show();
        }
        /// <summary>
        /// Turns on each section the user may see. News depends only on the user's flag. The two
        /// timetable sections need both the site's SMS license and the user's flag. Grades need the
        /// site's grades license and the user's flag.
        /// </summary>
        private void SetupAccess()
        {
            UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];

            if (UserVariablesObject.Subscription_ShowNews == true)
            {
                SMSNewsSection.Visible = true;
            }
            // On the first-load path this is already true, because Page_Load returns early when
            // the license is false.
            if (Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].SMSSubscriptionLicense == true)
            {
                if (UserVariablesObject.Subscription_ShowTimeTable == true)
                {
                    SMSSkemaSectionSpacer.Visible = true;
                    SMSSkemaSection.Visible = true;
                    SMSSkemaHoursSection.Visible = true;
                }
                if (UserVariablesObject.Subscription_ShowTimeTableChanges == true)
                {
                    SMSSkemaChangesSectionSpacer.Visible = true;
                    SMSSkemaChangesSection.Visible = true;
                }
            }
            if (Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].GradesLicense == true && UserVariablesObject.Subscription_ShowGrades == true)
            {
                SMSGradesSection.Visible = true;
                SMSGradesSectionSpacer.Visible = true;
            }
        }

        /// <summary>
        /// Fills every label with translated text and adds the two language items. It is called
        /// once per first load, since each call appends items again.
        /// </summary>
        private void ChangeLanguage()
        {
            UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];
            LanguageLbl.Text = Global_asax.GetTranslationText("select_preferred_language");
            // Each item's Value is the enum's number as text. The update handler saves that Value,
            // while loading uses the position, so both rely on Danish being added first and
            // English second.
            ListItem DanishItem = new ListItem { Text = "Danish", Value = ((int)Language.Danish).ToString() };
            ListItem EnglishItem = new ListItem { Text = "English", Value = ((int)Language.English).ToString() };

            DropDownLanguage.Items.Add(DanishItem);
            DropDownLanguage.Items.Add(EnglishItem);
            DropDownLanguage.SelectedIndex = (int)UserVariablesObject.LanguageID;

            SMSSubcriptionPopupHeaderLbl.Text = Global_asax.GetTranslationText("sms_subscription");
            SMSSubcriptionPopupHelpLbl.Text = Global_asax.GetTranslationText("select_the_services_you_wish_to_subscribe_to");
            SMSNewsSubscriptionHeader.Text = Global_asax.GetTranslationText("news");
            SMSNewsSubscriptionHeaderInfo.Text = Global_asax.GetTranslationText("subscribe_to_receive_general_news_from_the_school");
            SMSSkemaupSubscriptionHeader.Text = Global_asax.GetTranslationText("sms_timetable");
            SMSSkemaupSubscriptionInfo.Text = Global_asax.GetTranslationText("subscribe_to_this_service_if_you_want_to_receive_an_sms_containing_the_lessons_for_today_x_hours_before_the_first_lesson_starts_please_note_that_there_is_no_guarantee_for_delivery_of_sms_messages_and_that_the_service_is_intended_as_a_supplement_to_the_e");
            SMSSkemaupSubscriptionHoursbeforeLbl.Text = Global_asax.GetTranslationText("hours_before");
            SMSSkemaChangesHeader.Text = Global_asax.GetTranslationText("timetable_changes");
            SMSSkemaChangesHeaderInfo.Text = Global_asax.GetTranslationText("subscribe_to_receive_an_sms_when_changes_occur_in_todays_timetable");
            SMSGradesHeader.Text = Global_asax.GetTranslationText("sms_grades");
            SMSGradesHeaderInfo.Text = Global_asax.GetTranslationText("subscribe_to_receive_recently_released_grades");
            SMSSubcriptionUpdateButton.Text = Global_asax.GetTranslationText("update");
            CurrentNumberText.Text = Global_asax.GetTranslationText("number_used");
            WaitTextLbl.Text = Global_asax.GetTranslationText("number_used");
        }

        /// <summary>
        /// Reloading the top window's current address also closes this page when it is hosted
        /// inside that window.
        /// </summary>
        private void CloseThisWindow()
        {
            // Trick to close window and refresh grid in parent
            Response.Write("<script>top.location.replace(top.location.href);</script>");
        }

        /// <summary>
        /// Closes the window only after a dialog has set CloseConfirm, that is after the no-number
        /// notice or a finished update.
        /// </summary>
        protected void CloseWindow_Click(object sender, EventArgs e)
        {
            // Close confirmation from user
            if (CloseConfirm.Checked == true)
            {
                CloseThisWindow();
            }
        }

        protected void CloseButton_Click(object sender, ImageClickEventArgs e)
        {
            CloseThisWindow();
        }

        /// <summary>
        /// Saves the selected services first and only then checks the phone number. Without a
        /// number it logs a warning and stops, leaving the wait popup open with no dialog.
        /// Otherwise it builds the confirmation text and sends it.
        /// </summary>
        protected async void SMSSubcriptionUpdateButton_Click(object sender, EventArgs e)
        {
            WaitPopupDialog.Show();
            UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];
            using (SqlConnection LocalSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
            {
                // Matches on UserName alone, so every row for that user name is updated.
                SqlCommand SQLCommand = new SqlCommand(@"
Update ActivitiesSMSPhoneNumbers Set SubNews = @SubNews, SubTimeTable = @SubTimeTable
, SubTimeTableChanges = @SubTimeTableChanges, SubGrades = @SubGrades, SubTimeTableHoursbefore = @SubTimeTableHoursbefore
, Language = @Language
Where (UserName = @Username)
", LocalSQLDBConnection);
                SQLCommand.Parameters.AddWithValue("SubNews", NewsCheckBox.Checked);
                SQLCommand.Parameters.AddWithValue("SubTimeTable", TimeTableCheckBox.Checked);
                SQLCommand.Parameters.AddWithValue("SubTimeTableChanges", TimetableChangesCheckBox.Checked);
                SQLCommand.Parameters.AddWithValue("SubGrades", GradesCheckBox.Checked);
                // The hours value is passed as the dropdown's text value and converted by SQL
                // Server to the column's type.
                SQLCommand.Parameters.AddWithValue("SubTimeTableHoursbefore", SMSSkemaupSubscriptionHoursbeforeDropdown.SelectedValue);
                // Stores the selected item's Value, the language enum's number, which
                // GetCurrentSubscriptions later uses as an item position.
                SQLCommand.Parameters.AddWithValue("Language", DropDownLanguage.SelectedItem.Value);
                SQLCommand.Parameters.AddWithValue("Username", UserVariablesObject.UserName);
                await SQLCommand.ExecuteNonQueryAsync();
            }

            // The database update above has already run, so a missing number stops only the
            // confirmation SMS, not the saved change.
            if (string.IsNullOrWhiteSpace(CurrentSMSNumber.Text))
            {
                Global_asax.objEventLog.WriteEntry("(" + HttpContext.Current.Request.Url.AbsolutePath + ")(" + Global_asax.userManagement.GetActualAsyncMethodName() + ") Error no number registered for username = " + UserVariablesObject.UserName, System.Diagnostics.EventLogEntryType.Warning);
                return;
            }

            // Becomes true as soon as any one of the four services is checked.
            bool ActiveSubscriptions = false;

            // Picks the add-subscription template whose language number equals the dropdown value
            // converted to double, e.g. "1" becomes 1.0 and matches LanguageID 1. If no entry
            // matches, Find returns null and reading AddSubscription throws.
            string MessageString = await Global_asax.GenerateGlobalSMS(Global_asax.SMSGlobalStrings.Find(x => (int)x.LanguageID == Convert.ToDouble(DropDownLanguage.SelectedItem.Value)).AddSubscription, UserVariablesObject.WebSiteID, UserVariablesObject.UserName, "");
            string NewsString = Global_asax.GetTranslationText("general_news_from_the_school");
            // Joins the hours between two translated fragments, e.g. hours "2" gives the
            // today's-timetable text, then "2", then the hours-before text.
            string TimetableString = Global_asax.GetTranslationText("todays_timetable") + SMSSkemaupSubscriptionHoursbeforeDropdown.SelectedValue + Global_asax.GetTranslationText("hours_before_first_lesson");
            string TimetableChangesString = Global_asax.GetTranslationText("timetable_changes");
            string GradesString = Global_asax.GetTranslationText("new_grades");
            // Each placeholder gets the service text when its box is checked and is removed
            // otherwise; with only News checked the other three placeholders become empty.
            if (NewsCheckBox.Checked == true)
            {
                MessageString = MessageString.Replace("<General News>", NewsString);
                ActiveSubscriptions = true;
            }
            else
            {
                MessageString = MessageString.Replace("<General News>", "");
            }
            if (TimeTableCheckBox.Checked == true)
            {
                MessageString = MessageString.Replace("<Timetable>", TimetableString);
                ActiveSubscriptions = true;
            }
            else
            {
                MessageString = MessageString.Replace("<Timetable>", "");
            }
            if (TimetableChangesCheckBox.Checked == true)
            {
                MessageString = MessageString.Replace("<Timetable changes>", TimetableChangesString);
                ActiveSubscriptions = true;
            }
            else
            {
                MessageString = MessageString.Replace("<Timetable changes>", "");
            }
            if (GradesCheckBox.Checked == true)
            {
                MessageString = MessageString.Replace("<New grades>", GradesString);
                ActiveSubscriptions = true;
            }
            else
            {
                MessageString = MessageString.Replace("<New grades>", "");
            }
            // With nothing selected, the filled-in add template is thrown away and replaced by the
            // language's removal template.
            if (ActiveSubscriptions == false)
            {
                //SMS string to user cancellation of SMS subscription respectively timetable-, news- and gradesubscription
                MessageString = await Global_asax.GenerateGlobalSMS(Global_asax.SMSGlobalStrings.Find(x => (int)x.LanguageID == Convert.ToDouble(DropDownLanguage.SelectedItem.Value)).RemoveSubScription, UserVariablesObject.WebSiteID, UserVariablesObject.UserName, "");
            }
            // SendConfirmationSMS sets the dialog text for the success and general-failure cases
            // before the dialog is shown below.
            await SendConfirmationSMS(MessageString);
            WaitPopupDialog.Hide();
            // Checking CloseConfirm makes closing the dialog also close the window through
            // CloseWindow_Click.
            CloseConfirm.Checked = true;
            ChangeConfirmDialog.Show();
        }
        /// <summary>
        /// Sends the confirmation SMS and records it in the SMS log with a status. Success logs
        /// Sent2SMSFunctions and sets the success text. SendSMSNoResponse writes an event-log error
        /// and NotSendable but sets no dialog text. NoSMSPhoneNumberFound does nothing. Any other
        /// exception logs UnspecifiedFailure and sets the registered-but-not-sent text.
        /// </summary>
        private async Task SendConfirmationSMS(string sMessage)
        {
            UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];
            // Built ahead of the send so the event log entries in the catch blocks can show the
            // user, domain, number, time and message.
            string LogFile = "Username = " + UserVariablesObject.UserName + "\r\nDomain = " + UserVariablesObject.Domain + "\r\nSender number : " + CurrentSMSNumber.Text + "\r\nDate : " + Convert.ToString(DateTime.Now) + "\r\nMessage : " + sMessage;
            // The user's own number is both SendToPhone and, in LogFile, the sender number; the
            // fixed SendFrom names mark the message as coming from the enrollment page.
            SMS Sms = new SMS { SendToPhone = CurrentSMSNumber.Text, Message = sMessage, ModemType = Global_asax.SMSSettings.ModemType, SendToUserName = UserVariablesObject.UserName, SendToDomain = UserVariablesObject.Domain, SendFromUserName = "SMS Subscription", SendFromDomain = "SMS Subscription Enrollment", WhenSubmitted = DateTime.Now, AllowAnswerBack = false, Confidential = false, EntryType = EntryTypes.UserAdHoc, UMSWebGeneralSettings_ID=Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].UMSWebGeneralSettings_ID};
            try
            {
                // The returned ID, status and send time are copied onto the record before it is
                // written to the log.
                string smsId = await Global_asax.SMS.SendSMS2User(Global_asax.SMSSettings, Sms);
                Sms.SMS_ID = smsId;
                Sms.Status = SMSStatus.Sent2SMSFunctions;
                Sms.WhenSent = DateTime.Now;
                // An exception from this log write is caught by the handlers below like a send
                // failure, which then log the same SMS again with a failure status.
                await Global_asax.SMS.WriteSMS2Log(Global_asax.SMSSettings, Sms);
                ConfirmHeaderText.Text = Global_asax.GetTranslationText("change_is_registered");
                ConfirmText.Text = Global_asax.GetTranslationText("you_will_receive_a_confirmation_sms");
                ChangeConfirm_Close.Text = Global_asax.GetTranslationText("ok");
            }
            catch (UMSException ue)
            {
                // On SendSMSNoResponse the dialog labels are not set here, so the dialog shows
                // whatever text they already held.
                if (ue.ExceptionCode == UMSExceptionCode.SendSMSNoResponse)
                {
                    Global_asax.objEventLog.WriteEntry("(" + HttpContext.Current.Request.Url.AbsolutePath + ")(" + Global_asax.userManagement.GetActualAsyncMethodName() + ") Error sending SMS" + "\r\n" + LogFile, System.Diagnostics.EventLogEntryType.Error);
                    Sms.Status = SMSStatus.NotSendable;
                    await Global_asax.SMS.WriteSMS2Log(Global_asax.SMSSettings, Sms);
                }
                else
                {
                    // A missing phone number is neither logged nor given new dialog text; the
                    // other UMSException codes are treated like a general failure.
                    if (ue.ExceptionCode != UMSExceptionCode.NoSMSPhoneNumberFound)
                    {
                        Global_asax.objEventLog.WriteEntry("(" + HttpContext.Current.Request.Url.AbsolutePath + ")(" + Global_asax.userManagement.GetActualAsyncMethodName() + ") Error sending SMS" + "\r\n" + LogFile, System.Diagnostics.EventLogEntryType.Error);
                        Sms.Status = SMSStatus.UnspecifiedFailure;
                        await Global_asax.SMS.WriteSMS2Log(Global_asax.SMSSettings, Sms);
                        ConfirmHeaderText.Text = Global_asax.GetTranslationText("change_is_registered");
                        ConfirmText.Text = Global_asax.GetTranslationText("your_change_is_registered_but_there_was_an_error_during_sending_of_confirmation_sms");
                        ChangeConfirm_Close.Text = Global_asax.GetTranslationText("ok");
                    }
                }
            }
            catch (Exception)
            {
                // Any non-UMS exception is recorded as UnspecifiedFailure, and the user is told
                // the change was saved but the SMS failed.
                Global_asax.objEventLog.WriteEntry("(" + HttpContext.Current.Request.Url.AbsolutePath + ")(" + Global_asax.userManagement.GetActualAsyncMethodName() + ") Error sending SMS" + "\r\n" + LogFile, System.Diagnostics.EventLogEntryType.Error);
                Sms.Status = SMSStatus.UnspecifiedFailure;
                await Global_asax.SMS.WriteSMS2Log(Global_asax.SMSSettings, Sms);
                ConfirmHeaderText.Text = Global_asax.GetTranslationText("change_is_registered");
                ConfirmText.Text = Global_asax.GetTranslationText("your_change_is_registered_but_there_was_an_error_during_sending_of_confirmation_sms");
                ChangeConfirm_Close.Text = Global_asax.GetTranslationText("ok");
            }

        }

        /// <summary>
        /// Runs after the Load handlers have returned, closing the wait popup that Page_Load
        /// opened.
        /// </summary>
        private void Page_LoadComplete(object sender, EventArgs e)
        {
            WaitPopupDialog.Hide();
        }
    }
}
