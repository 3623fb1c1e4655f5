/*
 * Runs a popup page that resets passwords for users chosen elsewhere and handed over in the
 * session's "SelectedObjects" table. On the first request it checks the login and licences, builds
 * an empty result table for this page in the session, fills it from the Students database for the
 * chosen users and groups, binds it to ResultGridView and sets the dialog texts. The reset button
 * then marks which rows the signed-in user may reset. It resets each allowed row either through a
 * stored domain account or through a Graph client, and writes the new password or an error into
 * the row's Status. After a reset, the confirm dialog can send the new passwords by SMS, open a
 * print page or close the popup. The handlers that work on rows all read and write the same
 * session table, stored under "dt" plus the request path, so Init_ResultView must have created it
 * before they run.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlTypes;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using ELDANOR;
using ELDANOR.Common;
using ELDANOR.Common.SMS;
using ELDANOR.Common.SSO;
using System.Net.NetworkInformation;
using System.DirectoryServices;
using Utilities;
using Microsoft.Data.SqlClient;
using ELDANOR.Data.Models;

namespace FenvoRo
{
    public partial class changeOtherPassword : UMSPage
    {
        /// <summary>
        /// Passes true to the UMSPage base constructor and hooks Page_Load to Load, so the loading
        /// steps are attached on every request while their body only runs on the first,
        /// non-postback request.
        /// </summary>
        public changeOtherPassword() : base(true) 
        {
            Load += new EventHandler(Page_Load);
        }
        /// <summary>
        /// On the first request it sends users without session data to the login page, and stops
        /// when the site lacks the licence or the user has no groups to reset for. It then builds
        /// the page in a fixed order: Init_ResultView creates the table, MakeRecipientList fills
        /// it, UpdateDatabind binds it, and ChangeLanguage reads the bound grid's row count.
        /// Reordering these calls would leave the grid or the texts wrong. Postbacks do nothing
        /// here and rely on the session table and control state.
        /// </summary>
        protected async void Page_Load(object sender, System.EventArgs e)
        {
            // Allows the request up to 1200 seconds, since a reset loops over every selected user
            // with a directory or Graph call for each.
            Page.Server.ScriptTimeout = 1200;
            UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];

            if (!IsPostBack)
            {
                if (UserVariablesObject == null)
                {
                    // Stores the requested path in FromHTTP before the transfer; it is cleared
                    // again below once a user is present, and the return keeps the rest of the
                    // setup from running.
                    Session["FromHTTP"] = HttpContext.Current.Request.Url.AbsolutePath;
                    Server.Transfer("/Login/Default.aspx");
                    return;
                }
                else
                {
                    Session["FromHTTP"] = "";
                }
                // The site settings for the user's WebSiteID must have CSPLicense; otherwise error
                // 6 is put in the session and a script sends the top window to the error page.
                if (!Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].CSPLicense)
                {
                    Session["ErrorMessage"] = Global_asax.SetErrorMessage(6);
                    Response.Write("<script>top.location.replace('/ErrorMessage.aspx');</script>");
                    return;
                }

                // Stops with error 23 when the user has no CSP_Groups, or has neither
                // CSP_GroupsFor entries nor any CSP_GroupsForList templates, because those lists
                // feed the group check and the rights query used later by the reset.
                if (UserVariablesObject.CSP_Groups == null || UserVariablesObject.CSP_Groups.Count() == 0 ||
                    ((UserVariablesObject.CSP_GroupsFor == null || UserVariablesObject.CSP_GroupsFor.Count() == 0) &&
                    UserVariablesObject.CSP_GroupsForList.Count == 0))
                {
                    Session["ErrorMessage"] = Global_asax.SetErrorMessage(23);
                    Response.Write("<script>top.location.replace('/ErrorMessage.aspx');</script>");
                    return;
                }

                // Clears any table left from an earlier visit to this path before Init_ResultView
                // builds a fresh one.
                Session["dt" + HttpContext.Current.Request.Url.AbsolutePath] = null;
                Init_ResultView();
                await MakeRecipientList();
                UpdateDatabind();
                ChangeLanguage();
                // Runs last so that, for a disabled user, its texts replace the ones
                // ChangeLanguage has just set.
                if (Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].DisableEnableLicense)
                {
                    await CheckForDisabledUsers();
                }
            }
        }
        /// <summary>
        /// Scans the original selection in SelectedObjects, not the built result table, for the
        /// first row whose Disabled value converts to true. For that user it turns the header and
        /// help text into a disabled notice, with the reason taken from item 2 of
        /// GetDisabledReason. It renames the reset button to "ok" and checks DisabledUsers, which
        /// makes ChangeOtherPasswordButton_Click close the popup instead of resetting. Only the
        /// first disabled user is reported, and an empty or missing selection leaves the page
        /// unchanged.
        /// </summary>
        public async Task CheckForDisabledUsers()
        {
            DataTable dt = (DataTable)Session["SelectedObjects"];

            if (dt == null || dt.Rows.Count == 0)
            {
                return;
            }

            foreach (DataRow dr in dt.Rows)
            {
                string UserName = Convert.ToString(dr["UserName"]);

                if (Convert.ToBoolean(dr["Disabled"]))
                {
                    ChangeOtherPasswordHeaderLbl.Text = Global_asax.GetTranslationText("user_has_been_disabled");
                    // The user name and the reason are HTML-encoded because both are written as
                    // markup into the label text.
                    ChangeOtherPasswordHelpLbl.Text = "<p>" + HttpUtility.HtmlEncode(UserName) + Global_asax.GetTranslationText("has_been_disabled_therefore_you_cannot_reset_the_users_password") + "</p>" +
                                                        Global_asax.GetTranslationText("reason") + HttpUtility.HtmlEncode(Convert.ToString((await Global_asax.GetDisabledReason(UserName))[2]));
                    ChangeOtherPasswordButton.Text = Global_asax.GetTranslationText("ok");
                    DisabledUsers.Checked = true;
                    break;
                }
            }
        }


        /// <summary>
        /// Sets the dialog texts from the number of rows bound in ResultGridView, so it must run
        /// after UpdateDatabind. With no rows it shows an error popup and stops, and with more rows
        /// than a non-zero CSP_MaxUsers it shows a limit error and stops. Otherwise the header
        /// names the row count, or the single user's name, and the remaining labels, tooltips and
        /// the change-at-next-logon checkbox are set.
        /// </summary>
        public void ChangeLanguage()
        {
            EnterPassword.Visible = false;

            if (ResultGridView.Rows.Count == 0)
            {
                lblErrorHeadline.Text = Global_asax.GetTranslationText("error_during_reset_of_password");
                lblErrorText.Text = Global_asax.GetTranslationText("unable_to_find_group_with_privileges_to_reset_password");
                ShowError.Show();
                return;
            }
            UserVariables Uservariabler = (UserVariables)Session["UserVariables"];
            // A CSP_MaxUsers of 0 means no limit; with a limit of 5, six bound rows trip this
            // error and none of the later texts are set.
            if (Uservariabler.CSP_MaxUsers != 0 && ResultGridView.Rows.Count > Uservariabler.CSP_MaxUsers)
            {
                lblErrorHeadline.Text = "Du har ikke tilladelse til at ændre for så mange brugere på engang";
                lblErrorText.Text = "Maks antal = " + Uservariabler.CSP_MaxUsers.ToString();
                ShowError.Show();
                return;
            }

            if (ResultGridView.Rows.Count > 1)
            {
                ChangeOtherPasswordHeaderLbl.Text = Global_asax.GetTranslationText("you_have_selected") + " " + ResultGridView.Rows.Count.ToString() + " " + Global_asax.GetTranslationText("users");
                ChangeOtherPasswordHelpLbl.Text = Global_asax.GetTranslationText("the_selected_users_passwords_will_be_reset");
            }
            else if (ResultGridView.Rows.Count == 1)
            {
                String name;
                // With exactly one row, the name comes from the session table's first row rather
                // than from the grid cell.
                name = Convert.ToString(((DataTable)Session["dt" + HttpContext.Current.Request.Url.AbsolutePath]).Rows[0]["Name"]);

                // Names longer than 30 characters are cut to the length LowestLength gives for 27
                // and end in "..." so the header stays short.
                if (name.Length > 30)
                    name = name.Substring(0, Global_asax.userManagement.LowestLength(27, name)) + "...";

                ChangeOtherPasswordHeaderLbl.Text = Global_asax.GetTranslationText("you_have_selected") + " " + HttpUtility.HtmlEncode(name);
                ChangeOtherPasswordHelpLbl.Text = Global_asax.GetTranslationText("the_selected_users_password_will_be_reset");
            }

            // The translation contains <br> tags, which become line breaks here because a tooltip
            // shows plain text.
            CloseButton.ToolTip = Global_asax.GetTranslationText("cancel_all_changes_and_close_window").Replace("<br>", "\r\n");
            ChangeOtherPasswordButton.Text = Global_asax.GetTranslationText("reset");

            ShowChangePasswordAtNextLogon.Text = Global_asax.GetTranslationText("password_change_at_next_login");
            // The checkbox is hidden unless the user may choose it. The force setting below wins
            // over this and shows it again, checked and locked, so every reset then passes true
            // for change at next logon.
            if (!Uservariabler.CSP_ShowChangePasswordAtNextLogon)
            {
                ShowChangePasswword.Visible = false;
            }

            if (Uservariabler.CSP_ForceChangePasswordAtNextLogon)
            {
                ShowChangePasswword.Visible = true;
                ShowChangePasswordAtNextLogon.Checked = true;
                ShowChangePasswordAtNextLogon.Enabled = false;
            }
            ChangeConfirm_SendSMS.ToolTip = Global_asax.GetTranslationText("send_new_passwords_by_sms");
            WaitTextLbl.Text = Global_asax.GetTranslationText("please_wait");
        }

        /// <summary>
        /// Binds the grid to the session table for this path. It is called after the table is
        /// filled and again after a reset, so the Status column shows each outcome.
        /// </summary>
        public void UpdateDatabind()
        {
            ResultGridView.DataSource = Session["dt" + HttpContext.Current.Request.Url.AbsolutePath];
            ResultGridView.DataBind();
        }
        /// <summary>
        /// Creates the empty result table with every column the later steps write, and stores it in
        /// the session under "dt" plus the request path so each page path keeps its own table.
        /// Allowed and FoundByTemplate start null and are only set by ResetPassword4User for rows
        /// the rights query returns. Status and Password are filled per row during the reset.
        /// </summary>
        public void Init_ResultView()
        {
            DataTable dt = new DataTable();
            List<DataColumn> KeyColumns = new List<DataColumn>();

            DataColumn kolonne = new DataColumn { ColumnName = "Domain", DataType = typeof(String) };
            dt.Columns.Add(kolonne);
            kolonne = new DataColumn { ColumnName = "Disabled", DataType = typeof(String) };
            dt.Columns.Add(kolonne);
            kolonne = new DataColumn { ColumnName = "UserName", DataType = typeof(String) };
            dt.Columns.Add(kolonne);
            KeyColumns.Add(kolonne);
            kolonne = new DataColumn { ColumnName = "Name", DataType = typeof(String) };
            dt.Columns.Add(kolonne);
            kolonne = new DataColumn { ColumnName = "Status", DataType = typeof(String) };
            dt.Columns.Add(kolonne);
            kolonne = new DataColumn { ColumnName = "Password", DataType = typeof(String) };
            dt.Columns.Add(kolonne);
            kolonne = new DataColumn { ColumnName = "Allowed", DataType = typeof(bool) };
            dt.Columns.Add(kolonne);
            kolonne = new DataColumn { ColumnName = "FoundByTemplate", DataType = typeof(bool) };
            dt.Columns.Add(kolonne);
            kolonne = new DataColumn { ColumnName = "UserTypes_ID", DataType = typeof(int) };
            dt.Columns.Add(kolonne);

            // UserName is the only key column. This lets Rows.Find look rows up by user name and
            // makes adding a second row with the same name throw, which is why
            // MakeRecipientListFillDataGrid checks before adding.
            dt.PrimaryKey = KeyColumns.ToArray();

            Session["dt" + HttpContext.Current.Request.Url.AbsolutePath] = dt;
            ResultGridView.DataSource = dt;
        }

        #region Private funktioner
        /// <summary>
        /// Turns the selection rows into two OR lists. Rows whose Type is "A" are matched against
        /// Students.Aktivitet, every other non-blank Type is matched against StudieNr, and blank
        /// Types are skipped. Each non-empty list becomes a query, narrowed by the user's
        /// CSP_GroupsForSQLStr, whose results are appended to the result table. The group query
        /// joins on TemplateNumber instead of PrimaryTemplateNumber and adds UsersOnActivityStr.
        /// Along the way it loads ResetPasswordForGroups, which the reset later uses to check group
        /// membership.
        /// </summary>
        private async Task MakeRecipientList()
        {
            DataTable dt = (DataTable)Session["SelectedObjects"];

            if (dt == null || dt.Rows.Count == 0)
            {
                return;
            }

            String SQLUsersStr = "";
            String SQLGroupsStr = "";

            UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];


            // Each CSP_GroupsFor entry is split on '|' and only the part before the first bar is
            // added; an entry "staff|x" adds "staff".
            if (UserVariablesObject.CSP_GroupsFor != null)
            {
                foreach (var Template in UserVariablesObject.CSP_GroupsFor)
                {
                    string tmpStr = Template.Split('|')[0];
                    ResetPasswordForGroups.Items.Add(tmpStr);
                }
            }

            foreach (DataRow Datarw in dt.Rows)
            {
                if (Datarw["Type"].ToString() != "")
                {
                    if (Datarw["Type"].ToString() != "A")
                    {
                        // Single quotes in the name are doubled so the value stays inside its SQL
                        // literal; O'Hara becomes 'O''Hara'.
                        SQLUsersStr += String.Format(" (StudieNr = '{0}') Or \r\n", Datarw["UserName"].ToString().Replace("'", "''"));
                    }
                    else
                    {
                        SQLGroupsStr += String.Format(" (Students.Aktivitet = '{0}') Or \r\n", Datarw["UserName"].ToString().Replace("'", "''"));
                    }
                }
            }

            if (!String.IsNullOrWhiteSpace(SQLUsersStr))
            {
                // Substring drops the last six characters, the trailing " Or \r\n" of the final
                // term. Two users therefore give " (StudieNr = 'a') Or \r\n (StudieNr = 'b')"
                // inside the parentheses.
                string SQLStr = @"
Select Distinct FullName, StudieNr, FQDNAddUser As Domain
From Students
Join ConfigurationTable On (Students.PrimaryTemplateNumber = ConfigurationTable.Number) 
Where
(" + SQLUsersStr.Substring(0, SQLUsersStr.Length - 6) + @")
" + UserVariablesObject.CSP_GroupsForSQLStr + @"
Order By StudieNr
";
                await MakeRecipientListFillDataGrid(SQLStr);
            }

            if (!String.IsNullOrWhiteSpace(SQLGroupsStr))
            {
                // Uses the same trimming as above; this query matches groups, joins on
                // Students.TemplateNumber and appends UsersOnActivityStr after the site filter.
                string SQLStr = @"
Select Distinct FullName, StudieNr, FQDNAddUser As Domain
FROM Students
Join ConfigurationTable On (Students.TemplateNumber = ConfigurationTable.Number)
WHERE
(" + SQLGroupsStr.Substring(0, SQLGroupsStr.Length - 6) + @")
" + UserVariablesObject.CSP_GroupsForSQLStr + @"
" + FenvoRo.Global_asax.userManagement.UsersOnActivityStr + @"
Order By StudieNr
";
                await MakeRecipientListFillDataGrid(SQLStr);
            }

            // This is only reached when the selection had rows but none with a non-blank Type; the
            // popup then shows an error.
            if (String.IsNullOrWhiteSpace(SQLUsersStr) && String.IsNullOrWhiteSpace(SQLGroupsStr))
            {
                lblErrorHeadline.Text = "Der er ikke nogen brugere";
                lblErrorText.Text = "Der er ikke nogen brugere";
                ShowError.Show();
                return;
            }
        }

        /// <summary>
        /// Runs the given query and appends one row per new StudieNr with its domain and full name,
        /// leaving Status, Password and the rights columns empty. A reader row is skipped when it
        /// repeats the previous row's StudieNr or when that key is already in the table. This
        /// covers duplicates within one query and across the user and group queries. The table is
        /// written back to the session afterwards.
        /// </summary>
        private async Task MakeRecipientListFillDataGrid(string SQLStr)
        {
            DataTable dt = (DataTable)Session["dt" + HttpContext.Current.Request.Url.AbsolutePath];
            string oldUsername = "";
            using (SqlConnection LocalSQLDBConnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
            {
                SqlCommand SQLCmd = new SqlCommand(SQLStr, LocalSQLDBConnection);
                using (SqlDataReader reader = await SQLCmd.ExecuteReaderAsync())
                {
                    while (reader.Read())
                    {

                        if (oldUsername != reader["StudieNr"].ToString() && dt.Rows.Find(reader["StudieNr"]) == null)
                        {
                            DataRow dr = dt.NewRow();

                            dr["Domain"] = reader["Domain"];
                            dr["Name"] = reader["FullName"];
                            dr["UserName"] = reader["StudieNr"];
                            dt.Rows.Add(dr);

                            oldUsername = reader["StudieNr"].ToString();
                        }
                    }
                }
            }
            // Sorts the default view by user name; the order of the table's Rows collection itself
            // stays the order in which rows were added.
            dt.DefaultView.Sort = "[UserName]";
            Session["dt" + HttpContext.Current.Request.Url.AbsolutePath] = dt;

        }
        #endregion
        #region Close button
        /// <summary>
        /// Writes a script that loads FunctionPages.js with the version number in its query string
        /// and calls CloseIframePopup for the popup that hosts this page. It then asks ASP.NET to
        /// skip the remaining pipeline events.
        /// </summary>
        private void CloseThisWindow()
        {
            Response.Write("<script src='../include/FunctionPages.js?version=" + Global_asax.UMSVersionNumber + "' type='text/javascript'></script>");
            Response.Write("<script>CloseIframePopup('DisplayResult_SearchResultCtl_COPPopupDialog');</script>");

            Context.ApplicationInstance.CompleteRequest();
        }
        /// <summary>
        /// Closes only after CloseConfirm has been checked, which ResetPassword4User does once the
        /// confirm dialog appears; before that, a close click leaves the page as it is.
        /// </summary>
        protected void CloseWindow_Click(object sender, EventArgs e)
        {
            if (CloseConfirm.Checked == true)
                CloseThisWindow();
        }
        #endregion

        #region Change password icon
        /// <summary>
        /// When CheckForDisabledUsers has checked DisabledUsers, the button only hides the wait
        /// popup and closes. Otherwise it runs the reset and then hides the wait popup.
        /// </summary>
        protected async void ChangeOtherPasswordButton_Click(object sender, EventArgs e)
        {
            if (DisabledUsers.Checked == false)
            {
                await ResetPassword4User();
                WaitPopupDialog.Hide();
            }
            else
            {
                WaitPopupDialog.Hide();
                CloseThisWindow();
            }
        }

        /// <summary>
        /// Works in three stages over the session table. First, a query marks as Allowed the
        /// selected users whose template is in CSP_GroupsForList and sets FoundByTemplate and
        /// UserTypes_ID; every other row gets a not-allowed status. Next, allowed rows are reset,
        /// through a domain account when the site logs in locally or always resets in AD, or
        /// through Graph when it logs in through Office365; each row gets the new password or an
        /// error in Status. Finally, the grid is rebound and the confirm dialog shows either the
        /// collected ErrorMessage lines or the result, chosen by ErrorCount.
        /// </summary>
        public async Task ResetPassword4User()
        {
            DataTable dt = (DataTable)Session["dt" + HttpContext.Current.Request.Url.AbsolutePath];

            if (dt == null)
            {
                return;
            }

            string Password = "";
            DirectoryEntry Entry = null;
            AD AD_WEB = new AD();

            int ErrorCount = 0;
            string ErrorMessage = "";

            string OldDomain = "";
            bool DomainFound = false;

            UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];

            // An empty table counts as an error, but the method goes on, so the confirm dialog
            // still appears with this message.
            if (dt.Rows.Count == 0)
            {
                ErrorMessage = Global_asax.GetTranslationText("you_do_not_have_access_to_reset_password_for_one_or_more_of_the_selected_users");
                ErrorCount++;
            }

            using (SqlConnection LocalSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
            {
                List<Template> PrimaryTemlateList = UserVariablesObject.CSP_GroupsForList.FindAll(x => x.PrimaryTemplate == true);
                // FoundByTemplate is 1 when the user's TemplateNumber is one of the primary
                // templates in CSP_GroupsForList, and 0 otherwise; without primary templates it is
                // 0 for every row. Template numbers are joined into IN lists, and user names are
                // quoted with doubled single quotes, e.g. 'a', 'O''Hara'.
                SqlCommand SQLCmd = new SqlCommand(@"
Select Distinct StudieNr As UserName, UserTypes_ID
" + (UserVariablesObject.CSP_GroupsForList.Count > 0 && PrimaryTemlateList.Count > 0 ? @", IsNull((Select Top 1 1 From ConfigurationTable Where (Number In (" + String.Join(", ", PrimaryTemlateList.Select(x => x.TemplateNumber)) + @") And ConfigurationTable.Number = Students.TemplateNumber)), 0) As FoundByTemplate"
: @", 0 As FoundByTemplate") + @"
From Students
Join ConfigurationTable on ConfigurationTable.Number = Students.PrimaryTemplateNumber
Where
(TemplateNumber In (" + String.Join(", ", UserVariablesObject.CSP_GroupsForList.Select(x => x.TemplateNumber)) + @"))
And (StudieNr In (" + String.Join(", ", dt.AsEnumerable().Select(x => "'" + x["UserName"].ToString().Replace("'", "''") + "'").ToList()) + @"))
", LocalSQLDBConnection);

                // The query only runs when there are both templates and rows, since an empty IN
                // list is not valid SQL; otherwise every row stays not allowed.
                if (UserVariablesObject.CSP_GroupsForList.Count > 0 && dt.Rows.Count > 0)
                using (SqlDataReader reader = await SQLCmd.ExecuteReaderAsync())
                {
                    while (reader.Read())
                    {


                        // Looks up the row by its UserName key and marks it; rows the query did
                        // not return keep Allowed null.
                        DataRow dr = dt.Rows.Find(reader["UserName"]);
                        dr["Allowed"] = true;
                        dr["FoundByTemplate"] = reader["FoundByTemplate"];
                        dr["UserTypes_ID"] = reader["UserTypes_ID"];
                    }

                    reader.Close();
                }
            }

            // Rows never returned by the query still hold null in Allowed, so both null and false
            // count as not allowed, and each such row adds one error.
            foreach (DataRow Datarw in dt.Select("Allowed = 'False' Or Allowed Is Null"))
            {
                Datarw["Status"] = "You are not allowed to reset this users password";
                ErrorCount++;
            }

            // Sites with any other login source skip both branches, so allowed rows keep an empty
            // Status and no password is set.
            if (Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].UseLoginFrom == LoginFrom.Local ||
                Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].AlwaysResetPasswordInAD)
            {
                foreach (DataRow Datarw in dt.Select("Allowed = 'True'"))
                {
                    // Connects only when the domain differs from the previous row's, so
                    // consecutive rows in one domain reuse Entry. A failed connect is logged once,
                    // and every following row of that domain is marked below until the domain
                    // changes.
                    if (Datarw["Domain"].ToString() != OldDomain)
                    {
                        try
                        {
                            Entry = Global_asax.Connect2Domain(Convert.ToString(Datarw["Domain"]));
                            DomainFound = true;
                        }
                        catch (Exception ex)
                        {
                            DomainFound = false;
                            Global_asax.objEventLog.WriteEntry("Could not connect to domain - " + Datarw["Domain"].ToString() + "\r\n" + ex.Message, EventLogEntryType.Error);
                        }
                        OldDomain = Convert.ToString(Datarw["Domain"]);
                    }

                    if (!DomainFound)
                    {
                        Datarw["Status"] = Datarw["UserName"].ToString() + " - Could not find domain user to use for reset. Domain = " + Datarw["Domain"].ToString();
                        ErrorMessage = Global_asax.GetTranslationText("unable_to_find_domain_user_to_use_for_reset");
                        ErrorCount++;
                        continue;
                    }

                    try
                    {
                        bool HasRights = false;
                        // Users found through a primary template have the right at once; the rest
                        // need membership of a group listed in ResetPasswordForGroups.
                        if ((bool)Datarw["FoundByTemplate"])
                        {
                            HasRights = true;
                        }
                        else
                        {
                            List<String> Groups = Global_asax.AD_WEB.GetMemberOfGroups(Convert.ToString(Datarw["UserName"]), Entry);
                            foreach (string GroupList in Groups)
                            {
                                // Only the first line of each membership entry, lower-cased, is
                                // compared with the list items that MakeRecipientList added.
                                string[] Groups2 = GroupList.Split(new string[] { "\r\n" }, StringSplitOptions.None);

                                ListItem GroupItem = new ListItem()
                                {
                                    Text = Groups2[0].ToLower(),
                                };

                                if (ResetPasswordForGroups.Items.IndexOf(GroupItem) != -1)
                                {
                                    HasRights = true;
                                    break;
                                }
                            }
                        }

                        // A missing right adds the shared no-access message once, writes an event
                        // log entry naming both users and skips the reset for this row.
                        if (!HasRights)
                        {
                            Datarw["Status"] = String.Format("{0} was not a member of a group that gives the rights to reset password for {1}", UserVariablesObject.UserName, Datarw["UserName"]);
                            if (!ErrorMessage.Contains(Global_asax.GetTranslationText("you_do_not_have_access_to_reset_password_for_one_or_more_of_the_selected_users")))
                                ErrorMessage = ErrorMessage + "<br>" + Global_asax.GetTranslationText("you_do_not_have_access_to_reset_password_for_one_or_more_of_the_selected_users");
                            ErrorCount++;
                            Global_asax.objEventLog.WriteEntry(String.Format("{0} tried to reset password for {1}\r\n{2}\r\n", UserVariablesObject.UserName, Datarw["UserName"], Datarw["Status"]), EventLogEntryType.Error);
                            continue;
                        }

                        // Looks up the stored account whose Domain equals the row's domain in
                        // lower case; when none is found, the throw lands in the general catch
                        // below as this row's error.
                        DomainAccount _da = Global_asax.domainAccounts.FirstOrDefault(x => x.Domain == Datarw["Domain"].ToString().ToLower()) ?? throw new Exception("No domain account found for domain: " + Datarw["Domain"].ToString());

                        // A password is generated for this one user, and the first pair's value is
                        // used. When several rows are reset, NewPassword and Password end up
                        // holding the last generated password.
                        List<KeyValuePair<string, string>> PasswordList = await Global_asax.userManagement.GeneratePassword(new List<String> { Datarw["UserName"].ToString() }, generateOnLocalServer: true, LocalSQLDBConnection: null);
                        KeyValuePair<string, string> First = PasswordList.First();
                        Password = First.Value;
                        NewPassword.Text = Password;
                        // The reset runs before the password is stored and the success entries are
                        // logged, so a reset that throws leaves no stored password and no success
                        // log for that row.
                        AD_WEB.ResetPassword4User(Convert.ToString(Datarw["UserName"]), Password, ShowChangePasswordAtNextLogon.Checked, _da.Domain, _da.Username, _da.Password);
                        await Global_asax.InsertPasswordIntoDB(Convert.ToString(Datarw["UserName"]), Password, "UMS Web");
                        Datarw["Status"] = Password;
                        Datarw["Password"] = Password;
                        Global_asax.objEventLog.WriteEntry(UserVariablesObject.UserName + " reset password for " + Datarw["UserName"].ToString(), EventLogEntryType.Information);
                        await Global_asax.Write2ResetPasswordLog(UserVariablesObject.UserName, Convert.ToString(Datarw["UserName"]));
                    }
                    catch (UMSException UMSEx)
                    {
                        // User-not-found and weak-password errors add their translated message
                        // only once, however many rows fail that way; other codes add the
                        // HTML-encoded exception text for each row.
                        Datarw["Status"] = UMSEx.Message;
                        switch (UMSEx.ExceptionCode)
                        {
                            case UMSExceptionCode.UserNotFound:
                                if (!ErrorMessage.Contains(Global_asax.GetTranslationText("user_not_found_in_ad")))
                                    ErrorMessage = ErrorMessage + "<br>" + Global_asax.GetTranslationText("user_not_found_in_ad");
                                break;
                            case UMSExceptionCode.NewPasswordNotStrongEnough:
                                if (!ErrorMessage.Contains(Global_asax.GetTranslationText("error__password_not_strong_enough")))
                                    ErrorMessage = ErrorMessage + "<br>" + Global_asax.GetTranslationText("error__password_not_strong_enough");
                                break;
                            default:
                                ErrorMessage = ErrorMessage + "<br>" + HttpUtility.HtmlEncode(UMSEx.Message);
                                break;
                        }
                        Global_asax.objEventLog.WriteEntry(Datarw["UserName"].ToString() + "\r\n" + String.Join("\r\n", UMSEx), EventLogEntryType.Error);
                        ErrorCount++;
                    }
                    catch (Exception ex)
                    {
                        Datarw["Status"] = ex.Message;
                        if (ErrorMessage.Contains(Global_asax.GetTranslationText("user_not_found_in_ad")))
                            ErrorMessage = ErrorMessage + "<br>" + Global_asax.GetTranslationText("user_not_found_in_ad");
                        Global_asax.objEventLog.WriteEntry(Datarw["UserName"].ToString() + "\r\n" + String.Join("\r\n", ex), EventLogEntryType.Error);
                        ErrorCount++;
                    }
                }
            }
            else if (Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].UseLoginFrom == LoginFrom.Office365)
            {

                // Graph clients and object IDs are fetched once, before the loop, for all distinct
                // allowed user names.
                List<Global_asax.Office365UserInfo> Users = await Global_asax.GetGraphClientsForUsers(dt.Select("Allowed = 'True'").Select(x => x["UserName"].ToString()).Distinct().ToList());

                // PermissionsOK turns false at the first Insufficient privileges reply. From then
                // on no further password is generated or set, and each remaining row is logged,
                // counted as an error and given the privileges status.
                bool PermissionsOK = true;
                using (SqlConnection LocalSQLDBConnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
                {
                    foreach (DataRow Datarw in dt.Select("Allowed = 'True'"))
                    {
                        try
                        {
                            if (PermissionsOK)
                            {
                                List<KeyValuePair<string, string>> PasswordList = await Global_asax.userManagement.GeneratePassword(new List<String> { Datarw["UserName"].ToString() }, generateOnLocalServer: true, LocalSQLDBConnection: LocalSQLDBConnection);
                                KeyValuePair<string, string> First = PasswordList.First();
                                Password = First.Value;

                                // Matches Graph users by user name, ignoring case. A user can
                                // match several entries, and each one gets the same password; no
                                // match throws ObjectIDMissing into the UMSException catch.
                                var UsersTmp = Users.Where(x => x.UserName.ToLower() == Datarw["UserName"].ToString().ToLower());
                                if (UsersTmp.Count() > 0)
                                {
                                    foreach (var User in UsersTmp)
                                    {
                                        try
                                        {
                                            await new Graph.API.Users(User.GraphClient.graphClient).SetPasswordAsync(User.ObjectID, Password, ShowChangePasswordAtNextLogon.Checked);
                                            await Global_asax.InsertPasswordIntoDB(Convert.ToString(Datarw["UserName"]), Password, "UMS Web");
                                            Global_asax.objEventLog.WriteEntry(UserVariablesObject.UserName + " reset password for " + Datarw["UserName"].ToString(), EventLogEntryType.Information);
                                            await Global_asax.Write2ResetPasswordLog(UserVariablesObject.UserName, Convert.ToString(Datarw["UserName"]));
                                        }
                                        catch (Exception ex)
                                        {
                                            // The Graph error is read from the inner exception.
                                            // Insufficient privileges stops all further resets and
                                            // leaves this user loop; any other inner error is
                                            // rethrown so the row's catch records it, and an error
                                            // without an inner exception is rethrown as is.
                                            if (ex.InnerException != null)
                                            {
                                                if (ex.InnerException.Message.IndexOf("Insufficient privileges", StringComparison.OrdinalIgnoreCase) != -1)
                                                {
                                                    PermissionsOK = false;
                                                    Global_asax.objEventLog.WriteEntry(UserVariablesObject.UserName + " Tried to reset password for " + Datarw["UserName"].ToString() + "\r\nInsufficient privileges on graph client\r\n" + String.Join("\r\n", ex), EventLogEntryType.Error);
                                                    ErrorCount++;
                                                    break;
                                                }
                                                else
                                                {
                                                    throw ex.InnerException;
                                                }
                                            }
                                            else
                                            {
                                                throw;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    throw new UMSException("Does not have an object ID in UMS database", UMSExceptionCode.ObjectIDMissing);
                                }
                            }
                            else
                            {
                                Global_asax.objEventLog.WriteEntry(Datarw["UserName"].ToString() + " - \r\nInsufficient privileges on graph client", EventLogEntryType.Error);
                                ErrorCount++;
                            }

                            // The row shows the password only while permissions still hold. If
                            // they failed during this row, it shows the privileges message
                            // instead, even when an earlier matching entry for the same user was
                            // already set.
                            if (PermissionsOK)
                            {
                                NewPassword.Text = Password;
                                Datarw["Status"] = Password;
                                Datarw["Password"] = Password;
                            }
                            else
                            {
                                Datarw["Status"] = "Insufficient privileges on graph client";
                            }

                        }
                        catch (UMSException UMSEx)
                        {
                            Datarw["Status"] = UMSEx.Message;
                            switch (UMSEx.ExceptionCode)
                            {
                                case UMSExceptionCode.UserNotFound:
                                    if (!ErrorMessage.Contains(Global_asax.GetTranslationText("user_not_found_in_ad")))
                                        ErrorMessage = ErrorMessage + "<br>" + Global_asax.GetTranslationText("user_not_found_in_ad");
                                    break;
                                case UMSExceptionCode.NewPasswordNotStrongEnough:
                                    if (!ErrorMessage.Contains(Global_asax.GetTranslationText("error__password_not_strong_enough")))
                                        ErrorMessage = ErrorMessage + "<br>" + Global_asax.GetTranslationText("error__password_not_strong_enough");
                                    break;
                                default:
                                    ErrorMessage = ErrorMessage + "<br>" + HttpUtility.HtmlEncode(UMSEx.Message);
                                    break;
                            }
                            Global_asax.objEventLog.WriteEntry(Datarw["UserName"].ToString() + "\r\n" + String.Join("\r\n", UMSEx), EventLogEntryType.Error);
                            ErrorCount++;
                        }
                        catch (Exception ex)
                        {
                            Datarw["Status"] = ex.Message;
                            if (ErrorMessage.Contains(Global_asax.GetTranslationText("user_not_found_in_ad")))
                                ErrorMessage = ErrorMessage + "<br>" + Global_asax.GetTranslationText("user_not_found_in_ad");
                            Global_asax.objEventLog.WriteEntry(Datarw["UserName"].ToString() + "\r\n" + String.Join("\r\n", ex), EventLogEntryType.Error);
                            ErrorCount++;
                        }
                    }
                }
            }

            // The updated table is written back and rebound so the grid shows each row's Status.
            Session["dt" + HttpContext.Current.Request.Url.AbsolutePath] = dt;
            UpdateDatabind();

            // Any error hides the SMS and print buttons and lists the collected messages under the
            // general error text.
            if (ErrorCount > 0)
            {
                ConfirmHeaderText.Text = Global_asax.GetTranslationText("error");
                ChangeConfirm_SendSMS.Visible = false;
                ChangeConfirm_Print.Visible = false;
                ConfirmText.Text = Global_asax.GetTranslationText("error_during_reset_of_password");
                ConfirmText.Text = ConfirmText.Text + "<br>" + ErrorMessage;
            }
            else
            {
                // With the SMS licence the SMS button is shown. For a single bound row it is
                // hidden again when that user has no phone number; both branches break, so only
                // the first row is checked.
                if (Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].SMSLicense)
                {
                    ChangeConfirm_SendSMS.Visible = true;
                    if (ResultGridView.Rows.Count == 1)
                    {
                        foreach (DataRow Datarw in dt.Rows)
                        {
                            if (String.IsNullOrEmpty(await Global_asax.userManagement.GetPhoneNumber(Convert.ToString(Datarw["UserName"]))))
                            {
                                ChangeConfirm_SendSMS.Visible = false;
                                break;
                            }
                            else
                            {
                                break;
                            }
                        }
                    }
                    
                }
                // A single row shows the generated password in the dialog, HTML-encoded; several
                // rows only report that the passwords were reset.
                if (ResultGridView.Rows.Count == 1)
                {
                    ConfirmHeaderText.Text = Global_asax.GetTranslationText("users_password_has_been_changed");
                    if (!String.IsNullOrWhiteSpace(Password))
                    {
                        ConfirmText.Text = Global_asax.GetTranslationText("the_users_password_is_now") + " <span class='select-text'><b>" + HttpUtility.HtmlEncode(Password) + "</b></span>";
                    }
                    else
                    {
                        ConfirmText.Text = Global_asax.GetTranslationText("the_users_password_is_now") + " <span class='select-text'><b>" + Password + "</b></span>";
                    }
                }
                else
                {
                    ConfirmHeaderText.Text =  Global_asax.GetTranslationText("the_users_passwords_has_been_reset");
                    ConfirmText.Text = Global_asax.GetTranslationText("the_users_passwords_has_been_reset");
                }
            }
            // Checking CloseConfirm lets the Close button close the popup from now on.
            CloseConfirm.Checked = true;
            ChangeConfirmDialog.Show();
        }

        #endregion

        #region Change confirm icon
        /// <summary>
        /// Sends each row's password by SMS to the user's phone number, using the NewPasswordOthers
        /// text for the signed-in user's language. Every attempt is written to the SMS log with its
        /// status, except SQL errors and users without a phone number, and only successful sends
        /// are counted. An error while building the message or reading the phone number leaves the
        /// loop through the outer catch, which only logs it. When some of several rows were not
        /// sent, the counts are added to the confirm text and the dialog stays open without the SMS
        /// button; otherwise the popup closes.
        /// </summary>
        protected async void SendSMSButton_Action_Click(object sender, EventArgs e)
        {
            DataTable dt = (DataTable)Session["dt" + HttpContext.Current.Request.Url.AbsolutePath];
            if (dt == null || dt.Rows.Count == 0)
            {
                return;
            }

            UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];
            int TotalPasswordChanged = 0;
            int PasswordChangedSMS = 0;
            try
            {

                foreach (DataRow Datarw in dt.Rows)
                {
                    TotalPasswordChanged++;
                    string Message = (await Global_asax.GenerateGlobalSMS(Global_asax.SMSGlobalStrings.Find(x => x.LanguageID == UserVariablesObject.LanguageID).NewPasswordOthers, UserVariablesObject.WebSiteID, Convert.ToString(Datarw["UserName"]), Convert.ToString(Datarw["Password"])));

                    string Nummer = await Global_asax.userManagement.GetPhoneNumber(Convert.ToString(Datarw["UserName"]));

                    SMS sms = new SMS()
                    {
                        SendToPhone = Nummer,
                        Message = Message,
                        ModemType = Global_asax.SMSSettings.ModemType,
                        SendToUserName = Convert.ToString(Datarw["UserName"]),
                        SendToDomain = Convert.ToString(Datarw["Domain"]),
                        SendFromUserName = UserVariablesObject.UserName,
                        SendFromDomain = UserVariablesObject.Domain,
                        WhenSubmitted = DateTime.Now,
                        AllowAnswerBack = false,
                        Confidential = true,
                        EntryType = EntryTypes.Send2UserPrimaryPhone,
                        UMSWebGeneralSettings_ID = (int?)Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].UMSWebGeneralSettings_ID,
                    };

                    try
                    {
                        // The returned ID and the sent time are stored on the SMS before it is
                        // logged as sent, and only then is the send counted.
                        string SMSID = await Global_asax.SMS.SendSMS2User(Global_asax.SMSSettings, sms);
                        sms.SMS_ID = SMSID;
                        sms.Status = SMSStatus.SMSSent;
                        sms.WhenSent = DateTime.Now;
                        await Global_asax.SMS.WriteSMS2Log(Global_asax.SMSSettings, sms);
                        PasswordChangedSMS++;
                    }
                    catch (SqlException SQLEx)
                    {
                        Global_asax.objEventLog.WriteEntry("(" + HttpContext.Current.Request.Url.AbsolutePath + ")(" + Global_asax.userManagement.GetActualAsyncMethodName("SendSMSButton_Action_Click") + ") SQL error -\r\n" + SQLEx.Message, EventLogEntryType.Error);
                    }
                    catch (ELDANOR.UMSException UMSEx)
                    {
                        if (UMSEx.ExceptionCode == UMSExceptionCode.ModemPhoneBookFull)
                        {
                            sms.Status = SMSStatus.FailedModemFull;
                            await Global_asax.SMS.WriteSMS2Log(Global_asax.SMSSettings, sms);
                        }
                        else if (UMSEx.ExceptionCode == UMSExceptionCode.NoPhoneNumberForUser)
                        {
                            // No phone number for the user; nothing is logged
                        }
                        else
                        {
                            sms.Status = SMSStatus.FailedInternalError;
                            await Global_asax.SMS.WriteSMS2Log(Global_asax.SMSSettings, sms);
                        }
                    }
                    catch (Exception)
                    {
                        sms.Status = SMSStatus.FailedInternalError;
                        await Global_asax.SMS.WriteSMS2Log(Global_asax.SMSSettings, sms);
                    }
                }

                // With a single row, or when every send worked, the popup closes directly; 3 sent
                // out of 5 adds "3" and "2" with their translated texts.
                if (PasswordChangedSMS < TotalPasswordChanged && ResultGridView.Rows.Count > 1)
                {
                    ConfirmText.Text = ConfirmText.Text +
                                       "<br>" +
                                       PasswordChangedSMS.ToString() + Global_asax.GetTranslationText("sms_messages_sent") + "<br>" +
                                       (TotalPasswordChanged - PasswordChangedSMS).ToString() + Global_asax.GetTranslationText("emails_sent");
                    CloseConfirm.Checked = true;

                    ChangeConfirm_SendSMS.Visible = false;
                    ChangeConfirmDialog.Show();
                }
                else
                {
                    CloseConfirm.Checked = true;
                    CloseThisWindow();
                }
            }
            catch (SqlException SQLEx)
            {
                Global_asax.objEventLog.WriteEntry("(" + HttpContext.Current.Request.Url.AbsolutePath + ")(" + Global_asax.userManagement.GetActualAsyncMethodName("SendSMSButton_Action_Click") + ") SQL error -\r\n" + SQLEx.Message, EventLogEntryType.Error);
                return;
            }
            catch (Exception Ex)
            {
                Global_asax.objEventLog.WriteEntry("(" + HttpContext.Current.Request.Url.AbsolutePath + ")(" + Global_asax.userManagement.GetActualAsyncMethodName("SendSMSButton_Action_Click") + ") Error -\r\n" + Ex.Message, EventLogEntryType.Error);
            }
        }

        /// <summary>
        /// Builds the print page URL from the user name label and from the ConfigurationTable ID
        /// looked up by the template name label, both URL-encoded. It opens the URL in a new window
        /// by script, JavaScript-encoding it because it sits inside a quoted script string, and
        /// then closes the popup.
        /// </summary>
        protected async void PrintButton_Action_Click(object sender, EventArgs e)
        {
            string PrintUrl = "/GU/GUPrintPage.aspx?User=" + HttpUtility.UrlEncode(UserNameLabel.Text) + "&TemplateID=" +
                              HttpUtility.UrlEncode(Convert.ToString(await Global_asax.HentConfigurationTable_ID_Via_TemplateName(TemplateNameLabel.Text)));
            Response.Write("<script>window.open('" + HttpUtility.JavaScriptStringEncode(PrintUrl) + "','_blank');</script>");

            Context.ApplicationInstance.CompleteRequest();

            CloseConfirm.Checked = true;
            CloseThisWindow();
        }
        #endregion

        #region Error handling #
        /// <summary>
        /// The error popup's OK button marks the close as confirmed and closes the popup.
        /// </summary>
        protected void btnErrorOK_Click(object sender, EventArgs e)
        {
            CloseConfirm.Checked = true;
            CloseThisWindow();
        }
        #endregion
    }
}
