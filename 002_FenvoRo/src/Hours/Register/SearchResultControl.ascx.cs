/*
 * Handles date navigation and attendance edits for a register view of timetable appointments.
 * Shared state lives in session: "SelectedAppointmentsNew" holds the selected appointments, while
 * "AbsenceListItem" and "AbsenceActivityGroups" cache the built student list. Date changes clear
 * those caches and set "AbsenceDateChange". Selecting an appointment toggles it in the session
 * list, kept sorted by start time. The status-change, late-minutes and check-in/out handlers read
 * that list and the cached students, return early if either is missing, then write batched
 * parameterised SQL through one command per action.
 */
using Microsoft.Data.SqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Telerik.Web.UI;
using ELDANOR.Common;
using ELDANOR.Common.Absence;
using ELDANOR.Data.Controllers.Absence;
using ELDANOR.Data.Models;

namespace FenvoRo
{
    public partial class SearchResultControl : System.Web.UI.UserControl
    {
        /// <summary>
        /// Sets the RanFunction flag on dataBindGrid, then moves one day forward from the picker
        /// date. Passing +1 makes ChangeDate skip hidden weekends forward, so a Friday goes to the
        /// following Monday. With no date selected, Convert.ToDateTime on null gives
        /// DateTime.MinValue, so the start is the day after that.
        /// </summary>
        public void ScrollNextDate(object sender, System.EventArgs e)
        {
            dataBindGrid.RanFunction = true;
            DateTime tempDate = Convert.ToDateTime(radGotoDate.SelectedDate);
            tempDate = tempDate.AddDays(1);
            ChangeDate(tempDate, 1);
        }

        /// <summary>
        /// Steps CurDate by increment until it leaves Saturday and Sunday, but only when the site
        /// setting hides weekends. For example, Saturday with +1 gives Monday, and Saturday with -1
        /// gives Friday. When weekends are hidden and the date falls on one, increment must be
        /// non-zero, because the loop ends only once the day is a weekday.
        /// </summary>
        public void ChangeDate(DateTime CurDate, int increment)
        {
            UserVariables UVObject = (UserVariables)Session["UserVariables"];

            if (UVObject == null)
            {
                // Passing false to Redirect and then calling CompleteRequest ends the request
                // without aborting the thread; the return stops the rest of the method from
                // running.
                Response.Redirect("/Login/Default.aspx", false);
                Context.ApplicationInstance.CompleteRequest();
                return;
            }
            // Test if ShowWeekends
            DateTime NextOrBeforeDate = CurDate;
            // Settings are looked up by the user's WebSiteID, so each site decides whether
            // weekends are shown.
            if (Global_asax.WebSiteSettings[UVObject.WebSiteID].AbsenceShowWeekends == false)
            {
                while (NextOrBeforeDate.DayOfWeek == DayOfWeek.Saturday || NextOrBeforeDate.DayOfWeek == DayOfWeek.Sunday)
                {
                    NextOrBeforeDate = NextOrBeforeDate.AddDays(increment);
                }
            }

            // The picker gets the adjusted date, not the raw CurDate, so the next navigation
            // starts from a visible day.
            radGotoDate.SelectedDate = NextOrBeforeDate; // Update DateTimePicker with new Date

            // Clearing the selection and the cached student list and activity groups makes them
            // rebuild for the new date; the flag tells any reader of this session key that the
            // date changed.
            Session["SelectedAppointmentsNew"] = null;
            Session["AbsenceListItem"] = null;
            Session["AbsenceActivityGroups"] = null;
            Session["AbsenceDateChange"] = true;
        }

        /// <summary>
        /// Jumps straight to today without the weekend skip, so on a Saturday the picker shows
        /// Saturday even when weekends are hidden. It clears the same session state as ChangeDate.
        /// </summary>
        public void GoToToday(object sender, System.EventArgs e)
        {
            dataBindGrid.RanFunction = true;
            radGotoDate.SelectedDate = DateTime.Today;

            Session["SelectedAppointmentsNew"] = null;
            Session["AbsenceListItem"] = null;
            Session["AbsenceActivityGroups"] = null;
            Session["AbsenceDateChange"] = true;
        }

