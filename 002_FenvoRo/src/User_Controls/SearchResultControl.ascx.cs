/*
 * Handles the action buttons of a search-result user control. One click handler reads the button's
 * CommandArgument as a page function and dispatches it to CSV export, absence-protocol card
 * dialogs, shopping-cart actions, internet blocking of timetable hours, or a general fallback. A
 * second handler runs the confirmed step behind a warning, such as deleting mass users and their
 * groups. Shared state lives in session: the user's variables, the selected-objects tables, the
 * cached absence list and the hours the user may block. MakeSchemaPanel records the allowed hours,
 * and BlockHourMethod acts only on a clicked hour found in that record, so the panel must have
 * been built before a block request can change anything.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using AjaxControlToolkit;
using Microsoft.Data.SqlClient;
using Telerik.Web.UI;
using ELDANOR.Common;
using ELDANOR.Data.Utilities;
using ELDANOR.Data.Models;
using ELDANOR.Data.Controllers;

namespace FenvoRo
{
    public partial class SearchResultControl : System.Web.UI.UserControl
    {
        /// <summary>
        /// Reads the clicked button's CommandArgument as a PageFunctions value and routes it. No
        /// code follows the switch, so a case that breaks ends the handler just like one that
        /// returns. CheckShoppingCart and SaveShoppingCart do nothing here, and every value not
        /// listed, including integers with no named member, falls through to DoStuff. The handler
        /// is async void because Web Forms event handlers must return void.
        /// </summary>
        protected async void PageFunction_Click(object sender, EventArgs e)
        {
            // Set before any branch runs, so even the no-op cases leave the grid marked as having
            // run a function.
            dataBindGrid.RanFunction = true;
            UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];

            // Convert.ToInt32 throws on non-numeric text. Any integer casts to the enum, even one
            // without a named member.
            PageFunctions PageFunction = (PageFunctions)Convert.ToInt32(((Button)sender).CommandArgument);

            switch (PageFunction)
            {
                case PageFunctions.SMSShowNoNumbers:
                    // Only flips the flag and returns; nothing is rebound in this handler.
                    dataBindGrid.ShowNoNumbers = !dataBindGrid.ShowNoNumbers;
                    return;
                case PageFunctions.CSV:
                    // The internet-block page builds its own CSV and skips the licence check
                    // below.
                    if (dataBindGrid.PageID == Global_asax.PageIDs.InternetBlock)
                    {
                        await MakeCSVFileInternetBlock();
                        return;
                    }

                    // Turns a plain CSV request into CSVExport when the settings for the user's
                    // web site grant the export licence. The lookup uses WebSiteID from the
                    // session user object.
                    if (Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].CSVExportLicense)
                        PageFunction = PageFunctions.CSVExport;

                    await DoStuff(PageFunction);
                    return;
                case PageFunctions.ShowBlocks:
                    // Clears the current search scope and object, so the page reloaded by the
                    // redirect starts without them.
                    dataBindGrid.SearchScope = "";
                    dataBindGrid.SearchObject = "";
                    // Passing false together with CompleteRequest ends the request after the
                    // redirect without aborting the thread; the rest of the pipeline is skipped.
                    Response.Redirect(Request.RawUrl, false);
                    Context.ApplicationInstance.CompleteRequest();
                    return;
                case PageFunctions.BlockHour:
                    await BlockHourMethod();
                    return;
                case SearchResultControl.PageFunctions.PaperCutSaveInfo:
                    await PaperCutSaveInfo();
                    break;
                case SearchResultControl.PageFunctions.ExcludeAdminCreateCourse:
                    {
                        // When no search object is set, the search type goes back to its initial
                        // value before the popup opens.
                        if (String.IsNullOrWhiteSpace(dataBindGrid.SearchObject))
                        {
                            dataBindGrid.SearchType = dataBindGrid.InitSearchType;
                        }

                        this.iframe_holder_CreateAbsenceExcludeAdmin.Attributes["src"] = "../popups/Absence_Exclude.aspx?Course=true";
                        this.CreateExceptionPopupDialog.Show();
                        return;
                    }
                case PageFunctions.AbsenceAdminManageExceptionsButton:
                    {
                        // With endResponse true the response ends at the redirect itself.
                        Response.Redirect("ExcludeAdmin.aspx", true);
                        return;
                    }
                case PageFunctions.AbsenceAdminManageCardsButton:
                    {
                        Response.Redirect("CardAdmin.aspx", true);
                        return;
                    }
                case PageFunctions.AbsenceProtocolChangeStatusButton:
                    {
                        // When the user's absence settings do not allow employees to change
                        // status, the click is ignored without any message.
                        if (UserVariablesObject.Absence.AllowEmployeesToChangeAbsenceStatus)
                            await AbsenceProtocolChangeStatus();
                        break;
                    }
                case PageFunctions.AbsenceProtocolCardCheckIn:
                    {
                        AbsenceProtocolCardCheckInFunction();
                        return;
                    }
                case PageFunctions.AbsenceProtocolCardCheckOut:
                    {
                        AbsenceProtocolCardCheckOutFunction();
                        return;
                    }
                case PageFunctions.AbsenceProtocolSelectAppointmentButton:
                    {
                        AbsenceProtocolSelectAppointment();
                        break;
                    }
                case PageFunctions.AbsenceProtocolMinutesLateSaveButton:
                    {
                        await AbsenceProtocolMinutesLateSave();
                        break;
                    }
                case PageFunctions.AbsenceProtocolCheckinOnStudentButton:
                    {
                        // One method serves both buttons; the status value picks check-in or
                        // check-out.
                        await AbsenceProtocolCheckInoutOnStudent(CardRegistrationStatus.Checkin);
                        break;
                    }
                case PageFunctions.AbsenceProtocolCheckoutOnStudentButton:
                    {
                        await AbsenceProtocolCheckInoutOnStudent(CardRegistrationStatus.Checkout);
                        break;
                    }
                case PageFunctions.AbsenceProtocolDeleteCardEntry:
                    {
                        await AbsenceProtocolDeleteCardEntry();
                        break;
                    }
                case PageFunctions.AddToShoppingCart:
                    AddToShoppingCart_Click();
                    break;
                case PageFunctions.RemoveFromShoppingCart:
                    RemoveFromShoppingCart_Click();
                    break;
                case PageFunctions.ShowShoppingCart:
                    ShowShoppingCart_Click();
                    break;
                case PageFunctions.CheckShoppingCart:
                case PageFunctions.SaveShoppingCart:
                    break;
                default:
                    await DoStuff(PageFunction);
                    return;
            }
        }
        /// <summary>
        /// Opens the check-in dialog for the student whose SLI id is in the hidden field. It looks
        /// the student up in the cached absence list and fills a dropdown with that student's
        /// earlier check-ins, the card rows with action "1". It preselects the start time of the
        /// student's first appointment and then calls a client script to show the window. It
        /// returns without doing anything when the field is blank, the id is 0 or the list is not
        /// in session.
        /// </summary>
        private void AbsenceProtocolCardCheckInFunction()
        {
            if (!String.IsNullOrWhiteSpace(hfvCheckinStudentSLI_ID.Value))
            {
                // Convert.ToInt32 throws if the hidden field holds non-numeric text.
                var SLI_ID = Convert.ToInt32(hfvCheckinStudentSLI_ID.Value);
                if (SLI_ID == 0)
                    return;

                if (Session["AbsenceListItem"] == null)
                    return;

                var studentElement = ((List<StudentElement>)Session["AbsenceListItem"]).Find(s => s.SliID == SLI_ID);
                IEnumerable<CardRecord> checkins = studentElement.CardRows.Where(x => x.action == "1");

                if (checkins.Count() > 0)
                {
                    PreviousCheckinsDiv.Visible = true;
                    // The window is made taller to fit the previous check-ins section. When there
                    // are none, only the section is hidden and the height is left as it was.
                    CheckinStudentWindow.Height = 300;
                }
                else
                    PreviousCheckinsDiv.Visible = false;

                // Seconds are dropped from the default time. For example, a real start of 08:15:30
                // becomes 08:15.
                DateTime firstAppRealStart = studentElement.Appointments.First().RealStartDateTime;
                radCheckinTime.SelectedTime = new TimeSpan(firstAppRealStart.Hour, firstAppRealStart.Minute, 0);
                chkPreviousCheckins.Checked = false;
                ddlPreviousCheckins.Items.Clear();

                // Each entry shows its timestamp as dd-MM-yyyy HH:mm:ss, for example 03-02-2024
                // 08:17:05, and carries the card record ID as its value.
                foreach (CardRecord checkin in checkins)
                    ddlPreviousCheckins.Items.Add(new ListItem() { Text = checkin.timestamp.ToString("dd-MM-yyyy HH:mm:ss"), Value = checkin.ID.ToString() });

                // SLI_ID is an int at this point, so only digits are placed into the script call.
                ScriptManager.RegisterStartupScript(this.Page, GetType(), "SetSLIIdForCheckIn", "openCheckinStudent(event, " + SLI_ID.ToString() + ");", true);
            }
        }

        /// <summary>
        /// Mirror of the check-in method for check-outs. It uses card rows with action "2", presets
        /// the real end time of the student's last appointment and fills the check-out controls.
        /// </summary>
        private void AbsenceProtocolCardCheckOutFunction()
        {
            if (!String.IsNullOrWhiteSpace(hfvCheckoutStudentSLI_ID.Value))
            {
                var SLI_ID = Convert.ToInt32(hfvCheckoutStudentSLI_ID.Value);
                if (SLI_ID == 0)
                    return;

                if (Session["AbsenceListItem"] == null)
                    return;

                var studentElement = ((List<StudentElement>)Session["AbsenceListItem"]).Find(s => s.SliID == SLI_ID);
                IEnumerable<CardRecord> checkouts = studentElement.CardRows.Where(x => x.action == "2");
                if (checkouts.Count() > 0)
                {
                    PreviousCheckoutsDiv.Visible = true;
                    CheckoutStudentWindow.Height = 300;
                }
                else
                    PreviousCheckoutsDiv.Visible = false;

                // Last() follows the list's own order. An end time of 15:45:59, for example, gives
                // 15:45.
                DateTime lastAppRealEnd = studentElement.Appointments.Last().RealEndDateTime;
                radCheckoutTime.SelectedTime = new TimeSpan(lastAppRealEnd.Hour, lastAppRealEnd.Minute, 0);
                chkPreviousCheckouts.Checked = false;
                ddlPreviousCheckouts.Items.Clear();

                foreach (CardRecord checkout in checkouts)
                    ddlPreviousCheckouts.Items.Add(new ListItem() { Text = checkout.timestamp.ToString("dd-MM-yyyy HH:mm:ss"), Value = checkout.ID.ToString() });

                ScriptManager.RegisterStartupScript(this.Page, GetType(), "SetSLIIdForCheckOut", "openCheckoutStudent(event, " + SLI_ID.ToString() + ");", true);
            }
        }

        /// <summary>
        /// Deletes the card log entry whose id is in the hidden field, then rebuilds the absence
        /// list and redraws the day timeline. A missing session user sends the browser to the login
        /// page. A missing field or a non-integer value skips both the delete and the refresh. Once
        /// an id parses, the refresh runs whether the delete succeeded or failed.
        /// </summary>
        private async Task AbsenceProtocolDeleteCardEntry()
        {
            dataBindGrid.RanFunction = true;
            UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];

            if (UserVariablesObject == null)
            {
                Response.Redirect("/Login/Default.aspx", false);
                Context.ApplicationInstance.CompleteRequest();
                return;
            }

            // FindControl searches this control's naming container for the hidden field by its id.
            HiddenField hiddenfieldDeleteCardLogId = (HiddenField)this.FindControl("hfvDeleteCardLogId");
            int cardLogId;
            if (hiddenfieldDeleteCardLogId != null && !String.IsNullOrWhiteSpace(hiddenfieldDeleteCardLogId.Value) && int.TryParse(hiddenfieldDeleteCardLogId.Value, out cardLogId))
            {
                try
                {
                    await DeleteCardLogEntry(cardLogId);
                }
                catch (UnauthorizedAccessException uae)
                {
                    // The script adds a load handler that alerts once and then removes itself, so
                    // the alert does not come back on later partial postbacks.
                    string errorMessage = "function f(){alert('" + uae.Message + "'); Sys.Application.remove_load(f);}Sys.Application.add_load(f);";
                    ScriptManager.RegisterStartupScript(Page, Page.GetType(), "deleteError", errorMessage, true);
                }
                catch (Exception ex)
                {
                    string errorMessage = "function f(){alert('The entry could not be deleted. Please try again or contact support. " + ex.Message + " '); Sys.Application.remove_load(f);}Sys.Application.add_load(f);";
                    ScriptManager.RegisterStartupScript(Page, Page.GetType(), "deleteError", errorMessage, true);
                }

                // Drops the cached list, which still holds the deleted row, before the list is
                // generated again from the appointments stored in session.
                Session["AbsenceListItem"] = null;
                await GenerateList((List<UMSAppointment>)Session["SelectedAppointmentsNew"]);
                DrawTimelineDay(UserVariablesObject);
            }
        }

        /// <summary>
        /// Runs the confirmed action once the user accepts a warning dialog; the button's
        /// CommandArgument carries the page function. A function without a case here does nothing
        /// beyond the search-type reset.
        /// </summary>
        protected async void OKWarning_Click(object sender, EventArgs e)
        {
            PageFunctions PageFunction = (PageFunctions)Convert.ToInt32(((Button)sender).CommandArgument);

            if (String.IsNullOrWhiteSpace(dataBindGrid.SearchObject))
            {
                dataBindGrid.SearchType = dataBindGrid.InitSearchType;
            }

            switch (PageFunction)
            {
                case PageFunctions.MultiDelete:
                    // Each selected row is either a single user or a group, marked by Type "A".
                    // For a user, the configuration template is looked up and the user is deleted
                    // with it. For a group, every member is deleted with its own template and then
                    // the group itself. Empty mass-user groups are cleared once after the loop. An
                    // empty or missing selection returns at once.
                    DataTable dtInput = (DataTable)Session["SelectedObjects"];
                    if (dtInput == null || dtInput.Rows.Count == 0) { return; }

                    // A single connection serves the whole loop. Each reader sits in its own using
                    // block, so it is closed before the next row's query runs on that connection.
                    using (var LocalSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
                    {
                        foreach (DataRow Datarw in dtInput.Rows)
                        {
                            if (Datarw["Type"].ToString() != "A")
                            {
                                using (SqlDataReader myReader = await new SqlCommand(@"
SELECT Top 1 ConfigurationTable.Template
FROM MultipleUsers
JOIN ConfigurationTable ON MultipleUsers.ConfigurationTable_ID = ConfigurationTable.Number 
Where
(UserName = @Username)
", LocalSQLDBConnection)
                                { Parameters = { new SqlParameter("Username", Datarw["UserName"].ToString()) } }.ExecuteReaderAsync())
                                {
                                    // A user with no matching configuration row is skipped without
                                    // any message.
                                    if (myReader.HasRows)
                                    {
                                        myReader.Read();
                                        await DeleteMultipleUser(Datarw["UserName"].ToString(), myReader["Template"].ToString());
                                    }
                                }
                            }
                            else
                            {
                                using (SqlDataReader myReader = await new SqlCommand(@"
SELECT MultipleUsers.UserName As UserName, ConfigurationTable.Template AS Template
From MultipleUsers
Join ConfigurationTable ON MultipleUsers.ConfigurationTable_ID = ConfigurationTable.Number
Where
MultipleUsers.GroupName = @GroupName
", LocalSQLDBConnection)
                                { Parameters = { new SqlParameter("GroupName", Datarw["UserName"].ToString()) } }.ExecuteReaderAsync())
                                {
                                    while (myReader.Read())
                                    {
                                        await DeleteMultipleUser(Convert.ToString(myReader["UserName"]), Convert.ToString(myReader["Template"]));
                                    }
                                }

                                // The group is removed only after all of its members, by the name
                                // held in its UserName column.
                                await Global_asax.Search.DeleteMultipleUsersGroup(Datarw["UserName"].ToString());
                            }
                        }
                    }

                    await DeleteEmptyMassUserGroups();
                    break;
                case PageFunctions.GuestDelete:
                    // Only opens the popup with action=delete; the deletion itself happens inside
                    // the popup.
                    this.iframe_holder_guestusers.Attributes["src"] = "../popups/GuestUser.aspx?action=delete";
                    this.GuestUsersPopupDialog.Show();
                    break;
                case PageFunctions.CSV:
                    // Passes the selection, the user, the drill-down and include-future flags, the
                    // search scope and object, and the HTML-decoded display name. It also passes
                    // Response so the file is written to this response.
                    await Global_asax.MakeCSVFile((DataTable)Session["SelectedObjects"], (UserVariables)Session["UserVariables"],
                        DrillDown.Checked, dataBindGrid.SearchScope, dataBindGrid.SearchObject, HttpUtility.HtmlDecode(GetDisplayName().Value), IncludeFutureInCSVCheck.Checked, Response);
                    break;
                case PageFunctions.CardAdminCheckIn:
                    // Both card-admin buttons share one method; the status value chooses check-in
                    // or check-out.
                    await CardCheckinFunction(CardRegistrationStatus.Checkin);
                    break;
                case PageFunctions.CardAdminCheckOut:
                    await CardCheckinFunction(CardRegistrationStatus.Checkout);
                    break;
            }
        }

        public void OpenNewTab_Click(object sender, EventArgs e)
        {
            // Only CommandArgument 7 registers the script; any other value does nothing.
            if (Convert.ToInt32(((Button)sender).CommandArgument) == 7)
                ScriptManager.RegisterStartupScript(this, GetType(), "OpenSchemaInNewTab", "OpenSchemaInNewTab();", true);
        }

        /// <summary>
        /// Counts selected rows in one of two modes. For Timetable, it counts every row whose Type
        /// is neither "G" nor "M" and sets the flag when a G or M row is seen. For any other
        /// function, it counts rows of Type "A" and stops at 2, so the count only separates 0, 1
        /// and more than one. For example, rows A, U, A, A stop after the third row with (2,
        /// false). An empty table gives (0, false).
        /// </summary>
        private (int Count, bool Error) CountSelectedObjects(DataTable selectedObjects, PageFunctions pageFunction)
        {
            int selectedObjectsCount = 0;
            bool groupsSelected = false;

            foreach (DataRow dtRow in selectedObjects.Rows)
            {

                if (pageFunction.Equals(PageFunctions.Timetable))
                {
                    if (dtRow["Type"].ToString() != "G" && dtRow["Type"].ToString() != "M")
                    {
                        // Each counted row overwrites these session values, so the last counted
                        // row is the one left in session.
                        Session["LookupUser"] = dtRow["UserName"];
                        // Read by position: the row's second column.
                        Session["LookupUser_FullNameDisplay"] = dtRow[1];
                        Session["LookupUser_UserType"] = dtRow["Type"];
                        selectedObjectsCount += 1;
                    }
                    else
                        groupsSelected = true;
                }
                else if (dtRow["Type"].ToString() == "A")
                {
                    selectedObjectsCount += 1;

                    if (selectedObjectsCount > 1)
                        break;
                }
            }

            return (selectedObjectsCount, groupsSelected);
        }

        /// <summary>
        /// Appends each checked internet-block item as a row to the DataTable held in
        /// Session["SelectedIDs"] and keeps any rows already there. The item's type, login, name,
        /// id, from and to values are joined with "¤" into a key, and an item whose key was already
        /// added is skipped. For example, two checked items with identical labels add one row. The
        /// return value is the unique keys joined with "|".
        /// </summary>
        private string SaveCheckboxesInternetBlock()
        {
            DataTable dtInput = (DataTable)Session["SelectedIDs"];
            ArrayList AlreadyInserted = new ArrayList();

            foreach (DataListItem item in DataListInternetBlock.Items)
            {
                if (((CheckBox)item.FindControl("Selected")).Checked)
                {
                    Label lblID = (Label)item.FindControl("lblID");
                    Label lblLoginName = (Label)item.FindControl("lblLoginName");
                    Label lblObjectName = (Label)item.FindControl("lblObjectName");
                    Label lblObjectTypeShort = (Label)item.FindControl("lblObjectTypeShort");
                    Label lblBlockFrom = (Label)item.FindControl("lblBlockFrom");
                    Label lblBlockTo = (Label)item.FindControl("lblBlockTo");

                    string TowBeInserted = lblObjectTypeShort.Text + "¤" + lblLoginName.Text + "¤" + lblObjectName.Text + "¤" + lblID.Text + "¤" + lblBlockFrom.Text + "¤" + lblBlockTo.Text;

                    if (!AlreadyInserted.Contains(TowBeInserted))
                    {
                        AlreadyInserted.Add(TowBeInserted);

                        DataRow newRow = dtInput.NewRow();

                        newRow["UserName"] = lblLoginName.Text;
                        newRow["Name"] = lblObjectName.Text;
                        newRow["Type"] = lblObjectTypeShort.Text;
                        // A blank label leaves its column unset, which in a DataTable means DBNull
                        // unless the column defines a DefaultValue.
                        if (!String.IsNullOrEmpty(lblID.Text))
                        {
                            newRow["blockID"] = lblID.Text;
                        }
                        if (!String.IsNullOrEmpty(lblBlockFrom.Text))
                        {
                            newRow["blockFrom"] = lblBlockFrom.Text;
                        }
                        if (!String.IsNullOrEmpty(lblBlockTo.Text))
                        {
                            newRow["blockTo"] = lblBlockTo.Text;
                        }

                        dtInput.Rows.Add(newRow);
                    }
                }
            }

            Session["SelectedIDs"] = dtInput;

            return string.Join("|", AlreadyInserted.ToArray());
        }

        /// <summary>
        /// Builds today's clickable hour list for internet blocking. The timetable component
        /// returns the appointments that have not yet ended today and whose teacher CPR matches the
        /// student record with the user's Studienr. A second query marks as blockable those
        /// appointments that have at least one student whose template has internet-block settings.
        /// It writes the HTML into SchemaHoursList, stores the blockable hours in session for
        /// BlockHourMethod, and shows the panel only when at least one hour was listed.
        /// </summary>
        private async Task MakeSchemaPanel()
        {
            StringBuilder ulList = new StringBuilder();
            List<string> allowedHours = new List<string>();

            bool FoundHoursToday = false;
            var UserVariablesObject = ((UserVariables)Session["UserVariables"]);
            // Single quotes in the user name are doubled inside the literal; O'Neil becomes
            // O''Neil. The date is written as dd-MM-yyyy, and GetDate() drops hours that have
            // already ended.
            string SQLCriteria = String.Format("(SkemaBrikker_Teachers.CPR IN (SELECT TOP 1 cpr FROM Students WHERE Studienr = '{0}')) And (SkemaBrikkerNewEntries.Dato = '{1:dd-MM-yyyy}') And (SkemaBrikkerNewEntries.RealEndDateTime >= GetDate())", UserVariablesObject.UserName?.Replace("'", "''"), DateTime.Now);

            TimeTableDLL.TimeTableDLL TimetableObject = new TimeTableDLL.TimeTableDLL(Global_asax.userManagement.StudentsServer, Global_asax.userManagement.StudentsServerDataBaseName,
                Global_asax.userManagement.StudentsServerUser, Global_asax.userManagement.StudentsServerPassword, Global_asax.userManagement.SQLConnectionEncryption, Global_asax.userManagement.SQLConnectionTrustServerCertificate);

            ELDANOR.Common.ObjectTypes oRequestor = ELDANOR.Common.ObjectTypes.Student;

            var SkemaControlOptions = new TimeTableDLL.ControlOptions()
            {
                ObjectType = oRequestor,
                SQLCriteria = SQLCriteria,
                CallerSystemName = "internetblock",
                Language = UserVariablesObject.LanguageID,
                Prefix = true,
                InternetBlock = true
            };

            // When nothing comes back, the list stays empty: session gets an empty allowed list
            // and the panel is hidden.
            var aAppointments = TimetableObject.TimeTable(SkemaControlOptions);

            if (aAppointments != null && aAppointments.Count > 0)
            {
                string SQLStr = "";

                foreach (var item in aAppointments)
                {
                    // Every clause ends in " Or \r\n". Two appointments give "(A) Or \r\n(B) Or
                    // \r\n", and cutting the last 6 characters leaves "(A) Or \r\n(B)".
                    SQLStr += String.Format("(SkemaBrikkerAdminServers_ID = {0}) and (SkemaBegivenhed_ID = '{1}') Or \r\n", item.AdminServerId, item.TimetableId.Replace("'", "''"));
                }

                SQLStr = @"
Select Distinct SkemaBrikker_Students.SkemaBrikkerAdminServers_ID, SkemaBrikker_Students.SkemaBegivenhed_ID
From Students
Join ConfigurationTable On (Students.TemplateNumber = ConfigurationTable.Number)
Join SkemaBrikker_Students On SkemaBrikker_Students.CPR = Students.CPR
Where 
(ConfigurationTable.InternetBlockSettings_ID Is Not Null) 
And (
" + SQLStr.Remove(SQLStr.Length - 6 /*,REMOVE the last 6 characters: newline + or*/) + @"
)
";
                DataSet RoomIDs = new DataSet();
                using (var LocalSqldbConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync(""))
                {
                    using (var da = new SqlDataAdapter(new SqlCommand(SQLStr, LocalSqldbConnection)))
                    {
                        da.Fill(RoomIDs);
                    };
                }

                var RoomIDsDataRows = RoomIDs.Tables[0].AsEnumerable();

                ulList.Append("<ul class='RightMenuKnapulNew'>");

                foreach (var item in aAppointments)
                {
                    // An hour is read-only when no row from the second query matches both its
                    // admin server id and its timetable id. The (int) cast requires that column to
                    // come back as an int.
                    bool ReadOnly = RoomIDsDataRows.FirstOrDefault(x => (int)x["SkemaBrikkerAdminServers_ID"] == item.AdminServerId && x["SkemaBegivenhed_ID"].ToString() == item.TimetableId) == null;

                    ulList.Append("<li class='RightMenuKnapliNew' ");

                    if (!ReadOnly)
                    {
                        // Stored as "TimetableId,AdminServerId", the exact form BlockHourMethod
                        // checks.
                        allowedHours.Add(item.TimetableId + "," + item.AdminServerId.ToString());
                        // The click writes "blocked,timetableId,adminServerId" into the hidden
                        // ClickedHour field and clicks the BlockHour button. The id is encoded for
                        // a JavaScript string and then for an attribute, because it sits in a
                        // quoted string inside onclick. Read-only hours get no onclick.
                        ulList.Append("onclick=\"var ClickedHour=document.getElementById('DisplayResult_SearchResultCtl_ClickedHour');var btn=document.getElementById('DisplayResult_SearchResultCtl_BlockHour');if (btn){ClickedHour.value='" + item.TimeTableBlocked.ToString() + "," + HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(item.TimetableId)) + "," + item.AdminServerId.ToString() + "';btn.click();return false;};\" ");
                    }

                    // The tooltip starts as the time range plus the body with <br> turned into
                    // newlines. Read-only hours replace it with a translated message, and the
                    // other states append a translated hint.
                    string toolTip = item.StartTime + "-" + item.EndTime + "\r\n" + item.Body.Replace("<br>", "\n");

                    if (!item.TimeTableBlocked)
                    {
                        if (ReadOnly)
                        {
                            toolTip = Global_asax.GetTranslationText("you_do_not_have_access_to_block_this_class");
                            ulList.Append("title='" + HttpUtility.HtmlAttributeEncode(toolTip) + "'>");
                            ulList.Append("<a class=''><span class=''></span><span class='schemaBtnReadOnly'>");
                        }
                        else
                        {
                            toolTip += Global_asax.GetTranslationText("click_to_block_this_hour");
                            ulList.Append("title='" + HttpUtility.HtmlAttributeEncode(toolTip) + "'>");
                            ulList.Append("<a href=\"#\" class=''><span class=''></span><span class=''>");
                        }
                    }
                    else
                    {
                        // A blocked hour takes this branch even when it is read-only, so it shows
                        // the unblock styling without an onclick handler.
                        toolTip += Global_asax.GetTranslationText("click_to_unblock");
                        ulList.Append("title='" + HttpUtility.HtmlAttributeEncode(toolTip) + "'>");
                        ulList.Append("<a href=\"#\" class='schemaBtnRedSelected'><span class=''></span><span class=''>");
                    }

                    // Visible text is HTML-encoded, while the attributes above are
                    // attribute-encoded.
                    ulList.Append(HttpUtility.HtmlEncode(item.StartTime + "-" + item.EndTime + " " + item.Subject));
                    ulList.Append("</span></a></li>");

                    FoundHoursToday = true;
                }

                ulList.Append("</ul>");
            }

            // Written even when empty, so it replaces whatever an earlier render left.
            Session["InternetBlockAllowedHours"] = allowedHours;
            SchemaHoursList.Text = ulList.ToString();
            InternetBlockDiv.Visible = FoundHoursToday;
        }

        /// <summary>
        /// Toggles the internet block for the clicked hour. ClickedHour holds
        /// "blocked,schemaID,adminID", and the pair must be in the allowed list from
        /// MakeSchemaPanel. To block, it inserts a row for every type-1 student whose activity
        /// matches the hour, using the hour's real start and end. It then passes the blocks active
        /// now to InternetBlockAddRemove with true. To unblock, it passes them with false and then
        /// deletes every InternetBlock row for the hour. It ends by reloading the page.
        /// </summary>
        private async Task BlockHourMethod()
        {
            UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];

            string strSql = "";

            string[] aValues = ClickedHour.Text.Split(',');

            string schemaID = aValues[1];
            string adminID = aValues[2];

            var allowedHours = Session["InternetBlockAllowedHours"] as List<string>;
            // A stale or altered value whose pair is not in the session list returns without any
            // change.
            if (allowedHours == null || !allowedHours.Contains(schemaID + "," + adminID))
                return;

            // aValues[0] is the hour's current state, as written by bool.ToString into the
            // onclick. "False" means the hour is not yet blocked, so it gets blocked now.
            if (!Convert.ToBoolean(aValues[0]))
            {
                strSql = @"
INSERT INTO InternetBlock (UserName, BlockFrom, BlockTo, ByUserName, PutInADGroup,RemovedFromADGroup,Old, SkemaBegivenhed_ID,SkemaBrikkerAdminServers_ID, Activity) 
SELECT distinct Students.STUDIENR AS UserName
, SkemaBrikkerNewEntries.RealStartDateTime AS BlockFrom
, SkemaBrikkerNewEntries.RealEndDateTime AS BlockTo
, @UserName AS ByUserName
, InternetBlockSettings.PutInADGroup, 'False' AS RemovedFromADGroup,'False' AS Old, SkemaBrikkerNewEntries.SkemaBegivenhed_ID,SkemaBrikkerNewEntries.SkemaBrikkerAdminServers_ID, SkemaBrikkerNewEntries.Activity as Activity
FROM Students
Join SkemaBrikkerNewEntries On (Students.Aktivitet = SkemaBrikkerNewEntries.Activity) 
Join ConfigurationTable On (ConfigurationTable.Number = Students.PrimaryTemplateNumber) 
Join InternetBlockSettings On (ConfigurationTable.InternetBlockSettings_ID = InternetBlockSettings.ID) 
Where
(SkemaBrikkerNewEntries.SkemaBegivenhed_ID = @SchemaID) AND (SkemaBrikkerNewEntries.SkemaBrikkerAdminServers_ID = @AdminID)
And UserTypes_ID = 1
";
            }

            // Appended to the INSERT in one batch. An INSERT returns no result set, so Tables[0]
            // is this SELECT, and in block mode it already sees the new rows. @GetDate is UTC
            // shifted by the configured offset, so only blocks active at this moment are returned.
            strSql += @"
