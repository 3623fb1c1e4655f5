/*
 * Drives the absence part of the search result control: an admin overview, the absence protocol
 * view, and a teacher's entry view. The admin overview shows a gauge of today's sick messages as a
 * share of today's scheduled students, and lists the exclude rules active now. Before each render
 * of the protocol view, the search is resolved to one object or a result list, teacher-group users
 * are checked for access, and the day's appointments are loaded and drawn on a timeline. The
 * teacher entry view loads the teacher's own lessons for the picked date, and when that date is
 * today it preselects the lessons running now. These methods share state through Session keys such
 * as SelectedAppointmentsNew, AbsenceDateChange and AbsenceActivityGroups, the session's
 * UserVariables, and dataBindGrid.SearchObject/SearchScope. The teacher-group access checks read
 * the lists that LoadAllowedAbsenceObjects fills.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Microsoft.Data.SqlClient;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Web;
using System.Web.Services;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Telerik.Web.UI;
using TimeTableDLL;
using ELDANOR.Common;
using ELDANOR.Data.Models;
using FenvoRo.Searches;
using WebComponents;

namespace FenvoRo
{
    public partial class SearchResultControl : UserControl
    {
        /// <summary>
        /// Switches the page from the search list to the admin overview, then fills the sick gauge
        /// and the exclude rule list one after the other; both read the UserVariables object stored
        /// in Session.
        /// </summary>
        private async Task FillOverview()
        {
            ListTopBar.Visible = false;
            Admin_overview.Visible = true;
            AbsenceAdminHeaderLbl.Visible = true;
            SearchResults.Visible = false;
            await MakeSickChart();
            await MakeExcludeRulesList();
        }

        /// <summary>
        /// Builds HTML for the exclude rules active now, grouped under a localized bold header per
        /// object type, and puts it into exceptionDiv.
        /// </summary>
        private async Task MakeExcludeRulesList()
        {
            UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];
            var stringContent = new StringBuilder();

            // Holds the object type of the previous row, so a group header is written only when
            // the type changes between rows.
            int currentType = 0;
            
            // The active test uses the database server's clock through GetDate(), and ordering by
            // ObjectType keeps each type's rows in one contiguous run.
            string SQLStr = "\nSelect * \nFrom Absence_ExcludeRules \nWhere \nStartDate <= GetDate() \nAnd GetDate() <= EndDate \nOrder By ObjectType \n";
            using (SqlConnection LocalSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
            {
                using (SqlCommand SQLCmd = new SqlCommand(SQLStr, LocalSQLDBConnection))
                {
                    using (SqlDataReader SQLReader = await SQLCmd.ExecuteReaderAsync())
                    {
                        while (SQLReader.Read())
                        {
                            // Because rows arrive ordered by type, comparing each row with the
                            // tracked type is enough to detect the start of a new group.
                            if (currentType != (int)SQLReader["objecttype"])
                            {
                                currentType = Convert.ToInt32(SQLReader["objecttype"]);
                                // Only types 0, 1 and 2 get a header; rows of any other type are
                                // still listed, with no heading above them.
                                switch ((int)SQLReader["objecttype"])
                                {
                                    case 0:
                                        stringContent.Append("<b>");
                                        switch (UserVariablesObject.LanguageID)
                                        {
                                            case LanguageTypes.Danish: stringContent.Append("Hold"); break;
                                            case LanguageTypes.Swedish: stringContent.Append("Course"); break;
                                            case LanguageTypes.Norwegian: stringContent.Append("Course"); break;
                                            case LanguageTypes.German: stringContent.Append("Kurs"); break;
                                            default: stringContent.Append("Course"); break;
                                        }
                                        stringContent.AppendLine("</b><br/>");
                                        break;
                                    case 1:
                                        stringContent.Append("<b>");
                                        switch (UserVariablesObject.LanguageID)
                                        {
                                            case LanguageTypes.Danish: stringContent.Append("Studerende"); break;
                                            case LanguageTypes.English: case LanguageTypes.EnglishAustralia: stringContent.Append("Students"); break;
                                            case LanguageTypes.Swedish: stringContent.Append("Students"); break;
                                            case LanguageTypes.Norwegian: stringContent.Append("Students"); break;
                                            case LanguageTypes.German: stringContent.Append("Studenten"); break;
                                            default: stringContent.Append("Students"); break;
                                        }
                                        stringContent.AppendLine("</b><br/>");
                                        break;
                                    case 2:
                                        stringContent.Append("<b>");
                                        switch (UserVariablesObject.LanguageID)
                                        {
                                            case LanguageTypes.Danish: stringContent.Append("Fag"); break;
                                            case LanguageTypes.English: case LanguageTypes.EnglishAustralia: stringContent.Append("Subject"); break;
                                            case LanguageTypes.Swedish: stringContent.Append("Subject"); break;
                                            case LanguageTypes.Norwegian: stringContent.Append("Subject"); break;
                                            case LanguageTypes.German: stringContent.Append("Fach"); break;
                                            default: stringContent.Append("Subject"); break;
                                        }
                                        stringContent.AppendLine("</b><br/>");
                                        break;
                                }
                            }
                            // Rows without an object name add no line, even though a header for
                            // their type may already have been written above.
                            if (SQLReader["objectname"] != DBNull.Value)
                            {
                                // An end date of 3000-01-01 is shown as a permanent rule with the
                                // localized "always" word instead of a date range; a null start or
                                // end date takes the same branch.
                                if (SQLReader["StartDate"] == DBNull.Value || SQLReader["EndDate"] == DBNull.Value || Convert.ToDateTime(SQLReader["EndDate"]) == new DateTime(3000, 1, 1))
                                {
                                    stringContent.Append("   " + SQLReader["objectname"].ToString() + " : ");
                                    switch (UserVariablesObject.LanguageID)
                                    {
                                        case LanguageTypes.Danish: stringContent.Append("Altid"); break;
                                        case LanguageTypes.Swedish: stringContent.Append("Always"); break;
                                        case LanguageTypes.Norwegian: stringContent.Append("Immer"); break;
                                        case LanguageTypes.German: stringContent.Append("Always"); break;
                                        default: stringContent.Append("Always"); break;
                                    }
                                    stringContent.AppendLine("<br>");
                                }
                                else
                                {
                                    // Both dates are written as day-month-year with dashes, after
                                    // the object name and a colon.
                                    stringContent.AppendLine("   " + SQLReader["objectname"].ToString() + " : " + Convert.ToDateTime(SQLReader["StartDate"]).ToString("dd-MM-yyyy") + " -" + Convert.ToDateTime(SQLReader["EndDate"]).ToString("dd-MM-yyyy") + "<br>");
                                }
                            }
                        }
                    }
                }
            }

            // The holder is shown only when some text was built; with no rows it is hidden and
            // exceptionDiv keeps whatever it held before.
            exceptionholder.Visible = stringContent.Length > 0;
            if (exceptionholder.Visible)
            {
                exceptionDiv.InnerHtml = stringContent.ToString();
            }
        }

        /// <summary>
        /// Sets the gauge to today's non-deleted sick messages as a percentage of the distinct
        /// students with lessons today, and labels it in the user's language. For example, 12
        /// messages and 240 students give 12 / 240 * 100 = 5, shown as "Today's sick messages
        /// 5.0%".
        /// </summary>
        private async Task MakeSickChart()
        {
            UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];
            decimal dSickCount = 0;
            this.SickGauge.Pointer.Value = 0;
            // Starts from the English text; only Danish and German replace it with their own
            // wording, and every other language keeps the English one.
            lblGaugeText.Text = "No data";
            switch (UserVariablesObject.LanguageID)
            {
                case LanguageTypes.Danish: lblGaugeText.Text = "Ingen data"; break;
                case LanguageTypes.Swedish: lblGaugeText.Text = "No data"; break;
                case LanguageTypes.Norwegian: lblGaugeText.Text = "No data"; break;
                case LanguageTypes.German: lblGaugeText.Text = "Keine Daten"; break;
            }

            using (SqlConnection LocalSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
            {
                // DateDiff(Day, ...) = 0 matches messages stamped on the server's current calendar
                // day; IsNull(IsDeleted, 0) counts a null flag as not deleted.
                string SQLStr = @"
SELECT count(SLI_ID) AS sick_count
FROM Absence_SMS
Where
DateDiff(Day, validtimestamp, GetDate()) = 0
And IsNull(IsDeleted, 0) = 0
";
                using (SqlCommand SQLCmd = new SqlCommand(SQLStr, LocalSQLDBConnection))
                {
                    using (SqlDataReader SQLReader = await SQLCmd.ExecuteReaderAsync())
                    {
                        // COUNT without GROUP BY returns one row, so this normally reads a value;
                        // if nothing is read, dSickCount stays 0.
                        if (SQLReader.HasRows)
                        {
                            SQLReader.Read();
                            dSickCount = Convert.ToDecimal(SQLReader["sick_count"]);
                        }
                    }
                }

                // Counts each student once by CPR across all of today's timetable entries that
                // have participants. The join matches both the event id and the admin server id,
                // because the event id alone does not identify an entry.
                SQLStr = @"
Select Count(distinct Absence_TimeTable_Students.CPR) As studentcount
From Absence_TimeTableNewEntries
Join Absence_TimeTable_Students On (Absence_TimeTableNewEntries.SkemaBegivenhed_ID = Absence_TimeTable_Students.SkemaBegivenhed_ID and Absence_TimeTableNewEntries.SkemaBrikkerAdminServers_ID = Absence_TimeTable_Students.SkemaBrikkerAdminServers_ID)
Where
DateDiff(Day, RealStartDateTime, GetDate()) = 0
And NumberOfParticipants > 0
";
                using (SqlCommand SQLCmd = new SqlCommand(SQLStr, LocalSQLDBConnection))
                {
                    using (SqlDataReader SQLReader = await SQLCmd.ExecuteReaderAsync())
                    {
                        // The label changes from "No data" to the sick message text only when this
                        // second query returns a row.
                        if (SQLReader.HasRows)
                        {
                            SQLReader.Read();
                            this.lblGaugeText.Text = "Today's sick messages";
                            switch (UserVariablesObject.LanguageID)
                            {
                                case LanguageTypes.Danish: this.lblGaugeText.Text = "Dagens sygemeldinger"; break;
                                case LanguageTypes.Swedish: this.lblGaugeText.Text = "Today's sick messages"; break;
                                case LanguageTypes.Norwegian: this.lblGaugeText.Text = "Today's sick messages"; break;
                                case LanguageTypes.German: this.lblGaugeText.Text = "Die heutigen kranken Nachrichten"; break;
                            }
                            // When either count is zero, the division is skipped and the gauge
                            // shows 0%; this also avoids dividing by zero students.
                            if (dSickCount != 0 && (Int32)SQLReader["studentcount"] != 0)
                            {
                                this.SickGauge.Pointer.Value = dSickCount / Convert.ToDecimal(SQLReader["studentcount"]) * 100;
                                // N1 gives one decimal place using the current culture's
                                // separators.
                                this.lblGaugeText.Text += " " + string.Format("{0:N1}", dSickCount / Convert.ToDecimal(SQLReader["studentcount"]) * 100) + "%";
                            }
                            else
                            {
                                this.SickGauge.Pointer.Value = 0;
                                this.lblGaugeText.Text += " 0%";
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs before the protocol view renders and decides what it shows. It can show a
        /// no-records message, a list of search hits, or one selected object whose day of
        /// appointments is drawn as a timeline.
        /// </summary>
        private async void AbsenceProtocolPrerender(UserVariables UserVariablesObject)
        {
            DataView dv = null;
            // Both tooltip managers start each render with no target controls.
            RadToolTipManager_AbsenceDetails.TargetControls.Clear();
            radTooltipNotesTest.TargetControls.Clear();

            var SearchText = GetSearchControl().SearchText;

            // PrevSearch holds the search object from the previous render. When it differs, the
            // date change flag, the selected appointments, the activity groups and drill-down are
            // reset so state from the old object is not reused.
            if(PrevSearch.Text != dataBindGrid.SearchObject)
            {
                Session["AbsenceDateChange"] = false;
                Session["SelectedAppointmentsNew"] = null;
                Session["AbsenceActivityGroups"] = null;
                DrillDown.Checked = false;
            }

            // With no search object, the data view comes from the active schema with the grid's
            // sort; with no schema, only the no-records message is shown.
            if (string.IsNullOrWhiteSpace(dataBindGrid.SearchObject))
            {
                if (UserVariablesObject.SchemaActive == null)
                {
                    SearchResults.InnerHtml = NoRecordfounds();
                }
                else
                {
                    dv = Global_asax.SetDataView(dataBindGrid.Sort, UserVariablesObject.SchemaActive, false);
                }

            }
            else
            {
                // A full search and list binding run only when nothing is selected, the date was
                // not changed and Precise is off. Its result is read back from
                // SearchDataList.DataSource.
                if ((Session["SelectedAppointmentsNew"] == null || ((List<UMSAppointment>)Session["SelectedAppointmentsNew"]).Count == 0) &&
                    (Session["AbsenceDateChange"] == null || (bool)Session["AbsenceDateChange"] == false) && 
                Precise.Checked == false)
                {
                    await DataBindGrid();
                    SearchDataList.DataBind();
                    dv = (DataView)SearchDataList.DataSource;
                    LeftSideDiv.Visible = true;
                    LeftContentDiv.Visible = true;
                    SearchDataList.Visible = true;
                }

                // A precise search skips the list and only looks up the display name for the
                // search box.
                if ((string.IsNullOrWhiteSpace(dataBindGrid.SearchObject) == false) && Precise.Checked == true)
                {

                    // Teacher-group users may see only an activity in their allowed list, a
                    // student among the allowed dictionary's values, or themselves. Anything else
                    // throws, which ends this render.
                    if(UserVariablesObject.AbsenceStatTeacherGroup)
                    {
                        if (!UserVariablesObject.AllowedAbsenceActivities.Contains(dataBindGrid.SearchObject) 
                            && !UserVariablesObject.AllowedAbsenceUsers.Values.Contains(dataBindGrid.SearchObject) 
                            && UserVariablesObject.UserName != dataBindGrid.SearchObject)
                        {
                            throw new Exception("Unauthorized access. You have \"Teacher access\" only. You can only see your own activities and users.");
                        }
                    }

                    // Looks up the object by the selected type and shows its full name in the
                    // search box; when the lookup returns null, the box keeps its current text.
                    switch (UserVariablesObject.Absence.selectedType)
                    {
                        case ObjectTypes.Aktivitet:
                            Searches.ActivityType activity = await Global_asax.Search.GetActivity(dataBindGrid.SearchObject);
                            if (activity != null)
                            {
                                SearchText.Text = activity.Fullname;

                                break;
                            }

                            break;

                        case ObjectTypes.Elev:
                            Searches.Student student = await Global_asax.Search.GetStudent(dataBindGrid.SearchObject);
                            if (student != null)
                            {
                                SearchText.Text = student.Fullname;
                                break;
                            }
                            break;

                        case ObjectTypes.Employee:
                        case ObjectTypes.Laerer:
                            Searches.Employee teacher = await Global_asax.Search.GetEmployee(dataBindGrid.SearchObject);
                            if (teacher != null)
                            {
                                SearchText.Text = teacher.Fullname;
                                break;
                            }
                            break;
                    }
                }
            }

            // A data view with no rows hides the timeline and class list; one row, or Precise,
            // selects that row; more rows are bound as a result list.
            if (dv != null)
            {
                if (dv.Count == 0)
                {
                    SearchResults.InnerHtml = NoRecordfounds();

                    MainTimelineAndFunctions.Visible = false;
                    classListDiv.Visible = false;
                }
                else
                {
                    // Selecting a row replaces the search object with the row's login and type.
                    // The access check is therefore repeated here, because the object may now
                    // differ from the one checked above.
                    if (dv.Count == 1 || Precise.Checked)
                    {
                        dataBindGrid.SearchObject = dv[0]["login"].ToString();
                        dataBindGrid.SearchScope = dv[0]["type"].ToString();
                        this.GetDisplayName().Value = dv[0]["displayname"].ToString();
                        SearchText.Text = dataBindGrid.SearchObject;


                        if (UserVariablesObject.AbsenceStatTeacherGroup)
                        {
                            if (!UserVariablesObject.AllowedAbsenceActivities.Contains(dataBindGrid.SearchObject) && !UserVariablesObject.AllowedAbsenceUsers.Values.Contains(dataBindGrid.SearchObject) && UserVariablesObject.UserName != dataBindGrid.SearchObject)
                            {
                                throw new Exception("Unauthorized");
                            }
                        }
                    }
                    else
                    {
                        SearchDataList.DataSource = dv;
                        SearchDataList.DataBind();
                    }

                    SetPageTextInfo(SearchDataList, false, false, false);
                }
            }

            // The protocol view is shown only when the result list is hidden; otherwise the
            // protocol part is hidden.
            if (SearchDataList.Visible == false)
            {
                AbsenceProtocolDiv.Visible = true;

                if (!string.IsNullOrWhiteSpace(dataBindGrid.SearchObject))
                {
                    // Appointments for the picked date are fetched on a postback when none are
                    // selected yet. On a first request they are fetched only when a selection
                    // exists but UserVariables has no appointments.
                    if (Page.IsPostBack)
                    {
                        if (Session["SelectedAppointmentsNew"] == null)
                        {
                            GetAppointmentsForSpecificDay(Convert.ToDateTime(radGotoDate.SelectedDate), UserVariablesObject);
                        }
                    }
                    else // IsPostBack = False
                    {
                        if (Session["SelectedAppointmentsNew"] != null)
                        {
                            if (UserVariablesObject.Appointments == null)
                            {
                                GetAppointmentsForSpecificDay(Convert.ToDateTime(radGotoDate.SelectedDate), UserVariablesObject);
                            }
                        }
                    }
                }

                // The group-by-activity preference is restored only on the first request, not on
                // postbacks.
                if (this.Page.IsPostBack == false)
                {
                    RestoreGroupByActivityPreference();
                }

                if (MarkToDay.Checked)
                {
                    MarkAll(UserVariablesObject);
                }

                // The session's selected appointments, which may be null, are handed to
                // GenerateList before the timeline and the previous/next arrows for the picked
                // date are drawn.
                await GenerateList((List<UMSAppointment>)Session["SelectedAppointmentsNew"]);
                DrawTimelineDay(UserVariablesObject);
                NextPrevArrows(Convert.ToDateTime(radGotoDate.SelectedDate));
                MainTimelineAndFunctions.Visible = true;
                classListDiv.Visible = true;
            }
            else
            {
                AbsenceProtocolDiv.Visible = false;
            }

            // Stored so the next render can tell, at the PrevSearch comparison above, whether the
            // searched object changed.
            PrevSearch.Text = dataBindGrid.SearchObject;
            // The date picker's bounds are reapplied from the absence protocol range on every
            // render.
            FindMinAndMaxDate(UserVariablesObject);
        }

        /// <summary>
        /// Opens the protocol for a logged-in teacher. It clears appointments and session state,
        /// sets the date to today, reads query strings, and loads the teacher's lessons for the
        /// picked date. If nothing is selected afterwards and the date is still today without a
        /// SearchScope query, it selects the teacher as an Employee in precise mode and picks the
        /// lessons running at this moment.
        /// </summary>
        public void LoadTeacherAbsenceProtocol(UserVariables UserVariablesObject)
        {
            UserVariablesObject.Appointments = null;
            radGotoDate.SelectedDate = DateTime.Today;
            dataBindGrid.SearchObject = "";
            Session["SelectedAppointmentsNew"] = null;
            Session["AbsenceListItem"] = null;
            Session["AbsenceActivityGroups"] = null;
            Session["AbsenceDateChange"] = false;
            Session["CurrentPaintMode"] = -1;
            ReadQueryStrings(UserVariablesObject);
            chkShowPictures.Checked = UserVariablesObject.Absence.AbsenceShowPicts;
            GetTeacherAppointmentsForToday(UserVariablesObject);

            if (Session["SelectedAppointmentsNew"] == null)
            {
                // TotalDays == 0 needs the picker to hold exactly today's midnight, as set above;
                // ReadQueryStrings may have changed it.
                if ((DateTime.Today - Convert.ToDateTime(radGotoDate.SelectedDate)).TotalDays == 0 && Request.QueryString["SearchScope"] == null)
                {
                    UserVariablesObject.Absence.selectedType = ObjectTypes.Employee;
                    dataBindGrid.SearchObject = UserVariablesObject.UserName;
                    dataBindGrid.SearchScope = UserVariablesObject.Absence.selectedType.ToString();
                    Precise.Checked = true;
                    if (UserVariablesObject.Absence.Appointments != null)
                    {
                        List<UMSAppointment> appointments = new List<UMSAppointment>();
                        foreach (TimetableItem item in UserVariablesObject.Absence.Appointments)
                        {
                            // A lesson counts as running when the current time lies within its
                            // start and end, both inclusive. For example, a 10:00–10:45 lesson is
                            // taken at 10:20 but not at 10:46; & evaluates both comparisons.
                            if (item.TimeTableRealStartDateTime <= DateTime.Now & item.TimeTableRealEndDateTime >= DateTime.Now)
                            {
                                UMSAppointment Appointment = new UMSAppointment
                                {
                                    Id = item.TimetableId,
                                    Adminserver = item.AdminServerId,
                                    Status = (ELDANOR.Common.Absence.AbsenceCodes)item.AbsenceStatus,
                                    RealStartDateTime = item.TimeTableRealStartDateTime,
                                    RealEndDateTime = item.TimeTableRealEndDateTime,
                                    LessonNumber = item.LessonNumberStr.Replace("<br>", ""),
                                    TimeText = item.TimeTableRealStartDateTime.ToString("HH:mm") + "-" + item.TimeTableRealEndDateTime.ToString("HH:mm"),
                                    Verified = item.Verified,
                                    DisplayText = HttpUtility.HtmlEncode(item.Subject),
                                    Activity = item.Activity,
                                };
                                appointments.Add(Appointment);
                            }
                        }

                        // The session selection is set only when at least one lesson is running
                        // now; otherwise it stays null.
                        if (appointments.Count > 0)
                        {
                            Session["SelectedAppointmentsNew"] = appointments;
                        }

                        var SearchText = GetSearchControl().SearchText;
                        SearchText.Text = UserVariablesObject.FullNameDisplay;
                        PrevSearch.Text = dataBindGrid.SearchObject;
                        radGotoDate.SelectedDate = DateTime.Today;
                        // UserVariables.Appointments receives the whole day's lessons, even when
                        // none are running now.
                        UserVariablesObject.Appointments = UserVariablesObject.Absence.Appointments;
                    }
                }
            }

            // When UserVariables still has no appointments and the request carries no query
            // strings, any leftover selection in Session is dropped.
            if (UserVariablesObject.Appointments == null)
            {
                if (Session["SelectedAppointmentsNew"] != null)
                {
                    if (Request.QueryString.Count == 0)
                    {
                        Session["SelectedAppointmentsNew"] = null;
                    }
                }
            }

            removeUnwantedAbsenceTypesAndSetsColors();
        }

        /// <summary>
        /// For teacher-group users whose allowed lists are both still null, fills the students and
        /// activities the teacher may see. The teacher's lessons are taken from both the live and
        /// the Stat timetable tables, so the lists are built once per UserVariables object.
        /// </summary>
        internal static async Task LoadAllowedAbsenceObjects(UserVariables UserVariablesObject)
        {
            if(UserVariablesObject.AbsenceStatTeacherGroup && UserVariablesObject.AllowedAbsenceUsers == null && UserVariablesObject.AllowedAbsenceActivities == null)
            {
                Dictionary<int, string> AllowedStudents = new Dictionary<int, string>();
                List<string> AllowedActivities = new List<string>();

                // The temp table is dropped first if it already exists, because SELECT INTO fails
                // on an existing table. The batch returns two result sets: distinct SLI_ID and
                // student pairs, and distinct non-empty activities.
                string SQLStr = @"
If (EXISTS(select name from tempdb.sys.tables where object_id = object_id('tempdb..#Data'))) 
	Drop Table #Data

Select *
Into #Data
From (

Select distinct Absence_TimeTable_Students.SLI_ID, SLI.SLI_ID_Student, IsNull(Absence_TimeTable_Students.Activity, '') As Activity
from Absence_TimeTableNewEntries

Join Absence_TimeTable_Students on Absence_TimeTableNewEntries.SkemaBegivenhed_ID = Absence_TimeTable_Students.SkemaBegivenhed_ID 
	AND Absence_TimeTableNewEntries.SkemaBrikkerAdminServers_ID = Absence_TimeTable_Students.SkemaBrikkerAdminServers_ID
	AND IsNull(Absence_TimeTableNewEntries.Activity, '') = IsNull(Absence_TimeTable_Students.Activity, '')

Join Absence_TimeTable_Teachers on Absence_TimeTableNewEntries.SkemaBegivenhed_ID = Absence_TimeTable_Teachers.SkemaBegivenhed_ID 
	AND Absence_TimeTableNewEntries.SkemaBrikkerAdminServers_ID = Absence_TimeTable_Teachers.SkemaBrikkerAdminServers_ID

Join SLI On SLI.ID = Absence_TimeTable_Students.SLI_ID

Where
Absence_TimeTable_Teachers.SLI_ID = @SLI_ID

Union

Select distinct Absence_Stat_TimeTable_Students.SLI_ID, SLI.SLI_ID_Student, IsNull(Absence_Stat_TimeTable_Students.Activity, '') As Activity
from Absence_Stat_TimeTableNewEntries

Join Absence_Stat_TimeTable_Students on Absence_Stat_TimeTableNewEntries.SkemaBegivenhed_ID = Absence_Stat_TimeTable_Students.SkemaBegivenhed_ID 
	AND Absence_Stat_TimeTableNewEntries.SkemaBrikkerAdminServers_ID = Absence_Stat_TimeTable_Students.SkemaBrikkerAdminServers_ID
	AND IsNull(Absence_Stat_TimeTableNewEntries.Activity, '') = IsNull(Absence_Stat_TimeTable_Students.Activity, '')

Join Absence_Stat_TimeTable_Teachers on Absence_Stat_TimeTableNewEntries.SkemaBegivenhed_ID = Absence_Stat_TimeTable_Teachers.SkemaBegivenhed_ID 
	AND Absence_Stat_TimeTableNewEntries.SkemaBrikkerAdminServers_ID = Absence_Stat_TimeTable_Teachers.SkemaBrikkerAdminServers_ID

Join SLI On SLI.ID = Absence_Stat_TimeTable_Students.SLI_ID

Where
Absence_Stat_TimeTable_Teachers.SLI_ID = @SLI_ID

) As TempTable


Select Distinct SLI_ID, SLI_ID_Student
From #Data

Select Distinct Activity
From #Data
Where
Activity <> ''

";
                using (SqlConnection LocalSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
                {
                    SqlCommand SQLCmd = new SqlCommand(SQLStr, LocalSQLDBConnection);
                    SQLCmd.Parameters.AddWithValue("SLI_ID", UserVariablesObject.SLI_ID);

                    DataSet ds = new DataSet();
                    SqlDataAdapter SQLadapter = new SqlDataAdapter(SQLCmd);
                    SQLadapter.Fill(ds);

                    // Keys are SLI_ID values and values are student identifiers; the access checks
                    // in the prerender compare the search object against these values.
                    foreach(DataRow dr in ds.Tables[0].Rows)
                    {
                        AllowedStudents.Add(Convert.ToInt32(dr["SLI_ID"]), dr["SLI_ID_Student"].ToString());
                    }
                    foreach (DataRow dr in ds.Tables[1].Rows)
                    {
                        AllowedActivities.Add(dr["Activity"].ToString());
                    }
                }

                UserVariablesObject.AllowedAbsenceUsers = AllowedStudents;
                UserVariablesObject.AllowedAbsenceActivities = AllowedActivities;
            }
        }

        /// <summary>
        /// Loads the current user's own lessons for the picked date into Absence.Appointments
        /// through TimeTableDLL. The criteria keep lessons that start and end on the same date and
        /// are not listed in Absence_ExcludedTimeTableBlocks. They match the teacher by the CPR of
        /// the Students row with UserTypes_ID 0 and StudieNr equal to the user name, with single
        /// quotes doubled.
        /// </summary>
        public void GetTeacherAppointmentsForToday(UserVariables UserVariablesObject)
        {
            DateTime now = Convert.ToDateTime(radGotoDate.SelectedDate);

            string criteria = string.Format(""
                 + "\n(RealStartDate = CONVERT(Date, '{0:dd-MM-yyyy}', 105))"
                 + "\nAnd (RealStartDate = RealEndDate)"
                 + "\nAnd (Not EXISTS (SELECT SkemaBegivenhed_ID, SkemaBrikkerAdminServers_ID FROM Absence_ExcludedTimeTableBlocks WHERE (SkemaBegivenhed_ID = Absence_TimetableNewEntries.SkemaBegivenhed_ID) And (SkemaBrikkerAdminServers_ID = Absence_TimetableNewEntries.SkemaBrikkerAdminServers_ID)))"
                 + "\nAnd Absence_Timetable_Teachers.CPR IN (SELECT TOP 1 cpr FROM Students WHERE (UserTypes_ID = {1}) And (StudieNr = '{2}'))"
                 + "\n",
                    DateTime.Now,
                    0,
                    (UserVariablesObject.UserName ?? "").Replace("'", "''"));


            ControlOptions options = new ControlOptions()
            {
                ObjectType = ObjectTypes.Laerer,
                SQLCriteria = criteria,
                Language = UserVariablesObject.LanguageID,
                Prefix = false,
                Absence_Verified = true,
            };

            TimeTableDLL.TimeTableDLL TimeTableObject = new TimeTableDLL.TimeTableDLL(
                Global_asax.userManagement.StudentsServer,
                Global_asax.userManagement.StudentsServerDataBaseName,
                Global_asax.userManagement.StudentsServerUser,
                Global_asax.userManagement.StudentsServerPassword
                ,Global_asax.userManagement.SQLConnectionEncryption
                ,Global_asax.userManagement.SQLConnectionTrustServerCertificate
                );

            // Dates older than DaysBackBeforeStat days read from the Stat tables, so the
            // criteria's table names are rewritten case-insensitively. With 30, a date 31 days
            // back uses the Stat tables, and a date exactly 30 days back still uses the live ones.
            if(now < DateTime.Now.AddDays(-Global_asax.AbsenceSettings.DaysBackBeforeStat).Date)
            {
                options.UseAbsence_Stat_TimeTable = true;
                options.SQLCriteria = Regex.Replace(options.SQLCriteria, @"Absence_Timetable_Teachers", @"Absence_Stat_Timetable_Teachers", RegexOptions.IgnoreCase);
                options.SQLCriteria = Regex.Replace(options.SQLCriteria, @"Absence_TimetableNewEntries", @"Absence_Stat_TimetableNewEntries", RegexOptions.IgnoreCase);
            }
            else
            {
                options.UseAbsence_TimeTable = true;
            }

            UserVariablesObject.Absence.Appointments = TimeTableObject.TimeTable(options);
        }

        /// <summary>
        /// Maps the first letter of the search scope to an object type: s to Elev, e to Employee, a
        /// or c to Aktivitet, and t to Laerer. Other letters leave the selected type unchanged, and
        /// an empty scope returns at once.
        /// </summary>
        public void SetSelectedType(UserVariables UserVariablesObject)
        {
            if (string.IsNullOrWhiteSpace(dataBindGrid.SearchScope)) return;

            switch (dataBindGrid.SearchScope.ToLower().Substring(0, 1))
            {
                case "s":
                    UserVariablesObject.Absence.selectedType = ObjectTypes.Elev;
                    break;
                case "e":
                    UserVariablesObject.Absence.selectedType = ObjectTypes.Employee;
                    break;
                case "a":
                case "c":
                    UserVariablesObject.Absence.selectedType = ObjectTypes.Aktivitet;
                    break;
                case "t":
                    UserVariablesObject.Absence.selectedType = ObjectTypes.Laerer;
                    break;
            }
        }

        /// <summary>
        /// The picker and its calendar receive the same range, so both the typed date and the
        /// calendar stay within the absence protocol bounds.
        /// </summary>
        public void FindMinAndMaxDate(UserVariables UserVariablesObject)
        {
            radGotoDate.MinDate = UserVariablesObject.Absence.Protocol_MinDate;
            radGotoDate.MaxDate = UserVariablesObject.Absence.Protocol_MaxDate;
            radGotoDate.Calendar.RangeMinDate = radGotoDate.MinDate;
            radGotoDate.Calendar.RangeMaxDate = radGotoDate.MaxDate;
        }
    }
}