        /// <summary>
        /// Turns the previous and next arrows off at the protocol date bounds. The comparison is
        /// exact equality, time part included, so a date past a bound, or one with a different time
        /// of day, leaves the arrow enabled.
        /// </summary>
        public void NextPrevArrows(DateTime CurrentDate)
        {
            UserVariables UVObject = (UserVariables)Session["UserVariables"];

            if (UVObject == null)
            {
                Response.Redirect("/Login/Default.aspx", false);
                Context.ApplicationInstance.CompleteRequest();
                return;
            }

            if (CurrentDate == UVObject.Absence.Protocol_MinDate)
            {
                ScrollPrevASPButton.Enabled = false;
            }
            else
            {
                ScrollPrevASPButton.Enabled = true;
            }

            if (CurrentDate == UVObject.Absence.Protocol_MaxDate)
            {
                ScrollNextASPButton.Enabled = false;
            }
            else
            {
                ScrollNextASPButton.Enabled = true;
            }

        }

        /// <summary>
        /// The footer is bound after all data items, so when the footer arrives with Items.Count
        /// below 1, no rows were bound and the empty-data label is shown.
        /// </summary>
        protected void Timeline_ItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            if (Timeline.Items.Count < 1)
            {
                if (e.Item.ItemType == ListItemType.Footer)
                {
                    Label lblEmptyData = (Label)e.Item.FindControl("lblNoRecordsFound");
                    lblEmptyData.Visible = true;
                    lblEmptyData.Text = "No timetable found on the selected date!";
                    // The English text is replaced with the Danish message when the user's
                    // language converts to code 1030.
                    if ((int)GlobalUMSVariables.Convert_LanguageTypes_To_LanguageCodes(((UserVariables)Session["UserVariables"]).LanguageID) == 1030)
                    {
                        lblEmptyData.Text = "Ingen skema fundet på den valgte dag!";
                    }
                }
            }
        }


        /// <summary>
        /// Returns note text for the UI, chosen by controller. With 1, any non-blank item is
        /// returned as is; otherwise a placeholder asking the user to create a note is returned.
        /// With 2, item is built into a context-menu label, for example German with "Math" gives
        /// "Eine neue Notiz zu Math erstellen". Any other controller returns an empty string.
        /// British, Swedish, Finnish and unknown languages all share the English text.
        /// </summary>
        public string AbsenceProtocolSetLanguage(int controller, string item)
        {
            UserVariables UVObject = (UserVariables)Session["UserVariables"];

            if (UVObject == null)
            {
                Response.Redirect("/Login/Default.aspx", false);
                Context.ApplicationInstance.CompleteRequest();
                return "";
            }

            if (controller == 1)
            {
                if (!string.IsNullOrWhiteSpace(item))
                {
                    return item;
                }
                switch (UVObject.LanguageID)
                {
                    case LanguageTypes.Danish:
                        return "Der er ikke oprettet en note - klik for at oprette en";
                    case LanguageTypes.British:
                    case LanguageTypes.BritishCaribbean:
                        return "No note created - click to create one";
                    case LanguageTypes.Swedish:
                        return "No note created - click to create one";
                    case LanguageTypes.Finnish:
                        return "No note created - click to create one";
                    case LanguageTypes.German:
                        return "Keine Notiz erstellt – klicken Sie, um eine zu erstellen";
                    default:
                        return "No note created - click to create one";
                }
            }
            else if (controller == 2)
            { // ConextMenu
                switch (UVObject.LanguageID)
                {
                    case LanguageTypes.Danish:
                        return "Opret ny note på " + item;
                    case LanguageTypes.British:
                    case LanguageTypes.BritishCaribbean:
                        return "Create new note on " + item;
                    case LanguageTypes.Swedish:
                        return "Create new note on " + item;
                    case LanguageTypes.Finnish:
                        return "Create new note on " + item;
                    case LanguageTypes.German:
                        return "Eine neue Notiz zu " + item + " erstellen";
                    default:
                        return "Create new note on " + item;
                }
            }
            return "";
        }

