/*
 * Lets a logged-in user schedule SMS news items stored in a News table: pick an existing unsent
 * item, edit it, create a new one, or delete one. Page_Load registers a client script that trims
 * the message box to a maximum length, checks the subscription flag and login, then translates the
 * labels and fills the dropdowns through FillNews. Choosing an item in NewsDropDown reloads that
 * row into the form. The save handler checks that the chosen date and hour lie in the future, then
 * inserts a row when the first dropdown entry is selected or updates the row with the selected
 * description. Description is the key that the select, update and delete statements all match on,
 * and index 0 of NewsDropDown always stands for creating a new item.
 */
#region

using Microsoft.Data.SqlClient;

using System;
using System.Globalization;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using ELDANOR.Common;
using ELDANOR.Data.Models;

using UserManagement;

#endregion



namespace FenvoRo
{
    public class SMSNews : UMSPage
    {
        protected System.Web.UI.HtmlControls.HtmlHead Head1;
        protected Telerik.Web.UI.RadCodeBlock RadCodeBlock1;
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected System.Web.UI.ScriptManager ToolkitScriptManager1;
        protected System.Web.UI.WebControls.ImageButton CloseButton;
        protected System.Web.UI.WebControls.Label SMSSubcriptionPopupHeaderLbl;
        protected System.Web.UI.WebControls.Label SMSSubcriptionPopupHelpLbl;
        protected System.Web.UI.WebControls.Label NewsSelectLbl;
        protected System.Web.UI.WebControls.DropDownList NewsDropDown;
        protected System.Web.UI.WebControls.Label NewsNameLbl;
        protected System.Web.UI.WebControls.TextBox NewsName;
        protected System.Web.UI.WebControls.Label NewsSendLbl;
        protected System.Web.UI.WebControls.DropDownList TimeDropdown;
        protected System.Web.UI.WebControls.TextBox SendDate;
        protected System.Web.UI.WebControls.Image Image2;
        protected System.Web.UI.WebControls.Label NewsMessageLbl;
        protected System.Web.UI.WebControls.TextBox SMSText;
        protected System.Web.UI.WebControls.Label SMSAmount;
        protected System.Web.UI.WebControls.Label SMSNumberOfCharsUsedLabel;
        protected System.Web.UI.WebControls.Label SMSEncoding;
        protected System.Web.UI.WebControls.Button NewsSubscriptionDeleteButton;
        protected System.Web.UI.WebControls.Button NewsSubcriptionUpdateButton;
        protected System.Web.UI.WebControls.Button NewsSubcriptionCancelButton;
        protected System.Web.UI.WebControls.Button TextHighlightBtn;
        protected System.Web.UI.WebControls.Panel TextHighlightPanel;
        protected System.Web.UI.WebControls.Label LblReplaceUCS2;
        protected System.Web.UI.WebControls.Label LblHelperUCS2;
        protected System.Web.UI.WebControls.Button BtnReplaceUCS2;
        protected System.Web.UI.WebControls.Button BtnCancel;
        protected AjaxControlToolkit.ModalPopupExtender TextHighlightDialog;
        protected System.Web.UI.WebControls.Button ChangeConfirmOK;
        protected System.Web.UI.WebControls.Panel ChangeConfirmPopup;
        protected System.Web.UI.WebControls.Label ConfirmHeaderText;
        protected System.Web.UI.WebControls.Label ConfirmText;
        protected System.Web.UI.WebControls.Button ChangeConfirm_Close;
        protected AjaxControlToolkit.ModalPopupExtender ChangeConfirmDialog;
        protected System.Web.UI.WebControls.Button CloseWindow;
        protected System.Web.UI.HtmlControls.HtmlInputCheckBox AllowUCS2;
        protected Telerik.Web.UI.RadCodeBlock rcbScripts;

        /// <summary>
        /// Static, so one value is shared by every request; Page_Load rewrites it with the current
        /// translations each time, just before registering it.
        /// </summary>
        private static string SMSTemplateTextMultilineStr = "";

