/*
 * The page lets a logged-in user create a batch of numbered accounts for a chosen template, or,
 * with ?action=edit, extend the end date of accounts picked elsewhere and optionally add more
 * users to their group. Page_Load checks login, group membership and website licenses, then fills
 * the template and group drop-downs, and in edit mode loads the selected rows from
 * Session["SelectedObjects"] into locked fields. CreateButton_Click and ModifyButton_Click parse
 * the dates, check them against the template's maximum days, insert rows through CreateUserInDB
 * and then start AddUser.exe through CreateUserInAd. CreateUserInDB takes each name from
 * GetUserName and logs each row through Write2MULog. Labels filled by UpdateTemplateInfo hold the
 * prefixes and maximum days as shared state, so each button handler calls it before reading them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.DirectoryServices;
using System.Linq;
using Microsoft.Data.SqlClient;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Web;
using System.Web.UI;
using ELDANOR.Common;
using ELDANOR.Data.Models;
using System.Web.UI.WebControls;
using System.Globalization;
using System.Web.UI.HtmlControls;

namespace FenvoRo
{
    public partial class MultipleUsers : UMSPage
    {
        /// <summary>
        /// Asks the base page to require authentication and wires Page_Load to the Load event.
        /// </summary>
        public MultipleUsers() : base(needsAuthentication: true) { Load += new EventHandler(Page_Load); }

        protected void Page_Load(object sender, EventArgs e)
        {
            // On postback the controls restore their state from view state, so setup runs only on
            // the first request; running it again would clear the drop-downs and reset the dates.
            if (IsPostBack) return;

            UserVariables userVariables = ((UserVariables)Session["UserVariables"]);

            #region licens
            // Without a user name in session, the current path is kept in FromHTTP so the login
            // page can return here, and the request is transferred to login.
            if (Session["UserName"] == null)
            {
                Session["FromHTTP"] = HttpContext.Current.Request.Url.AbsolutePath;
                Server.Transfer("/Login/Default.aspx");

                return;
            }

            Session["FromHTTP"] = "";
            // Clears the per-page cached table stored under "dt" plus this page's path.
            Session["dt" + HttpContext.Current.Request.Url.AbsolutePath] = null;

            // A user with no multiple-user groups has no template to pick, so the page shows error
            // message 23. CompleteRequest ends the pipeline without the thread abort that a plain
            // Redirect would raise.
            if (userVariables.MU_Groups.Count == 0)
            {
                Session["ErrorMessage"] = Global_asax.SetErrorMessage(23);
                Response.Redirect("/ErrorMessage.aspx", false);

                Context.ApplicationInstance.CompleteRequest();

                return;
            }

            // Both licenses for the session's website must be set; the non-short-circuit |
            // evaluates both lookups. The script replaces the top window, so the error page covers
            // the whole frameset and not just this frame.
            if (!Global_asax.WebSiteSettings[Convert.ToInt32(Session["WebSiteID"])].ActivityWebLicense | !Global_asax.WebSiteSettings[Convert.ToInt32(Session["WebSiteID"])].MULicense)
            {
                Session["ErrorMessage"] = Global_asax.SetErrorMessage(6);
                Response.Write("<script>top.location.replace('/ErrorMessage.aspx');</script>");

                return;
            }

            #endregion

            // Sets the create-mode texts; the edit branch below later overwrites the header, help
            // text and group name.
            ChangeLanguage();

            // The onblur script receives the placeholder text, so client code can compare against
            // it or restore it when the box is left.
            GroupNameTextBox.Attributes.Add("onblur", "NameExit(this, '" + Global_asax.GetTranslationText("enter_group_name") + "');");
            TemplatesDropDownList.Items.Clear();

            // Order matters: templates must be loaded first, because LoadExistingGroups and
            // UpdateTemplateInfo both query by TemplatesDropDownList.Text, which is then the first
            // template.
            LoadMemberOfMultipleUserGroups();
            LoadExistingGroups();

            UpdateTemplateInfo();

            this.TemplatesDropDownList.Focus();

            // Dates are written as dd-MM-yyyy, the day-first form the button handlers parse with
            // the da-DK culture.
            StartDate.Text = DateTime.Today.ToString("dd-MM-yyyy");
            EndDate.Text = DateTime.Today.ToString("dd-MM-yyyy");
            NumberOfUsers.Text = "1";

            // Edit mode is chosen by the action query value, compared without regard to case.
            if (!string.IsNullOrEmpty(Request.QueryString["action"]) && Request.QueryString["action"].ToLower() == "edit")
            {
                ExtraUsersRow.Visible = true;
                GroupNameTextBox.Enabled = false;

                DataSet ds = new DataSet();

                // Each row needs UserName and Type columns; rows of Type "A" are matched as group
                // names, all others as user names.
                DataTable SelectedObjects = (DataTable)Session["SelectedObjects"];

                // With GROUP BY, each group yields its earliest start, latest end and user count;
                // TOP 1 keeps one such row for the form.
                string SQLStr = @"
SELECT Top 1 Min(MultipleUsers.StartDato) As StartDato, Max(MultipleUsers.EndDato) As EndDato, MultipleUsers.GroupName, COUNT(MultipleUsers.UserName) As NumberOfUsers
, ConfigurationTable.Template 
FROM MultipleUsers
JOIN ConfigurationTable ON MultipleUsers.ConfigurationTable_ID = ConfigurationTable.Number 
WHERE
";

                List<SqlParameter> parameters = new List<SqlParameter>();
                int paramIndex = 0;

                // Each selected value gets its own numbered parameter, so names are never spliced
                // into the SQL text. For two user rows the clause becomes "UserName =
                // @SelectedName0 OR UserName = @SelectedName1 OR " before the trim below.
                foreach (DataRow dr in SelectedObjects.Rows)
                {
                    #region Sikre navne
                    string paramName = "@SelectedName" + paramIndex++;
                    parameters.Add(new SqlParameter(paramName, dr["UserName"].ToString()));
                    #endregion

                    if (dr["Type"].ToString() == "A")
                    {
                        SQLStr += "MultipleUsers.GroupName = " + paramName;
                    }
                    else
                    {
                        SQLStr += "MultipleUsers.UserName = " + paramName + " OR ";
                    }
                }

                // Removes the trailing " OR " (4 characters) left by the last user row.
                if (SQLStr.EndsWith(" OR "))
                {
                    SQLStr = SQLStr.Substring(0, (SQLStr.Length - 4));
                }

                SQLStr += @"
Group By MultipleUsers.GroupName, ConfigurationTable.Template 
";

                using (SqlConnection conn = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
                {
                    using (SqlCommand cmd = new SqlCommand(SQLStr, conn))
                    {
                        cmd.Parameters.AddRange(parameters.ToArray());

                        using (SqlDataAdapter adapter = new SqlDataAdapter(cmd))
                        {
                            adapter.Fill(ds);
                        }
                    }
                }

                // select first object
                TemplatesDropDownList.SelectedValue = Convert.ToString(ds.Tables[0].Rows[0]["Template"]);
                // The group name shown is the stored name, which already carries the template's
                // group prefix.
                GroupNameTextBox.Text = Convert.ToString(ds.Tables[0].Rows[0]["GroupName"]);
                // Resets the inline colour so the loaded name shows in the normal text colour.
                GroupNameTextBox.Style["color"] = "";
                DateTime StartDato = Convert.ToDateTime(ds.Tables[0].Rows[0]["StartDato"]);
                DateTime EndDato = Convert.ToDateTime(ds.Tables[0].Rows[0]["EndDato"]);
                StartDate.Text = StartDato.ToString("dd-MM-yyyy");
                EndDate.Text = EndDato.ToString("dd-MM-yyyy");
                NumberOfUsers.Text = Convert.ToString(ds.Tables[0].Rows[0]["NumberOfUsers"]);
                // In edit mode the template, group, start date and user count are locked; only the
                // end date and the extra-user count stay editable.
                TemplatesDropDownList.Enabled = false;
                GroupsDropDownList.Enabled = false;
                StartDate.Enabled = false;
                NumberOfUsers.Enabled = false;

                // Clearing the client handlers and tooltip stops the start-date picker as well,
                // since disabling the text box alone would leave it working.
                StartDateImageButton.Attributes["onclick"] = "";
                StartDateImageButton.Attributes["onmouseover"] = "";
                StartDateImageButton.ToolTip = "";

                newRow.Visible = false;
                grpNameheaderLblEdit.Visible = true;
                this.HeaderLbl.Text = Global_asax.GetTranslationText("edit_multiple_users");
                this.HelpLbl.Text = Global_asax.GetTranslationText("edit_selected_multiple_users");
                this.CreateButton.Visible = false;
                this.ModifyButton.Visible = true;
                this.ModifyButton.Text = Global_asax.GetTranslationText("edit");
            }

            TemplatesDropDownList.Focus();
        }

        /// <summary>
        /// Fills all labels, buttons and tooltips with translated text. GroupNameTextBox starts
        /// with the "enter_group_name" text, the same text the onblur script receives. The close
        /// tooltip turns &lt;br&gt; into CRLF because tooltips show plain text.
        /// </summary>
        public void ChangeLanguage()
        {
            this.HeaderLbl.Text = Global_asax.GetTranslationText("create_multiple_users");
            this.HelpLbl.Text = Global_asax.GetTranslationText("create_multiple_users");
            this.DateRange.Text = Global_asax.GetTranslationText("valid");
            this.CreateButton.Text = Global_asax.GetTranslationText("create");
            this.SelectTemplateLbl.Text = Global_asax.GetTranslationText("select_template");
            this.ExistingGroupsLabel.Text = Global_asax.GetTranslationText("select_group");
            this.grpNameheaderLbl.Text = Global_asax.GetTranslationText("group_name");
            this.grpNameheaderLblEdit.Text = Global_asax.GetTranslationText("group_name");
            this.GroupNameTextBox.Text = Global_asax.GetTranslationText("enter_group_name");
            this.NumberOfUsersLabel.Text = Global_asax.GetTranslationText("number_of_users");
            this.AddNumberOfUsers.Text = Global_asax.GetTranslationText("add_users");
            this.CloseButton.ToolTip = Global_asax.GetTranslationText("cancel_all_changes_and_close_window").Replace("<br>", "\r\n");
            this.StartDateImageButton.ToolTip = Global_asax.GetTranslationText("click_to_select_start_date");
            this.EndDateImageButton.ToolTip = Global_asax.GetTranslationText("click_to_select_end_date");
            this.TemplatesDropDownList.ToolTip = Global_asax.GetTranslationText("select_one_of_the_available_templates");
            this.GroupNameTextBox.ToolTip = Global_asax.GetTranslationText("enter_a_group_name_for_these_users");
            this.NumberOfUsers.ToolTip = Global_asax.GetTranslationText("enter_the_desired_number_of_users");
            this.WaitTextLbl.Text = Global_asax.GetTranslationText("please_wait");
        }

        /// <summary>
        /// Copies the selected template's user and group prefixes and maximum days into labels that
        /// later code reads: MaxDaysLabel for the duration check, the group prefix for stored group
        /// names. The prefixes are cleared first, so a template without a configuration row leaves
        /// them empty. MaxDaysLabel is not cleared and keeps its earlier value.
        /// </summary>
        public void UpdateTemplateInfo()
        {
            GroupNamePrefixSetLabel.Text = "";
            UserNamePrefixLabel.Text = "";

            // ExecuteReader is called without Open, so the helper must return an already open
            // connection.
            using (SqlConnection sqlConn = Global_asax.userManagement.Connect2SQLServerNoErrorHandling(""))
            {
                using (SqlCommand sqlCmd = new SqlCommand(@"
Select Distinct MUUsernamePrefix, MUGroupNamePrefix, MUMaxDays 
From ConfigurationTable 
Where 
(Template = @Template) 
", sqlConn))
                {
                    sqlCmd.Parameters.AddWithValue("Template", TemplatesDropDownList.Text);

                    using (SqlDataReader sqlReader = sqlCmd.ExecuteReader())
                    {
                        if (!sqlReader.HasRows) return;

                        // Only the first row is read, even if DISTINCT returns several.
                        sqlReader.Read();
                        GroupNamePrefixSetLabel.Text = Convert.ToString(sqlReader["MUGroupNamePrefix"]);
                        UserNamePrefixLabel.Text = Convert.ToString(sqlReader["MUUsernamePrefix"]);
                        MaxDaysLabel.Text = Convert.ToString(sqlReader["MUMaxDays"]);
                        // With MUMaxDays 30 the help reads the translated "maximum duration" text,
                        // then " 30 ", then the translated "days".
                        this.HelpLbl.Text = Global_asax.GetTranslationText("maximum_duration_for_multiple_users_is") + " " + MaxDaysLabel.Text + " " + Global_asax.GetTranslationText("days");
                    }
                }
            }
        }

        /// <summary>
        /// Templates come from the session's MU_Groups. Only the text is added, so value equals
        /// text, which is what the SQL queries filter on.
        /// </summary>
        public void LoadMemberOfMultipleUserGroups()
        {
            UserVariables userVariables = ((UserVariables)Session["UserVariables"]);

            if (userVariables.MU_Groups.Count == 0) return;

            foreach (LstItem item in userVariables.MU_Groups)
            {
                this.TemplatesDropDownList.Items.Add(item.Text);
            }
        }

        /// <summary>
        /// Lists the distinct, sorted group names already stored for the selected template. The
        /// list is cleared first, so switching templates never mixes groups.
        /// </summary>
        public void LoadExistingGroups()
        {
            using (SqlConnection sqlConn = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
            {
                GroupsDropDownList.Items.Clear();

                using (SqlCommand sqlCmd = new SqlCommand(@"
Select Distinct GroupName 
From MultipleUsers
Join ConfigurationTable On (MultipleUsers.ConfigurationTable_ID = ConfigurationTable.Number) 
Where 
(ConfigurationTable.Template = @Template) 
Order By GroupName
", sqlConn))
                {
                    sqlCmd.Parameters.AddWithValue("Template", TemplatesDropDownList.Text);

                    using (SqlDataReader sqlReader = sqlCmd.ExecuteReader())
                    {
                        if (!sqlReader.HasRows) return;

                        while (sqlReader.Read())
                        {
                            GroupsDropDownList.Items.Add(sqlReader["GroupName"].ToString());
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Reloads the top window at its own URL, which closes this frame's content and refreshes
        /// the parent view.
        /// </summary>
        protected void CloseThisWindow(object sender, EventArgs e)
        {
            Response.Write("<script>top.location.replace(top.location.href);</script>");
            Context.ApplicationInstance.CompleteRequest();
        }

        /// <summary>
        /// Extends the end date of the selected users, or of the whole group, and first adds
        /// NumberOfExtraUsers new users to the group when that count is above zero.
        /// </summary>
        protected async void ModifyButton_Click(object sender, EventArgs e)
        {
            ConfirmHeaderText.Text = Global_asax.GetTranslationText("status_for_change");
            // Reloads MaxDaysLabel and the prefix labels from the database before the checks below
            // read them.
            UpdateTemplateInfo();

            // The da-DK culture parses dates day-first, matching the dd-MM-yyyy text that
            // Page_Load writes.
            CultureInfo culture = new CultureInfo("da-DK");

            #region Datoer
            DateTime dStartDate;
            try
            {
                dStartDate = DateTime.Parse(StartDate.Text, culture);
            }
            catch (Exception)
            {
                ConfirmText.Text = Global_asax.GetTranslationText("start_date_is_invalid");
                ChangeConfirmDialog.Show();
                WaitPopupDialog.Hide();

                return;
            }

            DateTime dEndDate;
            try
            {
                dEndDate = DateTime.Parse(EndDate.Text, culture);
            }
            catch (Exception)
            {
                ConfirmText.Text = Global_asax.GetTranslationText("end_date_is_invalid");
                ChangeConfirmDialog.Show();
                WaitPopupDialog.Hide();

                return;
            }

            // The duration is the difference in whole dates, so a same-day range is 0. With a
            // maximum of 14, an end date 14 days after the start passes and 15 days fails.
            if ((dEndDate.Date - dStartDate.Date).TotalDays > Convert.ToInt32(MaxDaysLabel.Text))
            {
                ConfirmText.Text = Global_asax.GetTranslationText("duration_exceeded_max_allowed_number_of_days_are") + " " + MaxDaysLabel.Text;
                ChangeConfirmDialog.Show();
                WaitPopupDialog.Hide();

                return;
            }
            // A negative difference means the end date lies before the start date.
            if ((dEndDate.Date - dStartDate.Date).TotalDays < 0)
            {
                ConfirmText.Text = Global_asax.GetTranslationText("start_date_is_after_end_date");
                ChangeConfirmDialog.Show();
                WaitPopupDialog.Hide();

                return;
            }
            #endregion

            // The extra-user count must be numeric; zero means only the end date changes.
            if (!Global_asax.userManagement.IsNumeric(NumberOfExtraUsers.Text))
            {
                ConfirmText.Text = Global_asax.GetTranslationText("invalid_number_of_users");
                ChangeConfirmDialog.Show();
                WaitPopupDialog.Hide();

                return;
            }

            // The template name is mapped to its configuration id; 0 means not found, and the
            // handler then returns without a message.
            int ConfigurationTable_ID = await Global_asax.HentConfigurationTable_ID_Via_TemplateName(TemplatesDropDownList.Text);
            if (ConfigurationTable_ID == 0) return;

            string AddOnSQLStr = "";
            List<SqlParameter> AddOnParameters = new List<SqlParameter>();

            #region Generer streng med brugere, der skal redigeres
            // Only user rows (Type not "A") narrow the update. If only group rows were selected,
            // AddOnSQLStr stays empty and the whole group is updated. Parameters are numbered from
            // the list count: @SelectedUser0, @SelectedUser1 and so on.
            if (!string.IsNullOrEmpty(Request.QueryString["action"]) && Request.QueryString["action"].ToLower() == "edit")
            {
                DataTable SelectedObjects = (DataTable)Session["SelectedObjects"];

                foreach (DataRow dr in SelectedObjects.Rows)
                {
                    if (dr["Type"].ToString() != "A")
                    {
                        string paramName = "@SelectedUser" + AddOnParameters.Count;
                        AddOnParameters.Add(new SqlParameter(paramName, dr["UserName"].ToString()));
                        AddOnSQLStr += "MultipleUsers.UserName = " + paramName + " OR ";
                    }
                }

                if (AddOnSQLStr.Length > 0 && AddOnSQLStr.EndsWith(" OR "))
                {
                    AddOnSQLStr = AddOnSQLStr.Substring(0, (AddOnSQLStr.Length - 4));
                }
            }
            #endregion

            // The extra users reuse the create path. NumberOfUsers is overwritten because
            // CreateUserInDB loops up to it, and Edit=true stores the text box name without adding
            // the prefix again.
            if (Convert.ToInt32(NumberOfExtraUsers.Text) > 0)
            {
                NumberOfUsers.Text = NumberOfExtraUsers.Text;

                await CreateUserInDB(true, ConfigurationTable_ID, dStartDate, dEndDate);

                // CreateUserInAd throws, rather than returning false, when the template has no
                // matching domain account row.
                if (!CreateUserInAd(TemplatesDropDownList.Text))
                {
                    ConfirmText.Text = Global_asax.GetTranslationText("error_during_creation");
                    ChangeConfirmDialog.Show();
                    WaitPopupDialog.Hide();
                    return;
                }

                CreatedUsersInDB.Items.Clear();
                // ListItem equality compares text and value. A new item's value defaults to its
                // text, so Contains finds an existing entry with the same name.
                ListItem MakeAllStudentItem1 = new ListItem() { Text = GroupNamePrefixSetLabel.Text + GroupNameTextBox.Text };

                if (!GroupsDropDownList.Items.Contains(MakeAllStudentItem1))
                {
                    GroupsDropDownList.Items.Add(MakeAllStudentItem1.Text);
                }
                GroupsDropDownList.Text = MakeAllStudentItem1.Text;
            }

            // Sets the new end date on every row of the group, or only on the selected users when
            // AddOnSQLStr is not empty. Users just added already carry that end date.
            using (SqlConnection Conn = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
            {
                SqlCommand cmd = new SqlCommand(@"
Update MultipleUsers SET EndDato = @EndDate Where (GroupName = @GroupName)
" + (AddOnSQLStr.Length > 0 ? "And (" + AddOnSQLStr + ")" : "") + @"
", Conn);

                cmd.Parameters.AddWithValue("EndDate", dEndDate);
                cmd.Parameters.AddWithValue("GroupName", GroupNameTextBox.Text);
                cmd.Parameters.AddRange(AddOnParameters.ToArray());
                cmd.ExecuteNonQuery();
            }
            ConfirmText.Text = Global_asax.GetTranslationText("the_users_has_been_edited");
            ChangeConfirmDialog.Show();

            // The reload script is written after the dialog is shown, so the top window refreshes
            // and shows the new end dates.
            CloseThisWindow(sender, e);
        }

        /// <summary>
        /// Validates the input, inserts NumberOfUsers rows, runs AddUser.exe, selects the new group
        /// in the drop-down and reports the result.
        /// </summary>
        protected async void CreateButton_Click(object sender, EventArgs e)
        {
            UpdateTemplateInfo();
            ConfirmHeaderText.Text = Global_asax.GetTranslationText("creation_status");

            CultureInfo culture = new CultureInfo("da-DK");

            #region Datoer
            DateTime startDate;
            try
            {
                startDate = DateTime.Parse(StartDate.Text, culture);
            }
            catch (Exception)
            {
                ConfirmText.Text = Global_asax.GetTranslationText("start_date_is_invalid");
                ChangeConfirmDialog.Show();
                WaitPopupDialog.Hide();

                return;
            }

            DateTime endDate;
            try
            {
                endDate = DateTime.Parse(EndDate.Text, culture);
            }
            catch (Exception)
            {
                ConfirmText.Text = Global_asax.GetTranslationText("end_date_is_invalid");
                ChangeConfirmDialog.Show();
                WaitPopupDialog.Hide();

                return;
            }

            if ((endDate.Date - startDate.Date).TotalDays > Convert.ToInt32(MaxDaysLabel.Text))
            {
                ConfirmText.Text = Global_asax.GetTranslationText("duration_exceeded_max_allowed_number_of_days_are") + " " + MaxDaysLabel.Text;
                ChangeConfirmDialog.Show();
                WaitPopupDialog.Hide();

                return;
            }
            if ((endDate.Date - startDate.Date).TotalDays < 0)
            {
                ConfirmText.Text = Global_asax.GetTranslationText("start_date_is_after_end_date");
                ChangeConfirmDialog.Show();
                WaitPopupDialog.Hide();

                return;
            }
            #endregion

            if (!Global_asax.userManagement.IsNumeric(NumberOfUsers.Text))
            {
                ConfirmText.Text = Global_asax.GetTranslationText("invalid_number_of_users");
                ChangeConfirmDialog.Show();
                WaitPopupDialog.Hide();

                return;
            }

            // CreateUserInDB also returns silently on an empty name; this check shows the user a
            // message instead.
            if (string.IsNullOrEmpty(GroupNameTextBox.Text))
            {
                ConfirmText.Text = Global_asax.GetTranslationText("group_name_is_required");
                ChangeConfirmDialog.Show();
                WaitPopupDialog.Hide();

                return;
            }

            int ConfigurationTable_ID = await Global_asax.HentConfigurationTable_ID_Via_TemplateName(TemplatesDropDownList.Text);
            if (ConfigurationTable_ID == 0) return;

            // Edit=false makes CreateUserInDB store the group name as the template's group prefix
            // plus the entered text.
            await CreateUserInDB(false, ConfigurationTable_ID, startDate, endDate);

            if (!CreateUserInAd(TemplatesDropDownList.Text))
            {
                // AD failures are also written to the Windows event log.
                Global_asax.objEventLog.WriteEntry("AD error. Could not add multiple users to AD.", EventLogEntryType.Error);
                ConfirmText.Text = Global_asax.GetTranslationText("error_during_creation");
                WaitPopupDialog.Hide();
                ChangeConfirmDialog.Show();

                return;
            }

            CreatedUsersInDB.Items.Clear();
            ListItem MakeAllStudentItem = new ListItem() { Text = GroupNamePrefixSetLabel.Text + GroupNameTextBox.Text };
            if (!GroupsDropDownList.Items.Contains(MakeAllStudentItem))
            {
                GroupsDropDownList.Items.Add(MakeAllStudentItem.Text);
            }
            GroupsDropDownList.Text = MakeAllStudentItem.Text;

            Session["SearchObject"] = "";

            // Compares whole dates with today. A start 3 days ahead gives 3 > 1, so the message
            // names the day before the start. A start tomorrow gives 1, so the plain "created"
            // message appears. Convert.ToString of the DateTime uses the current culture and
            // includes the time part.
            if ((startDate.Date - DateTime.Today).TotalDays > 1)
            {
                ConfirmText.Text = Global_asax.GetTranslationText("the_users_are_ready_and_they_can_log_in") + Convert.ToString(startDate.AddDays(-1));
            }
            else
            {
                ConfirmText.Text = Global_asax.GetTranslationText("the_users_have_now_been_created");
            }

            WaitPopupDialog.Hide();
            ChangeConfirmDialog.Show();
        }

        /// <summary>
        /// Inserts NumberOfUsers rows over one shared connection. Each row gets the next
        /// counter-based name, a generated password and a log entry. Then the rows are copied to
        /// the other tables once, and the search caches are reloaded.
        /// </summary>
        public async System.Threading.Tasks.Task CreateUserInDB(bool Edit, int ConfigurationTable_ID, DateTime StartDate, DateTime EndDate)
        {
            #region Sikkerhed for indtastet gruppenavn
            if (string.IsNullOrEmpty(GroupNameTextBox.Text))
            {
                return;
            }
            #endregion

            using (SqlConnection localSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
            {
                CreatedUsersInDB.Items.Clear();

                int Count = 1;

                // The cleaned name is written back to the text box, so the log rows and the group
                // drop-down entry later see the same value as the inserted rows.
                GroupNameTextBox.Text = Global_asax.RemoveStringAndTrim(GroupNameTextBox.Text, ".");

                // NumberOfUsers is parsed on each pass; "3" runs Count through 1, 2 and 3,
                // inserting three users.
                while (Count <= Convert.ToInt32(NumberOfUsers.Text))
                {
                    string UserName = this.GetUserName();
                    // The password generator gets the already open shared connection along with
                    // the new name and template.
                    string Password = await Global_asax.userManagement.GeneratePassword(UserName, null, TemplatesDropDownList.Text, false, localSQLDBConnection);

                    #region Gem i UMS-databasen
                    SqlCommand cmd = new SqlCommand(@"
Insert Into MultipleUsers (UserName, StartDato, EndDato, GroupName, InitialPassword, ConfigurationTable_ID)
Values (@Username, @StartDate, @EndDate, @GroupName, @Password, @ConfigID)
", localSQLDBConnection);

                    cmd.Parameters.AddWithValue("Username", UserName);
                    cmd.Parameters.AddWithValue("StartDate", StartDate);
                    cmd.Parameters.AddWithValue("EndDate", EndDate);
                    cmd.Parameters.AddWithValue("GroupName", (Edit ? "" : GroupNamePrefixSetLabel.Text) + GroupNameTextBox.Text);
                    cmd.Parameters.AddWithValue("Password", Password);
                    cmd.Parameters.AddWithValue("ConfigID", ConfigurationTable_ID);

                    await cmd.ExecuteNonQueryAsync();

                    // Write2MULog opens its own connection for each user logged.
                    Write2MULog(Edit, "Create", UserName, StartDate, EndDate);
                    #endregion

                    CreatedUsersInDB.Items.Add(UserName);
                    Count++;
                }

                // Runs once after all inserts, on the same connection.
                await Global_asax.userManagement.CopyMultipleUsersToTables(false, localSQLDBConnection);
            }

            // The search caches are reloaded after the connection is disposed, so they include the
            // new users and group.
            await Global_asax.Search.LoadMultipleUsers(true);
            await Global_asax.Search.LoadMultipleUsersGroups(true);
        }

        public string GetUserName()
        {
            string UserNameCounter = "", UserNamePrefix = "";

            using (SqlConnection sqlConn = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
            {
                using (SqlCommand sqlCmd = new SqlCommand(@"
Select Distinct MUStartingNumber, MUUsernamePrefix
From ConfigurationTable
Where
(TypeOfStudent = 'Multiple Users')
And (Template = @Template)

If @@ROWCOUNT > 0
    Update ConfigurationTable Set MUStartingNumber = MUStartingNumber + 1 Where (Template = @Template)
", sqlConn))
                {
                    sqlCmd.Parameters.AddWithValue("Template", TemplatesDropDownList.Text);

                    using (SqlDataReader sqlReader = sqlCmd.ExecuteReader())
                    {
                        if (!sqlReader.HasRows) return "";

                        sqlReader.Read();
                        UserNameCounter = Convert.ToString(sqlReader["MUStartingNumber"]);
                        UserNamePrefix = Convert.ToString(sqlReader["MUUsernamePrefix"]);
                    }
                }
            }

            return UserNamePrefix + UserNameCounter;
        }

        /// <summary>
        /// Disables the button on the server and sets its onclick to the postback script reference
        /// for that same button.
        /// </summary>
        private void PreventMultipleClicks(Button button)
        {
            button.Enabled = false;
            button.Attributes.Add("onclick", button.Page.ClientScript.GetPostBackEventReference(button, String.Empty).ToString());
        }

        /// <summary>
        /// Adds one audit row per user: who acted (the session user name), the action, the server
        /// time via GetDate(), the date range, the group and the template. The group name follows
        /// the same prefix rule as the insert, so log and data agree.
        /// </summary>
        public void Write2MULog(bool Edit, string Action, string UserName, DateTime Startdato, DateTime SlutDato)
        {
            using (SqlConnection sqlConn = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
            {
                SqlCommand cmd = new SqlCommand(@"
Insert Into MultipleUsersLog (PerformedBy, Action, WhenPerformed, UserName, StartDato, EndDato, GroupName, Template) Values
(@MyUsername, @Action, GetDate(), @OtherUsername, @StartDate, @SlutDato, @GroupName, @Template)
", sqlConn);

                cmd.Parameters.AddWithValue("MyUsername", Session["UserName"]);
                cmd.Parameters.AddWithValue("Action", Action);
                cmd.Parameters.AddWithValue("OtherUsername", UserName);
                cmd.Parameters.AddWithValue("StartDate", Startdato);
                cmd.Parameters.AddWithValue("SlutDato", SlutDato);
                cmd.Parameters.AddWithValue("GroupName", (Edit ? "" : GroupNamePrefixSetLabel.Text) + GroupNameTextBox.Text);
                cmd.Parameters.AddWithValue("Template", TemplatesDropDownList.Text);

                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Requires an install location and a domain account row joined to the template's
        /// FQDNAddUser. It then runs AddUser.exe twice: first "massadd" for the template, waiting
        /// for it to finish, then "groups" with the group name, which is started without waiting.
        /// It returns true once both runs are started.
        /// </summary>
        public bool CreateUserInAd(string Template)
        {
            // Without an install location, error message 24 is shown in the top window and false
            // is returned.
            if (string.IsNullOrEmpty(Global_asax.UMSInstallLocation))
            {
                Session["ErrorMessage"] = Global_asax.SetErrorMessage(24);
                Response.Write("<script>top.location.replace('/ErrorMessage.aspx');</script>");

                return false;
            }

            using (var conn = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
            {
                using (var cmd = new SqlCommand(@"
Select ConfigurationTable.FQDNAddUser
From DomainAccounts
Join ConfigurationTable On (DomainAccounts.Domain = ConfigurationTable.FQDNAddUser)
Where
(Template = @Template)
", conn))
                {
                    cmd.Parameters.AddWithValue("Template", Template);

                    using (SqlDataReader r = cmd.ExecuteReader())
                    {
                        if (!r.HasRows)
                        {
                            throw new Exception("No service account for the users domain");
                        }
                    }
                }
            }


            #region AD
            // Double quotes are escaped with a backslash so each value stays one quoted
            // command-line argument; a group name with a quoted word becomes the same name with \"
            // around that word.
            string SafeTemplate = (Template ?? "").Replace("\"", "\\\"");
            string SafeGroupName = (GroupNamePrefixSetLabel.Text + GroupNameTextBox.Text).Replace("\"", "\\\"");

            try
            {
                // The path is built with quotes and then stripped of them by Trim, so FileName is
                // the install path plus AddUser.exe; the install path must end with a separator.
                // When an ini file is set, its name is passed with the IniFileParameterName
                // switch. WaitForExit makes the mass add finish before the group step starts.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(("\"" + Global_asax.UMSInstallLocation + "AddUser.exe\"").Trim('"'))
                {
                    Arguments = " \"" + SafeTemplate + "\" massadd " + (Global_asax.inifile != null ? "/" + UserManagement.UserManagement.IniFileParameterName + ":" + Global_asax.inifile.Name : ""),
                    WorkingDirectory = Global_asax.UMSInstallLocation,
                    UseShellExecute = false,
                    RedirectStandardInput = true,
                    RedirectStandardError = true,
                    RedirectStandardOutput = true
                }).WaitForExit();

                // The group step is started and not awaited, and neither run's exit code is
                // checked.
                System.Diagnostics.ProcessStartInfo StartInfo = new System.Diagnostics.ProcessStartInfo(("\"" + Global_asax.UMSInstallLocation + "AddUser.exe\"").Trim('"'));

                StartInfo.Arguments = " \"" + SafeTemplate + "\" groups \"" + SafeGroupName + "\" " + (Global_asax.inifile != null ? "/" + UserManagement.UserManagement.IniFileParameterName + ":" + Global_asax.inifile.Name : "");
                StartInfo.WorkingDirectory = Global_asax.UMSInstallLocation;
                StartInfo.UseShellExecute = false;
                StartInfo.RedirectStandardInput = true;
                StartInfo.RedirectStandardError = true;
                StartInfo.RedirectStandardOutput = true;

                System.Diagnostics.Process.Start(StartInfo);
            }
            catch (Exception exp)
            {
                // An error starting either run is written to the event log, error message 7 is
                // shown in the top window, and false is returned.
                Global_asax.objEventLog.WriteEntry("(GuestUser) (" + Global_asax.userManagement.GetActualAsyncMethodName() + ") AddUser execution error - \r\n" + exp.Message, EventLogEntryType.Error);
                Session["ErrorMessage"] = Global_asax.SetErrorMessage(7);
                Response.Write("<script>top.location.replace('/ErrorMessage.aspx');</script>");

                return false;
            }
            #endregion

            return true;
        }

        /// <summary>
        /// A template change reloads that template's existing groups and refreshes the prefix and
        /// maximum-days labels.
        /// </summary>
        protected void TemplatesDropDownList_SelectedIndexChanged(object sender, EventArgs e)
        {
            LoadExistingGroups();

            UpdateTemplateInfo();
        }
    }
}
