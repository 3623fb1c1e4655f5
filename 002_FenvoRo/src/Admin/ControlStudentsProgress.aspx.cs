/*
 * Lets a global admin enter an identifier and see which student-related tables hold a matching
 * row, with the result shown in a confirmation dialog. On the first load, Page_Load sends users
 * without a session user name, and users who are not global admins, to the login page. The search
 * button runs every check on one connection opened for that click: the Students table, the SLI
 * table, then each Students_Before_Criteria table that exists. Each check returns true as soon as
 * its query has any row. It writes SQL errors to the event log and reports them as false. Hits
 * build up in a StringBuilder, and an empty builder selects the not-found texts; the close
 * handlers reload the top window through injected script.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using AjaxControlToolkit;
using Microsoft.Data.SqlClient;
using ELDANOR.Data.Models;

namespace FenvoRo {
public partial class ControlStudentsProgress : UMSPage {
    public ControlStudentsProgress() : base(true) {
        Load += Page_Load;
    }

    /// <summary>
    /// Closes only when the CloseConfirm checkbox is ticked; otherwise the postback leaves the
    /// window as it is.
    /// </summary>
    protected void CloseWindow_Click(
        object sender,
        EventArgs e) {

        if (CloseConfirm.Checked) {
            CloseThisWindow();
        }
    }

    protected void Page_Load(
        object sender,
        EventArgs e) {

        // The session and admin checks run only on the first request, not on postbacks.
        if (!Page.IsPostBack) {
            if (Session["UserName"] == null) {
                // Stores the requested path so login can return here; it is cleared below once a
                // user name is present.
                Session["FromHTTP"] = HttpContext.Current.Request.Url.AbsolutePath;
                Server.Transfer("/Login/Default.aspx");
                return; // A response.redirect(/login/default.aspx) cannot be used as this will (unlogical) insert a "lost db circuit"-exception. see blog entry "Web: Id10T at the keyboard".
            }
            Session["FromHTTP"] = ""; // clear any remaining redirection
    
            // User must be global admin
            if (!((UserVariables)Session["UserVariables"]).GlobalAdmin) {
                Server.Transfer("/Login/Default.aspx");
            }

            ChangeLanguage();
        }
    }

    protected void btnCancel_Click(
        object sender,
        EventArgs e) {

        CloseThisWindow();
    }

    /// <summary>
    /// Empty input shows the empty-field texts and returns before any database work; otherwise all
    /// lookups share one connection.
    /// </summary>
    protected async void btnShowProgress_Click(
        object sender,
        EventArgs e) {

        var resultString = new System.Text.StringBuilder();

        if (string.IsNullOrEmpty(txtUsername.Text)) {
            ConfirmHeaderText.Text = Global_asax.GetTranslationText("control_students_progress_empty_fields_header");
            ConfirmText.Text = Global_asax.GetTranslationText("control_students_progress_empty_fields_text");
            ChangeConfirmDialog.Show();
            return;
	    }

        using (var LocalSQLDBConnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web")) {
            
            if (CheckStudentsTable(LocalSQLDBConnection)) {
                resultString.AppendLine(Global_asax.GetTranslationText("control_students_progress_students_table"));
            }

            if (CheckSLI_UsersWithNoUniLoginTable(LocalSQLDBConnection)) {
                resultString.AppendLine(Global_asax.GetTranslationText("control_students_progress_sli_users_table"));
            }

            // The await sits inside the using block, so the connection stays open while table
            // names are probed; the probing itself goes through userManagement.DoesTableExist and
            // is not handed this connection.
            List<string> foundTables = await FindStudentsBeforeCriteriaTables();

            if (foundTables.Count > 0) {
                foreach (string studentsBeforeCriteriaTable in foundTables) {
                    if (CheckStudentsBeforeCriteriaTable(LocalSQLDBConnection, studentsBeforeCriteriaTable)) {
                        // Each matching table name is followed by a "<br />" tag to separate the
                        // entries in the dialog text.
                        resultString.AppendLine(studentsBeforeCriteriaTable + "<br />");
                    }
                }
            }

            // Any hit, even a single table name, selects the found header; for example a match
            // only in Students_Before_Criteria-3 shows the found header with that one name.
            if (resultString.Length > 0) {
                ConfirmHeaderText.Text = Global_asax.GetTranslationText("control_students_progress_found_header");
                ConfirmText.Text = resultString.ToString();
            } else {
                ConfirmHeaderText.Text = Global_asax.GetTranslationText("control_students_progress_not_found_header");
                ConfirmText.Text = Global_asax.GetTranslationText("control_students_progress_not_found_text");
            }

            ChangeConfirmDialog.Show();
            return;
        }
    }

    private void ChangeLanguage() {
        // There are no items to change translation on
    }

    /// <summary>
    /// Compares the input with the SSN column only, unlike the other checks, which compare it with
    /// both CPR and STUDIENR; an exception is logged with the page path and method name and then
    /// reads as no match.
    /// </summary>
    private bool CheckSLI_UsersWithNoUniLoginTable(
    SqlConnection localSQLDBConnection) {

        try {
            string SQLString = "SELECT ID FROM SLI_UsersWihtNoUniLogin WHERE SSN = @ssn";
            var SQLcmd = new SqlCommand(SQLString, localSQLDBConnection);

            SQLcmd.Parameters.AddWithValue("ssn", txtUsername.Text);

            using (var dr = SQLcmd.ExecuteReader()) {
                if (dr.HasRows)
                {
                    return true;
                }
            }
        }
        catch (Exception error)
        {
            Global_asax.objEventLog.WriteEntry(@"(" + HttpContext.Current.Request.Url.AbsolutePath + ")(" + Global_asax.userManagement.GetActualAsyncMethodName() +
                                @") SQL Error " + "\r\n" + error.Message, System.Diagnostics.EventLogEntryType.Error);
        }

        return false;
    }

    private bool CheckStudentsBeforeCriteriaTable(
    SqlConnection localSQLDBConnection,
    string table) {

        try {
            // The table name is bracketed and concatenated because a SQL parameter cannot stand
            // for a table name; the names come from FindStudentsBeforeCriteriaTables.
            string SQLString = @"SELECT Fornavne, efternavn, PostNummer, AfdelingsNavn, SLUTDATO FROM [" + table + @"] WHERE CPR = @Username OR STUDIENR = @Username";

            var SQLcmd = new SqlCommand(SQLString, localSQLDBConnection);

            // One parameter serves both the CPR and the STUDIENR comparison.
            SQLcmd.Parameters.AddWithValue("Username", txtUsername.Text);

            using (var dr = SQLcmd.ExecuteReader()) {
                if (dr.HasRows) {
                    return true;
                }
            }
        }
        catch (Exception error) {
            Global_asax.objEventLog.WriteEntry(@"(" + HttpContext.Current.Request.Url.AbsolutePath + ")(" + Global_asax.userManagement.GetActualAsyncMethodName() +
                                @") SQL Error " + "\r\n" + error.Message, System.Diagnostics.EventLogEntryType.Error);
        }

        return false;
    }

    private bool CheckStudentsTable(
        SqlConnection localSQLDBConnection) {
    
        try {
            // Same pattern as the other checks: the first row found returns true, and errors are
            // logged and return false.
            string SQLString = @"SELECT ID FROM [Students] WHERE CPR = @Username OR STUDIENR = @Username";
            var SQLcmd = new SqlCommand(SQLString, localSQLDBConnection);

            SQLcmd.Parameters.AddWithValue("Username", txtUsername.Text);

            using (var dr = SQLcmd.ExecuteReader()) {
                if (dr.HasRows) {
                    return true;
                }
            }
        }
        catch (Exception error) {
            Global_asax.objEventLog.WriteEntry(@"(" + HttpContext.Current.Request.Url.AbsolutePath + ")(" + Global_asax.userManagement.GetActualAsyncMethodName() +
                                @") SQL Error " + "\r\n" + error.Message, System.Diagnostics.EventLogEntryType.Error);
        }

        return false;
    }

    protected void CloseButton_Click(
        object sender,
        ImageClickEventArgs e) {

        CloseThisWindow();
    }

    /// <summary>
    /// Writes a script that reloads the top-level window at its current address, so a page shown
    /// inside a frame refreshes the whole outer page; location.replace adds no history entry.
    /// </summary>
    private void CloseThisWindow() {
        Response.Write("<script>top.location.replace(top.location.href);</script>");
    }

    /// <summary>
    /// Probes 32 names one after another: the base name, then suffixes -1 through -31. An exception
    /// stops the probing and returns what was found so far, so a failure on -5 returns only the
    /// matches among the base name and -1 to -4.
    /// </summary>
    private async Task<List<string>> FindStudentsBeforeCriteriaTables() {
        var foundTables = new List<string>();
        string searchString = "Students_Before_Criteria";

        try {
            if (await Global_asax.userManagement.DoesTableExist(searchString)) {
                foundTables.Add(searchString);
            }

            for (int counter = 1; counter <=31; counter++) {
                searchString = "Students_Before_Criteria-" + counter;

                if (await Global_asax.userManagement.DoesTableExist(searchString)) {
                    foundTables.Add(searchString);
                }
            }

        } catch (Exception) {
            return foundTables;
        }

        return foundTables;
    }
}
}
