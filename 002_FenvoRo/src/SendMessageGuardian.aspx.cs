/*
 * Lets an employee send one SMS text to the guardians of students picked on an earlier page,
 * chosen either one by one or through their activity. On the first request, Page_Load checks the
 * session, the user type and the SMS rights, then builds an empty recipient table, fills it from
 * the Students table, loads the templates, binds the grid and sets the labels. The recipient table
 * lives in Session under "dt" plus the request path, so Init_ResultView has to run before the fill
 * methods, and later postbacks (template choice, send) read that same entry. On send,
 * SendSMSButton_Click has the user-management layer build the guardian messages, and sendSMS
 * delivers and logs them one at a time.
 */
using System;
using System.Data;
using System.Linq;
using UMS.API;
using ELDANOR.Data.Utilities;
using ELDANOR;
using System.Diagnostics;
using ELDANOR.Common.SMS;
using Microsoft.Data.SqlClient;
using ELDANOR.Data.Models;

namespace FenvoRo
{
	public partial class SendMessageGuardian : UMSPage
	{
        /// <summary>
        /// Page_Load is attached to Load in the constructor, so it runs on every request for this
        /// page, both the first load and postbacks.
        /// </summary>
        public SendMessageGuardian() : base(true)
        {
            Load += Page_Load;
        }

        /// <summary>
        /// The access checks and the recipient loading run only on the first request; the client
        /// length script at the end is registered on every request.
        /// </summary>
        protected async void Page_Load(object sender, EventArgs e)
		{
            // Only an explicit false stored in Session hides the close button; a missing value
            // leaves it visible.
            if (Session["ShowClose"] != null && (bool)Session["ShowClose"] == false)
            {
                CloseButton.Visible = false;
            }

            // ScriptTimeout is in seconds, so this request may run up to 800 seconds while
            // recipients are loaded and messages are sent.
            Server.ScriptTimeout = 800;

			// The later access checks and the template and send code all read the user's settings
			// from this session object.
			UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];

            if (IsPostBack == false)
            {

                // Add script to handle the max text length in SMS
                SMSText.Attributes.Add("onKeyUp", "textboxMultilineMaxNumber(this," + UserManagement.UserManagement.MaxSMSLength.ToString() + ");");
                // Both typing (onKeyUp) and pasting or other edits (oninput) call the same client
                // function, so the text box is held to MaxSMSLength either way; that function is
                // emitted at the end of Page_Load.
                SMSText.Attributes.Add("oninput", "textboxMultilineMaxNumber(this," + UserManagement.UserManagement.MaxSMSLength.ToString() + ");");

                // Is the session still active ??
                if (Session["UserName"] == null) //aah, we don't know you - go to login page
                {
                    // The requested path is saved so the login page can come back here, and
                    // Server.Transfer hands the request to the login page.
                    Session["FromHTTP"] = Context.Request.Url.AbsolutePath;
                    Server.Transfer("/Login/Default.aspx");

                    return;
                }

                // A logged-in user needs no return path, so any earlier one is cleared.
                Session["FromHTTP"] = "";

				// Only the "employee" user type may use the page; Redirect with false plus
				// CompleteRequest skips the rest of the pipeline without aborting the thread.
				if (UserVariablesObject.UserType != "employee") 
				{
					Session["ErrorMessage"] = Global_asax.SetErrorMessage((int)ELDANOR.Common.ErrorMessageCodes.ErrAccessDenied);
					Response.Redirect("/ErrorMessage.aspx", false);
					Context.ApplicationInstance.CompleteRequest();
					return;
				}

				// Both the website's SMS license and the user's own SMS send access are required;
				// the written script replaces the top-level window, so the error page is not shown
				// inside an enclosing frame.
				if (Global_asax.WebSiteSettings[Convert.ToInt32(Session["WebSiteID"])].SMSLicense == false || UserVariablesObject.SMSSendAccess == false) 
				{
					Session["ErrorMessage"] = Global_asax.SetErrorMessage((int)ELDANOR.Common.ErrorMessageCodes.ErrWebsiteNoSMSPaymentCreated);
					Response.Write("<script>top.location.replace('/ErrorMessage.aspx');</script>");
					return;
				}

                // Removes any recipient table left from an earlier visit to the same path before a
                // new one is built.
                if (Session["dt" + Context.Request.Url.AbsolutePath] != null)
                    Session["dt" + Context.Request.Url.AbsolutePath] = null;

				// Order matters: the fill methods read the table that Init_ResultView puts in
				// Session, and ChangeLanguage counts its rows for the header, so it runs after the
				// fill.
				Init_ResultView();
                // If nothing was selected the table stays empty, and the header then reports 0
                // recipients.
                await MakeRecipientList();
                await LoadSMSTemplates();

                UpdateDatabind(); // Initial databind

				ChangeLanguage();
            }

