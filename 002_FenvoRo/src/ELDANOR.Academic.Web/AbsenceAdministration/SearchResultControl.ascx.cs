/*
 * Renders absence search results. It builds student-first or activity-first views from the session
 * lists "SelectedAppointmentsNew" and "AbsenceListItem", binds nested repeaters for them, and
 * registers tooltip targets whose value is a pipe-separated key later handed to the hover control
 * in OnAjaxUpdate. Hover texts for card, notice, note, reason and SMS data are built from data
 * rows. Postback handlers set dataBindGrid.RanFunction to true and read "UserVariables" from
 * session. Changes are written to SQL Server as parameterized batches whose per-appointment
 * parameters get a running number suffix, and each handler updates the matching session objects so
 * later renders reflect them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using AjaxControlToolkit;
using CookComputing.XmlRpc;
using Microsoft.Data.SqlClient;
using Newtonsoft.Json;
using SMSFunctions;
using Telerik.Web.UI;
using Telerik.Web.UI.Calendar;
using ELDANOR.Common.Absence;
using ELDANOR.Data.Models;
using ELDANOR.Data.Utilities.Configurations;
using FenvoRo.Helpers;
using FenvoRo.Models;

namespace FenvoRo
{
    public partial class SearchResultControl : UserControl
    {

        /// <summary>
        /// Groups the selected appointments by activity name plus admin server and keeps, per
        /// group, only students who have at least one non-dummy appointment in it. Example: "Math"
        /// on server 1 at 9:00 and 11:00 and "Math" on server 2 at 10:00 give two groups, because
        /// the server differs. The first group spans 9:00 to the 11:00 appointment's end, and
        /// groups with no qualifying students are left out of the result.
        /// </summary>
        private List<ActivityGroup> BuildActivityGroups(List<UMSAppointment> selectedAppointment, List<StudentElement> students)
        {
            var activityGroups = new List<ActivityGroup>();

            // Group by activity name + admin server
            var groups = selectedAppointment
                .OrderBy(a => a.RealStartDateTime)
                .GroupBy(a => new { a.Activity, Server = a.Adminserver });

            // The appointments are sorted before grouping, and GroupBy keeps the order in which
            // keys first appear, so groups come out ordered by their earliest start.
            foreach (var groupKey in groups)
            {
                var groupAppointments = groupKey.ToList();
                // A LINQ group is never empty, and because of the earlier sort this is the group's
                // earliest appointment; its Id and server stand for the whole group.
                var representativeAppointment = groupAppointments[0];

                // The activity name is HTML-encoded here, and the displayed time span runs from
                // the group's earliest start to its latest end.
                var activityGroup = new ActivityGroup
                {
                    ActivityId = representativeAppointment.Id,
                    AdminServer = representativeAppointment.Adminserver,
                    DisplayText = HttpUtility.HtmlEncode(groupKey.Key.Activity),
                    RealStartDateTime = groupAppointments.Min(a => a.RealStartDateTime),
                    RealEndDateTime = groupAppointments.Max(a => a.RealEndDateTime)
                };

                // For each student in the full list, check if they have appointments in this activity group
                foreach (var student in students)
                {
                    // Check which appointments this student has for this activity group
                    var studentAppForGroup = groupAppointments
                        .Select(apt => student.Appointments
                            .FirstOrDefault(a => a.Id == apt.Id && a.Adminserver == apt.Adminserver))
                        .Where(a => a != null)
                        .ToList();

                    // studentAppForGroup holds the student's own appointment objects, matched on
                    // both Id and Adminserver, in group order. A student whose matches are all
                    // dummy blocks gets no row. Once one real appointment exists, dummy ones are
                    // still shown alongside it.
                    if (studentAppForGroup.Any(a => !a.DummyBlock))
                    {
                        // A fresh row is created so that adding this group's appointments does not
                        // alter the student's full Appointments list, which the student-first view
                        // and other groups still use.
                        var studentRow = CreateStudentRow(student);
                        studentRow.Appointments.AddRange(studentAppForGroup);
                        activityGroup.Students.Add(studentRow);
                    }
                }

                // A group where every student was filtered out would render an empty block, so it
                // is dropped.
                if (activityGroup.Students.Count > 0)
                {
                    activityGroups.Add(activityGroup);
                }
            }

            // An empty selection, or one where no student has a real appointment, yields an empty
            // list.
            return activityGroups;
        }

        /// <summary>
        /// Copies the display fields of a student into a new element without its appointments. The
        /// caller fills Appointments with just the subset that belongs to one activity group.
        /// </summary>
        private static StudentElement CreateStudentRow(StudentElement student)
        {
            return new StudentElement
            {
                Studienr = student.Studienr,
                Fornavne = student.Fornavne,
                Efternavn = student.Efternavn,
                SliID = student.SliID,
                Picture = student.Picture,
                NoteHoverText = student.NoteHoverText,
                StudentReason = student.StudentReason,
                SmsHoverText = student.SmsHoverText,
                AdminAbsentNotices = student.AdminAbsentNotices,
                CardHoverText = student.CardHoverText,
                ShowPictures = student.ShowPictures,
                CssClassPerson = student.CssClassPerson,
                CssClassPersonNoPicture = student.CssClassPersonNoPicture
            };
        }

        /// <summary>
        /// Outer repeater handler for the activity view: for each ActivityGroup item it binds the
        /// group's student rows into the nested student repeater.
        /// </summary>
        protected void ActivityGroupRepeater_ItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            if (e.Item.DataItem is ActivityGroup group)
            {
                var innerRepeater = (Repeater)e.Item.FindControl("ActivityStudentsRepeater");
                if (innerRepeater != null)
                {
                    // The handler is attached before DataBind so that the inner repeater's item
                    // events, raised during binding, reach ActivityStudentsRepeater_ItemDataBound.
                    innerRepeater.ItemDataBound += ActivityStudentsRepeater_ItemDataBound;
                    innerRepeater.DataSource = group.Students;
                    innerRepeater.DataBind();
                }
            }
        }

        /// <summary>
        /// Per student row in an activity group: registers the info tooltip and binds the row's
        /// appointments. Rows without appointments are skipped entirely.
        /// </summary>
        private void ActivityStudentsRepeater_ItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            if (e.Item.DataItem is StudentElement student && student.Appointments.Count > 0)
            {
                // The selected calendar date becomes the date part of the tooltip key, formatted
                // dd-MM-yyyy.
                var currentDate = Convert.ToDateTime(radGotoDate.SelectedDate);
                // The first appointment, the earliest in the group order, supplies the ids used in
                // the tooltip key.
                var firstApp = student.Appointments[0];

                // Set up tooltip for each student in the activity group
                var infoControl = e.Item.FindControl("INFO_Activity");
                if (infoControl != null)
                {
                    // The key has the form SLI_ID|appointment Id|Adminserver|1|date, the same
                    // shape the single-appointment case in ClassListRepeater_ItemDataBound uses.
                    // The last argument marks the first one as a client id.
                    RadToolTipManager_AbsenceDetails.TargetControls.Add(
                        infoControl.ClientID,
                        firstApp.SLI_ID + "|" + firstApp.Id + "|" + firstApp.Adminserver + "|1|" +
                        currentDate.ToString("dd-MM-yyyy"), true);
                }

                // Bind appointments within the activity group for this student
                var appRepeater = (Repeater)e.Item.FindControl("AppointmentsOnActivityStudentRepeater");
                if (appRepeater != null)
                {
                    appRepeater.DataSource = student.Appointments;
                    appRepeater.DataBind();
                }
            }
        }

        /// <summary>
        /// Builds the card-registration hover text: one line per row with the row's time as HH:mm.
        /// It is prefixed "IND: " for action 1 and "UD: " for action 2, and other actions get no
        /// prefix. Example: rows (1, 08:05) and (2, 15:30) give "IND: 08:05&lt;br&gt;UD:
        /// 15:30&lt;br&gt;" after the translated heading.
        /// </summary>
        public string GenerateCardTextNew(DataRow[] rsFullRecordSet)
        {
            var sText = "";
            foreach (var row in rsFullRecordSet)
            {
                // The direct (int) cast requires the action column to hold Int32 values; any other
                // boxed type throws InvalidCastException.
                if ((int)row["action"] == 1)
                    sText += "IND: ";
                if ((int)row["action"] == 2)
                    sText += "UD: ";
                sText += Convert.ToDateTime(row["timestamp"]).ToString("HH:mm") + "<br>";
            }

            // The heading is added only when at least one row produced text, so an empty row array
            // returns an empty string.
            if (!string.IsNullOrWhiteSpace(sText))
                sText = Global_asax.GetTranslationText("card_registrations") + "<br>" + sText;

            // The whole string, including the <br> markup, is HTML-encoded.
            return HttpUtility.HtmlEncode(sText);
        }

        /// <summary>
        /// Formats admin absence notices as "start - end&lt;br&gt;message&lt;br&gt;" entries joined
        /// by Seperator, after collapsing rows that repeat the same start, end and message.
        /// </summary>
        public string GenerateAdminAbsentNoticesText(DataTable rsFullRecordSet)
        {
            var sText = "";
            var tmpView = rsFullRecordSet.AsDataView();
            // ToTable with distinct set to true keeps one row per unique combination of the three
            // columns, removing repeats of the same notice across rows.
            var uniqueNotices = tmpView.ToTable(true,
                "Absence_AdminAbsentNotices_StartDate",
                "Absence_AdminAbsentNotices_EndDate",
                "Absence_AdminAbsentNotices_Message");

            foreach (DataRow notice in uniqueNotices.Rows)
            {
                // A distinct row without a start date makes the whole result empty, discarding any
                // entries built so far.
                if (notice["Absence_AdminAbsentNotices_StartDate"] == DBNull.Value)
                {
                    return "";
                }

                // An open-ended notice has no end date and renders as "start - ".
                sText += Convert.ToDateTime(notice["Absence_AdminAbsentNotices_StartDate"]).ToString("dd-MM-yyyy") + " - " +
                         (notice["Absence_AdminAbsentNotices_EndDate"] == DBNull.Value
                             ? ""
                             : Convert.ToDateTime(notice["Absence_AdminAbsentNotices_EndDate"]).ToString("dd-MM-yyyy")) +
                         "<br>" + notice["Absence_AdminAbsentNotices_Message"] + "<br>" + Seperator;
            }

            // Each entry ends with Seperator, so cutting at its last occurrence removes only the
            // trailing one.
            if (!string.IsNullOrWhiteSpace(sText))
                sText = sText.Substring(0, sText.LastIndexOf(Seperator));

            return HttpUtility.HtmlEncode(sText);
        }

        /// <summary>
        /// Builds the note hover text: notes with a date, ordered by note_time, deduplicated on
        /// owner, date, time and text. Each becomes "OWNER dd-MM-yyyy
        /// HH:mm&lt;br&gt;note&lt;br&gt;", joined by Seperator.
        /// </summary>
        public string GenerateNoteText(DataTable rsFullRecordSet)
        {
            var sText = "";
            var rows = rsFullRecordSet.Select("note_date Is not Null", "note_time Asc");
            // The early return is needed because CopyToDataTable throws InvalidOperationException
            // when given no rows.
            if (rows.Count() == 0)
                return sText;

            foreach (DataRow note in rows.CopyToDataTable().AsDataView().ToTable(true, "owner", "note_date", "note_time", "note").Rows)
            {
                // The owner name is upper-cased, and the timestamp is taken from note_time rather
                // than note_date.
                sText += note["owner"].ToString().ToUpper() + " " + Convert.ToDateTime(note["note_time"]).ToString("dd-MM-yyyy HH:mm") + "<br>" +
                         note["note"] + "<br>" + Seperator;
            }

            if (!string.IsNullOrWhiteSpace(sText))
                sText = sText.Substring(0, sText.LastIndexOf(Seperator));

            return HttpUtility.HtmlEncode(sText);
        }

        /// <summary>
        /// Builds the student's own absence reasons, ordered by note_time and deduplicated on
        /// reason text and creation time, as "dd-MM-yyyy HH:mm&lt;br /&gt;reason&lt;br&gt;" entries
        /// joined by Seperator.
        /// </summary>
        public string GenerateAbsenceReason(DataTable rsFullRecordSet)
        {
            var sText = "";
            var rows = rsFullRecordSet.Select("StudentReason <> ''", "note_time Asc");
            // As in GenerateNoteText, CopyToDataTable cannot take an empty row set, so no matches
            // return an empty string.
            if (rows.Count() == 0)
                return sText;

            foreach (DataRow note in rows.CopyToDataTable().AsDataView().ToTable(true, "StudentReason", "StudentReasonWhenCreated").Rows)
            {
                // The unboxing cast requires StudentReasonWhenCreated to be a DateTimeOffset
                // column with a value; DBNull would throw InvalidCastException.
                sText += ((DateTimeOffset)note["StudentReasonWhenCreated"]).ToString("dd-MM-yyyy HH:mm") + "<br />" + note["StudentReason"] + "<br>" + Seperator;
            }

            if (!string.IsNullOrWhiteSpace(sText))
                sText = sText.Substring(0, sText.LastIndexOf(Seperator));

            return HttpUtility.HtmlEncode(sText);
        }

        /// <summary>
        /// Returns only the first row that has an SMS time, as "dd-MM-yyyy HH:mm&lt;br&gt;"
        /// followed by the message. Unlike the other builders, only the message part is
        /// HTML-encoded.
        /// </summary>
        public string GenerateSMSText(DataTable rsFullRecordSet)
        {
            var rows = rsFullRecordSet.Select("sms_time Is not Null");
            if (rows.Count() == 0)
                return "";
            return Convert.ToDateTime(rows[0]["SMS_time"]).ToString("dd-MM-yyyy HH:mm") + "<br>" + HttpUtility.HtmlEncode(rows[0]["SMS"]);
        }

        /// <summary>
        /// Week number with weeks starting Monday and week 1 being the first week with four or more
        /// days in the new year, under the current thread culture's calendar.
        /// </summary>
        public int GetWeekNumber(DateTime dDate)
        {
            var weekNum = Thread.CurrentThread.CurrentCulture.Calendar.GetWeekOfYear(dDate, CalendarWeekRule.FirstFourDayWeek,
                DayOfWeek.Monday);
            // Any result above 52 is reported as 1, so a date that GetWeekOfYear places in week 53
            // shows as week 1.
            if (weekNum > 52)
                weekNum = 1;
            return weekNum;
        }

        /// <summary>
        /// Student-first view row handler. A student with exactly one appointment gets the full key
        /// on INFOONE: SLI_ID|Id|Adminserver|1|date. Otherwise INFO gets a key with empty Id,
        /// server 0 and flag 0: SLI_ID||0|0|date. The student's appointments are then bound to the
        /// nested repeater.
        /// </summary>
        protected void ClassListRepeater_ItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            if (e.Item.DataItem != null)
            {
                var CurrentDate = Convert.ToDateTime(radGotoDate.SelectedDate);
                var aAppointMentBookings = ((StudentElement)e.Item.DataItem).Appointments;
                // Both branches read the first appointment, so each bound student is expected to
                // have at least one; an empty list throws ArgumentOutOfRangeException.
                if (aAppointMentBookings.Count == 1)
                    RadToolTipManager_AbsenceDetails.TargetControls.Add(e.Item.FindControl("INFOONE").ClientID, aAppointMentBookings[0].SLI_ID + "|" + aAppointMentBookings[0].Id + "|" + aAppointMentBookings[0].Adminserver + "|1|" + CurrentDate.ToString("dd-MM-yyyy"), true);
                else
                    RadToolTipManager_AbsenceDetails.TargetControls.Add(e.Item.FindControl("INFO").ClientID, aAppointMentBookings[0].SLI_ID + "||0|0|" + CurrentDate.ToString("dd-MM-yyyy"), true);
                var rep = (Repeater)e.Item.FindControl("AppointmentsOnStudentRepeater");
                rep.DataSource = ((StudentElement)e.Item.DataItem).Appointments;
                rep.DataBind();
            }
        }

        /// <summary>
        /// Called by the tooltip manager when a registered target is hovered. It loads the
        /// extended-info control into the tooltip's update panel and passes it the pipe-separated
        /// key registered for that target.
        /// </summary>
        protected void OnAjaxUpdate(object sender, ToolTipUpdateEventArgs args)
        {
            var tt = this.Page.LoadControl("AbsenceExtendedInfo.ascx");
            args.UpdatePanel.ContentTemplateContainer.Controls.Add(tt);
            // The grid state is reloaded from session under the key "dataBindGrid9", since
            // "dataBindGrid" + 9 concatenates to that string.
            dataBindGrid = (Global_asax.dataBindGridCls)Session["dataBindGrid" + 9];
            dataBindGrid.RanFunction = true;
            ((AbsenceInfoHover)tt).arguments = args.Value;
        }

        public async void ApproveSelected(object sender, EventArgs e)
        {
            dataBindGrid.RanFunction = true;

            var UserVariablesObject = (UserVariables)Session["UserVariables"];
            // Missing user data, selection or date sends the user to the login page.
            // CompleteRequest, with endResponse false, ends processing without a thread abort.
            if (UserVariablesObject == null || Session["SelectedAppointmentsNew"] == null || !radGotoDate.SelectedDate.HasValue)
            {
                Response.Redirect("/Login/Default.aspx", false);
                Context.ApplicationInstance.CompleteRequest();
                return;
            }

            var IsHistoryDate = false;
            var SQLStr = new System.Text.StringBuilder();

            // Only a strictly earlier date counts as history; today gives 0 days and is not.
            if ((Convert.ToDateTime(radGotoDate.SelectedDate) - DateTime.Today).TotalDays < 0)
            {
                IsHistoryDate = true;
            }

            using (var SQLCmd = new Microsoft.Data.SqlClient.SqlCommand())
            {
                var counter = 0;
                foreach (var Item in (List<UMSAppointment>)Session["SelectedAppointmentsNew"])
                {
                    if (Item.Verified == false)
                    {
                        counter++;

                        // Update-then-insert on @@ROWCOUNT gives one viewlog row per appointment,
                        // user and domain, creating it on first approval.
                        SQLStr.AppendLine(@$"
UPDATE Absence_Viewlog SET verified = 1 Where (SkemaBegivenhed_ID = @itemId{counter}) And (viewed_by = @Username) And (viewed_domain = @Domain) And (SkemaBrikkerAdminServers_ID = @Adminserver{counter})
If (@@ROWCOUNT = 0)
    INSERT INTO Absence_Viewlog (viewed_by, viewed_domain, SkemaBegivenhed_ID, SkemaBrikkerAdminServers_ID, verified, first_viewed, last_viewed)
    VALUES(@Username, @Domain, @itemId{counter}, @Adminserver{counter}, 1, @GetDate, @GetDate)

UPDATE Absence_TimeTableNewEntries SET verified = 1 Where (SkemaBegivenhed_ID = @itemId{counter}) And (SkemaBrikkerAdminServers_ID = @Adminserver{counter}) And (verified = 0)
");

                        if (IsHistoryDate)
                        {
                            SQLStr.AppendLine(@$"
UPDATE Absence_Stat_TimeTableNewEntries SET verified = 1 Where (SkemaBegivenhed_ID = @itemId{counter}) And (SkemaBrikkerAdminServers_ID = @Adminserver{counter}) And (verified = 0)
");
                        }

                        // Parameter names carry the counter so each appointment's statement in the
                        // shared batch binds its own values.
                        SQLCmd.Parameters.AddWithValue("itemId" + counter, Item.Id);
                        SQLCmd.Parameters.AddWithValue("Adminserver" + counter, Item.Adminserver);

                        // The session copies are marked verified before the batch executes. The
                        // session lookup matches on admin server and on Id with null treated as
                        // empty, and First throws if the appointment is not in
                        // UserVariablesObject.Appointments.
                        Item.Verified = true;

                        //Find Item in UserVariablesObject.Appointments and set Verified to true
                        UserVariablesObject.Appointments.First(x => x.AdminServerId == Item.Adminserver & (x.TimetableId ?? "") == (Item.Id ?? "")).Verified = Item.Verified;
                    }
                }

                // When every selected appointment was already verified nothing was appended, and
                // no connection is opened.
                if (SQLStr.Length > 0)
                {
                    using var LocalSQLDBConnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("ELDANOR Web");

                    SQLCmd.Connection = LocalSQLDBConnection;
                    // @GetDate is declared once at the head of the batch: UTC now shifted to the
                    // configured offset and stored in a DateTime, which keeps the shifted
                    // wall-clock time and drops the offset.
                    SQLCmd.CommandText = $@"
Declare @GetDate As DateTime = SWITCHOFFSET(Convert(DatetimeOffset, GetUTCDate()), '{Global_asax.userManagement.TimeZoneOffsetString}')

{SQLStr}
";
                    SQLCmd.Parameters.AddWithValue("Username", UserVariablesObject.UserName);
                    SQLCmd.Parameters.AddWithValue("Domain", UserVariablesObject.Domain);

                    await SQLCmd.ExecuteNonQueryAsync();
                }
            }
        }

        /// <summary>
        /// Delegates to MarkAll with the session's user data, which may be null here because no
        /// login check is made first.
        /// </summary>
        public void MarkAllAppointmentsToday(object sender, EventArgs e)
        {
            dataBindGrid.RanFunction = true;
            var UserVariablesObject = (UserVariables)Session["UserVariables"];
            MarkAll(UserVariablesObject);
        }

        /// <summary>
        /// Toggles the paint mode stored in session. Clicking the active mode turns painting off
        /// (-1), and clicking another mode switches to it and highlights its cell. Example: Present
        /// active, click latepaint gives Late; clicking latepaint again gives -1 with no cell
        /// highlighted.
        /// </summary>
        public void ChangePaint(object sender, EventArgs e)
        {
            // A first click starts from -1. The boxed int unboxes to AbsenceCodes in the
            // comparisons below because an enum may be unboxed from its underlying type.
            if (Session["CurrentPaintMode"] == null)
                Session["CurrentPaintMode"] = -1;

            // All four cells are reset first so at most one is highlighted after the switch.
            dataBindGrid.RanFunction = true;
            PresentPaintCell.CssClass = "Paint";
            LatePaintCell.CssClass = "Paint";
            LegalAbsencePaintCell.CssClass = "Paint";
            IllegalAbsencePaintCell.CssClass = "Paint";
            // The sender's ID is lower-cased, so the case labels match regardless of ID casing. An
            // unknown sender leaves the mode unchanged but every cell unhighlighted.
            switch (((LinkButton)sender).ID.ToLower())
            {
                case ("presentpaint"):
                    if ((AbsenceCodes)Session["CurrentPaintMode"] != AbsenceCodes.Present)
                    {
                        Session["CurrentPaintMode"] = AbsenceCodes.Present;
                        PresentPaintCell.CssClass = "Paint_Active";
                    }
                    else
                        Session["CurrentPaintMode"] = -1;

                    break;
                case ("latepaint"):
                    if ((AbsenceCodes)Session["CurrentPaintMode"] != AbsenceCodes.Late)
                    {
                        Session["CurrentPaintMode"] = AbsenceCodes.Late;
                        LatePaintCell.CssClass = "Paint_Active";
                    }
                    else
                        Session["CurrentPaintMode"] = -1;

                    break;
                case ("legalabsencepaint"):
                    if ((AbsenceCodes)Session["CurrentPaintMode"] != AbsenceCodes.LegalAbsence)
                    {
                        Session["CurrentPaintMode"] = AbsenceCodes.LegalAbsence;
                        LegalAbsencePaintCell.CssClass = "Paint_Active";
                    }
                    else
                        Session["CurrentPaintMode"] = -1;

                    break;

                case ("illegalabsencepaint"):
                    if ((AbsenceCodes)Session["CurrentPaintMode"] != AbsenceCodes.IllegalAbsence)
                    {
                        Session["CurrentPaintMode"] = AbsenceCodes.IllegalAbsence;
                        IllegalAbsencePaintCell.CssClass = "Paint_Active";
                    }
                    else
                        Session["CurrentPaintMode"] = -1;

                    break;
            }
        }

        /// <summary>
        /// Saves the show-pictures checkbox in the session user data and in the database row for
        /// the user's name. With no such row the UPDATE changes nothing and the choice lasts only
        /// for the session.
        /// </summary>
        public async void ShowHidePictures(object sender, EventArgs e)
        {
            dataBindGrid.RanFunction = true;

            var UserVariablesObject = (UserVariables)Session["UserVariables"];
            if (UserVariablesObject == null)
            {
                Response.Redirect("/Login/Default.aspx", false);
                Context.ApplicationInstance.CompleteRequest();
                return;
            }

            UserVariablesObject.Absence.AbsenceShowPicts = chkShowPictures.Checked;

            using var LocalSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("ELDANOR Web");
            using var LocalSQLCmd = new Microsoft.Data.SqlClient.SqlCommand("Update ActivitiesSMSPhoneNumbers Set AbsenceShowPicts = @AbsenceShowPicts Where (UserName = @UserName)", LocalSQLDBConnection);
            LocalSQLCmd.Parameters.AddWithValue("@AbsenceShowPicts", UserVariablesObject.Absence.AbsenceShowPicts);
            LocalSQLCmd.Parameters.AddWithValue("@UserName", UserVariablesObject.UserName);
            await LocalSQLCmd.ExecuteNonQueryAsync();
        }

        /// <summary>
        /// Switches between student-first and activity-first rendering and remembers the choice in
        /// a cookie.
        /// </summary>
        public void GroupByActivity_CheckedChanged(object sender, EventArgs e)
        {
            dataBindGrid.RanFunction = true;
            // The cookie is written before the checks below, so the preference is saved even when
            // no rebinding happens.
            PersistGroupByActivityPreference(chkGroupByActivity.Checked);

            var selectedAppointments = Session["SelectedAppointmentsNew"] as List<UMSAppointment>;
            var fullStudentList = Session["AbsenceListItem"] as List<StudentElement>;

            // With missing session lists or at most one selected appointment, grouping adds
            // nothing, so the current view is left as it is.
            if (selectedAppointments == null || fullStudentList == null || selectedAppointments.Count <= 1)
            {
                return;
            }

            if (chkGroupByActivity.Checked)
            {
                // Switch to activity-first grouping
                ClassThingy.Visible = false;
                ActivityGroupWrapper.Visible = true;

                // Groups are rebuilt from the full student list each time, so they reflect the
                // current session data.
                var activityGroups = BuildActivityGroups(selectedAppointments, fullStudentList);
                ActivityGroupRepeater.DataSource = activityGroups;
                ActivityGroupRepeater.DataBind();

                // Store for persistence across postbacks
                Session["AbsenceActivityGroups"] = activityGroups;
            }
            else
            {
                // Restore original student-first grouping
                ClassThingy.Visible = true;
                ActivityGroupWrapper.Visible = false;

                ClassListRepeater.DataSource = fullStudentList;
                ClassListRepeater.DataBind();

                // Clearing the stored groups keeps a later postback from treating the activity
                // view as active.
                Session["AbsenceActivityGroups"] = null;
            }
        }

        /// <summary>
        /// Sets the checkbox from the cookie. Only the value "true", in any letter case, checks it,
        /// and any other value unchecks it. Without a cookie the checkbox is left unchanged.
        /// </summary>
        private void RestoreGroupByActivityPreference()
        {
            var cookie = Request.Cookies[GroupByActivityCookieName];
            if (cookie != null)
            {
                chkGroupByActivity.Checked = string.Equals(cookie.Value, "true", StringComparison.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// Writes the preference as "true" or "false" for one year. HttpOnly keeps the cookie out
        /// of reach of page script.
        /// </summary>
        private void PersistGroupByActivityPreference(bool isChecked)
        {
            var cookie = new HttpCookie(GroupByActivityCookieName)
            {
                Value = isChecked ? "true" : "false",
                Expires = DateTime.Now.AddYears(1),
                HttpOnly = true
            };
            Response.Cookies.Add(cookie);
        }

        public string GetChangeStatusSql(int index, bool isStat)
        {
            var registerTable = isStat ? "Absence_Stat_TimeTableNewEntries" : "Absence_TimeTableNewEntries";
            var logTable = isStat ? "Absence_Stat_Register" : "Absence_Register";
            return $@"
UPDATE {logTable} SET owner = @username, ownerdomain = @domain , SLI_ID = @sliId, SkemaBegivenhed_ID = @itemId{index} , SkemaBrikkerAdminServers_ID = @itemAdminServer{index}
, status = @NewStatus , export2adminsys = 1, autoregister = 0, timestamp = @GetDate, toolate = @tooLate{index}, send_sms = @SendSMS
WHERE
(SkemaBegivenhed_ID = @itemId{index})
And (SkemaBrikkerAdminServers_ID = @itemAdminServer{index} )
And (SLI_ID = @sliId)

If @@ROWCOUNT = 0
    INSERT INTO {logTable} (owner, ownerdomain, SLI_ID, SkemaBegivenhed_ID, SkemaBrikkerAdminServers_ID, status, send_sms, toolate, timestamp)
    VALUES ( @username, @domain, @sliId, @itemId{index}, @itemAdminServer{index}, @NewStatus,  @SendSMS, @tooLate{index}, @GetDate)

UPDATE {registerTable} SET verified = 0 Where SkemaBegivenhed_ID = @itemId{index} And SkemaBrikkerAdminServers_ID = @itemAdminServer{index} And verified = 1

Update Absence_Log Set timestamp = GetDate(), Action = @NewStatus
Where
SkemaBegivenhed_ID = @itemId{index}
And SkemaBrikkerAdminServers_ID = @itemAdminServer{index}
And owner = @username
And ownerdomain = @domain
And SLI_ID = @sliId
And DATEDIFF(ss, timestamp, GetDate()) < 10
If @@ROWCOUNT = 0
    INSERT INTO Absence_Log (owner, ownerdomain, SLI_ID, Action, SkemaBegivenhed_ID, SkemaBrikkerAdminServers_ID) 
    VALUES(@username, @domain, @sliId, @NewStatus, @itemId{index}, @itemAdminServer{index}) 

";
        }

        /// <summary>
        /// Saves a note for the student in hfvSLI_ID on each selected appointment the student has
        /// as a real (non-dummy) booking, then appends it to the student's in-session note hover
        /// text.
        /// </summary>
        public async void btnSaveNote_Click(object sender, EventArgs e)
        {
            dataBindGrid.RanFunction = true;
            var UserVariablesObject = (UserVariables)Session["UserVariables"];
            if (UserVariablesObject == null)
            {
                Response.Redirect("/Login/Default.aspx", false);
                Context.ApplicationInstance.CompleteRequest();
                return;
            }
            if (Session["SelectedAppointmentsNew"] != null)
            {
                var selectedAppointments = (List<UMSAppointment>)Session["SelectedAppointmentsNew"];
                if (selectedAppointments.Count > 0 && !string.IsNullOrWhiteSpace(hfvSLI_ID.Value))
                {
                    // Count() on the string counts characters, so 500 is allowed and 501 throws.
                    if (txtNote.Text.Count() > 500)
                    {
                        throw new ArgumentException("Note text cannot be longer than 500 characters");
                    }

                    var IsHistoryDate = false;
                    var CurrentTime = DateTime.Now;
                    var SQLStr = new System.Text.StringBuilder();

                    // A strictly earlier date counts as history, so the statistics register update
                    // below applies only to past days.
                    if ((Convert.ToDateTime(radGotoDate.SelectedDate) - DateTime.Today).TotalDays < 0)
                    {
                        IsHistoryDate = true;
                    }

                    var students = (List<StudentElement>)Session["AbsenceListItem"];
                    // First throws if the posted SLI_ID is not in the session student list, and
                    // Convert.ToInt32 throws if the field is not numeric.
                    var Element = students.First(x => x.SliID == Convert.ToInt32(hfvSLI_ID.Value));

                    using (var SQLCmd = new Microsoft.Data.SqlClient.SqlCommand())
                    {
                        var counter = 0;
                        foreach (var Item in selectedAppointments)
                        {
                            // The match uses the student's own appointment, so its flags and ids,
                            // not the selection's, drive the statements.
                            var userVariablesItem = Element.Appointments.FirstOrDefault(x => x.Adminserver == Item.Adminserver && (x.Id ?? "") == (Item.Id ?? "") && x.DummyBlock == false);
                            if (userVariablesItem != null)
                            {
                                counter++;
                                SQLStr.AppendLine($@"
INSERT INTO Absence_Notes (owner, ownerdomain, SLI_ID, note, notedate, createtime, SkemaBegivenhed_ID, SkemaBrikkerAdminServers_ID, notetype, VisibleForStudent)
Values (@username, @domain, @sliId, @text, @currentDate, @currentTime, @itemId{counter}, @Adminserver{counter}, @notetype, @visibleforstudent)
");
                                // Only for past dates and appointments with
                                // AppendTeacherNoteToStudentReason set is the statistics register
                                // row flagged for export to the admin system.
                                if (userVariablesItem.AppendTeacherNoteToStudentReason)
                                {
                                    if (IsHistoryDate)
                                    {
                                        SQLStr.AppendLine(@$"
UPDATE Absence_Stat_Register SET export2adminsys = 'True'
WHERE
(SkemaBegivenhed_ID = @itemId{counter})
And (SkemaBrikkerAdminServers_ID = @Adminserver{counter})
And (SLI_ID = @sliId)
");
                                    }
                                }

                                SQLCmd.Parameters.AddWithValue("itemId" + counter, userVariablesItem.Id);
                                SQLCmd.Parameters.AddWithValue("Adminserver" + counter, userVariablesItem.Adminserver);
                            }
                        }

                        // If the student has none of the selected appointments, no statement is
                        // built and nothing is written.
                        if (SQLStr.Length != 0)
                        {
                            using var LocalSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("ELDANOR Web");
                            SQLCmd.Connection = LocalSQLDBConnection;
                            SQLCmd.CommandText = SQLStr.ToString();
                            SQLCmd.Parameters.AddWithValue("username", UserVariablesObject.UserName);
                            SQLCmd.Parameters.AddWithValue("domain", UserVariablesObject.Domain);
                            SQLCmd.Parameters.AddWithValue("sliId", hfvSLI_ID.Value);
                            SQLCmd.Parameters.AddWithValue("text", txtNote.Text);
                            SQLCmd.Parameters.AddWithValue("currentDate", Convert.ToDateTime(radGotoDate.SelectedDate));
                            SQLCmd.Parameters.AddWithValue("currentTime", DateTime.Now);
                            SQLCmd.Parameters.AddWithValue("notetype", 0);
                            SQLCmd.Parameters.AddWithValue("visibleforstudent", chkNoteVisibleForStudent.Checked);
                            await SQLCmd.ExecuteNonQueryAsync();

                            // The note box is replaced with its HTML-encoded text, and that
                            // encoded text, with single quotes doubled, is what goes into the
                            // hover text.
                            txtNote.Text = HttpUtility.HtmlEncode(txtNote.Text);
                            // A separator is added only between entries, matching the layout that
                            // GenerateNoteText produces.
                            if (!string.IsNullOrWhiteSpace(Element.NoteHoverText))
                                Element.NoteHoverText += Seperator;
                            Element.NoteHoverText += UserVariablesObject.UserName.ToUpper() + " " + CurrentTime.ToString("dd-MM-yyyy HH:mm") + "<br>" + txtNote.Text.Replace("'", "''") + "<br>";
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Moves to the picked date with direction 1; clearing the picker does nothing.
        /// </summary>
        protected void radGotoDate_SelectedDateChanged(object sender, SelectedDateChangedEventArgs e)
        {
            dataBindGrid.RanFunction = true;

            if (!radGotoDate.SelectedDate.HasValue)
                return;

            var NewDate = Convert.ToDateTime(radGotoDate.SelectedDate);

            ChangeDate(NewDate, 1);
        }

        /// <summary>
        /// Moves the view one day back and passes direction -1 to ChangeDate.
        /// </summary>
        public void ScrollPrevDate(object sender, EventArgs e)

        {
            dataBindGrid.RanFunction = true;
            var NewDate = Convert.ToDateTime(radGotoDate.SelectedDate);
            NewDate = NewDate.AddDays(-1);
            ChangeDate(NewDate, -1);
        }
    }
}