        /// <summary>
        /// The Load handler is attached here explicitly rather than left to automatic event wiring.
        /// </summary>
        public SMSNews() : base(true) {
            base.Load += Page_Load;
	    }
        protected async void Page_Load(object sender, EventArgs e)
        {
            UserVariables thisUsersVariables = (UserVariables)Session["UserVariables"];

            // The generated function first calls calculateSMSLength, then cuts the text to the
            // given limit and alerts with the translated "only N characters" words; for example,
            // with a limit of 160 and 165 characters typed, the box keeps the first 160
            // characters.
            SMSTemplateTextMultilineStr =
                "\n" +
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
            // Registered on postbacks as well, so the function that the SMSText handlers call
            // exists after every round trip.
            ClientScript.RegisterStartupScript(GetType(), "SMSTemplateTextMultiline", SMSTemplateTextMultilineStr);

            if (!IsPostBack)
            {
                // A missing UserVariables object passes this check; only an explicit false
                // subscription flag sends the user to error message 23.
                if (thisUsersVariables != null && !thisUsersVariables.Subscription_SendNews)
                {
                    Session["ErrorMessage"] = Global_asax.SetErrorMessage(23);
                    // Redirect with endResponse false plus CompleteRequest ends the request
                    // without aborting the thread, and the return skips the rest of the setup.
                    Response.Redirect("/ErrorMessage.aspx", false);
                    Context.ApplicationInstance.CompleteRequest();
                    return;
                }

                // Both key-up and input events run the check, so typed and non-keyboard input,
                // such as pasted text, are both limited.
                SMSText.Attributes.Add("onKeyUp", "textboxMultilineMaxNumber(this," + UserManagement.UserManagement.MaxSMSLength + ");");
                SMSText.Attributes.Add("oninput", "textboxMultilineMaxNumber(this," + UserManagement.UserManagement.MaxSMSLength + ");");

                // Stores the current path in FromHTTP so the login page can return here, then
                // hands the request to the login page on the server side.
                if (Session["UserName"] == null)
                {
                    Session["FromHTTP"] = HttpContext.Current.Request.Url.AbsolutePath;
                    Server.Transfer("/Login/Default.aspx");
                    return;
                }

                // Once a user is known, the stored return path is cleared.
                Session["FromHTTP"] = "";

                // ChangeLanguage renames the item with value -1, so that item must already be in
                // NewsDropDown before FillNews adds the stored news rows.
                ChangeLanguage();
                await FillNews();

                // Set only on the first load; on postbacks the checkbox keeps whatever state the
                // client posted.
                AllowUCS2.Checked = Global_asax.SMSSettings.AllowUCS2;
            }
        }

        /// <summary>
        /// Appends the descriptions of unsent future news to NewsDropDown without clearing it, so a
        /// caller that reloads must first clear the list and re-add the create-new item. It also
        /// defaults the send date and builds the hourly send slots.
        /// </summary>
        private async System.Threading.Tasks.Task FillNews()
        {
            // Only the time slots are cleared; the news list keeps its existing items.
            TimeDropdown.Items.Clear();
            SqlConnection LocalSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web");
            try
            {
                // Rows already sent or scheduled before the current server time are not offered,
                // so they cannot be edited or deleted from here.
                SqlCommand LocalSQLDBCommand = new SqlCommand("select Description from News where IsSent = 'False' and SendDateTime >= GetDate()", LocalSQLDBConnection);
                SqlDataReader LocalSQLDBReader = await LocalSQLDBCommand.ExecuteReaderAsync();


                if (LocalSQLDBReader.HasRows) {
                    while (LocalSQLDBReader.Read()) {
                        NewsDropDown.Items.Add(LocalSQLDBReader["Description"].ToString());
                    }
                    LocalSQLDBReader.Close();
                }
                else {
                    // With no pending news, the dropdown is disabled and only the create-new entry
                    // remains.
                    NewsDropDown.Enabled = false;
                    LocalSQLDBReader.Close();
                }

                // A date the user has already entered is kept; only a blank box gets tomorrow, in
                // the dd-MM-yyyy form the save handler parses.
                if (String.IsNullOrWhiteSpace(SendDate.Text))
                {
                    SendDate.Text = DateTime.Now.AddDays(1).ToString("dd-MM-yyyy");
                }
                // The command is reused with new text only after the first reader is closed,
                // because the connection holds one open reader at a time.
                LocalSQLDBCommand.CommandText = "select TOP 1 * from SubscriptionSettings";
                LocalSQLDBReader = await LocalSQLDBCommand.ExecuteReaderAsync();
                if (LocalSQLDBReader.HasRows)
                {
                    LocalSQLDBReader.Read();
                    // Steps one hour at a time from the start to the end setting, both inclusive.
                    // A start of 08:00 and an end of 20:00 give 13 slots; an end of 20:30 also
                    // gives 13, because 21:00 is past it. An end before the start gives no slots.
                    // The slot text is in the current culture's short time format.
                    for (DateTime runningTime = (DateTime)LocalSQLDBReader["SMSSendStartTime"]; runningTime <= (DateTime)LocalSQLDBReader["SMSSendEndTime"]; runningTime = runningTime.AddHours(1))
                    {
                        TimeDropdown.Items.Add(runningTime.ToShortTimeString());
                    }
                }
                LocalSQLDBReader.Close();







            }
                finally
            {
                // Runs even when a query throws, so the connection is always released.
                if (LocalSQLDBConnection != null)
                    LocalSQLDBConnection.Dispose();
            }
        }