            // Rebuilt on every request with translated alert text. For example, with MaxSMSLength
            // 160, text of 170 characters is cut to its first 160 characters and an alert naming
            // 160 is shown.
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

            // The key "ReturnSelectedValue" means the script block is added to the page only once
            // per request.
            ClientScript.RegisterStartupScript(GetType(), "ReturnSelectedValue", SMSTemplateTextMultilineStr);
        }

		/// <summary>
		/// Sets translated label texts; the SMS count and character labels use fixed wording per
		/// language, and any language not listed gets the English default.
		/// </summary>
		private void ChangeLanguage()
		{
			DataTable dt = (DataTable)Session["dt" + Context.Request.Url.AbsolutePath];
			UserVariables UserVariablesObject = (UserVariables) Session["UserVariables"];

			// The recipient count comes from the session table filled during this first load.
			SMSSendHeaderLbl.Text = Global_asax.GetTranslationText("you_have_selected") + " " + dt.Rows.Count.ToString() + " " + Global_asax.GetTranslationText("recipients");
			SMSTemplates.ToolTip = Global_asax.GetTranslationText("select_text_from_template_or_enter_custom_text").Replace("<br>", "\r\n");
			SendSMSButton.Text = Global_asax.GetTranslationText("send");

			SMSPopupHelpLbl.Text = Global_asax.GetTranslationText("enter_a_custom_textmessage_or_select_one_of_the_predefined_messages");
			SMSTemplateLbl.Text = Global_asax.GetTranslationText("select_message");
			SMSMessageLbl.Text = Global_asax.GetTranslationText("message");
			CloseButton.ToolTip = Global_asax.GetTranslationText("cancel_all_changes_and_close_window").Replace("<br>", "\r\n");
			WaitTextLbl.Text = Global_asax.GetTranslationText("please_wait");

			// LanguageID is mapped to a LanguageCodes value; Danish, German, Norwegian and Faroese
			// have their own text.
			switch (ELDANOR.Common.GlobalUMSVariables.Convert_LanguageTypes_To_LanguageCodes(UserVariablesObject.LanguageID))
			{
				case ELDANOR.Common.LanguageCodes.Danish :
					SMSAmount.Text = "Antal SMS'er:";
					SMSNumberOfCharsUsedLabel.Text = "Antal tegn tilbage:";
					break;

				case ELDANOR.Common.LanguageCodes.German :
					SMSAmount.Text = "Anzahl der SMS:";
					SMSNumberOfCharsUsedLabel.Text = "Zeichen:";
					break;

				case ELDANOR.Common.LanguageCodes.Norwegian :
					SMSAmount.Text = "Antall SMS;";
					SMSNumberOfCharsUsedLabel.Text = "Tegn brukt:";
					break;

				case ELDANOR.Common.LanguageCodes.Faroese :
					SMSAmount.Text = "Nummur á SMS:";
					SMSNumberOfCharsUsedLabel.Text = "Tal av stavum eftir:";
					break;

				default :
					SMSAmount.Text = "Numbers of SMS:";
					SMSNumberOfCharsUsedLabel.Text = "Characters used:";
					break;
			}
		}


		// Updating the selected variables

		public void UpdateDatabind()
		{
			// Binds whatever table is in Session; on the first load that is the filled recipient
			// table.
			ResultGridView.DataSource = Session["dt" + Context.Request.Url.AbsolutePath];
			ResultGridView.DataBind();
		}

