/*
 * Lets a signed-in user disable or enable one or more selected accounts in the directory and
 * records each change. On first load the page checks login, licence and permission settings,
 * builds an empty table with Init_ResultView, and fills it with MakeRecipientList from the rows in
 * Session["SelectedObjects"]. It then shows the selection and earlier disable reasons. The Enable
 * and Disable buttons call DisableEnabledUser, which checks each row's rights, changes the
 * account, logs it and sets a Status per row. The click handlers then close the popup or list the
 * failures. All of these methods share the table stored in the session under "dt" plus the request
 * path, so Init_ResultView must run before anything reads it.
 */
using Microsoft.Data.SqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Web.UI.WebControls;
using Template = ELDANOR.Data.Models.Template;

namespace FenvoRo
{
    public class ActivateDeactivate : UMSPage
    {
        protected Telerik.Web.UI.RadCodeBlock rcbCssHandler;
        protected System.Web.UI.HtmlControls.HtmlGenericControl MainContent;
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected System.Web.UI.ScriptManager ToolkitScriptManager1;
        protected System.Web.UI.HtmlControls.HtmlGenericControl popupMainContent;
        protected System.Web.UI.WebControls.ImageButton CloseButton;
        protected System.Web.UI.WebControls.Label HeaderLbl;
        protected System.Web.UI.WebControls.Label HelpLbl;
        protected System.Web.UI.HtmlControls.HtmlTableRow historyPanel;
        protected System.Web.UI.WebControls.Label DeactivateHistoryLbl;
        protected System.Web.UI.WebControls.TextBox ReasonHistory;
        protected System.Web.UI.HtmlControls.HtmlTableRow EnterReason;
        protected System.Web.UI.WebControls.Label DeactivateReasonLbl;
        protected System.Web.UI.WebControls.TextBox ReasonText;
        protected System.Web.UI.WebControls.GridView ResultGridView;
        protected System.Web.UI.WebControls.ListBox DeactivateForGroups;
        protected System.Web.UI.WebControls.Button EnableButton;
        protected System.Web.UI.WebControls.Button DisableButton;
        protected System.Web.UI.WebControls.Button ChangeConfirmOK;
        protected System.Web.UI.WebControls.Panel ChangeConfirmPopup;
        protected System.Web.UI.WebControls.Label ConfirmHeaderText;
        protected System.Web.UI.WebControls.Label ConfirmText;
        protected System.Web.UI.WebControls.Button ChangeConfirm_Close;
        protected AjaxControlToolkit.ModalPopupExtender ChangeConfirmDialog;
        protected System.Web.UI.WebControls.Button ShowWaitPopup;
        protected System.Web.UI.WebControls.Panel WaitPopup;
        protected System.Web.UI.WebControls.Label WaitTextLbl;
        protected AjaxControlToolkit.ModalPopupExtender WaitPopupDialog;
        protected System.Web.UI.WebControls.CheckBox CloseConfirm;
        protected System.Web.UI.WebControls.Button CloseWindow;
        protected Telerik.Web.UI.RadCodeBlock rcbScripts;

        /// <summary>
        /// Static, so one instance is shared by every request to this page class; only
        /// MakeRecipientListFillDataGrid uses it, while DisableEnabledUser uses Global_asax.AD_WEB
        /// instead.
        /// </summary>
        public static Utilities.AD AD_WEB = new Utilities.AD();

        public ActivateDeactivate() : base(true)
        {
            // Page_Load is wired here in code, so it runs on every request, but all its work sits
            // inside the !IsPostBack branch.
            this.Load += new EventHandler(Page_Load);
        }

        [Obsolete("This is a test method - dont use in production")]
        public void RunTest()
        {
            // Create a DataTable with Column
            DataTable myTestDataTable = new DataTable();
            // Builds the same Type/UserName/Name shape that MakeRecipientList reads from
            // SelectedObjects; a Type other than "A" such as "S" is treated as a single user.
            myTestDataTable.Columns.Add("Type");

            myTestDataTable.Columns.Add("UserName");

            myTestDataTable.Columns.Add("Name");
            // Populate Row fields into columns
            DataRow myRow1;
            myRow1 = myTestDataTable.NewRow();
            myRow1["Type"] = "S";
            myRow1["UserName"] = "testuser1";
            myRow1["Name"] = "Test Testesen";
            myTestDataTable.Rows.Add(myRow1);
            // Overwrites any real selection in the session, so the next first load works on this
            // one-row table.
            Session["SelectedObjects"] = myTestDataTable;
            ResultGridView.Visible = true;
            MainContent.InnerHtml = "";
        }

