/*
 * Lets a logged-in user pick an alert location and message, preview how many people the alert will
 * reach, and then send it by SMS, by app push notification, and to the extra phone numbers and
 * mail addresses configured on the locations. Page_Load checks login and licenses, then fills the
 * location list and the template list for the selected location, and shows any alerts that are
 * already active. SendSMSAlertButton_Click calls MakeDataSet to gather the message and recipients
 * into an SMSAlertData, stores it in Session["SMSAlertData"] and shows counts in a confirm dialog.
 * SendAlert_Click reads that object back and passes it to SendAlertToSmsAndPushNotification, which
 * runs the push, extra-number, extra-mail and user-SMS senders at the same time. So the preview
 * click must come before the send click in the same session. In the location list, value 0 means
 * nothing is chosen and -1 means all locations; in the message list, -1 means custom text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.Hosting;
using FenvoRo;
using UserManagement;
using ELDANOR;
using ELDANOR.Common;
using ELDANOR.Common.SMS;
using System.Net.Mail;
using System.Security.Policy;
using System.Linq;
using ELDANOR.Data.Controllers.Sms;
using ELDANOR.Data.Models.Sms.Alert;
using ELDANOR.Data.Models;
using SMSFunctions;
using System.Net.Http;
using ELDANOR.Data.Controllers;
using System.Text.Json;
using Telerik.Web.UI;
using ELDANOR.Data.Models.App.Notifications;
using ELDANOR.Data.Controllers.Notifications;
using Microsoft.Data.SqlClient;
using ELDANOR.Data.Utilities;

namespace FenvoRo
{
    public partial class SMSAlert : UMSPage
    {
        /// <summary>
        /// Holds the client-side length-check script. Being static, it is one value for the whole
        /// application domain, and each Page_Load overwrites it just before registering it.
        /// </summary>
        private static string SMSTemplateTextMultilineStr = "";

        /// <summary>
        /// Carries the result of the preview from SendSMSAlertButton_Click to SendAlert_Click
        /// through Session, which is why it is marked Serializable. Datasets can hold tables named
        /// Employees, TimeTableActive, Others and TimeTableNotActive, and every sender looks each
        /// table up by name, checking for null.
        /// </summary>
        [Serializable]
        public class SMSAlertData
        {
            /// <summary>
            /// The text that is sent. MakeDataSet sets it to the template text when a template row
            /// is found, and otherwise to the text typed by the user.
            /// </summary>
            public string Message;
            public DataSet Datasets = new();
            /// <summary>
            /// Raw lines from the locations' extra-number setting. The senders use only the part
            /// before '¤', so "12345678¤x" is sent to 12345678.
            /// </summary>
            public List<string> ExtraNumbers = new();
            /// <summary>
            /// Raw lines from the locations' extra-mail setting. As with numbers, only the part
            /// before '¤' is used as the address.
            /// </summary>
            public List<string> ExtraMails = new();
        }

        #region Constructors

        /// <summary>
        /// Page_Load is attached here in the constructor and not by name, so it runs once per
        /// request through this subscription.
        /// </summary>
        public SMSAlert() : base (sendSessionIDCookie: true)
        {
            Load += Page_Load;
        }

        #endregion

        #region Page Load

        /// <summary>
        /// On the first GET it checks login and licenses and fills the controls in a set order; on
        /// every request, postbacks included, it re-registers the client length-check script.
        /// </summary>
        protected async void Page_Load(object sender, EventArgs e)
        {
            // ScriptTimeout is in seconds, so this allows a long request; SendAlert_Click waits
            // for the whole send before it returns.
            Server.ScriptTimeout = 8000;

            // Assumes the session holds UserVariables; every handler on this page reads it the
            // same way.
            UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"]!;

            if (!IsPostBack)
            {
                // Both key-up and input call the length check, so pasted text is caught too. The
                // limit comes from UserManagement.MaxSMSLength.
                SMSText.Attributes.Add("onKeyUp", "textboxMultilineMaxNumber(this," + UserManagement.UserManagement.MaxSMSLength + ");");
                SMSText.Attributes.Add("oninput", "textboxMultilineMaxNumber(this," + UserManagement.UserManagement.MaxSMSLength + ");");
                // Not logged in: FromHTTP stores the requested path so the login page can return
                // to it, then the request is transferred to the login page.
                if (Session["UserName"] == null)
                { // the user has not logged in lets redirect:
                    Session["FromHTTP"] = HttpContext.Current!.Request.Url.AbsolutePath;
                    Server.Transfer("/Login/Default.aspx");
                    return;
                }

                // Clears the return path once a logged-in user reaches the page.
                Session["FromHTTP"] = "";

                // Both the SMS license and the SMS alert license are required; if either is
                // missing, error message 6 is stored and the top window is sent to the error page.
                // Using top.location lets this work when the page sits inside a frame.
                if (!Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].SMSLicense | !Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].SMSAlertLicense)
                {
                    Session["ErrorMessage"] = Global_asax.SetErrorMessage(6);
                    Response.Write("<script>top.location.replace('/ErrorMessage.aspx');</script>");
                    return;
                }

                // Without configured alert locations there is nothing to choose from, so error
                // message 35 is shown instead.
                if(UserVariablesObject.SMSAlertLocations == null)
                {
                    Session["ErrorMessage"] = Global_asax.SetErrorMessage(35);
                    Response.Write("<script>top.location.replace('/ErrorMessage.aspx');</script>");
                    return;
                }

                // Order matters: FillLocations must set SMSAlertAddress before FillSMSTemplates
                // reads its selected value, and DisableEnable must run after both so it sees the
                // final selection.
                ChangeLanguage();
                FillLocations();
                await FillSMSTemplates();
                await CheckForActiveAlerts();
                DisableEnable();
                // Starts the UCS-2 checkbox from the global SMS setting on first load only; after
                // that the control keeps its posted state.
                AllowUCS2.Checked = Global_asax.SMSSettings.AllowUCS2;
            }

            // Defines textboxMultilineMaxNumber, which calls calculateSMSLength and then cuts the
            // text to the limit with a translated alert. With a limit of 160 and 165 characters
            // typed, the value is cut to 160 and the alert reports 160 characters.
            SMSTemplateTextMultilineStr = "\n" +
                                          "<script language=javascript type='text/javascript'>\n" +
                                          "function textboxMultilineMaxNumber(txt, long)\n" +
                                          "{ \n" +
                                          "    calculateSMSLength(txt.value);\n" +
                                          "    var maxlength = new Number(long);\n" +
                                          "    if (txt.value.length > maxlength)\n" +
                                          "    {\n" +
                                          "        txt.value = txt.value.substring(0,maxlength);\n" +
                                          "        alert('" + Global_asax.GetTranslationText("only") + "' + long + '" + Global_asax.GetTranslationText("characters") + "');\n" +
                                          "    } \n" +
                                          "}\n" +
                                          "</script>\n";
            // Registered on every request, postbacks included, so the function exists on each
            // rendered page that the key handlers call.
            ClientScript.RegisterStartupScript(GetType(), "ReturnSelectedValue", SMSTemplateTextMultilineStr);
        }

        #endregion

        #region Check For Active Alerts

        /// <summary>
        /// Shows a warning box with one line per active alert for this web site, or hides the box
        /// when there are none.
        /// </summary>
        private async Task CheckForActiveAlerts()
        {
            UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"]!;

            // The using declaration disposes the connection when the method ends.
            using var sqlConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web");
            var webSiteId = Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].UMSWebGeneralSettings_ID;

            // Filters by the web site's UMSWebGeneralSettings_ID and not by the index used to look
            // up WebSiteSettings.
            var activeAlerts = SmsAlert.GetActiveAlerts(sqlConnection, webSiteId);
            if (!activeAlerts.Any())
            {
                WarningBox.Visible = false;
                return;
            }

            WarningBox.Visible = true;
            foreach (var alert in activeAlerts)
            {
                // Appends one span per alert; the full message goes into the tooltip. Each value
                // is HTML-encoded because the label renders its text as markup.
                lblWarningMessage.Text += $"<span title='Alarmbesked: {HttpUtility.HtmlAttributeEncode(alert.Message)}'>Alarm afsendt {HttpUtility.HtmlEncode(alert.WhenSubmitted)} af {HttpUtility.HtmlEncode(alert.SendFromUsername)}</span><br />";
            }
        }

        #endregion

        #region DisableEnable

        /// <summary>
        /// Locks the message list and text box while the location list shows the placeholder 0. Any
        /// real location, or -1 for all, unlocks them.
        /// </summary>
        private void DisableEnable()
        {
            // With a single location there is no placeholder, so the selected value is that
            // location's ID and the controls are enabled.
            if (Convert.ToInt32(SMSAlertAddress.SelectedValue) == 0) // No alert location selected
            {
                SMSAlertMsg.Enabled = false;
                // Sets both the HTML disabled attribute and ReadOnly, so the box is locked in the
                // browser and on the server.
                SMSText.Attributes.Add("disabled", "disabled");
                SMSText.ReadOnly = true;
            }
            else
            {
                SMSText.ReadOnly = false;
                SMSText.Attributes.Remove("disabled");
                SMSAlertMsg.Enabled = true;
            }
        }

        #endregion

        #region SMSAlertAddress SelectedIndexChanged

        /// <summary>
        /// A new location can have different templates, so the lock state and the template list are
        /// both rebuilt.
        /// </summary>
        protected async void SMSAlertAddress_SelectedIndexChanged(object sender, EventArgs e)
        {
            DisableEnable();
            await FillSMSTemplates();
        }

        #endregion

        #region Fill Locations

        /// <summary>
        /// Lists the user's alert locations. The placeholder (0) and "all locations" (-1) entries
        /// are added only when there is more than one location. With three locations the list has
        /// five items and index 0 is selected; with one location that location is the only item and
        /// is selected.
        /// </summary>
        private void FillLocations()
        {
            UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"]!;

            SMSAlertAddress.Items.Clear();

            if (UserVariablesObject.SMSAlertLocations.Count > 1)
            {
                var objListItem = new ListItem
                {
                    Text = Global_asax.GetTranslationText("select_a_location"),
                    Value = 0.ToString()
                };
                SMSAlertAddress.Items.Add(objListItem);

                var objListItem1 = new ListItem
                {
                    Text = Global_asax.GetTranslationText("all_locations"),
                    Value = (-1).ToString()
                };
                SMSAlertAddress.Items.Add(objListItem1);

                SMSAlertAddress.SelectedIndex = 0;
            }

            foreach (LstItem mySMSLocation in UserVariablesObject.SMSAlertLocations)
            {
                var objListItem = new ListItem
                {
                    Text = mySMSLocation.Text,
                    Value = mySMSLocation.Value
                };
                SMSAlertAddress.Items.Add(objListItem);
            }

            // A single location is selected at once, so the message list can be used without a
            // choice.
            if (UserVariablesObject.SMSAlertLocations.Count == 1)
            {
                SMSAlertMsg.Enabled = true;
            }
        }

        #endregion

        #region FillSMSTemplates

        /// <summary>
        /// Rebuilds the message list for the selected location and then loads the text of the
        /// selected message into SMSText.
        /// </summary>
        private async Task FillSMSTemplates()
        {
            UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"]!;

            SMSAlertMsg.Items.Clear();

            using var sqlConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web");
            List<SmsAlertTemplateItem> smsAlertTemplates;
            // -1 (all locations) loads every alert template. Any other value, including
            // placeholder 0, is passed to the by-location lookup.
            if (Convert.ToDouble(SMSAlertAddress.SelectedValue) != -1)
            {
                smsAlertTemplates = SmsAlert.GetSmsAlertTemplateByLocation(sqlConnection, Convert.ToInt32(SMSAlertAddress.SelectedValue));
            }
            else
            {
                smsAlertTemplates = SmsAlert.GetSmsAlertTemplates(sqlConnection);
            }

            // A template linked to several locations can appear more than once, so items are kept
            // unique by SmsTemplateId. If template 7 comes back twice, it is listed once with the
            // description from its first row.
            var smsTemplateIds = new List<int>();
            foreach (var alertTemplate in smsAlertTemplates)
            {
                if (!smsTemplateIds.Contains(alertTemplate.SmsTemplateId))
                {
                    var objListItem = new ListItem
                    {
                        Text = alertTemplate.Description,
                        Value = alertTemplate.SmsTemplateId.ToString()
                    };
                    SMSAlertMsg.Items.Add(objListItem);
                    smsTemplateIds.Add(alertTemplate.SmsTemplateId);
                }
            }

            // When custom text is allowed, the "custom text" entry (-1) is put first and selected.
            // SetSMSTemplateText then looks up ID -1, and when no row matches it clears the box
            // for typing.
            if (Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].AllowCustomTextInSMSAlert)
            {
                var listItem = new ListItem
                {
                    Text = Global_asax.GetTranslationText("custom_text"),
                    Value = (-1).ToString()
                };
                SMSAlertMsg.Items.Insert(0, listItem);
                SMSAlertMsg.SelectedValue = (-1).ToString();
            }
            else
            {
                // Without custom text the box stays locked. With more than one template, a "select
                // a message" placeholder (0) is put first and selected; with exactly one, that
                // template stays selected and its text is loaded. With none, the selected value is
                // empty and SetSMSTemplateText clears the box.
                SMSText.ReadOnly = true;
                SMSText.Enabled = false;

                if (SMSAlertMsg.Items.Count > 1)
                {
                    var objListItem = new ListItem
                    {
                        Text = Global_asax.GetTranslationText("select_a_message"),
                        Value = 0.ToString()
                    };
                    SMSAlertMsg.Items.Insert(0, objListItem);
                    SMSAlertMsg.SelectedValue = 0.ToString();
                }
            }

            // Runs after every branch so SMSText always matches whichever item ended up selected.
            await SetSMSTemplateText();
        }

        #endregion

        #region SMSAlertMsg SelectedIndexChanged

        /// <summary>
        /// Loads the chosen template's text, then decides whether the user may edit it.
        /// </summary>
        protected async void SMSAlertMsg_SelectedIndexChanged(object sender, EventArgs e)
        {
            UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"]!;

            await SetSMSTemplateText();

            // Check what happens when a custom text msg event is selected.

            if (Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].AllowCustomTextInSMSAlert)
            {
                // Only the custom entry (-1) makes the box editable; a template's text is shown
                // read-only.
                if (SMSAlertMsg.SelectedValue != "-1")
                {
                    SMSText.ReadOnly = true;
                    SMSText.Enabled = false;
                }
                else
                {
                    SMSText.ReadOnly = false;
                    SMSText.Enabled = true;
                }
                // Removes the disabled attribute that DisableEnable may have set, so editability
                // rests only on ReadOnly and Enabled.
                SMSText.Attributes.Remove("disabled");
            }
            else
            {
                // Without custom text the box is never editable, whatever is selected.
                SMSText.Enabled = false;
            }
        }

        #endregion

        #region Fill SMSThings

        /// <summary>
        /// Reads the text of the selected template into SMSText, or clears it when nothing is
        /// selected or no row matches.
        /// </summary>
        private async Task SetSMSTemplateText()
        {
            // An empty message list gives an empty SelectedValue, so no query is made.
            if (string.IsNullOrWhiteSpace(SMSAlertMsg.SelectedValue))
            {
                SMSText.Text = "";
                return;
            }

            var LocalSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web");

            try
            {
                // Returns a template only if it has entry type 3 and is linked to at least one
                // location, because of the inner joins.
                var SMSAlert = new SqlCommand(@"
SELECT Distinct SMSTemplates.Description AS SMSDescription, SMSTemplates.TemplateText AS SMSMessage
FROM Location
JOIN LocationSMSAlerts ON Location.ID = LocationSMSAlerts.LocationSettings_ID
JOIN SMSTemplates ON LocationSMSAlerts.SMSTemplates_ID = SMSTemplates.ID
WHERE
(SMSTemplates.EntryType = 3)
AND (SMSTemplates.ID = @SMSTemplateID)
", LocalSQLDBConnection);
                // The selected value is passed as a string, so SQL Server converts it to the ID
                // column's type.
                SMSAlert.Parameters.AddWithValue("SMSTemplateID", SMSAlertMsg.SelectedValue);
                using SqlDataReader dr = await SMSAlert.ExecuteReaderAsync();

                // Only the first row is used; DISTINCT over description and text can still give
                // several rows if the same ID appears more than once.
                if (dr.HasRows)
                {
                    dr.Read();
                    SMSText.Text = Convert.ToString(dr["SMSMessage"]);
                }
                else
                {
                    SMSText.Text = "";
                }
                dr.Close();
            }
            finally
            {
                // The connection is disposed in finally, so it is released even if the query
                // throws.
                if (LocalSQLDBConnection != null) LocalSQLDBConnection.Dispose();
            }
        }

        #endregion

        #region ChangeLanguage

        /// <summary>
        /// Sets all visible labels and tooltips from the translation table for the current user.
        /// </summary>
        private void ChangeLanguage()
        {
            UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"]!;

            // The tooltip is plain text, so break tags in the translation are turned into line
            // breaks.
            CloseButton.ToolTip = Global_asax.GetTranslationText("cancel_all_changes_and_close_window").Replace("<br>", "\r\n");
            SendSMSAlertButton.Text = Global_asax.GetTranslationText("send_alert");
            SMSAlertHeaderLbl.Text = Global_asax.GetTranslationText("sms_alert");
            SMSAlertHelpLbl.Text = Global_asax.GetTranslationText("warning_you_are_about_to_send_an_alert_message");
            SMSAlertAddressLbl.Text = Global_asax.GetTranslationText("recipients");
            SMSAlertAddress.ToolTip = Global_asax.GetTranslationText("select_a_locationdepartment");
            SMSAlertMsgLbl.Text = Global_asax.GetTranslationText("message");
            SMSAlertMsg.ToolTip = Global_asax.GetTranslationText("select_a_message");
            SMSAlertTextLbl.Text = Global_asax.GetTranslationText("text");
            WaitTextLbl.Text = Global_asax.GetTranslationText("please_wait");
            ConfirmHeaderText.Text = Global_asax.GetTranslationText("warning");
            Confirm_OK.Text = Global_asax.GetTranslationText("ok");
            Confirm_Cancel.Text = Global_asax.GetTranslationText("cancel");
            ConfirmHeaderText2.Text = Global_asax.GetTranslationText("are_you_sure");
            Confirm_OK2.Text = Global_asax.GetTranslationText("yes");
            Confirm_Cancel2.Text = Global_asax.GetTranslationText("no");
            WarningHeaderLbl.Text = Global_asax.GetTranslationText("invalid_selection");

            // The two SMS counter labels are not in the translation table; they are chosen here by
            // the user's language, with English as the fallback.
            switch (GlobalUMSVariables.Convert_LanguageTypes_To_LanguageCodes(UserVariablesObject.LanguageID))
            {
                case LanguageCodes.Danish:
                    SMSAmount.Text = "Antal SMS'er:";
                    SMSNumberOfCharsUsedLabel.Text = "Antal tegn tilbage:";
                    break;
                case LanguageCodes.German:
                    SMSAmount.Text = "Anzahl der SMS:";
                    SMSNumberOfCharsUsedLabel.Text = "Zeichen:";
                    break;
                case LanguageCodes.Norwegian:
                    SMSAmount.Text = "Antall SMS;";
                    SMSNumberOfCharsUsedLabel.Text = "Tegn brukt:";
                    break;
                case LanguageCodes.Feroese:
                    SMSAmount.Text = "Nummur á SMS:";
                    SMSNumberOfCharsUsedLabel.Text = "Tal av stavum eftir:";
                    break;
                default:
                    SMSAmount.Text = "Numbers of SMS:";
                    SMSNumberOfCharsUsedLabel.Text = "Characters used:";
                    break;
            }
        }

        #endregion

        #region Close The Window

        /// <summary>
        /// Reloads the top-level window at its own current URL, which removes this page when it is
        /// shown inside that window.
        /// </summary>
        private void CloseThisWindow()
        {
            Response.Write("<script>top.location.replace(top.location.href);</script>");
        }

        #endregion

        #region CancelButton

        /// <summary>
        /// Cancel and the close image both only reload the top window; nothing is saved or sent.
        /// </summary>
        protected void CloseWindow_Click(object sender, EventArgs e)
        {
            CloseThisWindow();
        }

        #endregion

        #region CloseButton_Click

        protected void CloseButton_Click(object sender, ImageClickEventArgs e)
        {
            CloseThisWindow();
        }

        #endregion

        #region lbOpenAlarmsPopup

        /// <summary>
        /// Opens the alarms popup; nothing else changes on the server.
        /// </summary>
        protected void lbOpenAlarmsPopup_Click(object sender, EventArgs e)
        {
            AlarmsPopupDialog.Show();
        }

        #endregion

        #region SendSMSAlertButton_Click

        /// <summary>
        /// Preview step: builds the recipient data, stores it in Session, and shows how many users
        /// will get the alert before anything is sent.
        /// </summary>
        protected async void SendSMSAlertButton_Click(object sender, EventArgs e)
        {
            // The wait popup and the disabled button are both undone at the end of this same
            // handler.
            WaitPopupDialog.Show();
            SendSMSAlertButton.Enabled = false;
            UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"]!;
            // Needs non-blank text and a location other than placeholder 0; otherwise
            // WarningDialog is shown and nothing is stored.
            if (!string.IsNullOrWhiteSpace(SMSText.Text) && Convert.ToInt32(SMSAlertAddress.SelectedValue) != 0)
            {
                WebSettings WebSettingsObject = Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID];
                // The message value -1 (custom) or 0 (placeholder) is not positive, so MakeDataSet
                // keeps the typed text instead of looking up a template.
                SMSAlertData SMSAlertData = await MakeDataSet(Convert.ToInt32(SMSAlertAddress.SelectedValue), Convert.ToInt32(SMSAlertMsg.SelectedValue), SMSText.Text, WebSettingsObject.SendPushOnSMSAlert);
                // SendAlert_Click sends exactly this object, so the recipients and the text are
                // fixed at preview time. A later edit counts only after another preview.
                Session["SMSAlertData"] = SMSAlertData;
                var countSms = 0;
                var countApp = 0;

                // Std employee columns.
                var columns = new string[] { "UserName", "MobilePhone" };
                // Employees
                if (SMSAlertData.Datasets.Tables["Employees"] != null)
                {
                    // The push join can give one row per app token, so rows are made distinct by
                    // UserName and MobilePhone before counting SMS. A user with two tokens gives
                    // two rows but one SMS.
                    var myEmployeesDistinct = new DataView(SMSAlertData.Datasets.Tables["Employees"]).ToTable(true, columns);
                    // A phone counts only when it is not null, not blank, and numeric once spaces
                    // are removed, so "12 34 56 78" counts and "n/a" does not. SendSMSToUsers uses
                    // the same filter, so the preview matches what is sent.
                    countSms += myEmployeesDistinct.Rows.OfType<DataRow>().Where(row => row["mobilephone"] != DBNull.Value && !string.IsNullOrWhiteSpace(row["mobilephone"].ToString()) && Global_asax.userManagement.IsNumeric(row["mobilephone"].ToString().Replace(" ", ""))).Count();

                    if (Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].SendPushOnSMSAlert)
                    {
                        // Push is counted on the raw rows with a token, so a user with two tokens
                        // counts twice here.
                        countApp += SMSAlertData.Datasets.Tables["Employees"].Rows.OfType<DataRow>().Where(row => row["AppTokens_ID"] != DBNull.Value).Count();
                    }
                }

                // Timetable
                if (SMSAlertData.Datasets.Tables["TimeTableActive"] != null)
                {
                    // Same SMS and push counting for students who have a timetable entry today.
                    var myStudentsWithTimeTableDistinct = new DataView(SMSAlertData.Datasets.Tables["TimeTableActive"]).ToTable(true, columns);
                    countSms += myStudentsWithTimeTableDistinct.Rows.OfType<DataRow>().Where(row => row["mobilephone"] != DBNull.Value && !string.IsNullOrWhiteSpace(row["mobilephone"].ToString()) && Global_asax.userManagement.IsNumeric(row["mobilephone"].ToString().Replace(" ", ""))).Count();

                    if (Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].SendPushOnSMSAlert)
                    {
                        countApp += SMSAlertData.Datasets.Tables["TimeTableActive"].Rows.OfType<DataRow>().Where(row => row["AppTokens_ID"] != DBNull.Value).Count();
                    }
                }

                //Others (Students with multiple login's (Multiple Users), Guest accounts etc.)
                if (SMSAlertData.Datasets.Tables["Others"] != null)
                {
                    // The Others table is counted without making rows distinct first, unlike the
                    // other three groups.
                    countSms += SMSAlertData.Datasets.Tables["Others"].Rows.OfType<DataRow>().Where(row => row["mobilephone"] != DBNull.Value && !string.IsNullOrWhiteSpace(row["mobilephone"].ToString()) && Global_asax.userManagement.IsNumeric(row["mobilephone"].ToString().Replace(" ", ""))).Count();

                    if (Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].SendPushOnSMSAlert)
                    {
                        countApp += SMSAlertData.Datasets.Tables["Others"].Rows.OfType<DataRow>().Where(row => row["AppTokens_ID"] != DBNull.Value).Count();
                    }
                }


                // Timetable Not Active
                if (SMSAlertData.Datasets.Tables["TimeTableNotActive"] != null)
                {
                    // Same counting for students without a timetable entry today.
                    var myStudentsDistinct = new DataView(SMSAlertData.Datasets.Tables["TimeTableNotActive"]).ToTable(true, columns);
                    countSms += myStudentsDistinct.Rows.OfType<DataRow>().Where(row => row["mobilephone"] != DBNull.Value && !string.IsNullOrWhiteSpace(row["mobilephone"].ToString()) && Global_asax.userManagement.IsNumeric(row["mobilephone"].ToString().Replace(" ", ""))).Count();

                    if (Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].SendPushOnSMSAlert)
                    {
                        countApp += SMSAlertData.Datasets.Tables["TimeTableNotActive"].Rows.OfType<DataRow>().Where(row => row["AppTokens_ID"] != DBNull.Value).Count();
                    }
                }

                // When no SMS recipient is found, ConfirmText is not set here and the app count is
                // not shown, but the confirm dialog still opens.
                if (countSms > 0)
                {
                    ConfirmText.Text = "SMS: " + countSms + " " + Global_asax.GetTranslationText("users_will_be_alerted") + "<br />";
                    if (countApp > 0)
                    {
                        ConfirmText.Text += "APP: " + countApp + " " + Global_asax.GetTranslationText("users_will_be_alerted");
                    }
                }

                ConfirmDialog.Show();
            }
            else WarningDialog.Show();

            // Puts the button and popup back, and sets the wait text to "sending alert" ready for
            // the send step.
            SendSMSAlertButton.Enabled = true;
            WaitPopupDialog.Hide();
            WaitTextLbl.Text = Global_asax.GetTranslationText("sending_alert");
        }

        #endregion

        #region SendAlert_Click

        /// <summary>
        /// Send step: runs after the user confirms, using the data stored by
        /// SendSMSAlertButton_Click.
        /// </summary>
        protected async void SendAlert_Click(object sender, EventArgs e)
        {
            var myLocations = (SMSAlertData)Session["SMSAlertData"]!;
            // No stored data, for example when no preview ran in this session, only closes the
            // window.
            if (myLocations == null)
            {
                CloseThisWindow();
                return;
            }

            // Waits for every channel to finish before the window is closed, so this request lasts
            // as long as the whole send.
            await SendAlertToSmsAndPushNotification(myLocations, (UserVariables)Session["UserVariables"]!);

            CloseThisWindow();
        }

        /// <summary>
        /// Starts each delivery channel as its own task and waits for all of them. Push runs only
        /// when the web site's SendPushOnSMSAlert setting is on.
        /// </summary>
        public static async Task SendAlertToSmsAndPushNotification(SMSAlertData SMSAlertData, UserVariables UserVariablesObject)
        {
            WebSettings WebSettingsObject = Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID];

            // Read once here while HttpContext.Current is still set, and passed to the senders as
            // a plain string for their log lines.
            var AbsolutePath = HttpContext.Current!.Request.Url.AbsolutePath;
            var TaskList = new List<Task>();
            if (WebSettingsObject.SendPushOnSMSAlert)
            {
                TaskList.Add(SendPush(AbsolutePath, SMSAlertData, WebSettingsObject.CustomerID));
            }

            // Extra numbers, extra mails and user SMS are always started; each one returns early
            // when it has nothing to send.
            TaskList.Add(SendToExtraNumbers(AbsolutePath, SMSAlertData, WebSettingsObject.UMSWebGeneralSettings_ID, UserVariablesObject));
            TaskList.Add(SendToExtraMail(AbsolutePath, SMSAlertData, UserVariablesObject));
            TaskList.Add(SendSMSToUsers(AbsolutePath, SMSAlertData, WebSettingsObject.UMSWebGeneralSettings_ID, UserVariablesObject));

            // The channels run at the same time, so extra numbers and user SMS go to the SMS
            // sender in parallel.
            await Task.WhenAll(TaskList.ToArray());
        }

        /// <summary>
        /// Sends the alert to each extra number from the locations and logs every attempt to the
        /// SMS log.
        /// </summary>
        private static async Task SendToExtraNumbers(String AbsolutePath, SMSAlertData SMSAlertData, Int32 UMSWebGeneralSettings_ID, UserVariables UserVariablesObject)
        {
            // Returns without a log entry when there are no extra numbers.
            if (SMSAlertData.ExtraNumbers.Count() == 0)
            {
                return;
            }

            Global_asax.objEventLog.WriteEntry(string.Format("({0})({1}) Sending to extra numbers\r\nCount = {2}", AbsolutePath, Global_asax.userManagement.GetActualAsyncMethodName("SendToExtraNumbers"), SMSAlertData.ExtraNumbers.Count()), EventLogEntryType.Information);

            // Shared by every local task below. Once a send fails, tasks that check it later skip
            // their number without a log entry, while tasks already past the check carry on.
            var SMSModemError = false;
            var TaskList = new List<Task>();

            // The timeout is set on the object returned by Copy, and that object is what
            // SendSMS2User receives below.
            var SMSConnection = Global_asax.SMSSettings.Copy();
            SMSConnection.SendTimeOut = 5;

            async Task SendExtraNumber(string LocalRow)
            {
                if (SMSModemError)
                {
                    return;
                }

                // Takes the part before '¤', so "12345678¤x" becomes "12345678".
                var Item = LocalRow.Split('¤')[0];
                // Blank or non-numeric entries are skipped without any log entry.
                if (!string.IsNullOrWhiteSpace(Item) && Global_asax.userManagement.IsNumeric(Item))
                {
                    // An extra number has no user account, so the sender's own name and domain are
                    // also used as the recipient fields.
                    var sms = new ELDANOR.Common.SMS.SMS
                    {
                        ModemType = Global_asax.SMSSettings.ModemType,
                        SendToPhone = Item,
                        Message = SMSAlertData.Message,
                        SendToUserName = UserVariablesObject.UserName,
                        SendToDomain = UserVariablesObject.Domain,
                        SendFromUserName = UserVariablesObject.UserName,
                        SendFromDomain = UserVariablesObject.Domain,
                        WhenSubmitted = DateTime.Now,
                        UMSWebGeneralSettings_ID = UMSWebGeneralSettings_ID,
                        EntryType = EntryTypes.SMSAlert,
                        AllowAnswerBack = false,
                        Confidential = false,
                        Status = SMSStatus.NotSend
                    };

                    try
                    {
                        // On success the record is marked OK with the returned ID and the send
                        // time.
                        var Answer = await Global_asax.SMS.SendSMS2User(SMSConnection, sms);
                        sms.Status = SMSStatus.OK;
                        sms.SMS_ID = Answer;
                        sms.WhenSent = DateTime.Now;
                    }
                    catch (UMSException ex)
                    {
                        // A disabled modem returns at once: no event-log line, no SMS log entry,
                        // and the shared flag stays unset.
                        if (ex.ExceptionCode == UMSExceptionCode.SMSModemManagerModemDisabled)
                        {
                            return;
                        }
                        Global_asax.objEventLog.WriteEntry("(" + AbsolutePath + ")(" + Global_asax.userManagement.GetActualAsyncMethodName("SendToExtraNumbers") + ") (Send extra SMS) Error = " + ex.Message + "\r\nUserName = " + UserVariablesObject.UserName + "\r\nPhonenumber = " + Item + "\r\nMessage = " + SMSAlertData.Message, EventLogEntryType.Error);
                        // Any other failure is logged and stops later sends. This record is still
                        // written to the SMS log with status NotSend.
                        SMSModemError = true;
                    }
                    catch (Exception ex)
                    {
                        Global_asax.objEventLog.WriteEntry("(" + AbsolutePath + ")(" + Global_asax.userManagement.GetActualAsyncMethodName("SendToExtraNumbers") + ") (Send extra SMS) Error = " + ex.Message + "\r\nUserName = " + UserVariablesObject.UserName + "\r\nPhonenumber = " + Item + "\r\nMessage = " + SMSAlertData.Message, EventLogEntryType.Error);
                        SMSModemError = true;
                    }

                    // Runs after a success or a logged failure, so each attempted number gets one
                    // SMS log entry.
                    await Global_asax.SMS.WriteSMS2Log(Global_asax.SMSSettings, sms);
                }
            }

            // One task per entry, all started together with no batching, unlike SendSMS.
            foreach (var LocalRow in SMSAlertData.ExtraNumbers)
            {
                TaskList.Add(SendExtraNumber(LocalRow));
            }

            await Task.WhenAll(TaskList);
        }

        /// <summary>
        /// Mails the alert text to each extra address, using the first domain account that has a
        /// mail server.
        /// </summary>
        private static async Task SendToExtraMail(String AbsolutePath, SMSAlertData SMSAlertData, UserVariables UserVariablesObject)
        {
            // Returns without a log entry when there are no extra addresses.
            if (SMSAlertData.ExtraMails.Count() == 0)
            {
                return;
            }

            // With no account that has a mail server, nothing is mailed and a warning is logged
            // instead.
            var DomainAccount = Global_asax.domainAccounts.FirstOrDefault(x => x.MailAccount is not null && !string.IsNullOrWhiteSpace(x.MailAccount.MailServer));
            if (DomainAccount is not null)
            {
                // The sender address is chosen by the provider-specific helper, from the account's
                // mail server user name and the current user.
                var FromUser = Global_asax.ReturnMailSenderBasedOnMailProvider(AbsolutePath, UserVariablesObject, DomainAccount.MailAccount, DomainAccount.MailAccount.MailServerUserName, UserVariablesObject.UserName, UserVariablesObject.Domain);

                //Mail body
                var MailTemplateText = HttpUtility.HtmlEncode(SMSAlertData.Message).Replace("\r\n", "</br>");

                // Logs the raw entry count before any address is checked, so it can be higher than
                // the number of mails actually sent.
                Global_asax.objEventLog.WriteEntry(string.Format("({0})({1}) Sending to extra mails\r\nCount = {2}", AbsolutePath, Global_asax.userManagement.GetActualAsyncMethodName("SendToExtraMail"), SMSAlertData.ExtraMails.Count()), EventLogEntryType.Information);

                var TaskList = new List<Task>();
                // Sends to one entry; failures are logged per address and do not stop the others,
                // since no shared flag is used here.
                async Task SendExtraMail(string LocalRow)
                {
                    // As with numbers, only the part before '¤' is taken as the address.
                    var Item = LocalRow.Split('¤')[0];
                    if (!string.IsNullOrWhiteSpace(Item) && Global_asax.CheckValidEmail(Item))
                    {
                        try
                        {
                            // The body was HTML-encoded and its line breaks turned into break
                            // tags, so with IsBodyHtml the message shows as typed instead of being
                            // read as markup.
                            var MyMailMessage = new MailMessage(FromUser, Item, "SMS Alert", MailTemplateText);
                            MyMailMessage.IsBodyHtml = true;
                            await Global_asax.userManagement.SendMailAsync(MyMailMessage, DomainAccount.MailAccount.ID);
                        }
                        catch (Exception ex)
                        {
                            // The full exception text is logged together with the mail server, the
                            // address and the message.
                            Global_asax.objEventLog.WriteEntry("(" + AbsolutePath + ")(" + Global_asax.userManagement.GetActualAsyncMethodName("SendToExtraMail") + ") (Send extra mails) Error = " + ex.Message + "\r\nMailServer = " + DomainAccount.MailAccount.MailServer + "\r\nMail = " + Item + "\r\nMessage = " + SMSAlertData.Message + "\r\n" + string.Join("\r\n", ex), EventLogEntryType.Error);
                        }
                    }
                }

                // One task per entry, all started together.
                foreach (var LocalRow in SMSAlertData.ExtraMails)
                {
                    TaskList.Add(SendExtraMail(LocalRow));
                }

                await Task.WhenAll(TaskList);
            }
            else
            {
                Global_asax.objEventLog.WriteEntry("(" + AbsolutePath + ")(" + Global_asax.userManagement.GetActualAsyncMethodName("SendToExtraMail") + ") (Send extra mails) No mailserver found", EventLogEntryType.Warning);
            }
        }

        /// <summary>
        /// Builds the SMSAlertData for a location (above 0), for all locations (-1 or 0), and for
        /// an optional template (above 0). It runs four queries on one connection: location
        /// settings, then employees, timetable students and other user types.
        /// </summary>
        public static async Task<SMSAlertData> MakeDataSet(Int32 LocationID, Int32 SMSTemplateID, String MessageText, Boolean SendPushOnSMSAlert)
        {
            var SMSAlertData = new SMSAlertData
            {
                Message = MessageText
            };

            using var LocalSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web");
            var SQLString = new System.Text.StringBuilder();

            //Get extra numbers/mail, and SMS Template text if using one
            SQLString.Append("\n");
            // First query: extra numbers, extra mails and the send-to-all-employees flag of each
            // matching location, plus the template text when a template is given.
            SQLString.Append("SELECT Distinct Location.SMS_Alert_ExtraNumbers, Location.SMS_Alert_ExtraMails, Location.SMS_Alert_SendToAllEmployees\n");

            if (SMSTemplateID > 0)
            {
                SQLString.Append(", SMSTemplates.TemplateText\n");
            }

            SQLString.Append("FROM Location\n");
            // The left joins, with the entry-type check inside the join, keep locations that have
            // no alert template, so a location with no template still returns its extras.
            SQLString.Append("Left JOIN LocationSMSAlerts ON Location.ID = LocationSMSAlerts.LocationSettings_ID\n");
            SQLString.Append("Left JOIN SMSTemplates ON LocationSMSAlerts.SMSTemplates_ID = SMSTemplates.ID\n");
            SQLString.Append("    And (SMSTemplates.EntryType = 3)\n");
            SQLString.Append("Where\n");
            SQLString.Append("(1 = 1)\n");

            // Without a positive location ID every location is returned, so extras from all
            // locations are merged.
            if (LocationID > 0)
            {
                SQLString.Append(string.Format("And (Location.ID = {0}) ", LocationID));
            }

            SQLString.Append("\n");

            if (SMSTemplateID > 0)
            {
                // A template filter in WHERE drops locations not linked to that template, so only
                // those locations supply extras.
                SQLString.Append(string.Format("And SMSTemplates.ID = {0}", SMSTemplateID));
            }

            SQLString.Append("\n");

            var Students = new SqlCommand(SQLString.ToString(), LocalSQLDBConnection)
            {
                CommandTimeout = Global_asax.userManagement.CommandTimeOut
            };
            var myDataSet = new DataSet();
            using (var myData = new SqlDataAdapter(Students))
            {
                // Fill runs the built query; the first result table is read below.
                myData.Fill(myDataSet);
            }

            //If SMSTemplateText is given use this instead of MessageText.
            SMSAlertData.Message = (SMSTemplateID < 1 || myDataSet.Tables[0].Rows.Count == 0) ? MessageText : myDataSet.Tables[0].Rows[0]["TemplateText"].ToString();

            // A blank final message returns with no recipients and no extras, so the preview
            // counts zero and a send does nothing.
            if (string.IsNullOrWhiteSpace(SMSAlertData.Message))
            {
                return SMSAlertData;
            }

            // Turns true once any returned location has send-to-all set and stays true. Rows
            // false, true, false give true.
            var AllStaff = false;
            foreach (DataRow LocalRow in myDataSet.Tables[0].Rows)
            {
                //Get extra numbers
                foreach (var item in LocalRow["SMS_Alert_ExtraNumbers"].ToString().Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries).ToList())
                {
                    // Checks the part before '¤' against the stored list, then adds the whole
                    // line.
                    var myItem = item.Split('¤')[0];
                    if (!SMSAlertData.ExtraNumbers.Contains(myItem))
                    {
                        SMSAlertData.ExtraNumbers.Add(item);
                    }
                }
                // Mail lines are compared and stored whole.
                foreach (var item in LocalRow["SMS_Alert_ExtraMails"].ToString().Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries).ToList())
                {
                    if (!SMSAlertData.ExtraMails.Contains(item))
                    {
                        SMSAlertData.ExtraMails.Add(item);
                    }
                }
                // Once true, later rows are not read for this flag.
                if (AllStaff == false)
                {
                    AllStaff = (Boolean)LocalRow["SMS_Alert_SendToAllEmployees"];
                }
            }

            //Get studentnumbers
            var Students1 = new SqlCommand(@"
Select Distinct Students.UserName, Students.UserDomain, Students.MobilePhone
" + (SendPushOnSMSAlert ? @", ConfigurationTable.AppPushNotificationSettings_ID, AppTokens.ID As AppTokens_ID" : "") + @"
From ConfigurationTable
" + (LocationID > 0 && !AllStaff ? @"Join Location On ConfigurationTable.Location_ID = Location.ID " : "") + @"
Join (
Select Distinct StudieNr As UserName, UserDomain, MobilePhone, TemplateNumber
From Students
Where
(UserTypes_ID = 0)
) As Students On ConfigurationTable.Number = Students.TemplateNumber
" + (SendPushOnSMSAlert ? @"Left Join AppTokens On AppTokens.UserName = Students.UserName" : "") + @"
" + (LocationID > 0 && !AllStaff ? string.Format(@"Where (Location.ID = '{0}') ", LocationID) : "") + @"
Order By mobilephone
", LocalSQLDBConnection)
            {
                CommandTimeout = Global_asax.userManagement.CommandTimeOut
            };
            // The query above selects users of type 0, which become the Employees table. The
            // location join and filter apply only for a specific location without AllStaff; with
            // AllStaff set, every such user is selected. With push on, the AppTokens left join
            // adds one row per token.
            var myDataSet1 = new DataSet();
            using (var myData = new SqlDataAdapter(Students1))
            {
                myData.Fill(myDataSet1);
            }

            // Builds a temporary table of CPR values with a timetable entry starting today,
            // dropping any earlier copy on this connection first. It then selects type 1 users,
            // each marked 'True' or 'False' in ActiveTimeTable. The location join here is inner,
            // so only users with a configured location are returned.
            var Students2 = new SqlCommand(@"
If (EXISTS(select name from tempdb.sys.tables where object_id = object_id('tempdb..#TimeTableActive')))
    Drop Table #TimeTableActive

select Distinct SkemaBrikker_Students.CPR
Into #TimeTableActive
From SkemaBrikkerNewEntries
Join SkemaBrikker_Students On SkemaBrikker_Students.SkemaBegivenhed_ID = SkemaBrikkerNewEntries.SkemaBegivenhed_ID
    And SkemaBrikker_Students.SkemaBrikkerAdminServers_ID = SkemaBrikkerNewEntries.SkemaBrikkerAdminServers_ID
Where
(SkemaBrikkerNewEntries.RealStartDate = Convert(date, GetDate()))
 
Select Distinct Students.UserName, Students.UserDomain, Students.MobilePhone
" + (SendPushOnSMSAlert ? @", ConfigurationTable.AppPushNotificationSettings_ID, AppTokens.ID As AppTokens_ID" : "") + @"
, (Case When #TimeTableActive.CPR Is Null Then 'False' Else 'True' End) As ActiveTimeTable
From ConfigurationTable
Join (
    Select Distinct StudieNr As UserName, UserDomain, CPR, MobilePhone, TemplateNumber
    From Students
    Where
    (UserTypes_ID = 1)
) As Students On ConfigurationTable.Number = Students.TemplateNumber
Join Location On ConfigurationTable.Location_ID = Location.ID
Left Join #TimeTableActive On #TimeTableActive.CPR = Students.CPR
" + (SendPushOnSMSAlert ? @"Left Join AppTokens On AppTokens.UserName = Students.UserName" : "") + @"
" + (LocationID > 0  ? string.Format(@"Where (Location.ID = '{0}') ", LocationID) : "") + @"
Order By mobilephone
", LocalSQLDBConnection)
            {
                CommandTimeout = Global_asax.userManagement.CommandTimeOut
            };
            // Fill donne i denne metode inde i sig selv, og sletter den og opretter den igen.
            var myDataSet2 = new DataSet();
            using (var myData = new SqlDataAdapter(Students2))
            {
                myData.Fill(myDataSet2);
            }

            // Copy then Clear gives two empty DataSets with the same settings as the result, ready
            // to take the split tables.
            var timeTableActiveDataSet = myDataSet2.Copy();
            timeTableActiveDataSet.Tables.Clear();
            var timeTableNotActiveDataSet = myDataSet2.Copy();
            timeTableNotActiveDataSet.Tables.Clear();

            // Splits the type 1 users by the string flag made in the query.
            var timeTableActiveRows = myDataSet2.Tables[0].Select("ActiveTimeTable = 'True'");
            var timeTableNotActiveRows = myDataSet2.Tables[0].Select("ActiveTimeTable = 'False'");
            // CopyToDataTable throws on an empty sequence, so a group with no rows gets no table.
            // Its named table is then missing, and the null checks elsewhere skip it.
            if (timeTableActiveRows.Length > 0)
            {
                timeTableActiveDataSet.Tables.Add(timeTableActiveRows.CopyToDataTable());
            }

            if (timeTableNotActiveRows.Length > 0)
            {
                timeTableNotActiveDataSet.Tables.Add(timeTableNotActiveRows.CopyToDataTable());
            }

            // Selects users of types 2, 3 and 5 with an inner location join, filtered only when a
            // specific location is given. AllStaff is not used here.
            var Students3 = new SqlCommand(@"
Select Distinct Students.UserName, Students.UserDomain, Students.MobilePhone
" + (SendPushOnSMSAlert ? @", ConfigurationTable.AppPushNotificationSettings_ID, AppTokens.ID As AppTokens_ID" : "") + @"
From ConfigurationTable
Join Location On ConfigurationTable.Location_ID = Location.ID
Join (
Select Distinct StudieNr As UserName, UserDomain, MobilePhone, TemplateNumber
From Students
Where
(UserTypes_ID In (2, 3, 5))
) As Students On ConfigurationTable.Number = Students.TemplateNumber
" + (SendPushOnSMSAlert ? @"Left Join AppTokens On AppTokens.UserName = Students.UserName" : "") + @"
" + (LocationID > 0 ? string.Format(@"Where (Location.ID = '{0}') ", LocationID) : "") + @"
Order By mobilephone
", LocalSQLDBConnection)
            {
                CommandTimeout = Global_asax.userManagement.CommandTimeOut
            };
            var others = new DataSet();
            using (var myData = new SqlDataAdapter(Students3))
            {
                myData.Fill(others);
            }

            // Each result is renamed and copied in, because a DataTable can belong to only one
            // DataSet. Senders find the tables by name, not by position.
            if (myDataSet1.Tables.Count > 0)
            {
                myDataSet1.Tables[0].TableName = "Employees";
                SMSAlertData.Datasets.Tables.Add(myDataSet1.Tables[0].Copy());
            }
            if (timeTableActiveDataSet.Tables.Count > 0)
            {
                // The table name is what SendSMSToUsers and SendPush look up, so renaming it would
                // skip this group.
                timeTableActiveDataSet.Tables[0].TableName = "TimeTableActive";
                SMSAlertData.Datasets.Tables.Add(timeTableActiveDataSet.Tables[0].Copy());
            }

            if (others.Tables.Count > 0)
            {
                others.Tables[0].TableName = "Others";
                SMSAlertData.Datasets.Tables.Add(others.Tables[0].Copy());
            }

            if (timeTableNotActiveDataSet.Tables.Count > 0)
            {
                timeTableNotActiveDataSet.Tables[0].TableName = "TimeTableNotActive";
                SMSAlertData.Datasets.Tables.Add(timeTableNotActiveDataSet.Tables[0].Copy());
            }

            return SMSAlertData;
        }

        /// <summary>
        /// Sends push notifications for each recipient group in turn, using only rows that carry an
        /// app token.
        /// </summary>
        private static async Task SendPush(String AbsolutePath, SMSAlertData SMSAlertData, Int32 customerId)
        {
            try
            {
                // Uses its own connection, separate from the ones opened by the SMS senders
                // running at the same time.
                using var localSqlConnection = await ControllerBase.GetSqlConnectionAsync();

                var push = new PushNotifications(localSqlConnection);

                // Each group is broadcast only if it has token rows; the Any check comes first
                // because CopyToDataTable throws on an empty sequence.
                if (SMSAlertData.Datasets.Tables["Employees"] != null)
                {
                    var employees = SMSAlertData.Datasets.Tables["Employees"].Rows.OfType<DataRow>().Where(row => row["AppTokens_ID"] != DBNull.Value);
                    if (employees.Any())
                    {
                        var myData = employees.CopyToDataTable();
                        Global_asax.objEventLog.WriteEntry(string.Format("({0})({1}) Employees\r\nCount = {2}", AbsolutePath, Global_asax.userManagement.GetActualAsyncMethodName("SendPush"), myData.Rows.Count), EventLogEntryType.Information);
                        await push.SendAlertNotificationBroadcast(Global_asax.userManagement.Encryption, Global_asax.userManagement.LoginSaltBytes, myData, customerId, new AlertPushNotification() { Message = SMSAlertData.Message });
                    }
                }

                // Students with a timetable entry today, sent after the employees.
                if (SMSAlertData.Datasets.Tables["TimeTableActive"] != null)
                {
                    var timeTableActive = SMSAlertData.Datasets.Tables["TimeTableActive"].Rows.OfType<DataRow>().Where(row => row["AppTokens_ID"] != DBNull.Value);
                    if (timeTableActive.Any())
                    {
                        var myData1 = timeTableActive.CopyToDataTable();
                        Global_asax.objEventLog.WriteEntry(string.Format("({0})({1}) Students with timetable today\r\nCount = {2}", AbsolutePath, Global_asax.userManagement.GetActualAsyncMethodName("SendPush"), myData1.Rows.Count), EventLogEntryType.Information);
                        await push.SendAlertNotificationBroadcast(Global_asax.userManagement.Encryption, Global_asax.userManagement.LoginSaltBytes, myData1, customerId, new AlertPushNotification() { Message = SMSAlertData.Message });
                    }
                }

                // Users of types 2, 3 and 5, sent third.
                if (SMSAlertData.Datasets.Tables["Others"] != null)
                {
                    var others = SMSAlertData.Datasets.Tables["Others"].Rows.OfType<DataRow>().Where(row => row["AppTokens_ID"] != DBNull.Value);
                    if (others.Any())
                    {
                        var myData1 = others.CopyToDataTable();
                        Global_asax.objEventLog.WriteEntry(string.Format("({0})({1}) 'Guest Users', 'Multiple Users', 'Parents'\r\nCount = {2}", AbsolutePath, Global_asax.userManagement.GetActualAsyncMethodName("SendPush"), myData1.Rows.Count), EventLogEntryType.Information);
                        await push.SendAlertNotificationBroadcast(Global_asax.userManagement.Encryption, Global_asax.userManagement.LoginSaltBytes, myData1, customerId, new AlertPushNotification() { Message = SMSAlertData.Message });
                    }
                }

                // Students with no timetable entry today, sent last.
                if (SMSAlertData.Datasets.Tables["TimeTableNotActive"] != null)
                {
                    var timeTableNotActive = SMSAlertData.Datasets.Tables["TimeTableNotActive"].Rows.OfType<DataRow>().Where(row => row["AppTokens_ID"] != DBNull.Value);
                    if (timeTableNotActive.Any())
                    {
                        var myData1 = timeTableNotActive.CopyToDataTable();
                        Global_asax.objEventLog.WriteEntry(string.Format("({0})({1}) Students without timetable today\r\nCount = {2}", AbsolutePath, Global_asax.userManagement.GetActualAsyncMethodName("SendPush"), myData1.Rows.Count), EventLogEntryType.Information);
                        await push.SendAlertNotificationBroadcast(Global_asax.userManagement.Encryption, Global_asax.userManagement.LoginSaltBytes, myData1, customerId, new AlertPushNotification() { Message = SMSAlertData.Message });
                    }
                }
            }
            catch (AggregateException ags)
            {
                // Logs one entry per distinct exception type in the aggregate. A failure in any
                // group stops the groups after it.
                foreach (var exception in ags.InnerExceptions.GroupBy(exception => exception.GetType()).Select(group => group.First()))
                {
                    Global_asax.objEventLog.WriteEntry(Global_asax.userManagement.GetActualAsyncMethodName("SendPush") + "\r\n" + string.Join(",", exception), EventLogEntryType.Warning);
                }
            }
            catch (Exception ex)
            {
                // Errors are logged as warnings and not rethrown, so a push failure does not fault
                // the caller's Task.WhenAll.
                Global_asax.objEventLog.WriteEntry(Global_asax.userManagement.GetActualAsyncMethodName("SendPush") + "\r\n" + string.Join(",", ex), EventLogEntryType.Warning);
            }
        }

        /// <summary>
        /// Sends SMS group by group in a fixed order: employees, students with a timetable today,
        /// other user types, then students without one. Each group finishes before the next starts.
        /// </summary>
        private static async Task SendSMSToUsers(String AbsolutePath, SMSAlertData SMSAlertData, Int32 umsWebGeneralSettingsId, UserVariables UserVariablesObject)
        {
            // Log message, and to whom
            Global_asax.objEventLog.WriteEntry("(" + AbsolutePath + ")(" + Global_asax.userManagement.GetActualAsyncMethodName("SendSMSToUsers") + ") Start sending alert" + "\r\nUserName = " + UserVariablesObject.UserName + "\r\nMessage = " + SMSAlertData.Message, EventLogEntryType.Information);

            // Employees
            if (SMSAlertData.Datasets.Tables["Employees"] != null)
            {
                // Made distinct by user, domain and phone, so the extra rows from the token join
                // do not give duplicate SMS.
                var myEmployeesDistinct = new DataView(SMSAlertData.Datasets.Tables["Employees"]).ToTable(true, ["UserName", "UserDomain", "MobilePhone"]);
                // The filter strips spaces only for the numeric check; SendSMS uses the phone
                // value as stored.
                var employees = myEmployeesDistinct.Rows.OfType<DataRow>().Where(row => row["mobilephone"] != DBNull.Value && !string.IsNullOrWhiteSpace(row["mobilephone"].ToString()) && Global_asax.userManagement.IsNumeric(row["mobilephone"].ToString().Replace(" ", "")));
                Global_asax.objEventLog.WriteEntry(String.Format("({0})({1}) Employees\r\nCount = {2}", AbsolutePath, Global_asax.userManagement.GetActualAsyncMethodName("SendSMSToUsers"), employees.Count()), EventLogEntryType.Information);
                await SendSMS(AbsolutePath, SMSAlertData.Message, employees, umsWebGeneralSettingsId, UserVariablesObject);
            }

            // Timetable active
            if (SMSAlertData.Datasets.Tables["TimeTableActive"] != null)
            {
                // Students with a timetable entry today, made distinct and filtered the same way.
                var myTimeTableActive = new DataView(SMSAlertData.Datasets.Tables["TimeTableActive"]).ToTable(true, ["UserName", "UserDomain", "MobilePhone"]);
                var timetable = myTimeTableActive.Rows.OfType<DataRow>().Where(row => row["mobilephone"] != DBNull.Value && !string.IsNullOrWhiteSpace(row["mobilephone"].ToString()) && Global_asax.userManagement.IsNumeric(row["mobilephone"].ToString().Replace(" ", "")));
                Global_asax.objEventLog.WriteEntry(String.Format("({0})({1}) Students with timetable today\r\nCount = {2}", AbsolutePath, Global_asax.userManagement.GetActualAsyncMethodName("SendSMSToUsers"), timetable.Count()), EventLogEntryType.Information);
                await SendSMS(AbsolutePath, SMSAlertData.Message, timetable, umsWebGeneralSettingsId, UserVariablesObject);
            }

            //Others (Students with multiple login's (Multiple Users), Guest accounts etc.)
            if (SMSAlertData.Datasets.Tables["Others"] != null)
            {
                // Others are filtered but not made distinct, so a user listed twice gets two SMS.
                var others = SMSAlertData.Datasets.Tables["Others"].Rows.OfType<DataRow>().Where(row => row["mobilephone"] != DBNull.Value && !string.IsNullOrWhiteSpace(row["mobilephone"].ToString()) && Global_asax.userManagement.IsNumeric(row["mobilephone"].ToString().Replace(" ", "")));
                Global_asax.objEventLog.WriteEntry(String.Format("({0})({1}) 'Guest Users', 'Multiple Users', 'Parents'\r\nCount = {2}", AbsolutePath, Global_asax.userManagement.GetActualAsyncMethodName("SendSMSToUsers"), others.Count()), EventLogEntryType.Information);
                await SendSMS(AbsolutePath, SMSAlertData.Message, others, umsWebGeneralSettingsId, UserVariablesObject);
            }

            // Timetable not active
            if (SMSAlertData.Datasets.Tables["TimeTableNotActive"] != null)
            {
                // Students without a timetable entry today, made distinct and filtered the same
                // way.
                var myTimeTableNotActive = new DataView(SMSAlertData.Datasets.Tables["TimeTableNotActive"]).ToTable(true, ["UserName", "UserDomain", "MobilePhone"]);
                var timetable = myTimeTableNotActive.Rows.OfType<DataRow>().Where(row => row["mobilephone"] != DBNull.Value && !string.IsNullOrWhiteSpace(row["mobilephone"].ToString()) && Global_asax.userManagement.IsNumeric(row["mobilephone"].ToString().Replace(" ", "")));
                Global_asax.objEventLog.WriteEntry(String.Format("({0})({1}) Students without timetable today\r\nCount = {2}", AbsolutePath, Global_asax.userManagement.GetActualAsyncMethodName("SendSMSToUsers"), timetable.Count()), EventLogEntryType.Information);
                await SendSMS(AbsolutePath, SMSAlertData.Message, timetable, umsWebGeneralSettingsId, UserVariablesObject);
            }

            // Logged only after all four groups have finished.
            Global_asax.objEventLog.WriteEntry("(" + AbsolutePath + ")(" + Global_asax.userManagement.GetActualAsyncMethodName("SendSMSToUsers") + ") Finnished alert" + "\r\nUserName = " + UserVariablesObject.UserName + "\r\nMessage = " + SMSAlertData.Message, EventLogEntryType.Information);
        }

        /// <summary>
        /// Sends one SMS per row in batches and writes each record to the SMS log. Rows must have
        /// mobilephone, UserName and UserDomain columns.
        /// </summary>
        public static async Task SendSMS(String AbsolutePath, String TemplateText, IEnumerable<DataRow> rows, Int32 umsWebGeneralSettingsId, UserVariables UserVariablesObject)
        {
            // Count runs the row query; an empty group returns without any log entry.
            if (rows == null || rows.Count() == 0)
            {
                return;
            }

            // Shared by all batches of this call. After an unexpected failure, later rows are not
            // sent but are still logged with status NotSend.
            var SMSModemError = false;
            var TaskList = new List<Task>();

            async Task SendSmsToUser(DataRow LocalRow)
            {
                // Built before the flag check, so even skipped rows produce a log record.
                var sms = new ELDANOR.Common.SMS.SMS
                {
                    ModemType = Global_asax.SMSSettings.ModemType,
                    SendToPhone = Convert.ToString(LocalRow["mobilephone"]),
                    Message = TemplateText,
                    SendToUserName = LocalRow["UserName"].ToString(),
                    SendToDomain = LocalRow["UserDomain"].ToString(),
                    SendFromUserName = UserVariablesObject.UserName,
                    SendFromDomain = UserVariablesObject.Domain,
                    WhenSubmitted = DateTime.Now,
                    UMSWebGeneralSettings_ID = umsWebGeneralSettingsId,
                    EntryType = EntryTypes.SMSAlert,
                    AllowAnswerBack = false,
                    Confidential = false,
                    Status = SMSStatus.NotSend
                };

                if (!SMSModemError)
                {
                    try
                    {
                        // Uses the global SMS settings directly, with no changed timeout.
                        var Answer = await Global_asax.SMS.SendSMS2User(Global_asax.SMSSettings, sms);
                        sms.SMS_ID = Answer;
                        sms.Status = SMSStatus.OK;
                        sms.WhenSent = DateTime.Now;
                    }
                    catch (UMSException ex)
                    {
                        Global_asax.objEventLog.WriteEntry(string.Format("({0})({1}) Error = {2}\r\nUserName = {3}\r\nPhonenumber = {4}\r\nMessage = {5}", AbsolutePath, Global_asax.userManagement.GetActualAsyncMethodName("SendSMS"), ex.Message, UserVariablesObject.UserName, LocalRow["mobilephone"], TemplateText), EventLogEntryType.Error);
                        // A disabled modem returns without a log record. A failed number
                        // integration marks this record NoConnection and lets others go on. Any
                        // other code stops all later sends.
                        switch (ex.ExceptionCode)
                        {
                            case UMSExceptionCode.SMSModemManagerModemDisabled:
                                return;
                            case UMSExceptionCode.SMSNumberIntegrationFailed:
                                sms.Status = SMSStatus.NoConnection;
                                break;
                            default:
                                SMSModemError = true;
                                break;
                        }
                    }
                    catch (Exception ex)
                    {
                        Global_asax.objEventLog.WriteEntry(string.Format("({0})({1}) Error = {2}\r\nUserName = {3}\r\nPhonenumber = {4}\r\nMessage = {5}", AbsolutePath, Global_asax.userManagement.GetActualAsyncMethodName("SendSMS"), string.Join("\r\n", ex), UserVariablesObject.UserName, LocalRow["mobilephone"], TemplateText), EventLogEntryType.Error);
                        // An unexpected exception also stops later sends; this record keeps status
                        // NotSend.
                        SMSModemError = true;
                    }
                }

                await Global_asax.SMS.WriteSMS2Log(Global_asax.SMSSettings, sms);
            }

            // Batch size limits how many sends run at once: 100 by default, 20 for MMITelit and
            // Custom modems. 250 rows give batches of 100, 100 and 50, or twelve of 20 and one of
            // 10.
            var ChunkSize = 100;
            switch (Global_asax.SMSSettings.ModemType)
            {
                case ELDANOR.Common.SMS.ModemTypes.MMITelit:
                case ELDANOR.Common.SMS.ModemTypes.Custom:
                    ChunkSize = 20;
                    break;
            }

            var BatchedList = UserManagement.UserManagement.ChunkifyIEnumerable(rows, ChunkSize);
            foreach (var LocalRows in BatchedList)
            {
                // Reused for each batch; the previous batch has already been awaited, so nothing
                // is lost.
                TaskList.Clear();
                foreach (var LocalRow in LocalRows)
                {
                    TaskList.Add(SendSmsToUser(LocalRow));
                }

                // The next batch starts only when every send in this batch has finished.
                await Task.WhenAll(TaskList);
            }
        }

        #endregion
    }
}