        /// <summary>
        /// Turns the rows in Session["SelectedObjects"] into two OR filters: rows of Type "A" match
        /// the Aktivitet column, other non-empty types match StudieNr. Each filter runs as its own
        /// query, and both append to the same session table.
        /// </summary>
        private async System.Threading.Tasks.Task MakeRecipientList()
        {
            string userNamesStr = "", sqlGroupsStr = "";

            DataTable selectedUsers = (DataTable)Session["SelectedObjects"];
            // With no selection the method returns and the recipient table stays empty.
            if (selectedUsers == null || selectedUsers.Rows.Count == 0) return;

            foreach (DataRow dr in selectedUsers.Rows)
            {
                // Rows with an empty Type (DBNull also gives "") are skipped. For example, {Type
                // "S", UserName "1234"} adds "(StudieNr = '1234') Or \r\n" and {Type "A", UserName
                // "7b"} adds "(Aktivitet = '7b') Or \r\n"; single quotes are doubled.
                if (dr["Type"]?.ToString() != "")
                {
                    if (dr["Type"].ToString() != "A")
                    {
                        userNamesStr += $"(StudieNr = '{dr["UserName"]?.ToString()?.Replace("'", "''")}') Or \r\n";
                    }
                    else
                    {
                        sqlGroupsStr += "(Aktivitet = '" + dr["UserName"]?.ToString()?.Replace("'", "''") + "') Or \r\n";
                    }
                }
            }


            // Base query: distinct students with at least one non-empty guardian number, with NULL
            // numbers turned into ''.
            var sqlStr =
                "\n" +
                "Select Distinct FullName, StudieNr, 'S' As Type\n" +
                ", IsNull(Guardian1MobilePhoneNumber, '') As Guardian1MobilePhoneNumber\n" +
                ", IsNull(Guardian2MobilePhoneNumber, '') As Guardian2MobilePhoneNumber\n" +
                "From Students\n" +
                "Where\n" +
                "(IsNull(Guardian1MobilePhoneNumber, '') <> '' Or IsNull(Guardian2MobilePhoneNumber, '') <> '')\n";

            if (!string.IsNullOrWhiteSpace(userNamesStr))
            {
                // Removing the last 6 characters drops the trailing " Or \r\n"; for example
                // "(StudieNr = '1234') Or \r\n" becomes "(StudieNr = '1234')", giving "And
                // ((StudieNr = '1234'))" followed by Order By StudieNr.
                userNamesStr = "\n" + sqlStr + "\nAnd (" + userNamesStr.Substring(0, userNamesStr.Length - 6) +
                          ")\nOrder By StudieNr\n";
                await MakeRecipientListFillDataGrid(userNamesStr);
            }

            if (!string.IsNullOrWhiteSpace(sqlGroupsStr))
            {
                using (SqlConnection LocalSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
                {
                    // The group filter is trimmed the same way; since each fill call appends its
                    // own rows, a student matched by both filters gets two rows.
                    sqlGroupsStr = "\n" + sqlStr + "\nAnd (" + sqlGroupsStr.Substring(0, sqlGroupsStr.Length - 6) +
                            ")\nOrder By StudieNr\n";
                    await MakeRecipientListFillDataGrid(sqlGroupsStr);
                }
            }
        }