        /// <summary>
        /// Most captions come from the translation table. The delete, cancel and SMS counter
        /// captions come from the fixed per-language switch below, so the cancel text set earlier
        /// is overwritten.
        /// </summary>
        private void ChangeLanguage()
        {
            UserVariables thisUsersVariables = (UserVariables)Session["UserVariables"];
            CloseButton.ToolTip = Global_asax.GetTranslationText("cancel_all_changes_and_close_window");
            SMSSubcriptionPopupHeaderLbl.Text = Global_asax.GetTranslationText("sms_news");
            SMSSubcriptionPopupHelpLbl.Text = Global_asax.GetTranslationText("here_you_can_manage_the_sms_news_service");
            NewsSelectLbl.Text = Global_asax.GetTranslationText("single_news");
            NewsNameLbl.Text = Global_asax.GetTranslationText("name");
            NewsName.ToolTip = Global_asax.GetTranslationText("specify_a_title_which_will_be_the_display_name_of_the_news");
            NewsSendLbl.Text =  Global_asax.GetTranslationText("delivery");
            NewsMessageLbl.Text = Global_asax.GetTranslationText("message");
            NewsSubcriptionUpdateButton.Text = Global_asax.GetTranslationText("save");
            NewsSubcriptionCancelButton.Text = Global_asax.GetTranslationText("cancel");
            // Any language not listed falls through to the English captions.
            switch (GlobalUMSVariables.Convert_LanguageTypes_To_LanguageCodes(thisUsersVariables.LanguageID))
            {
                case LanguageCodes.Danish:
                    NewsSubscriptionDeleteButton.Text = "Slet";
                    NewsSubcriptionCancelButton.Text = "Fortryd";
                    SMSAmount.Text = "Antal SMS'er:";
                    SMSNumberOfCharsUsedLabel.Text = "Antal tegn tilbage:";
                    break;
                case LanguageCodes.German:
                    NewsSubscriptionDeleteButton.Text = "Löschen";
                    NewsSubcriptionCancelButton.Text = "Abbrechen";
                    SMSAmount.Text = "Anzahl der SMS:";
                    SMSNumberOfCharsUsedLabel.Text = "Zeichen:";
                    break;
                case LanguageCodes.Norwegian:
                    NewsSubscriptionDeleteButton.Text = "Slett";
                    NewsSubcriptionCancelButton.Text = "Fortryd";
                    SMSAmount.Text = "Antall SMS;";
                    SMSNumberOfCharsUsedLabel.Text = "Tegn brukt:";
                    break;
                case LanguageCodes.Faroese:
                    NewsSubscriptionDeleteButton.Text = "Strúka burtur";
                    NewsSubcriptionCancelButton.Text = "Fortryd";
                    SMSAmount.Text = "Nummur á SMS:";
                    SMSNumberOfCharsUsedLabel.Text = "Tal av stavum eftir:";
                    break;
                default:
                    NewsSubscriptionDeleteButton.Text = "Delete";
                    NewsSubcriptionCancelButton.Text = "Cancel";
                    SMSAmount.Text = "Numbers of SMS:";
                    SMSNumberOfCharsUsedLabel.Text = "Characters used:";
                    break;
            }
            ChangeConfirm_Close.Text = Global_asax.GetTranslationText("ok");
            // FindByValue returns null when no item has value -1, so the markup or caller must
            // supply that item before this runs.
            NewsDropDown.Items.FindByValue((-1).ToString()).Text = Global_asax.GetTranslationText("create_new");
        }






        /// <summary>
        /// Writes a script that reloads the top-level window at its current address, which replaces
        /// this page when it is shown inside a frame.
        /// </summary>
        private void CloseThisWindow()
        {
            Response.Write("<script>top.location.replace(top.location.href);</script>");
        }


        protected void CloseButton_Click(object sender, ImageClickEventArgs e)
        {
            CloseThisWindow();
        }