        protected async void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                // Without a user name in the session, the current path is saved in FromHTTP before
                // transferring to the login page, so login can return here.
                if (Session["UserName"] == null)
                {
                    Session["FromHTTP"] = HttpContext.Current.Request.Url.AbsolutePath;
                    Server.Transfer("/Login/Default.aspx");
                    return;
                }
                Session["FromHTTP"] = "";

                // The per-site settings are indexed by the session's WebSiteID; a site without
                // DisableEnableLicense is sent to the error page with message 6.
                if (!Global_asax.WebSiteSettings[Convert.ToInt32(Session["WebSiteID"])].DisableEnableLicense)
                {
                    Session["ErrorMessage"] = Global_asax.SetErrorMessage(6);//No permission
                    Response.Write("<script>top.location.replace('/ErrorMessage.aspx');</script>");
                    return;
                }
                var UserVariablesObject = (ELDANOR.Data.Models.UserVariables)Session["UserVariables"];
                // Because && binds tighter than ||, this fails when DisableEnable_Groups is null
                // or empty, or when DisableEnable_GroupsFor is null or empty and
                // DisableEnable_GroupsForList is also empty.
                if (UserVariablesObject.DisableEnable_Groups == null || UserVariablesObject.DisableEnable_Groups.Count() == 0 || (UserVariablesObject.DisableEnable_GroupsFor == null || UserVariablesObject.DisableEnable_GroupsFor.Count() == 0) && UserVariablesObject.DisableEnable_GroupsForList.Count == 0)
                {
                    Session["ErrorMessage"] = Global_asax.SetErrorMessage(23);//No permission
                    Response.Write("<script>top.location.replace('/ErrorMessage.aspx');</script>");
                    return;
                }

                // Clears any table left from an earlier visit to this path, and Init_ResultView
                // immediately stores a fresh empty one under the same key.
                Session["dt" + HttpContext.Current.Request.Url.AbsolutePath] = null;
                Init_ResultView();

                // Must follow Init_ResultView, because the fill step reads and adds to the table
                // stored in the session.
                await MakeRecipientList();
                UpdateDatabind();
                ChangeLanguage();
                var dt = (DataTable)Session["dt" + HttpContext.Current.Request.Url.AbsolutePath];
                // No matching students were found, or SelectedObjects was missing or empty, in
                // which case MakeRecipientList returned early; either way the user gets error
                // message 23.
                if (dt.Rows.Count == 0)
                {
                    Session["ErrorMessage"] = Global_asax.SetErrorMessage(23);//No permission
                    Response.Write("<script>top.location.replace('/ErrorMessage.aspx');</script>");
                    return;
                }
                if (dt.Rows.Count == 1)
                {
                    var SelectedUser = Convert.ToString(dt.Rows[0]["Name"]);
                    // Names longer than 30 characters are cut to the prefix length given by
                    // LowestLength(27, name) and then get three dots appended, so the header stays
                    // short.
                    if(SelectedUser.Length > 30)
                    {
                        SelectedUser = SelectedUser.Substring(0, Global_asax.userManagement.LowestLength(27, SelectedUser)) + "...";
                    }
                    HeaderLbl.Text = Global_asax.GetTranslationText("you_have_selected_the_user") + " " + SelectedUser;
                    ReasonHistory.TextMode = TextBoxMode.MultiLine;
                    ReasonHistory.Text = await Global_asax.GetAllDisabledReasons(Convert.ToString(dt.Rows[0]["UserName"]), UserVariablesObject);
                    // Enabled is a string column holding "True" or "False", so it is compared in
                    // lowercase; a disabled user only gets the Enable button and no reason entry
                    // row.
                    if (dt.Rows[0]["Enabled"].ToString().ToLower() == "false")
                    {
                        DisableButton.Visible = false;
                        EnableButton.Visible = true;
                        EnterReason.Visible = false;
                    }
                    else
                    {
                        DisableButton.Visible = true;
                        EnableButton.Visible = false;
                        EnterReason.Visible = true;
                    }
                    // Returns here so the multi-user header and history below are built only when
                    // two or more rows were found.
                    return;
                }
                HeaderLbl.Text = "Du har valgt " + dt.Rows.Count.ToString() + " brugere.";
                ReasonHistory.TextMode = TextBoxMode.MultiLine;