        /// <summary>
        /// Reads rows ordered by StudieNr and merges each run of equal StudieNr into one table row,
        /// keeping one number per guardian slot. It then builds an HTML summary, flags students
        /// with no usable number, and stores the table back in Session.
        /// </summary>
        private async System.Threading.Tasks.Task MakeRecipientListFillDataGrid(string sqlStr)
        {
            DataTable dt = (DataTable)Session["dt" + Context.Request.Url.AbsolutePath];

            DataRow dr = null;
            string oldUserName = "";


            using (SqlConnection LocalSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
            {
                SqlDataReader sqldr = await (new SqlCommand(sqlStr, LocalSQLDBConnection)).ExecuteReaderAsync();

                while (sqldr.Read())
                {
                    // A new StudieNr closes the row being built and starts another; this merging
                    // depends on the Order By StudieNr in the query.
                    if (oldUserName != Convert.ToString(sqldr["StudieNr"]))
                    {
                        if (dr != null)
                        {
                            dt.Rows.Add(dr);
                        }
                        dr = dt.NewRow();
                        // Quotes are doubled here as they are in the filter values.
                        dr["Name"] = sqldr["FullName"].ToString().Replace("'", "''");
                        dr["UserName"] = sqldr["StudieNr"].ToString().Replace("'", "''");
                        dr["Guardian1MobilePhoneNumber"] = "";
                        dr["Guardian2MobilePhoneNumber"] = "";
                    }

                    // The first value longer than 4 characters wins for each slot. For example,
                    // rows for 1234 with Guardian1 "12" and then "55512345": "12" is too short and
                    // skipped, "55512345" is kept, and later values are ignored.
                    if (dr["Guardian1MobilePhoneNumber"].ToString() == "" &&
                        sqldr["Guardian1MobilePhoneNumber"].ToString() != "" &&
                        sqldr["Guardian1MobilePhoneNumber"].ToString().Length > 4)
                    {
                        dr["Guardian1MobilePhoneNumber"] = sqldr["Guardian1MobilePhoneNumber"];
                    }
                    if (dr["Guardian2MobilePhoneNumber"].ToString() == "" &&
                        sqldr["Guardian2MobilePhoneNumber"].ToString() != "" &&
                        sqldr["Guardian2MobilePhoneNumber"].ToString().Length > 4)
                    {
                        dr["Guardian2MobilePhoneNumber"] = sqldr["Guardian2MobilePhoneNumber"];
                    }

                    oldUserName = Convert.ToString(sqldr["StudieNr"]);
                }

                // The loop adds a row only when StudieNr changes, so the last row built is added
                // here.
                if (dr != null)
                {
                    dt.Rows.Add(dr);
                }
                sqldr.Close();
            }
            // The summary covers every row now in the table, including rows added by an earlier
            // fill call, and each value is HTML-encoded.
            var infoStr = "<table style='border:1px;'><tr><th>Student info</th><th>Guardian1</th><th>Guardian2</th>";
            int notFoundMissingCounter = 0;

            foreach (DataRow dataRow in dt.Rows)
            {
                string name = $"{System.Web.HttpUtility.HtmlEncode(Convert.ToString(dataRow["Name"]))} ({System.Web.HttpUtility.HtmlEncode(Convert.ToString(dataRow["UserName"]))})";
                // A student whose numbers were all 4 characters or shorter ends up with two empty
                // slots, is shown in red, and is counted below.
                if (string.IsNullOrWhiteSpace(dataRow["Guardian1MobilePhoneNumber"].ToString()) && string.IsNullOrWhiteSpace(dataRow["Guardian2MobilePhoneNumber"].ToString()))
                {
                    name = $"<span style='color:red;'>{name}</span>";
                    infoStr += $"<tr><td>{name}</td><td></td><td></td></tr>";

                }
                else
                {
                    infoStr += $"<tr><td>{name}</td><td>{System.Web.HttpUtility.HtmlEncode(Convert.ToString(dataRow["Guardian1MobilePhoneNumber"]))}</td><td>{System.Web.HttpUtility.HtmlEncode(Convert.ToString(dataRow["Guardian2MobilePhoneNumber"]))}</td></tr>";
                }
                if (string.IsNullOrWhiteSpace(dataRow["Guardian1MobilePhoneNumber"].ToString()) && string.IsNullOrWhiteSpace(dataRow["Guardian2MobilePhoneNumber"].ToString()))
                {
                    notFoundMissingCounter++;
                }
            }
            infoStr += "</table>";

            // If any student lacks numbers, the warning row is shown with a fixed message.
            if (notFoundMissingCounter > 0)
            {
                MissingNumberRow.Visible = true;
                MissingNumbersLbl.Text = "Der er en eller flere værger, som vi ikke kunne finde telefonnumre på.";
            }

            // If every row lacks numbers, including the case of zero rows (0 == 0), a dialog is
            // shown and the method returns before the summary label is set and before the table is
            // stored in Session.
            if (dt.Rows.Count == notFoundMissingCounter)
            {
                ConfirmHeaderText.Text = "Ingen fundet!";
                ConfirmText.Text = "Der blev ikke fundet nogle værger informationer, prøv igen.";
                ChangeConfirmDialog.Show();
                return;
            }

            lblInformationAboutGuardians.Text = infoStr;
            // The sort applies to DefaultView, which is what a GridView bound to a DataTable
            // displays.
            dt.DefaultView.Sort = ("[UserName]");
            Session["dt" + Context.Request.Url.AbsolutePath] = dt; // store changes in datetable to session
        }


        /// <summary>
        /// Creates the four string columns that the fill method writes and the send code reads,
        /// then stores the table in Session. It sets the grid source without binding;
        /// UpdateDatabind binds later.
        /// </summary>
        public void Init_ResultView()
		{
			DataTable dt = new DataTable();
			DataColumn dtc = new DataColumn{ColumnName = "UserName", DataType = typeof(string)};
            dt.Columns.Add(dtc);


			dtc = new DataColumn{ColumnName = "Name", DataType = typeof(string)};
			dt.Columns.Add(dtc);

            dtc = new DataColumn { ColumnName = "Guardian1MobilePhoneNumber", DataType = typeof(string) };
            dt.Columns.Add(dtc);

            dtc = new DataColumn { ColumnName = "Guardian2MobilePhoneNumber", DataType = typeof(string) };
            dt.Columns.Add(dtc);


            Session["dt" + Context.Request.Url.AbsolutePath] = dt;

            ResultGridView.DataSource = dt;
        }

        /// <summary>
        /// Item 0 is the translated "custom text" entry. Templates with EntryType 0 are added in
        /// Description order, and a template that names an ADGroup is added only when the user's
        /// ADGroups contains that group in lower case. If the list already has items, only item 0
        /// is relabelled.
        /// </summary>
        public async System.Threading.Tasks.Task LoadSMSTemplates()
		{
			UserVariables UserVariablesObject = (UserVariables) Session["UserVariables"];

			if (SMSTemplates.Items.Count == 0) 
			{
				// Start the list with a custom text that can be edited !
				SMSTemplates.Items.Clear();
				SMSTemplates.Items.Add(Global_asax.GetTranslationText("custom_text"));
				SMSTemplates.SelectedIndex = 0;

				// The connection is closed in the finally block even when the query or the reads
				// throw.
				SqlConnection LocalSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web");

				try
				{
					string SQLStr = "Select * From SMSTemplates WHERE (EntryType = 0) Order By Description";
					using (SqlDataReader sqlDR = await (new SqlCommand(SQLStr, LocalSQLDBConnection)).ExecuteReaderAsync())
					{
						while (sqlDR.Read()) 
						{
							if (sqlDR["ADGroup"].ToString() != "") 
							{
	                            // The template's group name is lowercased before the lookup in the
	                            // user's ADGroups.
	                            if (UserVariablesObject.ADGroups.Contains(sqlDR["ADGroup"].ToString().ToLower()))
	                            {
	                                SMSTemplates.Items.Add(sqlDR["Description"].ToString());
	                            }
							} 
							else 
							{
								SMSTemplates.Items.Add(sqlDR["Description"].ToString());
							}
						}
					}
				}
				finally
				{
					LocalSQLDBConnection.Close();
				}
			} 
			else // Language was changed !!!
			{
				// The existing template items are kept and only the first entry's text is
				// translated again.
				SMSTemplates.Items[0].Text = Global_asax.GetTranslationText("custom_text");
            }
		}

        /// <summary>
        /// Loads the chosen template's text by its Description with a parameterized query, using
        /// the first matching row. Choosing the custom-text entry normally matches nothing, so the
        /// box is cleared. In both cases the box is left enabled.
        /// </summary>
        protected async void SMSTemplates_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            using (var localSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
            {
                var query = $"Select * From SMSTemplates Where (EntryType = 0) AND (Description = @Description)";
                using (var sqlCmd = new SqlCommand(query, localSQLDBConnection))
                {
                    sqlCmd.Parameters.AddWithValue("Description", SMSTemplates.SelectedValue);
                    using (SqlDataReader sqldr = await sqlCmd.ExecuteReaderAsync())
                    {
                        if (sqldr.HasRows)
                        {
                            sqldr.Read();
                            SMSText.Text = Convert.ToString(sqldr["TemplateText"]);

                            SMSText.Enabled = true;

                        }

                        if (!sqldr.HasRows)
                        {
                            SMSText.Text = "";

                            SMSText.Enabled = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Strips the password placeholder, rejects blank text, collects the user names from the
        /// session table, has GenerateSMS build the guardian messages, sends them through sendSMS
        /// and reports the result in a dialog.
        /// </summary>
        protected async void SendSMSButton_Click(object sender, EventArgs e)
		{
            long usersCount = 0;
			UserVariables UserVariablesObject = (UserVariables) Session["UserVariables"];

			// Every "<Current Password>" token is removed before the text is checked or sent.
			if (SMSText.Text.Contains("<Current Password>")) 
			{
				SMSText.Text = SMSText.Text.Replace("<Current Password>", "");
			}

            // Only an empty string counts as blank here; text of only spaces passes, though
            // sendSMS skips any message whose trimmed text is empty.
            if (string.IsNullOrEmpty(SMSText.Text))
            {
                SendSMSStatus.Text = Global_asax.GetTranslationText("nothing_sent_since_the_message_is_blank");
                ConfirmHeaderText.Text = Global_asax.GetTranslationText("change_your_current_password");
                WaitPopupDialog.Hide();
                ConfirmText.Text = SendSMSStatus.Text;
                ChangeConfirmDialog.Show();

                return;
            }

            DataTable dt = (DataTable)Session["dt" + Context.Request.Url.AbsolutePath];

            if (dt == null || dt.Rows.Count == 0)
            {
                WaitPopupDialog.Hide();
                return;
            }
            
            // The array has one slot more than the rows. With 3 rows its length is 4, indexes 0 to
            // 2 hold names and index 3 stays null when it is passed to GenerateSMS.
            string[] sendSMSUserNames = new string[dt.Rows.Count + 1];

            var allSMSMessage = new System.Collections.Generic.List<UserManagement.SMS>();

            foreach (DataRow dr in dt.Rows)
            {
                sendSMSUserNames[usersCount] = Convert.ToString(dr["UserName"]);
                usersCount++;
            }

            if (usersCount != 0 && sendSMSUserNames != null)
            {
                // SMS til brugere
                try
                {
                    // SendToGuardian and FutureUsers are set, and AddOnSQL is built from the
                    // user's variables.
                    var generateSMSOptions = new UserManagement.UserManagement.GenerateSMSOptions
                    {
                        FutureUsers = true,
                        SendToGuardian = true,
                        AddOnSQL = Global_asax.GenerateTemplateNumbersString(UserVariablesObject)
                    };

                    // Website variables in the text are replaced using the user's WebSiteID before
                    // the messages are generated.
                    allSMSMessage.AddRange(await Global_asax.userManagement.GenerateSMS(UserVariablesObject.UserName, Global_asax.SMSReplaceWebVariables(SMSText.Text, UserVariablesObject.WebSiteID), sendSMSUserNames, adGroupFilters: null, generateSMSOptions));
                }
                catch (Exception ex)
                {
                    // A failure is logged with the domain, user and exception, and the error
                    // dialog is shown. The list then stays empty, so the empty-list check below
                    // also logs a warning and returns.
                    Global_asax.objEventLog.WriteEntry("Error running GenerateSMS (SMS to Users): " + UserVariablesObject.Domain + " " + UserVariablesObject.UserName + "\r\n" + string.Join("\r\n", ex), EventLogEntryType.Error);
                    lblErrorHeader.Text = "Der er opstået en fejl";
                    lblErrorMessage.Text = "Kunne ikke sende sms til brugerne";
                    ErrorDialog.Show();
                }
            }

            // With no generated messages, a warning with the text is logged and no confirmation
            // dialog is shown.
            if (allSMSMessage.Count == 0)
            {
                Global_asax.objEventLog.WriteEntry("Invalid SMS sendlist - List is empty sent by: " + UserVariablesObject.Domain + " " + UserVariablesObject.UserName + "\r\n" + SMSText.Text, EventLogEntryType.Warning);
                WaitPopupDialog.Hide();
                return;
            }

            await sendSMS(allSMSMessage);

            WaitPopupDialog.Hide();


            // sendSMS sets SendSMSStatus only when it handled at least one message, so empty
            // status text leads to the "nothing has been sent" dialog.
            if (string.IsNullOrEmpty(SendSMSStatus.Text))
            {
                ConfirmHeaderText.Text = Global_asax.GetTranslationText("send_status");
                ConfirmText.Text = Global_asax.GetTranslationText("unable_to_find_neither_mobile_number_or_email_for_the_selected_users_nothing_has_been_sent");
                ChangeConfirmDialog.Show();
                SendSMSStatus.Visible = false;
            }
            else
            {
                ConfirmHeaderText.Text = Global_asax.GetTranslationText("send_status");
                ConfirmText.Text = SendSMSStatus.Text;
                ChangeConfirmDialog.Show();
            }
        }

        /// <summary>
        /// Walks the list from the end so that RemoveAt(i) does not shift entries still to be
        /// visited. It skips NeverReceiveSMS entries, repeated phone and message pairs, empty
        /// numbers and blank messages. Until the first send failure each message is sent and then
        /// logged; after it, the remaining messages are only logged with Error status. Handled
        /// entries are removed from the caller's list.
        /// </summary>
        public async System.Threading.Tasks.Task sendSMS(System.Collections.Generic.List<UserManagement.SMS> smsTo)
        {
            bool smsModemError = false;

            // Holds "phone\r\nmessage" keys of handled messages for the duplicate check; counter
            // never exceeds smsTo.Count, so the last slot stays null.
            var sendSMSArr = new string[smsTo.Count + 1];
            int counter = 0;
            bool confidential = false;

            UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];
            // Without a sender user name nothing is sent and no status is set.
            if (string.IsNullOrEmpty(UserVariablesObject.UserName))
                return;


            // For example, with [A, B, C] the order is C, B, A; removing C at index 2 leaves A and
            // B at 0 and 1.
            for (int i = smsTo.Count - 1; i >= 0; i--)
            {
                UserManagement.SMS userInfo = smsTo[i];

                if (!userInfo.NeverReceiveSMS)
                {

                    // If two entries carry the same number and message, only the one nearer the
                    // end of the list is sent; the other fails the Contains check and stays in the
                    // list.
                    if (!sendSMSArr.Contains(userInfo.PhoneNumber + "\r\n" + userInfo.Message) &&
                        !string.IsNullOrEmpty(userInfo.PhoneNumber) && !string.IsNullOrEmpty(userInfo.Message.Trim()))
                    {
                        // Write all info in log
                        SMS sms = new SMS
                        {
                            SendToPhone = userInfo.PhoneNumber,
                            Message = userInfo.Message,
                            ModemType = Global_asax.SMSSettings.ModemType,
                            SendToUserName = userInfo.Username,
                            SendToDomain = userInfo.Domain,
                            SendFromUserName = UserVariablesObject.UserName,
                            SendFromDomain = UserVariablesObject.Domain,
                            WhenSubmitted = DateTime.Now,
                            AllowAnswerBack = false,
                            Confidential = confidential,
                            EntryType = EntryTypes.EntryTypeSMS,
                            UMSWebGeneralSettings_ID = Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].UMSWebGeneralSettings_ID
                        };

                        // smsModemError is set by a send failure other than UMSException code 50.
                        if (smsModemError == false)
                        {
                            // First try to send SMS - if sent correctly write into log and delete from outbox !!!
                            try
                            {
                                // On success the returned ID, the Delete status and the send time
                                // are written to the log.
                                string smsId = await Global_asax.SMS.SendSMS2User(Global_asax.SMSSettings, sms);

                                sms.SMS_ID = smsId;
                                sms.Status = SMSStatus.SMSActionStatusDelete;
                                sms.WhenSent = DateTime.Now;

                                await Global_asax.SMS.WriteSMS2Log(Global_asax.SMSSettings, sms);
                            }
                            catch (ELDANOR.UMSException exc)
                            {
                                // UMSException code 50 is neither logged nor written to the SMS
                                // log, and it leaves smsModemError unchanged; the entry is still
                                // counted and removed below.
                                if ((int)exc.ExceptionCode != 50)
                                {
                                    // Ingen forbindelse til SMS module - skriv alle tilbage i Outbox
                                    Global_asax.objEventLog.WriteEntry("(" + Global_asax.userManagement.GetActualAsyncMethodName("sendSMS") + ") SendSMS2User Error  = " + exc.Message + "\r\nUserName = " +
                                        userInfo.Username + "\r\nDomain = " + userInfo.Domain + "\r\nPhonenumber = " + userInfo.PhoneNumber + "\r\nMessage = " + userInfo.Message, EventLogEntryType.Error);

                                    // Other UMSException codes get Failed status, while any other
                                    // exception (below) gets Error status; both stop send attempts
                                    // for the remaining messages.
                                    sms.Status = SMSStatus.SMSActionStatusFailed;
                                    await Global_asax.SMS.WriteSMS2Log(Global_asax.SMSSettings, sms);
                                    smsModemError = true;
                                }
                            }
                            catch (Exception exc)
                            {
                                // Ingen forbindelse til SMS module - skriv alle tilbage i Outbox
                                Global_asax.objEventLog.WriteEntry("(" + Global_asax.userManagement.GetActualAsyncMethodName("sendSMS") + ") SendSMS2User Error  = " + exc.Message + "\r\nUserName = " +
                                    userInfo.Username + "\r\nDomain = " + userInfo.Domain + "\r\nPhonenumber = " + userInfo.PhoneNumber + "\r\nMessage = " + userInfo.Message, EventLogEntryType.Error);

                                sms.Status = SMSStatus.SMSActionStatusError;
                                await Global_asax.SMS.WriteSMS2Log(Global_asax.SMSSettings, sms);
                                smsModemError = true;
                            }
                        }
                        else
                        {
                            // Once a modem error has occurred, later messages are written to the
                            // SMS log with Error status without any send attempt.
                            sms.Status = SMSStatus.SMSActionStatusError;
                            await Global_asax.SMS.WriteSMS2Log(Global_asax.SMSSettings, sms);
                            Global_asax.objEventLog.WriteEntry("(" + Global_asax.userManagement.GetActualAsyncMethodName("sendSMS") + ") WriteSMS2LogManual Modem error\r\nUserName = " + userInfo.Username +
                                "\r\nDomain = " + userInfo.Domain + "\r\nPhonenumber = " + userInfo.PhoneNumber + "\r\nMessage = " + userInfo.Message, EventLogEntryType.Error);

                        }

                        // The key and the counter are updated on success, on failure and in
                        // logging-only mode, so counter counts handled messages, not delivered
                        // ones.
                        sendSMSArr[counter] = userInfo.PhoneNumber + "\r\n" + userInfo.Message;
                        counter++;

                        // Only handled entries leave the caller's list; skipped entries remain in
                        // it.
                        smsTo.RemoveAt(i);
                    }
                }
                else
                {

                    // Users marked NeverReceiveSMS are logged as a warning; they are not counted
                    // and stay in the list.
                    Global_asax.objEventLog.WriteEntry("(" + Request.Url.AbsolutePath + ")(" + Global_asax.userManagement.GetActualAsyncMethodName("sendSMS") + ") Brugere vil ikke modtage SMS\r\nUserName = " + userInfo.Username +
                         "\r\nDomain = " + userInfo.Domain + "\r\nPhonenumber = " + userInfo.PhoneNumber + "\r\nMessage = " + userInfo.Message, EventLogEntryType.Warning);
                }
            }

            // With counter 0 the status text is left as it was.
            if (counter != 0) 
			{
				// Show info about queued SMS
				SendSMSStatus.Text = Global_asax.GetTranslationText("there_is") + " " + counter + " " + Global_asax.GetTranslationText("sms_messages_queued_check_the_log_for_status_");
			}
        }

        /// <summary>
        /// Static, so one value is shared by every instance of this page class in the application;
        /// Page_Load rebuilds it on each request just before registering it.
        /// </summary>
        private static string SMSTemplateTextMultilineStr = "";

    }
}