        /// <summary>
        /// Index 0 resets the form to the defaults for a new item. Any other index loads the first
        /// News row whose Description equals the selected text.
        /// </summary>
        protected async void NewsDropDown_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (NewsDropDown.SelectedIndex == 0)
            {
                NewsName.Text = "";
                // Index 0 selects the earliest hourly slot.
                TimeDropdown.SelectedIndex = 0;
                SendDate.Text = DateTime.Now.AddDays(1).ToString("dd-MM-yyyy");
                SMSText.Text = "";
                return;
            }
            using (SqlConnection LocalSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
            {
                SqlCommand LocalSQLDBCommand = new SqlCommand("select * from News where Description=@Description", LocalSQLDBConnection);
                LocalSQLDBCommand.Parameters.AddWithValue("Description", NewsDropDown.SelectedItem.Text);
                SqlDataReader LocalSQLDBReader = await LocalSQLDBCommand.ExecuteReaderAsync();
                if (LocalSQLDBReader.HasRows)
                {
                    LocalSQLDBReader.Read();
                    NewsName.Text = Convert.ToString(LocalSQLDBReader["Description"]);
                    // The stored time, in short-time form, must equal one of the hourly slot
                    // strings; ListControl rejects a value that is not in its list.
                    TimeDropdown.SelectedValue = Convert.ToDateTime(LocalSQLDBReader["SendDateTime"]).ToShortTimeString();
                    SendDate.Text = Convert.ToDateTime(LocalSQLDBReader["SendDateTime"]).ToString("dd-MM-yyyy");
                    SMSText.Text = Convert.ToString(LocalSQLDBReader["Message"]);
                }
                LocalSQLDBReader.Close();
            }
        }