        /// <summary>
        /// Moves the clicked student's status on one appointment, and possibly later ones, to the
        /// next absence code. It updates the cached StudentElement so the redraw shows the new
        /// colours, then writes all changes in a single batched SQL command. Statements are
        /// numbered by index so that each one uses its own itemId/itemAdminServer/tooLate
        /// parameters.
        /// </summary>
        private async Task AbsenceProtocolChangeStatus()
        {
            UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];
            // A missing selection sends the user to login, while a missing student cache just
            // returns without changing anything.
            if (Session["SelectedAppointmentsNew"] == null)
            {
                Response.Redirect("/Login/Default.aspx", false);
                Context.ApplicationInstance.CompleteRequest();
                return;
            }

            List<StudentElement> CurrentList = (List<StudentElement>)Session["AbsenceListItem"];
            if (CurrentList == null)
            {
                return;
            }

            // Find Object in List
            int SLI_ID = Convert.ToInt32(changeStatusSLI_ID.Value);

            // The student is found by SliID in the cached list; if there is no match, the method
            // returns and writes nothing to the database.
            StudentElement Element = CurrentList.FirstOrDefault(x => x.SliID == SLI_ID);

            if (Element == null)
            {
                return;
            }

            // Continue with database function!
            StringBuilder sqlStr = new StringBuilder();

            bool sendSMS = false;
            bool ChangeSelected = false;
            // The next code depends on the site, the current status posted from the page and the
            // session paint mode, so the same click can give different codes in different paint
            // modes.
            AbsenceCodes newStatus = Global_asax.GetNextAbsenceCode(
                UserVariablesObject.WebSiteID,
                (AbsenceCodes)Convert.ToInt32(changeStatusStatus.Value),
                Convert.ToInt32(Session["CurrentPaintMode"]));

            var ID = changeStatusID.Value;
            int adminserver = Convert.ToInt32(changeStatusAdminServer.Value);

            // A past date (for example -1 days) sets updateStat, which also writes the stat
            // tables. Today (0 days) sets sendSMS instead. Future dates set neither.
            var selectedDate = Convert.ToDateTime(radGotoDate.SelectedDate);
            var updateStat = (selectedDate - DateTime.Today).TotalDays < 0;
            if ((selectedDate - DateTime.Today).TotalDays == 0)
            {
                sendSMS = true;
            }

            // The colour table is indexed by the enum's integer value, so each AbsenceCodes value
            // needs an entry there.
            Element.CssClassPerson = Global_asax.AbsenceSettings.AbsenceColor[(int)newStatus].register_PersonCard_cssclass;
            Element.CssClassPersonNoPicture = Global_asax.AbsenceSettings.AbsenceColor[(int)newStatus].register_PersonCard_NoPict_cssclass;

