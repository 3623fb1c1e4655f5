/*
 * Looks up one day's timetable for a searched student, teacher or activity, and renders it as a
 * timeline with a class-list header and an absence legend. GetAppointmentsForSpecificDay builds a
 * SQL filter and fetches the entries through TimeTableDLL into UserVariablesObject.Appointments.
 * DrawTimelineDay and MarkAll then read that list, so the fetch has to run first. The current
 * selection lives in Session under "SelectedAppointmentsNew". The fetch clears it when none of its
 * entries appear in the new day; MarkAll either fills it with the whole day or empties it;
 * DrawTimelineDay reads it to highlight entries and pick the header.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using ELDANOR.Data.Models;
using ELDANOR.Common;
using TimeTableDLL;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Text.RegularExpressions;
using System.Drawing;
using ELDANOR.Common.Absence;

namespace FenvoRo
{
    using static Global_asax;

    public partial class SearchResultControl : System.Web.UI.UserControl
    {

        /// <summary>
        /// Fetches the entries for currentDate, stores them on UserVariablesObject, then clears the
        /// session selection if it no longer matches anything shown.
        /// </summary>
        public void GetAppointmentsForSpecificDay(DateTime currentDate, UserVariables UserVariablesObject)
        {
            // The dd-MM-yyyy format matches SQL Server CONVERT style 105. RealStartDate =
            // RealEndDate drops blocks that span several days. The NOT EXISTS clause drops
            // excluded blocks. The commented-out lines sit inside the string, so SQL treats them
            // as comments.
            string SQLCriteria = string.Format(@"
(RealStartDate = CONVERT(Date, '{0:dd-MM-yyyy}', 105))
And (RealStartDate = RealEndDate)
And (Not EXISTS (SELECT SkemaBegivenhed_ID, SkemaBrikkerAdminServers_ID FROM Absence_ExcludedTimeTableBlocks WHERE (SkemaBegivenhed_ID = Absence_TimetableNewEntries.SkemaBegivenhed_ID) And (SkemaBrikkerAdminServers_ID = Absence_TimetableNewEntries.SkemaBrikkerAdminServers_ID)))

--Don't show any timetable blocks where there are no active students.
--And (Exists (
--	Select SkemaBegivenhed_ID
--	From Absence_TimeTable_Students
--	Join SLI On SLI.ID = Absence_TimeTable_Students.SLI_ID
--	Where
--	SLI.SLI_Student_Active = 1
--	And Absence_TimeTable_Students.SkemaBrikkerAdminServers_ID = Absence_TimeTableNewEntries.SkemaBrikkerAdminServers_ID
--	And Absence_TimeTable_Students.SkemaBegivenhed_ID = Absence_TimeTableNewEntries.SkemaBegivenhed_ID
--))
", currentDate);



            // Narrows the filter by the search object. Single quotes are doubled so that a value
            // containing an apostrophe stays inside the SQL literal.
            switch (UserVariablesObject.Absence.selectedType)
            {
                // A student number is resolved to one CPR through the Students table. TOP 1 means
                // at most one CPR takes part in the match.
                case ObjectTypes.Student:
                    SQLCriteria = $"{SQLCriteria}" +
                        $"\nAnd Absence_Timetable_Students.CPR IN (SELECT TOP 1 cpr FROM Students WHERE (UserTypes_ID = {(int)ObjectTypes.Student}) And (StudieNr = '{dataBindGrid.SearchObject.Replace("'", "''")}'))\n";
                    break;
                // Teachers and leaders are both looked up as Students rows with the teacher user
                // type, then matched against the teachers table.
                case ObjectTypes.Teacher:
                case ObjectTypes.Leader:
                    SQLCriteria = $"{SQLCriteria}" +
                        $"\nAnd Absence_Timetable_Teachers.CPR IN (SELECT TOP 1 cpr FROM Students WHERE (UserTypes_ID = {(int)ObjectTypes.Teacher}) And (StudieNr = '{dataBindGrid.SearchObject.Replace("'", "''")}'))\n";
                    break;
                // Any other type is treated as an activity name and compared case-insensitively
                // through UPPER on both sides.
                default:
                    SQLCriteria += $"\nAnd UPPER(Absence_TimetableNewEntries.Activity) = UPPER('{dataBindGrid.SearchObject.Replace("'", "''")}')\n";
                    break;
            }

            var controlOptions = new ControlOptions()
            {
                ObjectType = UserVariablesObject.Absence.selectedType,
                SQLCriteria = SQLCriteria,
                Language = UserVariablesObject.LanguageID,
                Prefix = false,
                Absence_Verified = true
            };

            // A new connection wrapper is built on every call from the userManagement server
            // settings.
            var timetable = new TimeTableDLL.TimeTableDLL(userManagement.StudentsServer, userManagement.StudentsServerDataBaseName,
                userManagement.StudentsServerUser, userManagement.StudentsServerPassword, userManagement.SQLConnectionEncryption, userManagement.SQLConnectionTrustServerCertificate);

            // Dates before the cutoff read the stat tables. For example, with DaysBackBeforeStat =
            // 30, a date 31 days back uses the stat tables, while exactly 30 days back equals the
            // cutoff, is not less, and uses the live tables.
            if (currentDate < DateTime.Now.AddDays(-AbsenceSettings.DaysBackBeforeStat).Date)
            {
                controlOptions.UseAbsence_Stat_TimeTable = true;
                // Renames the teacher, student and new-entries table references
                // (case-insensitively) so the filter points at the stat tables. The
                // excluded-blocks table is left unchanged.
                controlOptions.SQLCriteria = Regex.Replace(controlOptions.SQLCriteria, "Absence_Timetable_Teachers", "Absence_Stat_Timetable_Teachers", RegexOptions.IgnoreCase);
                controlOptions.SQLCriteria = Regex.Replace(controlOptions.SQLCriteria, "Absence_Timetable_Students", "Absence_Stat_Timetable_Students", RegexOptions.IgnoreCase);
                controlOptions.SQLCriteria = Regex.Replace(controlOptions.SQLCriteria, "Absence_TimetableNewEntries", "Absence_Stat_TimetableNewEntries", RegexOptions.IgnoreCase);
            }
            else
            {
                controlOptions.UseAbsence_TimeTable = true;
            }

            // Later calls on the same object read this list: DrawTimelineDay for the timeline,
            // MarkAll for bulk selection.
            UserVariablesObject.Appointments = timetable.TimeTable(controlOptions);

            // With no result, both the selection and the activity groups are reset.
            if (UserVariablesObject.Appointments == null)
            {
                Session["SelectedAppointmentsNew"] = null;
                Session["AbsenceActivityGroups"] = null;
                return;
            }
            // With nothing selected there is nothing to reconcile.
            var selectedAppointments = (List<UMSAppointment>)Session["SelectedAppointmentsNew"];
            if (selectedAppointments == null) return;
            // If any of the day's entries is already selected, the selection is kept. Otherwise it
            // belongs to another day or search and is cleared. This check matches on Id only, not
            // on admin server.
            foreach (var item in UserVariablesObject.Appointments)
            {
                var appointment =
                    selectedAppointments.FirstOrDefault(x => x.Id == item.TimetableId);
                if (appointment != null)
                {
                    return;
                }
            }
            Session["SelectedAppointmentsNew"] = null;
            Session["AbsenceActivityGroups"] = null;
        }

        /// <summary>
        /// Builds the header and the timeline items from UserVariablesObject.Appointments, flagging
        /// entries present in the session selection.
        /// </summary>
        public void DrawTimelineDay(UserVariables UserVariablesObject)
        {
            var appointments = new List<UMSAppointment>();
            var selectedAppoinments = (List<UMSAppointment>)Session["SelectedAppointmentsNew"];
            var date = Convert.ToDateTime(radGotoDate.SelectedDate);
            // The header uses the "your timetable" wording when the search object equals the user
            // name, ignoring case. The search object is HTML-encoded before display.
            DayHeader.Text = (dataBindGrid.SearchObject.ToLower() == UserVariablesObject.UserName.ToLower() ? GetTranslationText("your_timetable_for") : GetTranslationText("showing_timetable_for")) + " " +
            (!string.IsNullOrWhiteSpace(dataBindGrid.SearchObject) ? HttpUtility.HtmlEncode(dataBindGrid.SearchObject) : "") + " " +
            GetCultureInfo(GlobalUMSVariables.Convert_LanguageTypes_To_LanguageCodes(UserVariablesObject.LanguageID)).DateTimeFormat.GetDayName(date.DayOfWeek) + " " +
                date.ToString("dd-MM-yyyy") + ", " + GetTranslationText("week") + " " + GetWeekNumber(date);
            // Writes the parsed date back so the picker shows the day actually drawn.
            radGotoDate.SelectedDate = date;
            // Stays true unless some selected entry is unverified; it decides the colour of the
            // approve link.
            bool tud = true;
            if (UserVariablesObject.Appointments != null)
            {
                foreach (var item in UserVariablesObject.Appointments)
                {
                    var appointment = new UMSAppointment()
                    {
                        Verified = item.Verified,
                        Id = item.TimetableId,
                        Adminserver = item.AdminServerId,
                        TimeText = item.TimeTableRealStartDateTime.ToString("HH:mm") + "-" + item.TimeTableRealEndDateTime.ToString("HH:mm"),
                        DisplayText = HttpUtility.HtmlEncode(item.Subject),
                        RealStartDateTimeForJava = item.TimeTableRealStartDateTime.ToString("dd-MM-yyyy HH:mm"),
                        IsSelected = false,
                        Teachers = item.Teacher
                    };
                    var app = appointment;
                    // A selection match needs equal Id (null compared as empty) and equal admin
                    // server.
                    if (selectedAppoinments != null && selectedAppoinments.FirstOrDefault(p => (p.Id ?? "") == (app.Id ?? "") && p.Adminserver == app.Adminserver) != null)
                    {
                        app.IsSelected = true;
                        if (!app.Verified)
                        {
                            tud = false;
                        }
                    }
                    appointments.Add(app);
                }
            }
            // Green when every selected entry is verified or none is selected, orange otherwise.
            ApproveLink.Style["color"] = tud ? "#a8c744" : "#FF7800";

            ClassListHeader.Visible = true;
            if (selectedAppoinments != null)
            {
                // With 0 selected the header is hidden. With 1 it names that lesson and its time,
                // and takes the participant count from ClassListRepeater's current items, so the
                // repeater must already be bound. With more, it shows the count.
                switch (selectedAppoinments.Count)
                {
                    case 0:
                        ClassListHeader.Visible = false;
                        break;
                    case 1:
                        var timetableItem = UserVariablesObject.Appointments.FirstOrDefault(p => p.TimetableId == selectedAppoinments[0].Id && p.AdminServerId == selectedAppoinments[0].Adminserver);
                        if (timetableItem != null)
                        {
                            ClassListHeader.Text = GetTranslationText("class_list_for") + " '" + HttpUtility.HtmlEncode(timetableItem.Subject) + "' " +
                                                  timetableItem.TimeTableRealStartDateTime.ToString("HH:mm") + "-" +
                                                  timetableItem.TimeTableRealEndDateTime.ToString("HH:mm") + ", " +
                                                  GetTranslationText("number_of_participants").ToLower() + " " +
                                                  ClassListRepeater.Items.Count;
                        }
                        else
                        {
                            ClassListHeader.Text = @"No appointment selected";
                        }

                        break;
                    default:
                        ClassListHeader.Text = @"Deltagerliste for " + selectedAppoinments.Count + @" valgte lektioner";
                        break;
                }
            }
            else
            {
                ClassListHeader.Visible = false;
            }
            if (appointments.Count == 0)
            {
                Timeline.DataSource = null;
            }
            else
            {
                Timeline.DataSource = appointments;
            }
            // The timeline is bound to the built list, which is empty when there are no
            // appointments.
            Timeline.DataSource = appointments;
            Timeline.DataBind();
        }

        /// <summary>
        /// Reads UserVariables from Session rather than a parameter. It shows the late, legal and
        /// illegal legend cells per that user's website settings, and paints the four swatches from
        /// AbsenceColor entries 0 to 3.
        /// </summary>
        public void removeUnwantedAbsenceTypesAndSetsColors()
        {
            var uv = (UserVariables)Session["UserVariables"];
            LatePaintCell.Visible = WebSiteSettings[uv.WebSiteID].Absence_ShowLate;
            LegalAbsencePaintCell.Visible =
                WebSiteSettings[uv.WebSiteID].Absence_ShowLegal;
            IllegalAbsencePaintCell.Visible =
                WebSiteSettings[uv.WebSiteID].Absence_ShowIllegal;
            imgPresentPaint.BackColor = ColorTranslator.FromHtml(AbsenceSettings.AbsenceColor[0].htmlcolour);
            imgLatePaint.BackColor = ColorTranslator.FromHtml(AbsenceSettings.AbsenceColor[1].htmlcolour);
            imgLegalAbsencePaint.BackColor = ColorTranslator.FromHtml(AbsenceSettings.AbsenceColor[2].htmlcolour);
            imgIllegalAbsencePaint.BackColor = ColorTranslator.FromHtml(AbsenceSettings.AbsenceColor[3].htmlcolour);
        }

        /// <summary>
        /// Without user variables it redirects to login. Redirect with false plus CompleteRequest
        /// ends the request without aborting the thread.
        /// </summary>
        public void MarkAll(UserVariables UserVariablesObject)
        {
            if (UserVariablesObject == null)
            {
                Response.Redirect("/Login/Default.aspx", false);
                Context.ApplicationInstance.CompleteRequest();
                return;
            }
            var onlyshowListWithMarked = new List<UMSAppointment>();
            // All three keys are reset first, so an unchecked MarkToDay leaves an empty list, not
            // null, and DrawTimelineDay then hides the header.
            Session["SelectedAppointmentsNew"] = null;
            Session["AbsenceListItem"] = null;
            Session["AbsenceActivityGroups"] = null;
            if (MarkToDay.Checked)
            {

                if (UserVariablesObject.Appointments != null)
                {
                    foreach (var item in UserVariablesObject.Appointments)
                    {
                        // Each of the day's entries becomes a selected appointment. LessonNumber
                        // has its "<br>" tags removed.
                        var appointment = new UMSAppointment
                        {
                            Id = item.TimetableId,
                            Adminserver = item.AdminServerId,
                            Status = (AbsenceCodes)item.AbsenceStatus,
                            RealStartDateTime = item.TimeTableRealStartDateTime,
                            RealEndDateTime = item.TimeTableRealEndDateTime,
                            LessonNumber = item.LessonNumberStr.Replace("<br>", ""),
                            TimeText = item.TimeTableRealStartDateTime.ToString("HH:mm"),
                            Verified = item.Verified,
                            DisplayText = HttpUtility.HtmlEncode(item.Subject),
                            Activity = item.Activity
                        };
                        // DisplayText ends up as subject, activity and activity description, each
                        // HTML-encoded and joined by "<br />".
                        appointment.DisplayText += "<br />" + HttpUtility.HtmlEncode(item.Activity);
                        appointment.DisplayText += "<br />" + HttpUtility.HtmlEncode(item.ActivityDescription);
                        onlyshowListWithMarked.Add(appointment);
                    }
                }
            }
            Session["SelectedAppointmentsNew"] = onlyshowListWithMarked;
            // Clears and hides the header; DrawTimelineDay sets it again from the new selection.
            ClassListHeader.Text = "";
            ClassListHeader.Visible = false;
        }
    }
}
