/*
 * Code-behind for a search-results user control that runs card check-in/check-out administration
 * and absence exception rules against the "UMS Web" SQL database, and marks directory users red
 * when they are disabled. The card methods choose the student in one of two ways: from
 * dataBindGrid.SearchObject when the Precise checkbox is ticked, or else from the first row of the
 * "SelectedIDs" DataTable kept in Session. They then list card log entries, decide which of the
 * check-in and check-out buttons to offer, insert manual entries, or delete an entry and rebuild
 * that day's absence data. The exception methods list active exclude rules, load the rules for
 * selected users into a grid, and show localized dialogs. Each database method opens and disposes
 * its own connection through userManagement, and the language for hard-coded texts comes from the
 * "UserVariables" session object.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.DirectoryServices;
using System.Threading.Tasks;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Linq;
using Telerik.Web.UI;
using Microsoft.Data.SqlClient;
using ELDANOR;
using ELDANOR.Data.Models;
using static FenvoRo.Global_asax;
using ELDANOR.Common;
using static ELDANOR.Common.GlobalUMSVariables;
using ELDANOR.Data.Controllers;
using Utilities.DataTypes.XmlConversionModels;
using ELDANOR.Data;
using Graph.API;
using UMS_API_Common;
using UMS.UMSWebAPI.SharedServices.Widely;
using System.Text.Json;
using ELDANOR.Data.Models.Context;



namespace FenvoRo
{
    public partial class SearchResultControl : UserControl
    {
        /// <summary>
        /// Removes one card log entry and rebuilds the affected day. The order matters: the entry's
        /// SLI_ID and timestamp are read before it is deleted; the day's registrations are reset;
        /// the entry is deleted; then the stored procedure runs on the remaining entries.
        /// </summary>
        private async Task DeleteCardLogEntry(int cardLogId)
        {
            // Check if UserVariables session exists
            if ((UserVariables)Session["UserVariables"] == null)
            {
                // Passing false to Redirect avoids aborting the thread, and CompleteRequest skips
                // the rest of the pipeline. The return then keeps the database work from running
                // without a session.
                Response.Redirect("/Login/Default.aspx", false);
                Context.ApplicationInstance.CompleteRequest();
                return;
            }

            // Connect to database
            using (SqlConnection LocalSQLDBConnection = await userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
            {
                // First, get the SLI_ID and timestamp from the card log entry before deleting it
                string getCardLogQuery = @"
SELECT SLI_ID, timestamp, action
FROM Absence_CardLog
WHERE ID = @CardLogID
";

                // These stay 0 and DateTime.MinValue only if no row is read, and in that case the
                // method throws before using them.
                int sliId = 0;
                DateTime cardTimestamp = DateTime.MinValue;

                using (SqlCommand getCmd = new SqlCommand(getCardLogQuery, LocalSQLDBConnection))
                {
                    getCmd.Parameters.AddWithValue("@CardLogID", cardLogId);

                    using (SqlDataReader reader = await getCmd.ExecuteReaderAsync())
                    {
                        if (await reader.ReadAsync())
                        {
                            // The direct casts assume SLI_ID is a non-null int and timestamp a
                            // non-null datetime; a DBNull value would throw InvalidCastException.
                            sliId = (int)reader["SLI_ID"];
                            cardTimestamp = (DateTime)reader["timestamp"];
                        }
                        else
                        {
                            // A missing ID stops the method before any update or delete runs, so
                            // nothing is changed for an unknown entry.
                            throw new InvalidOperationException($"Card log entry with ID {cardLogId} not found.");
                        }
                    }
                }

                // Sets every scheduled and newly added absence registration of this student on the
                // entry's day back to the server's DefaultAbsenceCode. Each row is stamped owner
                // 'autocheck' with autoregister and export flags set. @GetDate is the current UTC
                // time shifted by userManagement.TimeZoneOffsetString, which is placed into the
                // SQL text rather than passed as a parameter.
                string updateAbsenceCode = $@"
Declare @GetDate As DateTime = SWITCHOFFSET(Convert(DatetimeOffset, GetUTCDate()), '{userManagement.TimeZoneOffsetString}')

Update Absence_Stat_Register Set status = SkemaBrikkerAdminServers.DefaultAbsenceCode, export2adminsys = 'True', ownerdomain = '', owner = 'autocheck', timestamp = @GetDate, autoregister = 'True'
From Absence_Stat_Register
Join Absence_Stat_TimeTable On Absence_Stat_TimeTable.SkemaBrikkerAdminServers_ID = Absence_Stat_Register.SkemaBrikkerAdminServers_ID
	And Absence_Stat_TimeTable.SkemaBegivenhed_ID = Absence_Stat_Register.SkemaBegivenhed_ID
Join SkemaBrikkerAdminServers On SkemaBrikkerAdminServers.SkemaBrikkerAdminServers_ID = Absence_Stat_Register.SkemaBrikkerAdminServers_ID
Where
SLI_ID = @SLI_ID
And Absence_Stat_TimeTable.StartDate = @Date
 
Update Absence_Register Set status = SkemaBrikkerAdminServers.DefaultAbsenceCode, export2adminsys = 'True', ownerdomain = '', owner = 'autocheck', timestamp = @GetDate, autoregister = 'True'
From Absence_Register
Join Absence_TimeTableNewEntries On Absence_TimeTableNewEntries.SkemaBrikkerAdminServers_ID = Absence_Register.SkemaBrikkerAdminServers_ID
	And Absence_TimeTableNewEntries.SkemaBegivenhed_ID = Absence_Register.SkemaBegivenhed_ID
Join SkemaBrikkerAdminServers On SkemaBrikkerAdminServers.SkemaBrikkerAdminServers_ID = Absence_Register.SkemaBrikkerAdminServers_ID
Where
SLI_ID = @SLI_ID
And Absence_TimeTableNewEntries.RealStartDate = @Date
";
                // Runs the reset before the card entry is deleted, so the later recalculation
                // starts from default codes rather than values derived from the removed entry.
                using (SqlCommand getCmd = new SqlCommand(updateAbsenceCode, LocalSQLDBConnection))
                {
                    getCmd.Parameters.AddWithValue("@SLI_ID", sliId);
                    // @Date is the entry's day at 00:00. An entry at 08:15 gives that day at
                    // midnight, so the equality on StartDate/RealStartDate only matches rows
                    // stored without a time part.
                    getCmd.Parameters.AddWithValue("@Date", cardTimestamp.Date);
                    await getCmd.ExecuteNonQueryAsync();
                }

                // Then delete the card log entry
                string UpdateAndDeleteQuery = $@"
-- Declare @GetDate As DateTime = SWITCHOFFSET(Convert(DatetimeOffset, GetUTCDate()), '{userManagement.TimeZoneOffsetString}')

Update Absence_CardLog Set isCalculated = 'False'
Where
SLI_ID = @SLI_ID
And Convert(Date, timestamp) = @Date

-- Delete the card log entry
DELETE Absence_CardLog
WHERE
ID = @CardLogID

-- Log the deletion to Absence_Log for audit trail
-- Using a negative action number to indicate deletion (-10 for check-in deletion, -20 for check-out deletion)
-- INSERT INTO Absence_Log (owner, ownerdomain, SLI_ID, Action, SkemaBegivenhed_ID, SkemaBrikkerAdminServers_ID, timestamp)
-- VALUES (@Username, @Domain, @SLI_ID, @Action, NULL, NULL, @GetDate)
";

                // The command variable name is reused from the earlier blocks; each using block
                // disposes its own SqlCommand.
                using (SqlCommand getCmd = new SqlCommand(UpdateAndDeleteQuery, LocalSQLDBConnection))
                {
                    getCmd.Parameters.AddWithValue("@CardLogID", cardLogId);
                    getCmd.Parameters.AddWithValue("@Date", cardTimestamp.Date);
                    getCmd.Parameters.AddWithValue("@SLI_ID", sliId);
                    
                    await getCmd.ExecuteNonQueryAsync();
                }

                // The stored procedure gets only the student ID and recomputes presence from the
                // card log rows that remain.
                using (SqlCommand recalcCmd = new SqlCommand("SP_Absence_UpdateCurrentPresenceCard", LocalSQLDBConnection))
                {
                    recalcCmd.CommandType = CommandType.StoredProcedure;
                    recalcCmd.Parameters.AddWithValue("@SLI_ID", sliId);
                    await recalcCmd.ExecuteNonQueryAsync();
                }
            }
        }

        /// <summary>
        /// Fills CardAdminDataList with card log entries. Without a precise search it shows every
        /// entry from the server's current day; with one it shows all entries of the given student.
        /// Entries are ordered by student login, newest first.
        /// </summary>
        private async Task CardAdminShowCardInDataList()
        {
            this.CardAdminDataList.Visible = true;
            DataTable dt = DefineSearchDataTable("CardAdmin");

            string username = "";
            if (this.Precise.Checked)
            {
                // Only the Precise path sets a username; otherwise it stays empty and the SQL
                // falls back to the today filter.
                username = dataBindGrid.SearchObject;
            }

            // The WHERE clause is chosen while the string is built. DATEDIFF(day, timestamp,
            // getdate()) = 0 keeps rows from the same calendar day as the server clock, while the
            // username branch uses the bound parameter.
            string strSQL = $@"
SELECT Absence_CardLog.timestamp, Absence_CardLog.action
, IsNull(SLI.GivenName + ' ' + SLI.SurName, '') AS DISPLAYNAME
, IsNull(SLI.SLI_ID_Student, '') As LOGIN
, IsNull(Absence_CardTerminals.Name, '') AS TerminalName
FROM Absence_CardLog
Left JOIN Absence_CardTerminals ON Absence_CardLog.terminal_id = Absence_CardTerminals.NAME
LEFT JOIN SLI ON Absence_CardLog.SLI_ID = SLI.ID
Where
{(string.IsNullOrWhiteSpace(username) ? "DATEDIFF(day, Absence_CardLog.timestamp, getdate()) = 0" : "SLI.SLI_ID_Student = @Username")}
ORDER BY SLI.SLI_ID_Student, Absence_CardLog.timestamp desc, Absence_CardLog.action
";

            using (SqlConnection LocalSQLDBConnection = await userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
            {
                using (SqlCommand sqlCmd = new SqlCommand(strSQL, LocalSQLDBConnection))
                {
                    // The parameter is added in both cases; when the today filter is used the SQL
                    // does not refer to it.
                    sqlCmd.Parameters.AddWithValue("Username", username);
                    using (SqlDataReader d = await sqlCmd.ExecuteReaderAsync())
                    {
                        while (d.Read())
                        {
                            DataRow dr = dt.NewRow();
                            dr["LOGIN"] = d["LOGIN"].ToString();
                            dr["DISPLAYNAME"] = d["DISPLAYNAME"].ToString().Trim();
                            dr["TYPE"] = "S";
                            // Names longer than 60 characters are cut and given an ellipsis. A
                            // 70-character name becomes its first 60 characters plus "...", 63 in
                            // all.
                            dr["ShortDisplayName"] = (d["DISPLAYNAME"].ToString().Length > 60 ? d["DISPLAYNAME"].ToString().Substring(0, 60) + "..." : d["DISPLAYNAME"].ToString());
                            dr["TimeStamp"] = d["timestamp"].ToString();
                            // The left join to Absence_CardTerminals turns into '' when no
                            // terminal matches. Such rows are shown as manual ("MAN") entries with
                            // a dash for the terminal.
                            if (string.IsNullOrWhiteSpace(d["TerminalName"].ToString()))
                            {
                                dr["TerminalName"] = " - ";

                                // Action 1 is shown green as check-in and 2 red as check-out. Any
                                // other value leaves TypeName unset for the row.
                                switch ((int)d["Action"])
                                {
                                    case 1:
                                        dr["TypeName"] = "<span style='color: Green;' title='" + GetTranslationText("_in") + "'>MAN</span>";
                                        break;

                                    case 2:
                                        dr["TypeName"] = "<span style='color: Red;' title='" + GetTranslationText("_out") + "'>MAN</span>";
                                        break;
                                }
                            }
                            else
                            {
                                dr["TerminalName"] = d["TerminalName"].ToString();

                                // Terminal-based entries get the same in/out colour coding, using
                                // card icons instead of the MAN label.
                                switch ((int)d["Action"])
                                {
                                    case 1:
                                        dr["TypeName"] = "<img src='../images/button_images/IconCardGreen.png' title='" + GetTranslationText("_in") + "' style='max-width:18px; max-height:18px;' />";
                                        break;

                                    case 2:
                                        dr["TypeName"] = "<img src='../images/button_images/IconCardRed.png' title='" + GetTranslationText("_out") + "' style='max-width:18px; max-height:18px;' />";
                                        break;
                                }
                            }
                            dt.Rows.Add(dr);
                        }
                        d.Close();
                    }
                }
            }

            // Create a new view of this table with sorting and assign it as a datasource for the datalist 
            DataView dv = new DataView(dt);
            // Every row is given TYPE "S", so this sort key is equal for all rows.
            dv.Sort = "TYPE";
            CardAdminDataList.DataSource = dv;
            CardAdminDataList.DataBind();
            CardAdminDataList.Visible = true;
            // The card list replaces the normal search list on the page.
            SearchDataList.Visible = false;
        }


        /// <summary>
        /// Inserts a manual card log entry for one student, using the current server time and the
        /// enum's integer value as action. The display code reads 1 as check-in and 2 as check-out.
        /// </summary>
        private async Task CardCheckinFunction(CardRegistrationStatus CardRegistrationStatus)
        {
            string username;
            if (this.Precise.Checked)
            {
                username = dataBindGrid.SearchObject;
            }
            else
            {
                DataTable checkedIDS = (DataTable)Session["SelectedIDs"];
                // With no precise search and no selected rows the method returns quietly and
                // inserts nothing.
                if (checkedIDS == null || checkedIDS.Rows.Count == 0) return;

                // Only the first selected row is used, even when several users are selected.
                username = checkedIDS.Rows[0]["UserName"].ToString();

            }

            using (SqlConnection LocalSQLDBConnection = await userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
            {
                // The subquery resolves the student's SLI ID from the login. iscalculated is 0 so
                // the entry counts as not yet calculated.
                string SQLUsers = @"
INSERT INTO Absence_CardLog (SLI_ID, timestamp, action, iscalculated)
VALUES ((SELECT ID FROM SLI WHERE SLI_ID_Student = @Username), @timestamp, @action, 0)
";
                using (SqlCommand SQLCmd = new SqlCommand(SQLUsers, LocalSQLDBConnection))
                {
                    SQLCmd.Parameters.AddWithValue("username", username);
                    // DateTime.Now is the web server's local time, not the SQL server's
                    // offset-adjusted time used elsewhere.
                    SQLCmd.Parameters.AddWithValue("timestamp", DateTime.Now);
                    SQLCmd.Parameters.AddWithValue("action", (int)CardRegistrationStatus);
                    await SQLCmd.ExecuteNonQueryAsync();
                }
            }
        }

        /// <summary>
        /// Prepares and opens the check-in/check-out popup for one student. It decides which
        /// buttons to offer from that student's latest card action today.
        /// </summary>
        protected async Task CardAdminCreateCard()
        {
            DataTable checkedIDS = (DataTable)Session["SelectedIDs"];

            string username;
            if (this.Precise.Checked)
            {
                // A precise search takes priority over any rows stored in the session selection.
                username = dataBindGrid.SearchObject;
            }
            // Only one UserID is allowed!
            else if (checkedIDS != null && checkedIDS.Rows.Count > 0)
            {
                NoneSelectedHeaderLbl.Text = GetTranslationText("too_many_selected");
                NoneSelectedTextLbl.Text = GetTranslationText("you_can_only_edit_one_user_at_a_time");
                // When rows are selected, the "too many selected" texts are written to the labels
                // but the dialog is not shown. The method then goes on with the first row's
                // UserName.
                username = Convert.ToString(checkedIDS.Rows[0]["UserName"]);
            }
            else
            {
                // With neither a precise search nor a selection, only the "select a user" dialog
                // is shown and the popup is not opened.
                NoneSelectedTextLbl.Text = GetTranslationText("to_perform_the_desired_function_you_must_first_select_a_user_or_a_course");
                NoneSelectedDialog.Show();
                return;
            }

            // Check whether check-in or check-out is done previously
            using (SqlConnection LocalSQLDBConnection = await userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
            {
                // TOP 1 ordered by timestamp desc returns only the student's most recent action on
                // the server's current day.
                string SQLUsers =
@"
SELECT TOP 1 action
FROM Absence_CardLog
WHERE
SLI_ID = (SELECT ID FROM SLI WHERE SLI_ID_Student = @Username)
AND DATEDIFF(day, Absence_CardLog.timestamp, getdate()) = 0
ORDER BY timestamp desc
";
                using (SqlCommand SQLCmd = new SqlCommand(SQLUsers, LocalSQLDBConnection))
                {
                    SQLCmd.Parameters.AddWithValue("Username", username);
                    using (SqlDataReader d = await SQLCmd.ExecuteReaderAsync())
                    {
                        if (d.HasRows)
                        {
                            // HasRows guarantees that this Read finds the single row.
                            d.Read();

                            // Already checked in today
                            if ((int)d["action"] == 1)
                            {
                                // A last action of 1 (check-in) allows only a check-out next.
                                LblCardAdminConfirmHeaderText.Text = GetTranslationText("the_user_has_already_been_checked_in");
                                LblCardAdminConfirmText.Text = GetTranslationText("the_user_has_already_been_checked_in_today_so_you_can_only_check_the_user_out");
                                btnCardAdminCheckIn.Visible = false;
                                btnCardAdminCheckOut.Visible = true;
                            }
                            else
                            {
                                // Any other last action today allows only a check-in.
                                btnCardAdminCheckIn.Visible = true;
                                btnCardAdminCheckOut.Visible = false;
                            }
                        }
                        else
                        {
                            // With no entry today both buttons are offered.
                            btnCardAdminCheckIn.Visible = true;
                            btnCardAdminCheckOut.Visible = true;
                        }
                    }
                }
            }
            // The popup opens after the reader and connection are disposed, with the button
            // visibility chosen above.
            ShowCardAdminCheckinPopup.Show();
        }

        /// <summary>
        /// Only changes the color of the font in the AD search result
        /// </summary>
        #region SetCheckBoxesDisableEnable
        [Obsolete("Must be optimized or deleted. Sets the color to red if user is disabled")]
        public void SetCheckBoxesDisableEnable()
        {
            // sDomain and oDomain cache the last domain connection. A new connection is opened
            // only when a row's domain differs from the previous row's, so consecutive rows of the
            // same domain share one connection.
            string sDomain = "";
            DirectoryEntry oDomain = null;
            foreach (DataListItem Item in SearchDataList.Items)
            {

                var ObjectTypeLabel = (Label)Item.FindControl("lblObjectTypeShort");

                // Rows whose short object type is "a" (any case) are skipped and never checked
                // against the directory.
                if (ObjectTypeLabel.Text.ToLower() != "a")
                {
                    Label sLoginName = (Label)Item.FindControl("lblLoginName");
                    Label sObjectName = (Label)Item.FindControl("lblObjectName");
                    CheckBox ChckbxDisabled = (CheckBox)Item.FindControl("ChckbxDisabled");
                    Label sDomainName = (Label)Item.FindControl("lblDomain");

                    // Step1 - Determine whether connection to the AD Domain should be changed
                    if (sDomain != sDomainName.Text.ToLower())
                    {
                        // If Connect2Domain returns null, rows of this domain are left unchanged
                        // until a row with another domain name is reached.
                        oDomain = Global_asax.Connect2Domain(sDomainName.Text);
                        sDomain = sDomainName.Text.ToLower();
                    }

                    if (oDomain != null)
                    {
                        try
                        {
                            Boolean UserIsDisabled = AD_WEB.IsUserDisabledInAD(sLoginName.Text, oDomain);

                            // Only disabled users are changed; enabled users keep their current
                            // colour and checkbox state.
                            if (UserIsDisabled == true)
                            {
                                sLoginName.ForeColor = Color.Red;
                                sObjectName.ForeColor = Color.Red;
                                ChckbxDisabled.Checked = true;
                            }
                        }
                        catch (UMSException ex)
                        {
                            // Only UMSException is caught and logged as Information; other
                            // exceptions from the lookup propagate and end the loop.
                            Global_asax.objEventLog.WriteEntry("(" + userManagement.GetActualAsyncMethodName() + ") User not found in UMS Database - " + string.Join(",", ex), EventLogEntryType.Information);
                        }
                    }
                }
            }

        }
        #endregion SetCheckBoxesDisableEnable


        /// <summary>
        /// Lists exclude rules whose EndDate is today or later into ExcludeAdminDataList. Each
        /// rule's object type is mapped to a type letter with a localized type name, and its
        /// validity is shown as a date range or as a permanent rule.
        /// </summary>
        private async Task AbsenceExcludeAdminGetExeptions()
        {
            UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];
            DataTable dt = DefineSearchDataTable("");

            // DATEDIFF(day, GETDATE(), EndDate) >= 0 keeps rules ending today or later; expired
            // rules are dropped.
            string SQLLearningAreas = "SELECT * FROM Absence_ExcludeRules WHERE DATEDIFF(day, GETDATE(), EndDate) >= 0 ORDER BY ObjectType, ObjectName";
            using (SqlConnection LocalSQLDBConnection = await userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
            {
                // The SqlCommand here is created inline and is not inside its own using block;
                // only the reader and connection are disposed.
                using (SqlDataReader d = await new SqlCommand(SQLLearningAreas, LocalSQLDBConnection).ExecuteReaderAsync())
                {
                    while (d.Read())
                    {
                        DataRow dr = dt.NewRow();
                        dr["ID"] = (int)d["ID"];
                        dr["LOGIN"] = d["ObjectName"].ToString();
                        dr["DISPLAYNAME"] = d["ObjectDisplayName"].ToString();
                        int ObjectType = (int)d["ObjectType"];
                        ELDANOR.Data.Models.UserVariablesCore _userVariables = UserVariablesObject;
                        // ObjectType 0 maps to "A", 1 to "S" and 2 to "C". Any other value leaves
                        // TYPE and TypeName empty.
                        switch (ObjectType)
                        {
                            // Select Activity(0) items
                            case 0:
                                dr["TYPE"] = "A";
                                switch (_userVariables.LanguageID)
                                {
                                    case LanguageTypes.Danish:
                                        dr["TypeName"] = "Aktivitet";
                                        break;
                                    case LanguageTypes.English:
                                        dr["TypeName"] = "Course";
                                        break;
                                    case LanguageTypes.English_US:
                                        dr["TypeName"] = "Course";
                                        break;
                                    case LanguageTypes.German:
                                        dr["TypeName"] = "Kurs";
                                        break;
                                    default:
                                        dr["TypeName"] = "Course";
                                        break;
                                }
                                break;

                            // Select Student(1) items
                            case 1:
                                dr["TYPE"] = "S";
                                switch (_userVariables.LanguageID)
                                {
                                    case LanguageTypes.Danish:
                                        dr["TypeName"] = "Studerende";
                                        break;
                                    case LanguageTypes.English:
                                        dr["TypeName"] = "Students";
                                        break;
                                    case LanguageTypes.English_US:
                                        dr["TypeName"] = "Students";
                                        break;
                                    case LanguageTypes.German:
                                        dr["TypeName"] = "Studenten";
                                        break;
                                    default:
                                        dr["TypeName"] = "Students";
                                        break;
                                }
                                break;

                            // Select Club(2) items
                            case 2:
                                dr["TYPE"] = "C";
                                switch (_userVariables.LanguageID)
                                {
                                    case LanguageTypes.Danish:
                                        dr["TypeName"] = "Fag";
                                        break;
                                    case LanguageTypes.English:
                                        dr["TypeName"] = "Subject";
                                        break;
                                    case LanguageTypes.English_US:
                                        dr["TypeName"] = "Subject";
                                        break;
                                    case LanguageTypes.German:
                                        dr["TypeName"] = "Fach";
                                        break;
                                    default:
                                        dr["TypeName"] = "Subject";
                                        break;
                                }
                                break;
                        }

                        // An EndDate of exactly 1 January 3000 marks a rule with no end, displayed
                        // as "Always" in the user's language.
                        DateTime PermanentEndDate = new DateTime(3000, 1, 1);
                        if ((DateTime)d["EndDate"] == PermanentEndDate)
                        {
                            switch (_userVariables.LanguageID)
                            {
                                case LanguageTypes.Danish:
                                    dr["ShortDisplayName"] = "Altid";
                                    break;
                                case LanguageTypes.English:
                                    dr["ShortDisplayName"] = "Always";
                                    break;
                                case LanguageTypes.English_US:
                                    dr["ShortDisplayName"] = "Always";
                                    break;
                                case LanguageTypes.German:
                                    dr["ShortDisplayName"] = "Immer";
                                    break;
                                default:
                                    dr["ShortDisplayName"] = "Always";
                                    break;
                            }
                        }
                        else
                        {
                            // Other rules show their range, for example "01-02-2025 - 15-02-2025",
                            // using day-month-year with dashes.
                            dr["ShortDisplayName"] = String.Format("{0:dd-MM-yyyy} - {1:dd-MM-yyyy}", (DateTime)d["StartDate"], (DateTime)d["EndDate"]);
                        }
                        dt.Rows.Add(dr);
                    }
                    d.Close();
                }
            }
            // Create a new view of this table with sorting and assign it as a datasource for the datalist 
            DataView dv = new DataView(dt);
            // Sorting on TYPE groups rows as A, C, S in ascending string order. Rows with an empty
            // TYPE come first.
            dv.Sort = "TYPE";
            ExcludeAdminDataList.DataSource = dv;
            ExcludeAdminDataList.DataBind();
            ExcludeAdminDataList.Visible = true;
            SearchDataList.Visible = false;
        }

        /// <summary>
        /// Loads all exclude rules for the users in the given table (read from its UserName column)
        /// into radListOfExclusions. Rules are ordered by name and then dates.
        /// </summary>
        private void PopulateAbsenceExcludeRules(DataTable username)
        {
            List<String> SLI_IDs = new List<String>();
            List<SqlParameter> SLI_IDParameters = new List<SqlParameter>();
            // Expects an users data table
            foreach (DataRow dr in username.Rows)
            {
                // Each user gets its own numbered parameter; three rows give @ObjectName0,
                // @ObjectName1 and @ObjectName2. The logins are passed as values and are not
                // placed into the SQL text.
                string parameterName = "@ObjectName" + SLI_IDs.Count;
                SLI_IDs.Add(parameterName);
                SLI_IDParameters.Add(new SqlParameter(parameterName, dr["UserName"].ToString()));
            }
            // With no rows the method returns before querying, and the grid keeps whatever data it
            // was bound to before.
            if(SLI_IDs.Count == 0)
            {
                return;
            }
            // Populate exception list
            string SQL_Users = @"
Select *
From Absence_ExcludeRules
Where
ObjectName In ("+ String.Join(",", SLI_IDs) + @")
Order By ObjectName, StartDate, EndDate
";
            // This path uses the synchronous connection call, unlike the async methods above.
            using (SqlConnection LocalSQLDBConnection = userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
            {
                SqlCommand SQLCmd = new SqlCommand(SQL_Users, LocalSQLDBConnection);
                SQLCmd.Parameters.AddRange(SLI_IDParameters.ToArray());
                DataSet dataset = new DataSet();
                // The adapter opens the already open connection as is and fills one table into the
                // DataSet, which is then bound to the grid.
                new SqlDataAdapter(SQLCmd).Fill(dataset);
                radListOfExclusions.DataSource = dataset;
                radListOfExclusions.DataBind();
            }
        }

        /// <summary>
        /// Shows the "only one exception may be edited" dialog. It first converts the user's
        /// LanguageTypes value to LanguageCodes to pick the text; languages without their own case
        /// get English.
        /// </summary>
        private void AbsenceExcludeAdminMoreThan1Selected(UserVariables UserVariablesObject)
        {
            switch (GlobalUMSVariables.Convert_LanguageTypes_To_LanguageCodes(UserVariablesObject.LanguageID))
            {
                case LanguageCodes.Danish:
                    NoneSelectedHeaderLbl.Text = "Ugyldigt valg";
                    NoneSelectedTextLbl.Text = "Det er ikke tilladt at rette mere end en undtagelse";
                    break;
                case LanguageCodes.English:
                    NoneSelectedHeaderLbl.Text = "Invalid choice";
                    NoneSelectedTextLbl.Text = "It is not allowed to correct more than one exception";
                    break;
                case LanguageCodes.English_UK:
                    NoneSelectedHeaderLbl.Text = "Invalid choice";
                    NoneSelectedTextLbl.Text = "It is not allowed to correct more than one exception";
                    break;
                case LanguageCodes.German:
                    NoneSelectedHeaderLbl.Text = "Ungültige Auswahl";
                    NoneSelectedTextLbl.Text = "Es ist nicht erlaubt, mehr als eine Ausnahme zu korrigieren";
                    break;
                default:
                    NoneSelectedHeaderLbl.Text = "Invalid choice";
                    NoneSelectedTextLbl.Text = "It is not allowed to correct more than one exception";
                    break;
            }
            NoneSelectedDialog.Show();
        }

        /// <summary>
        /// If doesExist is true, shows a dialog explaining that an undated exception already exists
        /// for the named object, so no second one may be created. Otherwise it opens the exception
        /// creation popup.
        /// </summary>
        public void AbsenceExcludeAdminDoStuff(bool doesExist, string sSelectedName)
        {
            if (doesExist)
            {
                // Only Danish and German have their own texts here; every other language, English
                // included, uses the default branch.
                switch (((UserVariables)Session["UserVariables"]).LanguageID)
                {
                    case LanguageTypes.Danish:
                        NoneSelectedHeaderLbl.Text = "Ugyldigt valg";
                        NoneSelectedTextLbl.Text = "Der er allederede oprettet en undtagelse for " + sSelectedName + ". Da denne undtagelse er uden start- og slutdato, kan der ikke oprettes mere end en undtagelse.";
                        break;
                    case LanguageTypes.German:
                        NoneSelectedHeaderLbl.Text = "Ungültige Auswahl";
                        NoneSelectedTextLbl.Text = "Für " + sSelectedName + " wurde bereits eine Ausnahme erstellt. Da diese Ausnahme kein Start- und Enddatum hat, kann nicht mehr als eine Ausnahme erstellt werden.";
                        break;
                    default:
                        NoneSelectedHeaderLbl.Text = "Invalid choice";
                        NoneSelectedTextLbl.Text = "An exception has already been created for " + sSelectedName + ". As this exception has no start and end dates, no more than one exception can be created.";
                        break;

                }
                NoneSelectedDialog.Show();
            }
            else
            {
                // Setting the iframe's src each time makes the popup load a fresh Absence_Exclude
                // page before the dialog is shown.
                iframe_holder_CreateAbsenceExcludeAdmin.Attributes["src"] = "../popups/Absence_Exclude.aspx";
                CreateExceptionPopupDialog.Show();
            }
        }

    }
}