            int index = 0;
            using (SqlConnection LocalSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
            {
                using (SqlCommand SQLCmd = new SqlCommand("", LocalSQLDBConnection))
                {
                    SQLCmd.Parameters.AddWithValue("username", UserVariablesObject.UserName);
                    SQLCmd.Parameters.AddWithValue("domain", UserVariablesObject.Domain);
                    SQLCmd.Parameters.AddWithValue("sliId", SLI_ID);
                    SQLCmd.Parameters.AddWithValue("NewStatus", newStatus);
                    SQLCmd.Parameters.AddWithValue("SendSMS", sendSMS);
                    // index counts every selected appointment, matched or not, so the third one in
                    // the list always uses suffix 3. Matching starts at the clicked Id/Adminserver
                    // pair, and ChangeSelected then pulls in every later appointment. Because the
                    // selection is sorted by start time, that means later lessons on the same day.
                    // When the new status is Present, the loop stops after the clicked
                    // appointment.
                    foreach (UMSAppointment Item in (List<UMSAppointment>)Session["SelectedAppointmentsNew"])
                    {
                        index++;
                        if ((Item.Id == ID && Item.Adminserver == adminserver) || ChangeSelected == true)
                        {
                            // First requires the student's appointments to contain this selected
                            // appointment; otherwise it throws InvalidOperationException.
                            var paintElement = Element.Appointments.First(x => x.Adminserver == Item.Adminserver && x.Id == Item.Id);
                            // Dummy blocks get no UI change and no SQL, but they still turn on
                            // ChangeSelected and can still trigger the Present break.
                            if (paintElement.DummyBlock == false)
                            {
                                paintElement.Status = newStatus;
                                paintElement.CssClassMultiDiv = Global_asax.AbsenceSettings.AbsenceColor[(int)newStatus].register_multidiv_cssclass;

                                var tooLate = paintElement.TooLate;

                                // For past dates the stat statement is added ahead of the regular
                                // one; both share the same index suffix.
                                if (updateStat)
                                {
                                    sqlStr.AppendLine(GetChangeStatusSql(index, true));
                                }
                                sqlStr.AppendLine("");
                                sqlStr.AppendLine(GetChangeStatusSql(index, false));

                                SQLCmd.Parameters.AddWithValue("itemId" + index, Item.Id);
                                SQLCmd.Parameters.AddWithValue("itemAdminServer" + index, Item.Adminserver);
                                SQLCmd.Parameters.AddWithValue("tooLate" + index, tooLate);

                                // Changing a status clears the verified flag on the selection and
                                // on the matching item in the user's appointment list, so both
                                // stay in step; First throws if that item is missing.
                                if (Item.Verified)
                                {
                                    Item.Verified = false; // Unverify
                                    UserVariablesObject.Appointments.First(x => x.AdminServerId == Item.Adminserver && x.TimetableId == Item.Id).Verified = Item.Verified;
                                }
                            }
                            if (newStatus == AbsenceCodes.Present)
                            {
                                break;
                            }
                            ChangeSelected = true;
                        }
                    }

                    // SQL runs only when some non-dummy appointment produced statements. @GetDate
                    // is declared once, as UTC shifted by the site offset, and every appended
                    // statement shares it.
                    if (sqlStr.Length > 0)
                    {
                        SQLCmd.CommandText = string.Format(@"
Declare @GetDate As DateTime = SWITCHOFFSET(Convert(DatetimeOffset, GetUTCDate()), @TimeZoneOffset)

{0}
", sqlStr);
                        SQLCmd.Parameters.AddWithValue("TimeZoneOffset", Global_asax.userManagement.TimeZoneOffsetString);

                        await SQLCmd.ExecuteNonQueryAsync();
                        
                    }
                }
            }
            // The global last-change stamp is set for any past date, even when no statement ran.
            if (updateStat)
            {
                Global_asax.LastAbsenceChange = System.DateTime.Now;
            }
        }

        /// <summary>
        /// Toggles one appointment, keyed by Id plus Adminserver, in the session selection. A new
        /// one is copied from the user's timetable and the list is re-sorted by start time, which
        /// the status propagation depends on; one already selected is removed. An id missing from
        /// the timetable redirects to login. MarkToDay ends up checked only when the selection size
        /// equals the timetable size, for example 6 of 6.
        /// </summary>
        private void AbsenceProtocolSelectAppointment()
        {
            UserVariables UVObject = (UserVariables)Session["UserVariables"];
            if (selectedAppoinmentID?.Value == null || UVObject == null || UVObject.Appointments == null)
            {
                Response.Redirect("/Login/Default.aspx", false);
                Context.ApplicationInstance.CompleteRequest();
                return;
            }

            List<UMSAppointment> selectedAppointment = (List<UMSAppointment>)Session["SelectedAppointmentsNew"];

            UMSAppointment temp = null;
            if (selectedAppointment != null)
            {
                // The admin-server hidden field is converted to an int again on every comparison,
                // so its value must be a valid integer.
                temp = selectedAppointment.FirstOrDefault(p => p.Id == selectedAppoinmentID.Value && p.Adminserver == Convert.ToInt32(selectedAppoinmentAdminServer.Value));
            }
            else
            {
                selectedAppointment = new List<UMSAppointment>();
            }

            if (temp == null)
            {
                //check if already selected!
                TimetableItem item = UVObject.Appointments.FirstOrDefault(x => x.AdminServerId == Convert.ToInt32(selectedAppoinmentAdminServer.Value) && x.TimetableId == selectedAppoinmentID.Value);
                if (item == null)
                {
                    Response.Redirect("/Login/Default.aspx", false);
                    Context.ApplicationInstance.CompleteRequest();
                    return;
                }

                // The copy carries the verified flag and activity, plus a start time formatted as
                // day-month-year hours:minutes for script use.
                UMSAppointment thisAppointment = new UMSAppointment
                {
                    Id = item.TimetableId,
                    Adminserver = item.AdminServerId,
                    RealStartDateTime = item.TimeTableRealStartDateTime,
                    RealEndDateTime = item.TimeTableRealEndDateTime,
                    Verified = item.Verified,
                    RealStartDateTimeForJava = item.TimeTableRealStartDateTime.ToString("dd-MM-yyyy HH:mm"),
                    Activity = item.Activity
                };
                selectedAppointment.Add(thisAppointment);
                selectedAppointment = selectedAppointment.OrderBy(x => x.RealStartDateTime).ToList();
            }
            else
            {
                selectedAppointment.Remove(temp);
            }

            Session["SelectedAppointmentsNew"] = selectedAppointment;
            // The student caches are dropped so that the next build reflects the changed
            // selection.
            Session["AbsenceListItem"] = null;
            Session["AbsenceActivityGroups"] = null;

            if (selectedAppointment.Count == UVObject.Appointments.Count())
            {
                MarkToDay.Checked = true;
            }
            else
            {
                MarkToDay.Checked = false;
            }
        }

        /// <summary>
        /// Saves a minutes-late value for one student on each selected appointment that the student
        /// actually has as a non-dummy block. When the entered minutes exceed the lesson length, a
        /// warning is shown and that lesson is skipped. For example, on a 45-minute lesson, 50 is
        /// rejected and 30 is saved. Unlike in status changes, index grows only for accepted
        /// lessons.
        /// </summary>
        private async Task AbsenceProtocolMinutesLateSave()
        {
            UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];

            if (Session["SelectedAppointmentsNew"] == null)
            {
                return;
            }
            List<UMSAppointment> selectedAppointment = (List<UMSAppointment>)Session["SelectedAppointmentsNew"];

            // Nothing happens without at least one selected appointment and a student id in the
            // hidden field.
            if (selectedAppointment.Count > 0 && !string.IsNullOrEmpty(hfvMinutesSLI_ID.Value))
            {
                //Update Timetable last late, TooLate!
                StringBuilder SQLStr = new StringBuilder();
                DateTime selectedDate = Convert.ToDateTime(radGotoDate.SelectedDate);
                bool updateStat = false;

                // The student is read from the cached list by the posted id; First throws if it is
                // absent.
                var element = ((List<StudentElement>)Session["AbsenceListItem"]).First(x => x.SliID == Convert.ToInt32(hfvMinutesSLI_ID.Value));

                if ((selectedDate - DateTime.Today).TotalDays < 0)
                {
                    updateStat = true;
                }
                int index = 0;
                // The command collects parameters while statements are built; a connection is
                // opened and attached only if some statement was produced.
                using (SqlCommand SQLCmd = new SqlCommand())
                {
                    foreach (UMSAppointment Item in selectedAppointment)
                    {
                        var item = element.Appointments.FirstOrDefault(x => x.Adminserver == Item.Adminserver && x.Id == Item.Id && x.DummyBlock == false);
                        if (item != null)
                        {
                            double totalTime = item.RealEndDateTime.Subtract(item.RealStartDateTime).TotalMinutes;
                            if (totalTime < RadMinutesToAdd.Value)
                            {
                                lblWarningText.Text = "Det indtastede minuttal må ikke overstige lektionslængden!";
                                // The startup script adds a load handler that shows the warning
                                // window and then removes itself, so the window opens once per
                                // postback.
                                string script = "function f(){$find(\"" + RadWarningWindow.ClientID + "\").show(); Sys.Application.remove_load(f);}" +
                                                "Sys.Application.add_load(f);";
                                ScriptManager.RegisterStartupScript(Page, Page.GetType(), "warningWindow", script, true);
                            }
                            else
                            {
                                index++;

                                if (updateStat)
                                {
                                    // For past dates the stat tables get an upsert: an UPDATE,
                                    // then an INSERT when @@ROWCOUNT shows that no row matched.
                                    // After that, the timetable's verified flag is cleared and
                                    // TooLate is copied to the timetable-student row.
                                    SQLStr.AppendLine($@"
UPDATE absence_stat_register SET owner = @Username, ownerdomain = @Domain, SLI_ID = @SLI_ID, SkemaBegivenhed_ID = @itemId{index}, SkemaBrikkerAdminServers_ID = @Adminserver{index}
, export2adminsys = 1, autoregister = 0, timestamp = @GetDate, TooLate = @TooLate
WHERE
(SkemaBegivenhed_ID = @itemId{index})
And (SkemaBrikkerAdminServers_ID = @Adminserver{index})
And (SLI_ID = @SLI_ID)

If @@ROWCOUNT = 0
INSERT INTO absence_stat_register (owner, ownerdomain, SLI_ID, SkemaBegivenhed_ID, SkemaBrikkerAdminServers_ID, TooLate)
VALUES (@Username, @Domain, @SLI_ID, @itemId{index}, @Adminserver{index}, @TooLate)

UPDATE Absence_Stat_TimeTableNewEntries SET verified = 0 Where SkemaBegivenhed_ID = @itemId{index} And SkemaBrikkerAdminServers_ID = @Adminserver{index} And verified = 1

UPDATE Absence_Stat_TimeTable_Students set TooLate = @TooLate
WHERE
(SkemaBegivenhed_ID = @itemId{index})
And (SkemaBrikkerAdminServers_ID = @Adminserver{index})
And (SLI_ID = @SLI_ID)
");
                                }

                                // The same update-or-insert on the regular register, plus clearing
                                // verified on the timetable entry, runs for every date.
                                SQLStr.AppendLine($@"
UPDATE absence_register SET owner = @Username, ownerdomain = @Domain, SLI_ID = @SLI_ID, SkemaBegivenhed_ID = @itemId{index}, SkemaBrikkerAdminServers_ID = @Adminserver{index}
, export2adminsys = 1, autoregister = 0, timestamp = @GetDate, TooLate = @TooLate
WHERE
(SkemaBegivenhed_ID = @itemId{index})
And (SkemaBrikkerAdminServers_ID = @Adminserver{index})
And (SLI_ID = @SLI_ID)

IF @@ROWCOUNT = 0 
    INSERT INTO absence_register (owner, ownerdomain, SLI_ID, SkemaBegivenhed_ID, SkemaBrikkerAdminServers_ID, TooLate, timestamp) 
    VALUES (@Username, @Domain, @SLI_ID, @itemId{index}, @Adminserver{index}, @TooLate, @GetDate)

UPDATE Absence_TimeTableNewEntries SET verified = 0 Where SkemaBegivenhed_ID = @itemId{index} And SkemaBrikkerAdminServers_ID = @Adminserver{index} And verified = 1
");

                                // The cached value is rounded to the nearest integer with ties to
                                // even, so 7.6 gives 8 and 2.5 gives 2. Convert.ToInt32 rounds the
                                // SQL @TooLate parameter the same way.
                                item.TooLate = (int)Math.Round(Convert.ToDouble(RadMinutesToAdd.Value));
                                SQLCmd.Parameters.AddWithValue("itemId" + index, item.Id);
                                SQLCmd.Parameters.AddWithValue("Adminserver" + index, item.Adminserver);
                            }
                        }
                    }

                    if (SQLStr.Length > 0)
                    {
                        // Shared parameters are added only here, once, because every appended
                        // statement references the same names.
                        using (SqlConnection LocalSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
                        {
                            SQLCmd.Connection = LocalSQLDBConnection;

                            SQLCmd.CommandText = $@"
Declare @GetDate As DateTime = SWITCHOFFSET(Convert(DatetimeOffset, GetUTCDate()), @TimeZoneOffset)

{SQLStr}
";
                            SQLCmd.Parameters.AddWithValue("TimeZoneOffset", Global_asax.userManagement.TimeZoneOffsetString);
                            SQLCmd.Parameters.AddWithValue("Username", UserVariablesObject.UserName);
                            SQLCmd.Parameters.AddWithValue("Domain", "");
                            // SLI_ID is passed as the hidden field's string value.
                            SQLCmd.Parameters.AddWithValue("SLI_ID", hfvMinutesSLI_ID.Value);
                            SQLCmd.Parameters.AddWithValue("TooLate", Convert.ToInt32(RadMinutesToAdd.Value));
                            await SQLCmd.ExecuteNonQueryAsync(); // UPDATE
                            return;
                        }
                    }
                                
                }
            }
        }

        /// <summary>
        /// Records a manual check-in or check-out for one student. Action picks which time picker,
        /// id field, previous-entry controls and note checkbox are read, and the owner text to
        /// write. Optionally, a chosen earlier card-log row is deleted first. The student's
        /// register rows for the whole day are then marked for export, and the stat rows too for
        /// past days. The card registration runs next, then the student list is rebuilt and the
        /// timeline redrawn.
        /// </summary>
        private async Task AbsenceProtocolCheckInoutOnStudent(CardRegistrationStatus Action)
        {
            UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];
            if (UserVariablesObject == null)
            {
                Response.Redirect("/Login/Default.aspx", false);
                Context.ApplicationInstance.CompleteRequest();
                return;
            }
            if (Session["SelectedAppointmentsNew"] == null)
            {
                return;
            }
            string CheckInOut = "CheckIn";
            var ToDateTime = radCheckinTime;
            HiddenField fieldSLI = hfvCheckinStudentSLI_ID;

            CheckBox chkPreviousCheck = chkPreviousCheckins;
            DropDownList PreviousCheck = ddlPreviousCheckins;
            CheckBox CheckStudentCreateTeacherNote = chkCheckinStudentCreateTeacherNote;
            if (Action == CardRegistrationStatus.CheckOut)
            {
                CheckInOut = "CheckOut";
                ToDateTime = radCheckoutTime;
                fieldSLI = hfvCheckoutStudentSLI_ID;

                chkPreviousCheck = chkPreviousCheckouts;
                PreviousCheck = ddlPreviousCheckouts;
                CheckStudentCreateTeacherNote = chkCheckoutStudentCreateTeacherNote;
            }

            List<UMSAppointment> selectedAppointment = (List<UMSAppointment>)Session["SelectedAppointmentsNew"];

            // Returns silently if the date, time, selection or student id is missing.
            if (radGotoDate.SelectedDate == null || ToDateTime.SelectedTime == null || selectedAppointment.Count == 0 || string.IsNullOrWhiteSpace(fieldSLI.Value))
            {
                return;
            }

            // The chosen time is added to the picker's date. Because updateStat compares this
            // against today at midnight, any time on an earlier day counts as past, and any time
            // today does not.
            DateTime currentDate = radGotoDate.SelectedDate.Value.Date.Add(ToDateTime.SelectedTime.Value);
            bool updateStat = (currentDate - DateTime.Today).TotalDays < 0;

            int SLI_ID = Convert.ToInt32(fieldSLI.Value);

            // The connection is opened outside a using block; the finally block disposes it on
            // every path after this point.
            SqlConnection LocalSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web");

            try
            {
                // A previous card-log entry is deleted by the ID held in the dropdown value, but
                // only when its checkbox is ticked and an item is selected.
                if (chkPreviousCheck.Checked && PreviousCheck.SelectedItem != null)
                {
                    // Delete entry from log!
                    string deleteCmdStr = "DELETE FROM Absence_CardLog WHERE ID = @ID";
                    using (SqlCommand deleteCmd = new SqlCommand(deleteCmdStr, LocalSQLDBConnection))
                    {
                        deleteCmd.Parameters.AddWithValue("@ID", Convert.ToInt32(PreviousCheck.SelectedItem.Value));
                        await deleteCmd.ExecuteNonQueryAsync();
                    }
                }

                SqlCommand SQLCmd = LocalSQLDBConnection.CreateCommand();
                // Rows are matched by the entry's end date and the student, so every lesson ending
                // on that day is marked, not only the selected ones. Owner is set to the literal
                // CheckIn or CheckOut text.
                SQLCmd.CommandText = @"
Declare @GetDate As DateTime = SWITCHOFFSET(Convert(DatetimeOffset, GetUTCDate()), @TimeZoneOffset)

" + @"
Update Absence_Register Set export2adminsys = 'True', ownerdomain = '', owner = @CheckInOut, timestamp = @GetDate
From Absence_Register
Join Absence_TimeTableNewEntries On Absence_TimeTableNewEntries.SkemaBegivenhed_ID = Absence_Register.SkemaBegivenhed_ID
	And Absence_TimeTableNewEntries.SkemaBrikkerAdminServers_ID = Absence_Register.SkemaBrikkerAdminServers_ID
 
Where
Absence_TimeTableNewEntries.RealEndDate = @Date
--And Absence_TimeTableNewEntries.RealEndDateTime >= @DateTime
And Absence_Register.SLI_ID = @SLI_ID

" + (updateStat ? @"
Update Absence_Stat_Register Set export2adminsys = 'True', ownerdomain = '', owner = @CheckInOut, timestamp = @GetDate
From Absence_Stat_Register
Join Absence_Stat_TimeTable On Absence_Stat_TimeTable.SkemaBegivenhed_ID = Absence_Stat_Register.SkemaBegivenhed_ID
	And Absence_Stat_TimeTable.SkemaBrikkerAdminServers_ID = Absence_Stat_Register.SkemaBrikkerAdminServers_ID
 
Where
Absence_Stat_TimeTable.EndDate = @Date
--And Absence_Stat_TimeTable.EndDateTime >= @DateTime
And Absence_Stat_Register.SLI_ID = @SLI_ID
" : "") +
"\r\n";
                SQLCmd.Parameters.AddWithValue("TimeZoneOffset", Global_asax.userManagement.TimeZoneOffsetString);
                SQLCmd.Parameters.AddWithValue("Date", currentDate.Date);
                SQLCmd.Parameters.AddWithValue("DateTime", currentDate);
                SQLCmd.Parameters.AddWithValue("SLI_ID", SLI_ID);
                SQLCmd.Parameters.AddWithValue("CheckInOut", CheckInOut);

                await SQLCmd.ExecuteNonQueryAsync(); // UPDATE

                if (Action == CardRegistrationStatus.CheckIn)
                {
                    // Check-in and check-out both reuse the open connection and pass the combined
                    // date and time.
                    await Registration.QrCheckIn(LocalSQLDBConnection, SLI_ID, currentDate);
                }
                else
                {
                    await Registration.QrCheckOut(LocalSQLDBConnection, SLI_ID, null, currentDate);
                }
                
                // The caches are cleared before GenerateList so the list is rebuilt from the
                // current selection with the new registration.
                Session["AbsenceListItem"] = null;
                Session["AbsenceActivityGroups"] = null;
                await GenerateList((List<UMSAppointment>)Session["SelectedAppointmentsNew"]);

                if (CheckStudentCreateTeacherNote.Checked)
                {
                    // A one-shot load script opens the note window for this student when the
                    // matching note checkbox is ticked.
                    string script = "function f(){" +
                                    "openNoteWindow(event, '" + SLI_ID + "', 'Create note'); Sys.Application.remove_load(f);}" +
                                    "Sys.Application.add_load(f);";
                    ScriptManager.RegisterStartupScript(Page, Page.GetType(), "showNotefield", script, true);
                }

                DrawTimelineDay(UserVariablesObject);
            }
            finally
            {
                // Disposal in finally closes the connection even when one of the commands or the
                // registration call throws.
                LocalSQLDBConnection?.Dispose();
            }
        }
    }
}