Declare @GetDate As DateTime = SWITCHOFFSET(Convert(DatetimeOffset, GetUTCDate()), '" + Global_asax.userManagement.TimeZoneOffsetString + @"')

Select Distinct InternetBlock.ID, InternetBlock.UserName, InternetBlock.PutInADGroup
, Students.UserDomain As Domain
From InternetBlock
Join Students On (Students.Studienr = InternetBlock.Username)
Join ConfigurationTable On (ConfigurationTable.Number = Students.PrimaryTemplateNumber)
Join InternetBlockSettings On (ConfigurationTable.InternetBlockSettings_ID = InternetBlockSettings.ID)
Where
(SkemaBegivenhed_ID = @SchemaID) And (SkemaBrikkerAdminServers_ID = @AdminID) 
And (BlockTo >= @GetDate)
And (BlockFrom <= @GetDate)
Order By Students.UserDomain, Username
";

            using (var LocalSqldbConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync(""))
            {
                SqlCommand LocalCommand = new SqlCommand(strSql, LocalSqldbConnection);
                // AddWithValue infers the types from the values, so SchemaID and AdminID are sent
                // as strings.
                LocalCommand.Parameters.AddWithValue("Username", UserVariablesObject.UserName);
                LocalCommand.Parameters.AddWithValue("SchemaID", schemaID);
                LocalCommand.Parameters.AddWithValue("AdminID", adminID);

                DataSet UpdateRows = new DataSet();
                using (var da = new SqlDataAdapter(LocalCommand))
                {
                    da.Fill(UpdateRows);
                };

                if (Convert.ToBoolean(aValues[0])) //Delete
                {
                    //Delete groups if they are added
                    if (UpdateRows.Tables[0].Rows.Count > 0)
                    {
                        // Groups are removed before the DELETE because the rows read above
                        // disappear with it. The DELETE removes every row for the hour, not only
                        // the active ones.
                        Global_asax.InternetBlockAddRemove(UpdateRows, false);
                    }

                    //Delete InternetBlockAfter
                    strSql = "DELETE FROM InternetBlock WHERE (SkemaBegivenhed_ID = @SchemaID) AND (SkemaBrikkerAdminServers_ID = @AdminID)";

                    SqlCommand DeleteCommand = new SqlCommand(strSql, LocalSqldbConnection);
                    DeleteCommand.Parameters.AddWithValue("SchemaID", schemaID);
                    DeleteCommand.Parameters.AddWithValue("AdminID", adminID);
                    await DeleteCommand.ExecuteNonQueryAsync();
                }
                else //Add
                {
                    if (UpdateRows.Tables[0].Rows.Count > 0)
                    {
                        Global_asax.InternetBlockAddRemove(UpdateRows, true);
                    }
                }
            }

            // Reloading the same URL rebuilds the hour list with the new blocked state.
            Response.Redirect(Request.RawUrl, false);
            Context.ApplicationInstance.CompleteRequest();
        }
    }
}