        protected async void NewsSubcriptionUpdateButton_Click(object sender, EventArgs e)
        {
            DateTime parsedSendDate;
            // The date must match dd-MM-yyyy exactly and may not be before today. Today is allowed
            // only when the chosen hour is later than the current time; at 14:30, the 14:00 slot
            // is rejected and the 15:00 slot accepted. The slot text is parsed with the current
            // culture.
            if (!DateTime.TryParseExact(SendDate.Text, "dd-MM-yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out parsedSendDate) ||
                parsedSendDate < DateTime.Today ||
                parsedSendDate == DateTime.Today && DateTime.Parse(TimeDropdown.SelectedItem.Text).TimeOfDay <= DateTime.Now.TimeOfDay)
            {
                // The dialog texts in this handler are fixed Danish strings, not translations.
                ConfirmHeaderText.Text = "Ugyldig indtastning";
                ConfirmText.Text = "Afsendelses tidspunkt skal ligge i fremtiden";
                ChangeConfirmDialog.Show();
                return;
            }
            SqlConnection LocalSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web");
            try
            {
                SqlCommand LocalSQLDBCommand;
                // Index 0 is the create-new entry; every other index edits an existing row.
                if (NewsDropDown.SelectedIndex == 0)
                {
                    // SQL Server style 105 reads dd-mm-yyyy, so the parameter is built as the
                    // normalized date, a space and the slot text. The current user is written as
                    // both creator and editor.
                    LocalSQLDBCommand = new SqlCommand(
                        @"
insert into News (Description, senddatetime, message, createdbyusername, createdbydomain, editedbyusername, editedbydomain) values
(@Description, Convert(DateTime, @SendDate, 105), @Message, @CreatedByUser, @CreatedByDomain, @CreatedByUser, @CreatedByDomain)
", LocalSQLDBConnection);
                    LocalSQLDBCommand.Parameters.AddWithValue("Description", NewsName.Text);
                    LocalSQLDBCommand.Parameters.AddWithValue("SendDate", DateTime.ParseExact(SendDate.Text, "dd-MM-yyyy", CultureInfo.InvariantCulture).ToString("dd-MM-yyyy") + " " + TimeDropdown.SelectedItem.Text);
                    LocalSQLDBCommand.Parameters.AddWithValue("Message", SMSText.Text);
                    LocalSQLDBCommand.Parameters.AddWithValue("CreatedByUser", Session["UserName"]);
                    LocalSQLDBCommand.Parameters.AddWithValue("CreatedByDomain", Session["Domain"]);
                    // Any count other than exactly one affected row shows the error dialog and
                    // keeps the window open.
                    if (await LocalSQLDBCommand.ExecuteNonQueryAsync() != 1)
                    {
                        ConfirmHeaderText.Text = "Kunne ikke oprette nyheden.";
                        ConfirmText.Text = "Fejl: ";
                        ChangeConfirmDialog.Show();
                        return;
                    }
                    // On success the top window reloads, which also discards this form.
                    CloseThisWindow();
                }
                else
                {
                    // The row is matched by the description selected in the dropdown, so a new
                    // name typed into NewsName renames the row instead of creating another one.
                    LocalSQLDBCommand = new SqlCommand(
                        @"
update News set 
Description=@Description, senddatetime = Convert(DateTime, @SendDate, 105)
, message=@Message, editedbyusername=@EditedByUser, editedbydomain=@EditedByDomain
where description=@DescSelected
", LocalSQLDBConnection);
                    LocalSQLDBCommand.Parameters.AddWithValue("Description", NewsName.Text);
                    LocalSQLDBCommand.Parameters.AddWithValue("SendDate", DateTime.ParseExact(SendDate.Text, "dd-MM-yyyy", CultureInfo.InvariantCulture).ToString("dd-MM-yyyy") + " " + TimeDropdown.SelectedItem.Text);
                    LocalSQLDBCommand.Parameters.AddWithValue("Message", SMSText.Text);
                    LocalSQLDBCommand.Parameters.AddWithValue("EditedByUser", Session["UserName"]);
                    LocalSQLDBCommand.Parameters.AddWithValue("EditedByDomain", Session["Domain"]);
                    // DescSelected is the old name taken from the dropdown; Description is the
                    // possibly changed name from NewsName.
                    LocalSQLDBCommand.Parameters.AddWithValue("DescSelected", NewsDropDown.SelectedItem.Text); 

                    if (await LocalSQLDBCommand.ExecuteNonQueryAsync() != 1)
                    {
                        ConfirmHeaderText.Text = "Kunne ikke opdatere nyheden.";
                        ConfirmText.Text = "Fejl: ";
                        ChangeConfirmDialog.Show();
                        return;
                    }
                    CloseThisWindow();
                }
            }
                finally
            {
                if (LocalSQLDBConnection != null)
                    LocalSQLDBConnection.Dispose();
            }
        }

        protected void NewsSubcriptionCancelButton_Click(object sender, EventArgs e)
        {
            CloseThisWindow();
        }

        /// <summary>
        /// Deletes the row matching the selected description, reports the result, then rebuilds the
        /// form and the news list from the database.
        /// </summary>
        protected async void NewsSubscriptionDeleteButton_Click(object sender, EventArgs e)
        {
            if (NewsDropDown.SelectedIndex != 0)
            {
                SqlConnection LocalSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web");
                SqlCommand LocalSQLDBCommand = new SqlCommand("DELETE FROM News where Description=@Description", LocalSQLDBConnection);
                LocalSQLDBCommand.Parameters.AddWithValue("Description", NewsDropDown.SelectedItem.Text);
                int functionResult = await LocalSQLDBCommand.ExecuteNonQueryAsync();
                LocalSQLDBConnection.Close();
                // Exactly one deleted row counts as success; zero or several rows report an error.
                if (functionResult == 1)
                {
                    ConfirmHeaderText.Text = "Nyheden er blevet slettet";
                    ConfirmText.Text = "Den valgte nyhed blev slettet uden fejl";
                    ChangeConfirmDialog.Show();
                }
                else
                {
                    ConfirmHeaderText.Text = "Fejl";
                    ConfirmText.Text = "Fejl ved sletning: ";
                    ChangeConfirmDialog.Show();
                }

                // The form is reset to the new-item defaults whether or not the delete succeeded.
                NewsName.Text = "";
                TimeDropdown.SelectedIndex = 0;
                SendDate.Text = DateTime.Now.AddDays(1).ToString("dd-MM-yyyy");
                SMSText.Text = "";
                // FillNews only appends, so the list is cleared and the create-new item with value
                // -1 is put back at index 0 before the remaining rows are reloaded.
                NewsDropDown.Items.Clear();
                ListItem creatNewItem = new ListItem() { Value = (-1).ToString(), Text = Global_asax.GetTranslationText("create_new") };
                NewsDropDown.Items.Insert(0, creatNewItem);
                await FillNews();
            }
            else
            {
                // Index 0 is the create-new entry, so there is no stored row to delete.
                ConfirmHeaderText.Text = "Fejl";
                ConfirmText.Text = "Vælg venligst en nyhed";
                ChangeConfirmDialog.Show();
            }
        }
    }
}