                foreach (DataRow dtItem in dt.Rows)
                {
                    // For several users, each history block starts with the name between dashes,
                    // followed by that user's reasons and a blank line.
                    ReasonHistory.Text = ReasonHistory.Text + "- " + dtItem["Name"].ToString() + " -\r\n";
                    ReasonHistory.Text = ReasonHistory.Text + await Global_asax.GetAllDisabledReasons(Convert.ToString(dtItem["UserName"]), UserVariablesObject) + "\r\n\r\n";
                }
            }
        }

        public void ChangeLanguage()
        {
            var dt = (DataTable)Session["dt" + HttpContext.Current.Request.Url.AbsolutePath];

            // A tooltip is plain text, so HTML line breaks in the translation are turned into
            // CRLF.
            CloseButton.ToolTip = Global_asax.GetTranslationText("cancel_all_changes_and_close_window").Replace("<br>", "\r\n");
            DeactivateHistoryLbl.Text = Global_asax.GetTranslationText("history");
            DeactivateReasonLbl.Text = Global_asax.GetTranslationText("reason");
			// The help text follows only the first row's Enabled value, and it is left unset when
			// the table is missing or empty.
			if (dt != null && dt.Rows.Count > 0)
			{
                if (dt.Rows[0]["Enabled"].ToString().ToLower() == "true")
                {
                    HelpLbl.Text = Global_asax.GetTranslationText("before_you_disable_this_user_you_should_enter_a_reason_for_the_blocking");
                }
                else
                {
                    HelpLbl.Text = Global_asax.GetTranslationText("the_user_has_been_disabled_below_you_can_see_the_reason_and_who_activated_the_block");
                }
            }
            EnableButton.Text = Global_asax.GetTranslationText("enable");
            DisableButton.Text = Global_asax.GetTranslationText("disable");

            // The confirm dialog is shown only when at least one row failed, so its header is the
            // translated "error".
            ConfirmHeaderText.Text = Global_asax.GetTranslationText("error");
            WaitTextLbl.Text = Global_asax.GetTranslationText("please_wait");
        }
        public void UpdateDatabind()
        {
            // A bound DataTable is shown through its DefaultView, so the UserName sort set in
            // MakeRecipientListFillDataGrid applies here.
            ResultGridView.DataSource = Session["dt" + HttpContext.Current.Request.Url.AbsolutePath];
            ResultGridView.DataBind();
        }

        /// <summary>
        /// Creates the table that every other method reads from the session. Disabled, Enabled and
        /// Status are strings, while Allowed, FoundByTemplate and ExistsInAD are booleans.
        /// </summary>
        public void Init_ResultView()
        {
            // Declare DataTable variables.
            System.Data.DataTable dt = new System.Data.DataTable();
            var PrimaryKeyColumns = new List<DataColumn>();
            // Create new DataColumn, set DataType, ColumnName and add to DataTable.    
            DataColumn dc;
            dc = new DataColumn()
            {
                ColumnName = "Domain",
                DataType = Type.GetType("System.String")
            };
            // Add the Column to the DataColumnCollection.
            dt.Columns.Add(dc);

            // Create second column.
            dc = new DataColumn()
            {
                ColumnName = "UserName",
                DataType = Type.GetType("System.String")
            };
            // Add the Column to the DataColumnCollection.
            dt.Columns.Add(dc);
            // UserName is the only primary key column; this lets DisableEnabledUser use Rows.Find,
            // and it makes adding a second row with the same user name throw.
            PrimaryKeyColumns.Add(dc);

            // Create third column.
            dc = new DataColumn()
            {
                ColumnName = "Name",
                DataType = Type.GetType("System.String")
            };
            // Add the Column to the DataColumnCollection.
            dt.Columns.Add(dc);

            // Create new DataColumn, set DataType, ColumnName and add to DataTable.    
            dc = new DataColumn()
            {
                ColumnName = "Disabled",
                DataType = Type.GetType("System.String")
            };
            // Add the Column to the DataColumnCollection.
            dt.Columns.Add(dc);

            // Create new DataColumn, set DataType, ColumnName and add to DataTable.    
            dc = new DataColumn()
            {
                ColumnName = "Enabled",
                DataType = Type.GetType("System.String")
            };
            // Add the Column to the DataColumnCollection.
            dt.Columns.Add(dc);

            // Create new DataColumn, set DataType, ColumnName and add to DataTable.    
            dc = new DataColumn()
            {
                ColumnName = "Status",
                DataType = Type.GetType("System.String")
            };
            // Add the Column to the DataColumnCollection.
            dt.Columns.Add(dc);

            // Defaults to false, so any row that the permission query in DisableEnabledUser does
            // not return stays not allowed.
            dc = new DataColumn()
            {
                ColumnName = "Allowed",
                DataType = Type.GetType("System.Boolean"),
                DefaultValue = false
            };
            // Add the Column to the DataColumnCollection.
            dt.Columns.Add(dc);

            // Add the Column to the DataColumnCollection.
            dc = new DataColumn()
            {
                ColumnName = "FoundByTemplate",
                DataType = Type.GetType("System.Boolean")
            };
            // Has no default and stays DBNull until DisableEnabledUser sets it; that only happens
            // for rows it also marks Allowed, which are the only rows whose value is later cast to
            // bool.
            dt.Columns.Add(dc);

            // Add the Column to the DataColumnCollection.
            dc = new DataColumn()
            {
                ColumnName = "ExistsInAD",
                DataType = Type.GetType("System.Boolean"),
                DefaultValue = false
            };
            dt.Columns.Add(dc);
            dt.PrimaryKey = PrimaryKeyColumns.ToArray();

            // The session key includes the request path, so each page path keeps its own table.
            Session["dt" + HttpContext.Current.Request.Url.AbsolutePath] = dt;

            ResultGridView.DataSource = dt;

        }

        /// <summary>
        /// Turns SelectedObjects into SQL queries. Rows with Type "A" are treated as activities and
        /// matched on Students.Aktivitet; every other non-empty Type is matched on StudieNr. Each
        /// non-empty kind runs its own query and adds its rows to the table.
        /// </summary>
        private async Task MakeRecipientList()
        {
            var SelectedObjects = (DataTable)Session["SelectedObjects"];
            if (SelectedObjects == null || SelectedObjects.Rows.Count == 0) return;

            string SQL;
            string SQLWhereStudents = "";
            string SQLGroupsStr = "";
            var UserVariablesObject = (ELDANOR.Data.Models.UserVariables)Session["UserVariables"];

            if (UserVariablesObject.DisableEnable_GroupsFor != null)
            {
                foreach (string MemberOf in UserVariablesObject.DisableEnable_GroupsFor)
                {
                    // Only the text before the first pipe is used, so "GroupA|rest" becomes the
                    // list item "GroupA"; DisableEnabledUser later looks for group names in this
                    // list box.
                    var tmpMemberOf = MemberOf.Split('|')[0];
                    DeactivateForGroups.Items.Add(tmpMemberOf);
                }
            }
            foreach (DataRow drRow in SelectedObjects.Rows)
            {
                // Rows with an empty Type are ignored entirely.
                if (drRow["Type"].ToString() == "")
                    continue;
                if (drRow["Type"].ToString() != "A")
                {
                    // Single quotes are doubled for SQL, so O'Neil becomes 'O''Neil'. Each term
                    // ends with " Or \r\n", which is exactly six characters.
                    SQLWhereStudents = SQLWhereStudents + string.Format(" (StudieNr = '{0}') Or \r\n", drRow["UserName"].ToString().Replace("'", "''"));
                    continue;
                }
                SQLGroupsStr = SQLGroupsStr + string.Format("(Students.Aktivitet = '{0}') Or \r\n", drRow["UserName"].ToString().Replace("'", "''"));
            }

            if (!string.IsNullOrWhiteSpace(SQLWhereStudents))
            {
                SQL = "\nSelect Distinct FullName, StudieNr, FQDNAddUser As Domain\n" +
                      "From Students\n" +
                      "Join ConfigurationTable On (Students.PrimaryTemplateNumber = ConfigurationTable.Number)\n" +
                      "Where\n" +
                      "(" + SQLWhereStudents.Substring(0, SQLWhereStudents.Length - 6) + ")\n" +
                      UserVariablesObject.DisableEnable_GroupsForSQLStr + "\n" +
                      "Order By StudieNr\n" +
                      "";

                await MakeRecipientListFillDataGrid(SQL);
            }
            if (!string.IsNullOrWhiteSpace(SQLGroupsStr))
            {
                // Activities join on TemplateNumber rather than PrimaryTemplateNumber and also
                // append UsersOnActivityStr from userManagement.
                SQL = "\nSelect Distinct FullName, StudieNr, FQDNAddUser As Domain\n" +
                      "FROM Students\n" +
                      "Join ConfigurationTable On (Students.TemplateNumber = ConfigurationTable.Number)\n" +
                      "WHERE \n" +
                      "(" + SQLGroupsStr.Substring(0, SQLGroupsStr.Length - 6) + ")\n" +
                      UserVariablesObject.DisableEnable_GroupsForSQLStr + "\n" +
                      Global_asax.userManagement.UsersOnActivityStr + "\n" +
                      "Order By StudieNr\n" +
                      "";

                await MakeRecipientListFillDataGrid(SQL);
            }


        }

        /// <summary>
        /// Runs one query and adds a row per result, with Disabled and Enabled both starting at
        /// "False". When a matching row in SelectedObjects has Disabled true, that state is kept;
        /// otherwise the directory is checked. This expects SelectedObjects to have a boolean
        /// Disabled column, which the cast below reads.
        /// </summary>
        private async Task MakeRecipientListFillDataGrid(string SQLStr)
        {
            var dt = (DataTable)Session["dt" + HttpContext.Current.Request.Url.AbsolutePath];
            var dtInput = (DataTable)Session["SelectedObjects"];
            using (SqlConnection LocalSQLDBConnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
            {
                // The reader is read synchronously after the async execute and closed before the
                // connection leaves its using block.
                var MasterReader = await new SqlCommand(SQLStr, LocalSQLDBConnection).ExecuteReaderAsync();
                while (MasterReader.Read())
                {
                    var dr = dt.NewRow();
                    dr["Domain"] = MasterReader["Domain"];
                    dr["Name"] = MasterReader["FullName"];
                    dr["UserName"] = MasterReader["StudieNr"];
                    dr["Disabled"] = false;
                    dr["Enabled"] = false;
                    if (dtInput != null && dtInput.Rows.Count > 0)
                    {
                        foreach (DataRow drInput in dtInput.Rows)
                        {
                            // Matching compares the user name text of the input row with the
                            // StudieNr of the result row.
                            if (drInput["UserName"].ToString() == dr["UserName"].ToString())
                            {
                                if ((bool)drInput["Disabled"])
                                {
                                    dr["Disabled"] = true;
                                    break;
                                }
                                else
                                {
                                    System.DirectoryServices.DirectoryEntry Entry = null;
                                    string OldAddomain = "";

                                    var rwDomain = new Label() { Text = Convert.ToString(MasterReader["Domain"]) };
                                    // OldAddomain has just been set to empty, so this connects
                                    // only when the row's domain is non-empty. With an empty
                                    // domain, Entry stays null and the row falls through to
                                    // Enabled.
                                    if ((OldAddomain == "") != (rwDomain.Text.ToLower() == ""))
                                    {
                                        Entry = Global_asax.Connect2Domain(rwDomain.Text);
                                        OldAddomain = rwDomain.Text.ToLower();
                                    }

                                    if (Entry != null)
                                    {
                                        try
                                        {
                                            if (AD_WEB.IsUserDisabledInAD(Convert.ToString(dr["UserName"]), Entry))
                                            {
                                                dr["Disabled"] = true;
                                                break;
                                            }
                                        }
                                        catch (ELDANOR.UMSException ex)
                                        {
                                            // A user missing from the directory is shown as
                                            // enabled. Any other code of this exception is
                                            // rethrown and leaves the method, while any other
                                            // exception type marks the row disabled.
                                            if (ex.ExceptionCode == ELDANOR.UMSExceptionCode.UserNotFound)
                                            {
                                                dr["Disabled"] = false;
                                                dr["Enabled"] = true;
                                                break;
                                            }
                                            throw;
                                        }
                                        catch (Exception)
                                        {
                                            dr["Disabled"] = true;
                                            break;
                                        }
                                    }
                                    // Reached when the directory says the account is not disabled,
                                    // or when no domain entry was available.
                                    dr["Enabled"] = true;
                                    break;
                                }
                            }
                        }
                    }
                    // If the two queries return the same StudieNr, this add throws, because
                    // UserName is the primary key.
                    dt.Rows.Add(dr);
                }
                MasterReader.Close();
            }
            // Sorts only the default view that the grid displays; the row order of the table
            // itself is unchanged.
            dt.DefaultView.Sort = "[UserName]";
            Session["dt" + HttpContext.Current.Request.Url.AbsolutePath] = dt;
        }

        private void CloseThisWindow()
        {
            // Loads the page's script file and then calls CloseIframePopup with this popup's id.
            // CompleteRequest skips the rest of the request pipeline after the script is written.
            Response.Write("<script src='../include/FunctionPages.js?version=" + Global_asax.UMSVersionNumber + "' type='text/javascript'></script>");
            Response.Write("<script>CloseIframePopup('DisplayResult_SearchResultCtl_ActivatePopupDialog');</script>");
            this.Context.ApplicationInstance.CompleteRequest();
        }

        protected void CloseWindow_Click(object sender, EventArgs e)
        {
            // The checkbox is set by the click handlers only after showing the failure list, so
            // the window closes only once that list has been shown.
            if (CloseConfirm.Checked)
            {
                CloseThisWindow();
            }
        }

        protected async void EnableButton_Click(object sender, EventArgs e)
        {
            // Status is set on every row by DisableEnabledUser; only "enable" or "disable" counts
            // as success.
            await DisableEnabledUser("Enable");
            // Hides the wait popup now that the work has finished, before deciding whether to
            // close or show the result.
            WaitPopupDialog.Hide();

            var dt = (DataTable)Session["dt" + HttpContext.Current.Request.Url.AbsolutePath];
            if (dt == null || dt.Rows.Count == 0) return;

            bool Mistake = false;
            foreach (DataRow dr in dt.Rows)
            {
                if (!((dr["Status"].ToString().ToLower() == "disable") || (dr["Status"].ToString().ToLower() == "enable")))
                {
                    Mistake = true;
                    break;
                }
            }

            ConfirmText.Text = "";
            // If every row succeeded, the popup closes straight away and no dialog is shown.
            if (!Mistake) { CloseThisWindow(); return; }

            // Arms CloseWindow_Click so that closing after reading the result list actually closes
            // the popup.
            CloseConfirm.Checked = true;
            foreach (DataRow dr in dt.Rows)
            {
                if ((dr["Status"].ToString().ToLower() == "disable") || (dr["Status"].ToString().ToLower() == "enable"))
                {
                    // Success rows are listed with a fixed text, and failed rows with their Status
                    // message.
                    ConfirmText.Text = ConfirmText.Text + dr["Name"] + " blev aktiveret. <br />";
                }
                else
                {
                    ConfirmText.Text = ConfirmText.Text + dr["Name"] + " fejlede: " + dr["Status"] + "<br />";
                }
            }
            ChangeConfirmDialog.Show();
        }

        protected async void DisableButton_Click(object sender, EventArgs e)
        {
            await DisableEnabledUser("Disable");

            var dt = (DataTable)Session["dt" + HttpContext.Current.Request.Url.AbsolutePath];
            if (dt == null || dt.Rows.Count == 0) return;
            bool Mistake = false;
            foreach (DataRow dr in dt.Rows)
            {
                if (!((dr["Status"].ToString().ToLower() == "disable") || (dr["Status"].ToString().ToLower() == "enable")))
                {
                    Mistake = true;
                    break;
                }
            }

            ConfirmText.Text = "";
            // Same decision as in the enable handler: close when every row succeeded, otherwise
            // list successes and failures in the confirm dialog.
            if (!Mistake) { CloseThisWindow(); return; }

            CloseConfirm.Checked = true;
            foreach (DataRow dr in dt.Rows)
            {
                if ((dr["Status"].ToString().ToLower() == "disable") || (dr["Status"].ToString().ToLower() == "enable"))
                {
                    ConfirmText.Text = ConfirmText.Text + dr["Name"] + " blev deaktiveret. <br />";
                }
                else
                {
                    ConfirmText.Text = ConfirmText.Text + dr["Name"] + " fejlede: " + dr["Status"] + "<br />";
                }
            }
            ChangeConfirmDialog.Show();
        }

        /// <summary>
        /// Takes "Enable" or "Disable" in any case. First a SQL query marks which rows the
        /// signed-in user may change, based on the template numbers in DisableEnable_GroupsForList.
        /// Each allowed row then needs a reachable domain and either a template match or a listed
        /// group membership. After that the account is changed, the change is logged and Status is
        /// set; a SqlException propagates to the caller.
        /// </summary>
        public async Task DisableEnabledUser(string DisableEnable)
        {
            var dt = (DataTable)Session["dt" + HttpContext.Current.Request.Url.AbsolutePath];
            if (dt == null || dt.Rows.Count == 0) return;

            System.DirectoryServices.DirectoryEntry Entry = null;

            string OldDomain = "";
            bool DomainFound = false;
            // Lowercased here, so all comparisons below use "enable" and "disable".
            DisableEnable = DisableEnable.ToLower();

            var UserVariablesObject = (ELDANOR.Data.Models.UserVariables)Session["UserVariables"];

            using (SqlConnection LocalSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
            {
                // Primary templates decide FoundByTemplate, and a match on one of them skips the
                // group check later on.
                var Templates = UserVariablesObject.DisableEnable_GroupsForList.FindAll(x => x.PrimaryTemplate);

                // For example, with template numbers 3 and 5, where 5 is primary, and users a and
                // b, the WHERE clause is (TemplateNumber In (3, 5)) And (StudieNr In ('a', 'b')).
                // FoundByTemplate is 1 for students on template 5. With an empty list, (1 = 0)
                // returns no rows and leaves every row not allowed.
                var MasterReader = await new SqlCommand("\n" +
                     "Select Distinct StudieNr As UserName\n" +
                     (UserVariablesObject.DisableEnable_GroupsForList.Count > 0 && Templates.Count > 0 ? ", IsNull((Select Top 1 1 From ConfigurationTable Where (Number In (" + string.Join(", ", Templates.Select(x => x.TemplateNumber)) + ") And ConfigurationTable.Number = Students.TemplateNumber)), 0) As FoundByTemplate" : ", 0 As FoundByTemplate") + "\n" +
                     "From Students\n" +
                     "Where\n" +
                     (UserVariablesObject.DisableEnable_GroupsForList.Count > 0 ? "(TemplateNumber In (" + string.Join(", ", UserVariablesObject.DisableEnable_GroupsForList.Select(x => x.TemplateNumber)) + "))" : "(1 = 0)") + "\n" +
                     "And (StudieNr In (" + string.Join(", ", dt.AsEnumerable().Select(x => "'" + x["UserName"].ToString().Replace("'", "''") + "'").ToList()) + "))\n" +
                     "", LocalSQLDBConnection).ExecuteReaderAsync();

                while (MasterReader.Read())
                {
                    // Find uses the UserName primary key; the query only returns user names taken
                    // from this table.
                    var dr = dt.Rows.Find(MasterReader["UserName"]);
                    dr["Allowed"] = true;
                    dr["FoundByTemplate"] = MasterReader["FoundByTemplate"];
                }
                MasterReader.Close();
            }
            // The filter string 'False' is compared as a boolean against the Allowed column; these
            // rows get a fixed refusal status and are not changed.
            foreach (DataRow drw in dt.Select("Allowed = 'False'"))
            {
                drw["Status"] = "You are not allowed to disable or enable this user";
            }

            foreach (DataRow Datarw in dt.Select("Allowed = 'True'"))
            {
                var UserName = Convert.ToString(Datarw["UserName"]);
                var ToDomain = Convert.ToString(Datarw["Domain"]);
                // The domain entry is kept while consecutive rows share a domain. A new domain
                // reconnects, and a failed connection is written to the event log once per change
                // of domain.
                if (ToDomain != OldDomain)
                {
                    DomainFound = false;
                    Entry = Global_asax.Connect2Domain(ToDomain);
                    if (Entry != null)
                    {
                        DomainFound = true;
                    }
                    else
                    {
                        Global_asax.objEventLog.WriteEntry(UserName + " - Could not find domain user to use for reset. Domain = " + ToDomain, System.Diagnostics.EventLogEntryType.Error);
                    }

                    OldDomain = ToDomain;
                }
                if (!DomainFound)
                {
                    // Clearing Allowed also keeps Write2DatabaseLog from logging this row.
                    Datarw["Allowed"] = false;
                    Datarw["Status"] = UserName + " - Could not find domain user to use for reset. Domain = " + ToDomain;
                    continue;
                }

                try
                {
                    bool HasSelectedGroupsOfObject = false;
                    if ((bool)Datarw["FoundByTemplate"])
                    {
                        HasSelectedGroupsOfObject = true;
                    }
                    else
                    {
                        // Each group string's first line is lowercased and looked up among the
                        // DeactivateForGroups items added in MakeRecipientList; one hit is enough.
                        var UserGroups = Global_asax.AD_WEB.GetMemberOfGroups(UserName, Entry);
                        foreach (string GroupStr in UserGroups)
                        {
                            var tmpStr = GroupStr.Split(new string[] { "\r\n" }, StringSplitOptions.None);
                            var newItem = new ListItem { Text = tmpStr[0].ToLower() };
                            var check = DeactivateForGroups.Items.IndexOf(newItem);
                            if (check != -1)
                            {
                                HasSelectedGroupsOfObject = true;
                                break;
                            }
                        }
                    }
                    if (!HasSelectedGroupsOfObject)
                    {
                        Datarw["Allowed"] = false;
                        Datarw["Status"] = "Could not find the group membership that gives the rights to Disable/Enable.";
                        // The translated text replaces the English one assigned just before, so
                        // the translation is what the user sees.
                        Datarw["Status"] = Global_asax.GetTranslationText("your_group_memberships_do_not_grant_the_rights_to_enabledisable");
                        continue;
                    }
                    if (!string.IsNullOrEmpty(ToDomain))
                    {
                        try
                        {
                            // The current state is read first; if the user is missing, the
                            // UMSException is caught just below, its message becomes the Status,
                            // and ExistsInAD stays false.
                            bool disabled = Global_asax.AD_WEB.IsUserDisabledInAD(UserName, Entry);
                            Datarw["ExistsInAD"] = true;
                            // Both branches set the row to the target state whatever the current
                            // state was, so Enabled and Disabled always describe the requested
                            // result.
                            if (DisableEnable == "enable")
                            {
                                if (disabled)
                                {
                                    Datarw["Disabled"] = false;
                                    Datarw["Enabled"] = true;
                                }
                                else
                                {
                                    Datarw["Disabled"] = false;
                                    Datarw["Enabled"] = true;
                                }
                            }
                            else
                            {
                                if (disabled)
                                {
                                    Datarw["Enabled"] = false;
                                    Datarw["Disabled"] = true;
                                }
                                else
                                {
                                    Datarw["Disabled"] = true;
                                    Datarw["Enabled"] = false;
                                }
                            }

                            // Disable passes (true, false) and enable passes (false, true), each
                            // with the domain entry for this row.
                            if (DisableEnable == "disable")
                                Global_asax.AD_WEB.DisableEnableNoErrorHandling(UserName, true, false, Entry);
                            else
                                Global_asax.AD_WEB.DisableEnableNoErrorHandling(UserName, false, true, Entry);

                            // Stores the lowercase action, which the click handlers read as
                            // success.
                            Datarw["Status"] = DisableEnable;
                            if (DisableEnable == "disable")
                            {
                                // The disable log text combines the signed-in user name, the
                                // current time and the entered reason; enabling logs an empty
                                // text.
                                await Global_asax.Write2DisableEnableLog(Convert.ToString(Session["UserName"]), UserName, "disable", Session["UserName"] + " - " + DateTime.Now + " - " + ReasonText.Text);
                            }
                            else
                            {
                                await Global_asax.Write2DisableEnableLog(Convert.ToString(Session["UserName"]), UserName, "enable", "");
                            }

                            // Skips the fallback status below, which is only meant for rows with
                            // an empty domain.
                            continue;
                        }

                        catch (SqlException)
                        {
                            // Database errors are rethrown and stop the whole loop. Other errors
                            // only set this row's Status, and the loop moves on to the next row.
                            throw;
                        }
                        catch (ELDANOR.UMSException ex2)
                        {
                            Datarw["Status"] = ex2.Message;
                        }
                        catch (Exception ex3)
                        {

                            Datarw["Status"] = ex3.Message;
                        }
                        continue;
                    }
                    Datarw["Status"] = "Domain user or password not entered under service accounts in Configurator.";
                    // Reached only for an allowed row with an empty domain. The translated "user
                    // not found" text replaces the English message set just before.
                    Datarw["Status"] = Global_asax.GetTranslationText("user_not_found_in_ad");
                }
                catch (ELDANOR.UMSException e)
                {
                    // Only exceptions thrown outside the inner try, such as from
                    // GetMemberOfGroups, reach here. Codes other than UserNotFound leave the
                    // Status unchanged.
                    if (e.ExceptionCode == ELDANOR.UMSExceptionCode.UserNotFound)
                    {
                        Datarw["Status"] = Global_asax.GetTranslationText("user_not_found_in_ad");
                        Datarw["ExistsInAD"] = false;
                    }
                }
                catch (Exception ex)
                {
                    Datarw["Status"] = ex.Message;
                }
            }
            // Stores the updated rows back in the session and rebinds the grid, so the click
            // handlers and the grid see the new Status values.
            Session["dt" + HttpContext.Current.Request.Url.AbsolutePath] = dt;

            UpdateDatabind();
        }

        /// <summary>
        /// Writes one log entry per row that is both allowed and found in the directory. It reads
        /// the "True"/"False" strings in Enabled and Disabled, and Disable wins when both are true.
        /// Rows with neither flag set are skipped.
        /// </summary>
        public async Task Write2DatabaseLog()
        {

            var dt = (DataTable)Session["dt" + HttpContext.Current.Request.Url.AbsolutePath];
            if (dt == null || dt.Rows.Count == 0) return;

            foreach (DataRow Datarw in dt.Rows)
            {
                var UserName = Convert.ToString(Datarw["UserName"]);

                var Enabled = Convert.ToString(Datarw["Enabled"]);
                var Disabled = Convert.ToString(Datarw["Disabled"]);
                var tmpStr = "";
                if ((bool)Datarw["Allowed"] && (bool)Datarw["ExistsInAD"])
                {
                    if (Convert.ToBoolean(Enabled))
                    {
                        tmpStr = "Enable";
                    }
                    if (Convert.ToBoolean(Disabled))
                    {
                        tmpStr = "Disable";
                    }
                    if (!string.IsNullOrEmpty(tmpStr))
                    {
                        await Global_asax.Write2DisableEnableLog(Convert.ToString(Session["UserName"]), UserName, tmpStr, Session["UserName"] + " - " + DateTime.Now + " - " + ReasonText.Text);
                    }

                }
            }
        }
    }
}
