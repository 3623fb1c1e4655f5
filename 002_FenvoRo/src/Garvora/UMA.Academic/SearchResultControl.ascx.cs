/*
 * Builds the per-student absence register for the appointments the user has selected and binds it
 * to either a flat class list or a list grouped by activity. GenerateList serves from the session
 * cache when one exists; otherwise it runs one SQL batch, folds the rows into StudentElement items
 * with their UMSAppointment entries, caches the result in Session and writes a view-log entry for
 * each appointment. The session keys "AbsenceListItem" and "AbsenceActivityGroups" are the shared
 * state. A caller must clear "AbsenceListItem" to force a fresh query, because any non-null value
 * short-circuits the database path. AppointmentToStudentEvent maps an appointment to the key used
 * by the pauses service.
 */
using Microsoft.Data.SqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Telerik.Web.UI;
using ELDANOR.Common;
using ELDANOR.Common.Absence;
using ELDANOR.Data.Models;
using ELDANOR.Data.Utilities;
using FenvoRo.Services;
using Utilities;

namespace FenvoRo
{
    public partial class SearchResultControl : System.Web.UI.UserControl
    {
        public async System.Threading.Tasks.Task GenerateList(List<UMSAppointment> selectedAppointment)
        {
            // A null selection is replaced by an empty list, and that list is stored in the
            // session, so the next step takes the empty-selection branch.
            if (selectedAppointment == null)
            {
                selectedAppointment = new List<UMSAppointment>();
                Session["SelectedAppointmentsNew"] = selectedAppointment;
            }

            // An empty selection clears both cached lists and unbinds both repeaters, so nothing
            // from an earlier selection stays on screen.
            if (selectedAppointment.Count == 0)
            {
                Session["AbsenceListItem"] = null;
                Session["AbsenceActivityGroups"] = null;

                ClassListRepeater.DataSource = null;
                ClassListRepeater.DataBind();

                ActivityGroupRepeater.DataSource = null;
                ActivityGroupRepeater.DataBind();

                GroupByActivityCell.Visible = false;
                return;
            }

            // Cached path: the list built by an earlier call is rebound without touching the
            // database, and only the checkbox and selection count are consulted again.
            if (Session["AbsenceListItem"] != null)
            {
                // The grouped view is used only when grouping is ticked and more than one
                // appointment is selected, the same rule applied after a fresh load.
                if (chkGroupByActivity.Checked && selectedAppointment.Count > 1)
                {
                    ClassThingy.Visible = false;
                    ActivityGroupWrapper.Visible = true;

                    var groupedList = Session["AbsenceActivityGroups"] as List<ActivityGroup>;
                    // If no grouped list was cached, for example because the last load was
                    // ungrouped, the activity repeater is not rebound here.
                    if (groupedList != null)
                    {
                        ActivityGroupRepeater.DataSource = groupedList;
                        ActivityGroupRepeater.DataBind();
                    }

                    GroupByActivityCell.Visible = true;
                }
                else
                {
                    ClassThingy.Visible = true;
                    ActivityGroupWrapper.Visible = false;

                    ClassListRepeater.DataSource = Session["AbsenceListItem"];
                    ClassListRepeater.DataBind();

                    // The group-by option is offered only when several appointments are selected.
                    GroupByActivityCell.Visible = selectedAppointment.Count > 1;
                }

                return;
            }

            string SQLStr = "";
            StringBuilder strWhere = new StringBuilder();
            StringBuilder strSQLViewLog = new StringBuilder();
            string whereTimeTableNewEntries = "";
            // UserVariables from the session supplies the user name for the view log, the search
            // type, the picture setting and the appointment details used for display text.
            ELDANOR.Data.Models.UserVariables UserVariablesObject = (ELDANOR.Data.Models.UserVariables)Session["UserVariables"];

            // SelectedDate is nullable, and an empty picker gives DateTime.MinValue, which falls
            // before the statistics cutoff below.
            DateTime CurrentDate = Convert.ToDateTime(radGotoDate.SelectedDate);

            // Each selected appointment adds one OR'ed condition on event id and admin server,
            // plus its own view-log SQL, so both grow by one entry per appointment.
            foreach (var element in selectedAppointment)
            {
                // Single quotes in the event id are doubled because the id is placed inside a
                // quoted SQL literal, and Adminserver is written as a bare number.
                strWhere.AppendLine(String.Format("Or (Absence_Timetable_Students.SkemaBegivenhed_ID = '{0}' AND Absence_Timetable_Students.SkemaBrikkerAdminServers_ID = {1})", (element.Id ?? "").Replace("'", "''"), element.Adminserver));
                strSQLViewLog.Append(ELDANOR.Data.Controllers.Absence.Registration.AbsenceViewLog(UserVariablesObject.UserName, element.Id, element.Adminserver));
            }

            // Remove(0, 3) strips the leading "Or " from the first condition, so two appointments
            // A and B give "(A)\r\nOr (B)". The string is lower-cased, which is harmless because
            // every table-name swap below uses IgnoreCase.
            whereTimeTableNewEntries = "\r\n" + strWhere.ToString().Remove(0, 3);
            whereTimeTableNewEntries = whereTimeTableNewEntries.ToLower();

            // The batch fills #FullTable with one row per student and lesson for the selected
            // events, then returns the enriched register rows as table 0 and, when card presence
            // is enabled, that day's card log as table 1. The same OR filter is reused on other
            // tables by renaming its table prefix with Regex.Replace.
            SQLStr = @"
--Declare @CurrentDate Date = GetDate()

If (EXISTS(select name from tempdb.sys.tables where object_id = object_id('tempdb..#FullTable'))) 
	Drop Table #FullTable

Select Distinct Rtrim(LTrim((SLI.GivenName + ' ' + SLI.SurName))) As  Fullname, SLI.GivenName, SLI.SurName, SLI.SLI_ID_Student, SLI.ID As SLI_ID, SLI.CPR
, LessonNumber, RealStartDateTime, RealEndDateTime
, Absence_TimeTable_Students.SkemaBrikkerAdminServers_ID, Absence_TimeTable_Students.SkemaBegivenhed_ID
, Absence_Timetable_Students.TooLate
, Absence_Timetable_Students.UseCard
, Absence_TimeTableNewEntries.Verified

Into #FullTable
From SLI 
Join Absence_Timetable_Students ON (Absence_Timetable_Students.CPR = SLI.CPR) 
    And (" + whereTimeTableNewEntries + @")

Join (Select Distinct RealStartDateTime, RealEndDateTime, LEKTIONSNR As LessonNumber, SkemaBegivenhed_ID, SkemaBrikkerAdminServers_ID, Verified
From Absence_TimeTableNewEntries
Where
(" + Regex.Replace(whereTimeTableNewEntries, "Absence_TimeTable_Students", "Absence_TimetableNewEntries", RegexOptions.IgnoreCase) + @")
" + (UserVariablesObject.Absence.selectedType == ObjectTypes.Activity && dataBindGrid.SearchObject != "" ? "AND (Absence_TimeTableNewEntries.Activity = @SearchObject)" : "") + @"
) As Absence_TimeTableNewEntries On (Absence_TimeTableNewEntries.SkemaBegivenhed_ID = Absence_TimeTable_Students.SkemaBegivenhed_ID And Absence_TimeTableNewEntries.SkemaBrikkerAdminServers_ID = Absence_TimeTable_Students.SkemaBrikkerAdminServers_ID)

Where
(SLI.SLI_ID_Student Is Not Null)
And (SLI.SLI_ID_Student <> '')
--And (SLI.SLI_Student_Active = 1) -- This prevents searching old inactive students
" + (UserVariablesObject.Absence.selectedType == ObjectTypes.Student && dataBindGrid.SearchObject != "" ? "AND (SLI.SLI_ID_Student = @SearchObject)" : "") + @"
" + (UserVariablesObject.Absence.selectedType == ObjectTypes.Activity && dataBindGrid.SearchObject != "" ? "AND (Absence_Timetable_Students.Activity = @SearchObject)" : "") + @"


Select #FullTable.Fullname, #FullTable.GivenName, #FullTable.SurName, #FullTable.SLI_ID_Student, #FullTable.SLI_ID
, #FullTable.CPR, #FullTable.LessonNumber, #FullTable.RealStartDateTime, #FullTable.RealEndDateTime, #FullTable.SkemaBrikkerAdminServers_ID, #FullTable.SkemaBegivenhed_ID
, #FullTable.Verified
, #FullTable.UseCard
, IsNull(Absence_Register.autoregister, 'True') As autoregister
, (Case When Absence_Register.TooLate Is Null Or Absence_Register.TooLate = 0 Then #FullTable.TooLate Else Absence_Register.TooLate End) As TooLate

, ISNULL(Absence_SMS.message, '') AS sms
, Absence_SMS.receivetimestamp AS sms_time
, ISNULL(ActivitiesSMSPhoneNumbers.PicturePrivacySetting, 1) As PicturePrivacySetting

, ISNULL((
Case 
	When Absence_AdminAbsentNotices.OverwriteStudentReason = 'True' Then Absence_AdminAbsentNotices.Message
	Else reasons.reason
End)
, '') AS StudentReason
, (
Case 
	When Absence_AdminAbsentNotices.OverwriteStudentReason = 'True' Then Absence_AdminAbsentNotices.LastUpdated
	Else reasons.WhenCreated
End) as StudentReasonWhenCreated

, ISNULL((
Case 
	When Absence_Register.autoregister = 'False' Then (Case When Absence_AdminAbsentNotices.OverwriteManual = 'True' Then Absence_AdminAbsentNotices.AbsenceStatus Else Absence_Register.status End)
	When Absence_Register.autoregister = 'True' Then (Case When Absence_AdminAbsentNotices.OverwriteAutomatic = 'True' Then Absence_AdminAbsentNotices.AbsenceStatus Else Absence_Register.status End)
	When Absence_Register.status Is Null Then Absence_AdminAbsentNotices.AbsenceStatus
	When Absence_AdminAbsentNotices.AbsenceStatus Is Null Then Absence_Register.status
End)
, SkemaBrikkerAdminServers.DefaultAbsenceCode) AS status

, Convert(Bit, (
Case 
	When Absence_Register.autoregister = 'False' Then (Case When Absence_AdminAbsentNotices.OverwriteManual = 'True' Then 'False' Else 'True' End)
	When Absence_Register.autoregister = 'True' Then 'True'
	When Absence_AdminAbsentNotices.AbsenceStatus Is Null Then 'True'
	Else 'True'
End)
) AS AllowChange

, ISNULL(Absence_Notes.note, '') AS note
, ISNULL(Absence_Notes.owner, '') AS owner
, ISNULL(Absence_Notes.ownerdomain, '') AS ownerdomain
, Absence_Notes.createtime as note_time
, Absence_Notes.notedate as note_date

, ISNULL(Absence_AdminAbsentNotices.Message, '') as Absence_AdminAbsentNotices_Message
, Absence_AdminAbsentNotices.StartDate As Absence_AdminAbsentNotices_StartDate
, Absence_AdminAbsentNotices.EndDate As Absence_AdminAbsentNotices_EndDate
, SkemaBrikkerAdminServers.AppendTeacherNoteToStudentReason

, Absence_FutureStudentAbsence.StartDateTime As FutureStartDateTime
, Absence_FutureStudentAbsence.EndDateTime As FutureEndDateTime
, Absence_FutureStudentAbsence.Reason As FutureReason

From #FullTable
Join SkemaBrikkerAdminServers On SkemaBrikkerAdminServers.SkemaBrikkerAdminServers_ID = #FullTable.SkemaBrikkerAdminServers_ID

Left Join ActivitiesSMSPhoneNumbers On (#FullTable.SLI_ID_Student = ActivitiesSMSPhoneNumbers.UserName) And (ActivitiesSMSPhoneNumbers.PicturePrivacySetting = 2)

Left Join Absence_SMS ON (#FullTable.SLI_ID = Absence_SMS.SLI_ID) And (DateDiff(Day, Absence_SMS.validtimestamp, @CurrentDate) = 0) And (IsNull(Absence_SMS.IsDeleted, 0) = 0)

Left Join Absence_AdminAbsentNotices ON (#FullTable.SLI_ID = Absence_AdminAbsentNotices.SLI_ID) 
    And (@CurrentDate Between Absence_AdminAbsentNotices.StartDate And Absence_AdminAbsentNotices.EndDate)

LEFT JOIN Absence_Register ON (#FullTable.SLI_ID = Absence_Register.SLI_ID) AND (#FullTable.SkemaBegivenhed_ID = Absence_Register.SkemaBegivenhed_ID) AND (#FullTable.SkemaBrikkerAdminServers_ID = Absence_Register.SkemaBrikkerAdminServers_ID)
    And (" + Regex.Replace(whereTimeTableNewEntries, "Absence_TimeTable_Students", "Absence_Register", RegexOptions.IgnoreCase) + @")

Left Join Absence_Notes ON (#FullTable.SLI_ID = Absence_Notes.SLI_ID) And (DateDiff(Day, Absence_Notes.notedate, @CurrentDate) = 0) And (Absence_Notes.IsDeleted = 'False')
    And (" + Regex.Replace(whereTimeTableNewEntries, "Absence_TimeTable_Students", "Absence_Notes", RegexOptions.IgnoreCase) + @")

Left Join (
    select Absence_Students_Reason.*
    from Absence_Students_Reason
    Join (select SkemaBegivenhed_ID, SkemaBrikkerAdminServers_ID, SLI_ID, max(ID) as last_id
    from Absence_Students_Reason
    Where
    (" + Regex.Replace(whereTimeTableNewEntries, "Absence_TimeTable_Students", "Absence_Students_Reason", RegexOptions.IgnoreCase) + @")
    Group by SkemaBegivenhed_ID, SkemaBrikkerAdminServers_ID, SLI_ID
    ) as t2 On (Absence_Students_Reason.id = t2.last_id)
) As reasons On (#FullTable.SkemaBegivenhed_ID = reasons.SkemaBegivenhed_ID) And (#FullTable.SkemaBrikkerAdminServers_ID = reasons.SkemaBrikkerAdminServers_ID) And (#FullTable.SLI_ID = reasons.SLI_ID)

Left Join Absence_FutureStudentAbsence ON (Absence_FutureStudentAbsence.SLI_ID = #FullTable.SLI_ID) 
    And (
	#FullTable.RealStartDateTime Between Absence_FutureStudentAbsence.StartDateTime And Absence_FutureStudentAbsence.EndDateTime
	Or #FullTable.RealEndDateTime Between Absence_FutureStudentAbsence.StartDateTime And Absence_FutureStudentAbsence.EndDateTime
	Or Absence_FutureStudentAbsence.StartDateTime Between #FullTable.RealStartDateTime And #FullTable.RealEndDateTime
	Or Absence_FutureStudentAbsence.EndDateTime Between #FullTable.RealStartDateTime And #FullTable.RealEndDateTime
	)
    And Absence_FutureStudentAbsence.WhenCalculated Is Null

Order By Fullname, SLI_ID_Student, SkemaBrikkerAdminServers_ID, SkemaBegivenhed_ID


" + (Global_asax.AbsenceSettings.AbsenceCardPresent ? @"
Select Distinct Absence_CardLog.*
From Absence_CardLog
Join #FullTable On #FullTable.SLI_ID = Absence_CardLog.SLI_ID
Where 
(DateDiff(Day, timestamp, @CurrentDate) = 0)
Order By timestamp
" : "") + @"
";

            // Rows from dates older than DaysBackBeforeStat days are read from the Absence_Stat_
            // tables. With a setting of 30, a date 31 days back is below the cutoff
            // Now.AddDays(-30).Date and is switched, while a date exactly 30 days back equals the
            // cutoff and stays on the live tables.
            DateTime KortHentedato = CurrentDate;

            if (KortHentedato < DateTime.Now.AddDays(-Global_asax.AbsenceSettings.DaysBackBeforeStat).Date)
            {
                SQLStr = Regex.Replace(SQLStr, "Absence_Timetable_Teachers", "Absence_Stat_Timetable_Teachers", RegexOptions.IgnoreCase);
                SQLStr = Regex.Replace(SQLStr, "Absence_TimeTable_Students", "Absence_Stat_TimeTable_Students", RegexOptions.IgnoreCase);
                SQLStr = Regex.Replace(SQLStr, "Absence_TimetableNewEntries", "Absence_Stat_TimetableNewEntries", RegexOptions.IgnoreCase);
                SQLStr = Regex.Replace(SQLStr, "Absence_Register", "Absence_Stat_Register", RegexOptions.IgnoreCase);
            }

            // The connection is disposed in the finally block below, after both the register query
            // and the view-log command have used it.
            var LocalSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web");
            try
            {
                SqlCommand cmd = new SqlCommand(SQLStr, LocalSQLDBConnection);

                // Only the date part is passed, matching the DateDiff(Day, …) = 0 and Between
                // tests in the SQL.
                cmd.Parameters.AddWithValue("CurrentDate", CurrentDate.Date);
                // SearchObject is always supplied, even when no search clause was added, and a
                // null is sent as an empty string.
                cmd.Parameters.AddWithValue("SearchObject", dataBindGrid.SearchObject ?? "");

                DataSet SQLdata = new DataSet();
                SqlDataAdapter daStudents = new SqlDataAdapter(cmd);
                daStudents.Fill(SQLdata);

                // Rows come back ordered by Fullname and then SLI_ID_Student, so each student's
                // rows are contiguous and a change of student id marks the start of a new person.
                string CurrentSLIStudentID = "";

                StudentElement AbsenceListItem = null;
                List<StudentElement> AbsenceList = new List<StudentElement>();

                // Only the first row of each student does work. That row pulls all of the
                // student's rows through PupilRows and builds the whole StudentElement, and the
                // following rows of the same student are skipped.
                foreach (System.Data.DataRow PupilRow in SQLdata.Tables[0].Rows)
                {
                    // Make Headers
                    if (CurrentSLIStudentID != PupilRow["SLI_ID_Student"].ToString())
                    {
                        // The previous student is committed when a new one starts. The last
                        // student is added after the loop.
                        if (AbsenceListItem != null)
                        {
                            AbsenceList.Add(AbsenceListItem);
                        }

                        // Rows are filtered on the numeric SLI_ID, which gives every lesson and
                        // join row for this person. The current row always matches, so
                        // CopyToDataTable has at least one row.
                        DataTable PupilRows = (from row in SQLdata.Tables[0].Select("SLI_ID = " + PupilRow["SLI_ID"].ToString())
                                               select row).CopyToDataTable();

                        // Names and the student number are HTML-encoded here because they are
                        // later bound straight into markup.
                        AbsenceListItem = new StudentElement
                        {
                            Studienr = HttpUtility.HtmlEncode(PupilRow["SLI_ID_Student"]),
                            Fornavne = HttpUtility.HtmlEncode(PupilRow["GivenName"]),
                            Efternavn = HttpUtility.HtmlEncode(PupilRow["SurName"]),
                            SliID = Convert.ToInt32(PupilRow["SLI_ID"]),
                        };

                        // PicturePrivacySetting comes from a left join that only matches rows with
                        // setting 2, and it falls back to 1 through ISNULL. The image is fetched
                        // unless that value casts to Deny.
                        if ((ELDANOR.Common.PicturePrivacySettings)PupilRow["PicturePrivacySetting"] != ELDANOR.Common.PicturePrivacySettings.Deny)
                        {
                            AbsenceListItem.Picture = Global_asax.userManagement.GetImage(ELDANOR.Common.PictureTypes.Student, Convert.ToString(PupilRow["SLI_ID_Student"]), ELDANOR.Common.PictureSize.large, true);
                        }

                        // Note ToolTip text
                        AbsenceListItem.NoteHoverText = GenerateNoteText(PupilRows);

                        // StudentReason
                        AbsenceListItem.StudentReason = GenerateAbsenceReason(PupilRows);

                        // SMS
                        AbsenceListItem.SmsHoverText = GenerateSMSText(PupilRows);

                        // AdminAbsentNotices
                        AbsenceListItem.AdminAbsentNotices = GenerateAdminAbsentNoticesText(PupilRows);

                        // Check card presence
                        if (Global_asax.AbsenceSettings.AbsenceCardPresent)
                        {
                            DataRow[] _dataTable = SQLdata.Tables[1].Select("SLI_ID = " + PupilRow["SLI_ID"].ToString());

                            if (_dataTable.Count() > 0)
                            {
                                AbsenceListItem.CardHoverText = GenerateCardTextNew(_dataTable);

                                foreach (var row in _dataTable)
                                {
                                    AbsenceListItem.CardRows.Add(new CardRecord()
                                    {
                                        ID = Convert.ToInt32(row["ID"]),
                                        Absence_CardServersSettings_ID = (row["Absence_CardServersSettings_ID"] == DBNull.Value ? 0 : Convert.ToInt32(row["Absence_CardServersSettings_ID"])),
                                        SLI_ID = Convert.ToInt32(row["SLI_ID"]),
                                        terminal_id = Convert.ToString(row["terminal_id"]),
                                        timestamp = Convert.ToDateTime(row["timestamp"]),
                                        create_timestamp = Convert.ToDateTime(row["create_timestamp"]),
                                        action = Convert.ToString(row["action"]),
                                        isCalculated = Convert.ToBoolean(row["isCalculated"]),
                                    });
                                }
                            }
                        }

                        AbsenceListItem.ShowPictures = UserVariablesObject.Absence.AbsenceShowPicts;

                        // These track the current lesson. The join rows of one lesson are
                        // contiguous because the query orders by admin server and event id, so a
                        // change in either value starts a new UMSAppointment.
                        var CurrentSkemaBegivenhed_ID = "";
                        int CurrentSkemaBrikkerAdminServers_ID = 0;

                        UMSAppointment AbsenceAppointment = null;

                        foreach (DataRow PupilRow2 in PupilRows.Rows)
                        {

                            // The left joins can return several rows for one lesson, for example
                            // one per matching future absence. Only the first of those rows
                            // creates the appointment.
                            if (CurrentSkemaBegivenhed_ID != PupilRow2["SkemaBegivenhed_ID"].ToString()
                             || CurrentSkemaBrikkerAdminServers_ID != (int)PupilRow2["SkemaBrikkerAdminServers_ID"])
                            {
                                AbsenceAppointment = new UMSAppointment
                                {
                                    Adminserver = Convert.ToInt32(PupilRow2["SkemaBrikkerAdminServers_ID"]),
                                    Id = Convert.ToString(PupilRow2["SkemaBegivenhed_ID"]),
                                    autoregister = (bool)PupilRow2["autoregister"],
                                    LessonNumber = Convert.ToString(PupilRow2["LessonNumber"] == DBNull.Value ? "" : PupilRow2["LessonNumber"]),
                                    RealStartDateTime = Convert.ToDateTime(PupilRow2["RealStartDateTime"]),
                                    RealEndDateTime = Convert.ToDateTime(PupilRow2["RealEndDateTime"]),
                                    TooLate = Convert.ToInt32(PupilRow2["TooLate"]),
                                    UseCard = Convert.ToBoolean(PupilRow2["UseCard"]),
                                    SLI_ID = Convert.ToInt32(PupilRow2["SLI_ID"]),
                                    Verified = Convert.ToBoolean(PupilRow2["Verified"]),
                                    AllowChange = Convert.ToBoolean(PupilRow2["AllowChange"]),
                                    AppendTeacherNoteToStudentReason = Convert.ToBoolean(PupilRow2["AppendTeacherNoteToStudentReason"]),
                                    Username = Convert.ToString(PupilRow2["SLI_ID_Student"]),
                                    Status = (AbsenceCodes)Convert.ToInt32(PupilRow2["status"]),
                                };

                                // The appointment's time, subject, activity and teacher text come
                                // from the user's loaded appointments. If none matches, these
                                // display fields are left unset.
                                var element = UserVariablesObject.Appointments.FirstOrDefault(f => f.TimetableId == PupilRow2["SkemaBegivenhed_ID"].ToString() && f.AdminServerId == (int)PupilRow2["SkemaBrikkerAdminServers_ID"]);

                                if (element != null)
                                {
                                    AbsenceAppointment.TimeText = element.TimeTableRealStartDateTime.ToString("HH:mm");
                                    AbsenceAppointment.DisplayText = HttpUtility.HtmlEncode(element.Subject);

                                    // The activity is appended on its own line only when the
                                    // subject does not already contain it, comparing with "<br>"
                                    // turned into ", " and ignoring case. Otherwise a trailing
                                    // "<br />" is still added, so both forms take two lines.
                                    if (!element.Subject.AsSpan().Contains(element.Activity.Replace("<br>", ", ").AsSpan(), StringComparison.OrdinalIgnoreCase))
                                    {
                                        AbsenceAppointment.DisplayText += "<br />" + HttpUtility.HtmlEncode(element.Activity);
                                    }
                                    else if (!AbsenceAppointment.DisplayText.EndsWith("<br />"))
                                    {
                                        AbsenceAppointment.DisplayText += "<br />";
                                    }

                                    AbsenceAppointment.Teachers = HttpUtility.HtmlEncode(element.Teacher);
                                }

                                AbsenceListItem.Appointments.Add(AbsenceAppointment);

                                CurrentSkemaBegivenhed_ID = Convert.ToString(PupilRow2["SkemaBegivenhed_ID"]);
                                CurrentSkemaBrikkerAdminServers_ID = Convert.ToInt32(PupilRow2["SkemaBrikkerAdminServers_ID"]);
                            }

                            // Every row of the lesson can add a future absence, because the SQL
                            // joins each uncalculated future absence whose period overlaps the
                            // lesson.
                            if (PupilRow2["FutureStartDateTime"] != DBNull.Value)
                            {
                                AbsenceAppointment.FutureStudentReason.Add(new ELDANOR.Data.Models.Absence.FutureStudentReason { StartDateTime = Convert.ToDateTime(PupilRow2["FutureStartDateTime"]), EndDateTime = Convert.ToDateTime(PupilRow2["FutureEndDateTime"]), Reason = (PupilRow2["FutureReason"] == DBNull.Value ? null : PupilRow2["FutureReason"].ToString()) });
                            }
                        }

                        foreach (var app in AbsenceListItem.Appointments)
                        {
                            // Future absences affect only autoregistered lessons, and manually
                            // registered statuses are kept as they are.
                            if (app.FutureStudentReason.Count != 0 && app.autoregister)
                            {
                                DateTime CalculatedFrom = app.RealStartDateTime;
                                DateTime CalculatedTo = app.RealEndDateTime;
                                int CalculatedTooLate = 0;
                                // Each absence is clipped to the lesson and its minutes are
                                // summed. CalculatedFrom and CalculatedTo keep the clipped span of
                                // the last absence in the list, and the status tests below use
                                // that span.
                                foreach (ELDANOR.Data.Models.Absence.FutureStudentReason futureAbsence in app.FutureStudentReason)
                                {
                                    CalculatedFrom = futureAbsence.StartDateTime <= app.RealStartDateTime ? app.RealStartDateTime : futureAbsence.StartDateTime;
                                    CalculatedTo = futureAbsence.EndDateTime <= app.RealEndDateTime ? futureAbsence.EndDateTime : app.RealEndDateTime;

                                    // For example, a lesson from 08:00 to 09:30 with an absence
                                    // from 08:30 to 12:00 clips to 08:30–09:30 and adds 60
                                    // minutes. It is not fully covered, so it becomes TooLate with
                                    // TooLate set to 60.
                                    CalculatedTooLate += (int)CalculatedTo.Subtract(CalculatedFrom).TotalMinutes;
                                }

                                // A clipped span that covers the whole lesson marks it Absent, and
                                // the minute count is not stored in that case.
                                if (CalculatedFrom <= app.RealStartDateTime && CalculatedTo >= app.RealEndDateTime)
                                {
                                    app.Status = AbsenceCodes.Absent;
                                }
                                else if ((CalculatedFrom >= app.RealStartDateTime && CalculatedFrom <= app.RealEndDateTime) || (CalculatedTo >= app.RealStartDateTime && CalculatedTo <= app.RealEndDateTime))
                                {
                                    app.Status = AbsenceCodes.TooLate;
                                    app.TooLate = CalculatedTooLate;
                                }
                            }

                            // The colour table is indexed by the numeric status, so each status
                            // value must have an entry in AbsenceColor.
                            app.CssClassMultiDiv = Global_asax.AbsenceSettings.AbsenceColor[(int)app.Status].register_multidiv_cssclass;

                            // The person-card classes are overwritten for every appointment, so
                            // the card takes the colour of the last appointment in the list.
                            AbsenceListItem.CssClassPerson = Global_asax.AbsenceSettings.AbsenceColor[(int)app.Status].register_PersonCard_cssclass;
                            AbsenceListItem.CssClassPersonNoPicture = Global_asax.AbsenceSettings.AbsenceColor[(int)app.Status].register_PersonCard_NoPict_cssclass;
                        }

                        // The student number is remembered only after the whole StudentElement is
                        // built, and later rows with the same number are skipped by the header
                        // test.
                        CurrentSLIStudentID = Convert.ToString(PupilRow["SLI_ID_Student"]);
                    }
                }

                if (AbsenceListItem != null)
                {
                    AbsenceList.Add(AbsenceListItem);
                }

                // Merge list of students with list of timetables into list of "AbsenceListItem"s with list of "AbsenceAppointment"s.
                if (selectedAppointment.Count > 1)
                {
                    foreach (StudentElement Student in AbsenceList)
                    {
                        foreach (var Appointment in selectedAppointment)
                        {
                            // The match uses event id and admin server, with null ids treated as
                            // empty, the same key the SQL filter uses.
                            if (Student.Appointments.FirstOrDefault(x => (x.Id ?? "") == (Appointment.Id ?? "") && x.Adminserver == Appointment.Adminserver) == null)
                            {
                                UMSAppointment AbsenceAppointment = new UMSAppointment
                                {
                                    DummyBlock = true,
                                    Id = Appointment.Id,
                                    Adminserver = Appointment.Adminserver,
                                    Activity = Appointment.Activity,
                                    DisplayText = Appointment.DisplayText,
                                    RealStartDateTime = Appointment.RealStartDateTime,
                                    RealEndDateTime = Appointment.RealEndDateTime,
                                    CssClassMultiDiv = "MultiAppointmentDiv_Grey",
                                    AllowChange = true
                                };

                                Student.Appointments.Add(AbsenceAppointment);
                            }
                        }

                        // Real and dummy appointments are sorted by start, then end, then id,
                        // giving every student the same column order.
                        Student.Appointments = Student.Appointments.OrderBy(x => x.RealStartDateTime).ThenBy(x => x.RealEndDateTime).ThenBy(x => x.Id).ToList();
                    }
                }

                // An empty result binds null, and the actual DataBind happens in the branches
                // below.
                if (AbsenceList.Count > 0)
                {
                    ClassListRepeater.DataSource = AbsenceList;
                }
                else
                {
                    ClassListRepeater.DataSource = null;
                }


                // Pauses are loaded only for a single selected appointment. All real events are
                // preloaded in one call to the pauses service, then each appointment reads its
                // own.
                if (selectedAppointment.Count == 1)
                {
                    await FenvoRo.Services.AppointmentPausesService.EnsurePausesLoaded(AbsenceList.SelectMany(e => e.Appointments.Where(a => !a.DummyBlock).Select(a => AppointmentToStudentEvent(a))));

                    // No dummy blocks exist here, because they are created only when more than one
                    // appointment is selected.
                    foreach (var student in AbsenceList)
                        foreach (var appt in student.Appointments)
                            appt.Pauses = (await FenvoRo.Services.AppointmentPausesService.GetPausesForEvent(AppointmentToStudentEvent(appt))).ToList();
                }

                // The built list is cached so the next call can rebind it without querying the
                // database again, including after the grouping checkbox changes.
                Session["AbsenceListItem"] = AbsenceList;


                // The grouped view needs more than one selected appointment and at least one
                // student. Every other case falls back to the flat class list and hides the group
                // option.
                if (selectedAppointment.Count > 1 && AbsenceList.Count > 0)
                {
                    GroupByActivityCell.Visible = true;

                    if (chkGroupByActivity.Checked)
                    {
                        ClassThingy.Visible = false;
                        ActivityGroupWrapper.Visible = true;

                        // The grouped list is cached as well, so the cached path at the top can
                        // rebind it.
                        var groupedList = BuildActivityGroups(selectedAppointment, AbsenceList);
                        ActivityGroupRepeater.DataSource = groupedList;
                        ActivityGroupRepeater.DataBind();

                        Session["AbsenceActivityGroups"] = groupedList;
                    }
                    else
                    {
                        ClassThingy.Visible = true;
                        ActivityGroupWrapper.Visible = false;

                        ClassListRepeater.DataBind();
                        // Clearing the cached groups keeps the cached path from showing an
                        // outdated grouping.
                        Session["AbsenceActivityGroups"] = null;
                    }
                }
                else
                {
                    ClassThingy.Visible = true;
                    ActivityGroupWrapper.Visible = false;

                    ClassListRepeater.DataBind();
                    Session["AbsenceActivityGroups"] = null;
                    GroupByActivityCell.Visible = false;
                }

                // The view-log batch runs after binding on the same connection. It declares
                // @GetDate, in the configured time-zone offset, and @UserDomain, taken from the
                // Students table for the viewing user, ahead of the per-appointment statements
                // collected in strSQLViewLog.
                SqlCommand cmdViewLog = new SqlCommand(@"
Declare @GetDate As DateTime = SWITCHOFFSET(Convert(DatetimeOffset, GetUTCDate()), '" + Global_asax.userManagement.TimeZoneOffsetString + @"')

Declare @UserDomain NvarChar(100) = IsNull((Select Top 1 UserDomain From Students Where (Studienr = @ViewLogUserName)), '')
" + strSQLViewLog + @"
", LocalSQLDBConnection);

                // The viewing user's name is sent as a parameter, and a null name becomes an empty
                // string, which leaves @UserDomain empty.
                cmdViewLog.Parameters.AddWithValue("ViewLogUserName", UserVariablesObject.UserName ?? "");

                await cmdViewLog.ExecuteNonQueryAsync();
            }
            finally
            {
                // The null-conditional handles a failed connect, and disposal closes the
                // connection even if the query or view log throws.
                LocalSQLDBConnection?.Dispose();
            }
        }

        /// <summary>
        /// Builds the key the pauses service uses for one appointment: admin server, event id and
        /// student SLI_ID, so one lesson gives a separate key for each student.
        /// </summary>
        public FenvoRo.Services.StudentEvent AppointmentToStudentEvent(UMSAppointment a) => new FenvoRo.Services.StudentEvent { AdminServer = a.Adminserver, EventId = a.Id, SLI_ID = a.SLI_ID };
    }
}
