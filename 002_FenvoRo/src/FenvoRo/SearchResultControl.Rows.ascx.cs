/*
 * Fills the rows of a search-result grid, turning each result's type letter into a translated
 * label and a client-side click attribute, and also manages PaperCut card numbers and the deletion
 * of multiple-user accounts. FillOutDatatable converts SearchInfo objects into DataTable rows
 * through CalculateTranslation and CalculateOnClick. In drill-down mode it appends course rows
 * from a SQL query, keeping only those that Global_asax.Search confirms. ShowActivityPaperCut
 * binds users and their PaperCut settings to PaperCutDataList, and PaperCutSaveInfo later reads
 * that list's controls back, so the list must be bound first. DeleteMultipleUser logs and deletes
 * the database rows, then updates Global_asax.Search, then starts AddUser.exe for directory
 * cleanup.
 */
using Microsoft.Data.SqlClient;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Web.UI.WebControls;
using Telerik.Web.UI;
using ELDANOR.Common;
using ELDANOR.Data.Models;
using FenvoRo.Searches;
using static FenvoRo.Global_asax;

namespace FenvoRo
{
    public partial class SearchResultControl : System.Web.UI.UserControl
    {
        /// <summary>
        /// Markup for a visual divider: a row of dashes followed by an HTML line break.
        /// </summary>
        private readonly string Seperator = "---------------<br>";

        /// <summary>
        /// Both handlers are attached to PreRender, and a multicast event runs its handlers in the
        /// order they were added, so Page_Load runs during PreRender before Page_PreRender.
        /// </summary>
        public SearchResultControl()
        {
            this.PreRender += new EventHandler(Page_Load);
            this.PreRender += new EventHandler(Page_PreRender);
        }

        #region private methods

        /// <summary>
        /// Appends one row to the table for each search result, then optionally appends drill-down
        /// course rows, and finally makes sure a sort expression is set. The table must already
        /// have every column assigned below, including blockID, blockFrom, blockTo and Activity for
        /// block searches. Assigning to a missing column throws. SearchObject is matched against
        /// Students.StudieNr only in the drill-down query.
        /// </summary>
        private async Task FillOutDatatable(string SearchObject, SqlConnection LocalSQLDBConnection, DataTable dt, List<SearchInfo> searchInfo)
        {
            // Only the drill-down query reads this object, through its access-group SQL fragment,
            // so a missing session entry matters only on that path.
            var UserVariablesObject = (UserVariables)HttpContext.Current.Session["UserVariables"];

            // Only the first result is tested, so the list is expected to hold a single kind of
            // SearchInfo. For an empty list this is false and the loop adds nothing.
            var IsSearchInfoWithBlock = searchInfo.FirstOrDefault() is SearchInfoWithBlock;

            foreach (SearchInfo si in searchInfo)
            {
                var row = dt.NewRow();

                row["LOGIN"] = si.login;
                row["DISPLAYNAME"] = si.displayName;
                row["TYPE"] = si.upperType;

                row["TypeName"] = CalculateTranslation(si);
                row["Style"] = "";
                // TypeOfUser is lowercased here because CalculateOnClick compares it against
                // lowercase literals only.
                row["ActivityClick"] = CalculateOnClick(UserVariablesObject, si, dataBindGrid.TypeOfUser.ToLower());
                row["SelectBoxStyle"] = "";
                row["Locked"] = false;
                row["Disabled"] = false;
                // Names longer than 60 characters are cut to their first 60 characters plus "...".
                // A 75-character name becomes 63 characters, and a name of exactly 60 characters
                // is kept as it is.
                row["ShortDisplayName"] = si.displayName.Length > 60 ? si.displayName.Substring(0, 60) + "..." : si.displayName;

                // Block columns are filled only for INIT searches. In every other search they keep
                // the table's default values.
                if (IsSearchInfoWithBlock && dataBindGrid.SearchType == "INIT")
                {
                    var si2 = si as SearchInfoWithBlock;

                    row["blockID"] = si2.blockId;
                    row["blockFrom"] = si2.blockFrom;
                    row["blockTo"] = si2.blockTo;

                    // The Activity column carries the login only for course rows (type A) and is
                    // empty for the other types.
                    row["Activity"] = si.upperType == "A" ? si.login : "";
                }

                // A guest user gets a visible selection box only on guest rows. visibility:hidden
                // hides the box on other rows but keeps its space, so the columns stay aligned.
                if (dataBindGrid.TypeOfUser == "guest" && si.upperType != "G")
                {
                    row["SelectBoxStyle"] = "visibility:hidden;";
                }

                dt.Rows.Add(row);
            }

            // Drill-down needs both a search scope and the DrillDown checkbox.
            if (!string.IsNullOrWhiteSpace(dataBindGrid.SearchScope) && DrillDown.Checked)
            {
                // The scope is compared case-insensitively against the three scopes that support
                // drill-down.
                if (dataBindGrid.SearchScope.ToLower() == "student" || dataBindGrid.SearchScope.ToLower() == "employee" ||
                    dataBindGrid.SearchScope.ToLower() == "mass")
                {
                    // Lists the distinct activities of the student whose StudieNr equals the
                    // search object, each reported as type 'A'. The two SQL fragments are inserted
                    // verbatim into the WHERE clause, so each must be empty or begin with its own
                    // AND condition.
                    var cmd = new SqlCommand(@"
SELECT DISTINCT Students.aktivitet AS LOGIN, ISNULL(Students.kort_betegnelse,'') AS DISPLAYNAME, PrimaryTemplateNumber, 'A' AS TYPE, FQDNAddUser As Domain
FROM Students
Join ConfigurationTable On (Students.TemplateNumber = ConfigurationTable.Number)
--Join Table_Aktivitet_Web On (Table_Aktivitet_Web.Aktivitet = Students.Aktivitet)
WHERE
Students.aktivitet is not null
And Students.StudieNr = @SearchName
" + userManagement.UsersOnActivityStr + @"
" + UserVariablesObject.SearchAccessGroupsSQL + @"
", LocalSQLDBConnection);
                    // Null is replaced by an empty string so the parameter always carries a string
                    // value.
                    cmd.Parameters.AddWithValue("SearchName", SearchObject ?? "");

                    var ds = new DataSet();
                    var SqlDap = new SqlDataAdapter(cmd);
                    // SqlDataAdapter.Fill opens the connection if it is closed and returns it to
                    // its earlier state afterwards.
                    SqlDap.Fill(ds);

                    foreach (DataRow Row in ds.Tables[0].Rows)
                    {
                        Searches.ActivityType ifAsMultipleUser;

                        // In mass scope the activity must exist as a multiple-users group. In the
                        // other scopes it must exist as an activity. A null result drops that SQL
                        // row.
                        if (dataBindGrid.SearchScope.ToLower() == "mass")
                            ifAsMultipleUser = await Global_asax.Search.GetMultipleUsersGroup(Row["LOGIN"].ToString());
                        else
                            ifAsMultipleUser = await Global_asax.Search.GetActivity(Row["LOGIN"].ToString());

                        if (ifAsMultipleUser != null)
                        {
                            // Reuses the shared conversion so the login and display name arrive
                            // already JavaScript-escaped for the onclick markup.
                            var si = RowToSearchInfo(Row);

                            var rw = dt.NewRow();

                            rw["LOGIN"] = si.login;
                            rw["DISPLAYNAME"] = si.displayName;
                            rw["TYPE"] = si.type.ToUpper();
                            rw["SelectBoxStyle"] = "";
                            rw["Locked"] = false;
                            rw["Disabled"] = false;
                            rw["ShortDisplayName"] = si.displayName.Length > 60 ? si.displayName.Substring(0, 60) + "..." : si.displayName;

                            // Drill-down rows always get the course label and a drillDownNew
                            // click, whatever the TypeOfUser. Block columns and Style stay at
                            // their defaults.
                            rw["TypeName"] = GetTranslationText("courses");
                            rw["ActivityClick"] = $" onclick =\"drillDownNew('{si.escapedLogin}','{rw["TYPE"]}','{si.escapedDisplayName}')\" title='{GetTranslationText("click_to_view_participants_in_this_course")}' onmouseover=\"this.style.cursor='pointer';\" ";

                            dt.Rows.Add(rw);
                        }
                    }

                    if (DrillDown.Checked)
                    {
                        // Sorts by type descending, then by login in the chosen direction. A
                        // student row (S) therefore comes before its course rows (A). The combo
                        // value is appended as is, so it must be a valid sort direction.
                        dataBindGrid.Sort = "TYPE desc, LOGIN " + cboSortType.SelectedItem.Value;
                    }
                }
            }
            //slut drilldown

            if (string.IsNullOrWhiteSpace(dataBindGrid.Sort))
            {
                // The default applies only when nothing set a sort earlier, so the drill-down sort
                // above is kept.
                dataBindGrid.Sort = "TYPE, LOGIN asc";
            }
        }

        /// <summary>
        /// Maps the uppercase type letter to a translation key. D and U share the departments
        /// label, and any other letter falls back to "unknown".
        /// </summary>
        private string CalculateTranslation(SearchInfo si)
        {
            switch (si.upperType)
            {
                case "A":
                    return GetTranslationText("courses");
                case "E":
                    return GetTranslationText("employee");
                case "G":
                    return GetTranslationText("guest");
                case "M":
                    return GetTranslationText("multiple_user");
                case "S":
                    return GetTranslationText("student");
                case "D":
                    return GetTranslationText("departments");
                case "U":
                    return GetTranslationText("departments");
                case "B":
                    return GetTranslationText("managers");
                default:
                    return GetTranslationText("unknown");
            }
        }

        /// <summary>
        /// Returns an HTML attribute fragment (onclick, title and a pointer-cursor onmouseover)
        /// that is spliced into the row's markup. The leading and trailing spaces keep it apart
        /// from neighbouring attributes. The login and name are inserted in their escaped form so
        /// quotes cannot end the single-quoted JavaScript strings. Within each type the first
        /// matching mode wins, for example E with "papercut" calls PaperCutSearchResultClick. An
        /// empty result means the row is not clickable.
        /// </summary>
        private string CalculateOnClick(UserVariables UserVariablesObject, SearchInfo si, string typeOfUser)
        {
            switch (si.upperType)
            {
                case "A":
                    {
                        // For a course in mass mode, the click drills down to the users of the
                        // group instead of the course participants.
                        if (typeOfUser == "mass")
                            return $" onclick=\"drillDownNew('{si.escapedLogin}','{si.upperType}','{si.escapedDisplayName}')\" title='{GetTranslationText("click_to_view_the_users")}' onmouseover=\"this.style.cursor='pointer';\" ";

                        if (typeOfUser == "absence")
                            return $" onclick=\"AbsenceSearchResultClickNew('{si.escapedLogin}','{si.upperType}','{si.escapedDisplayName}')\" title='Klik for at register fravær...' onmouseover=\"this.style.cursor='pointer';\" ";

                        if (typeOfUser == "absence_headmaster_stat")
                            return $" onclick=\"AbsenceSearchResultClick('{si.escapedLogin}','{si.upperType}','{si.escapedDisplayName}')\" title='Klik for se statistik...' onmouseover=\"this.style.cursor='pointer';\" ";

                        // In block mode, course rows get no click behaviour.
                        if (typeOfUser == "block")
                            return $@"";

                        if (typeOfUser == "papercut")
                            return $" onclick=\"PaperCutSearchResultClick('{si.escapedLogin}','{si.upperType}','{si.escapedDisplayName}')\" title='Klik for tildele papercut brik...' onmouseover=\"this.style.cursor='pointer';\" ";

                        // Any mode not listed above falls through to the standard course
                        // drill-down.
                        return $" onclick=\"drillDownNew('{si.escapedLogin}','{si.upperType}','{si.escapedDisplayName}')\" title='{GetTranslationText("click_to_view_participants_in_this_course")}' onmouseover=\"this.style.cursor='pointer';\" ";
                    }
                case "E":
                    {
                        if (typeOfUser == "absence")
                            return $" onclick=\"AbsenceSearchResultClickNew('{si.escapedLogin}','{si.upperType}','{si.escapedDisplayName}')\" title='Klik for at register fravær...' onmouseover=\"this.style.cursor='pointer';\" ";

                        if (typeOfUser == "absence_stat")
                            return $" onclick=\"AbsenceSearchResultClick('{si.escapedLogin}','{si.upperType}','{si.escapedDisplayName}')\" title='Klik for at statistik...' onmouseover=\"this.style.cursor='pointer';\" ";

                        if (typeOfUser == "absence_headmaster_stat")
                            return $" onclick=\"AbsenceSearchResultClick('{si.escapedLogin}','{si.upperType}','{si.escapedDisplayName}')\" title='Klik for se statistik...' onmouseover=\"this.style.cursor='pointer';\" ";

                        if (typeOfUser == "block")
                            return $"";

                        if (typeOfUser == "sick_employee")
                            return $" onclick=\"AbsenceSearchResultClick('{si.escapedLogin}','{si.upperType}','{si.escapedDisplayName}')\" title='Klik for se statistik...' onmouseover=\"this.style.cursor='pointer';\" ";

                        if (typeOfUser == "papercut")
                            return $" onclick=\"PaperCutSearchResultClick('{si.escapedLogin}','{si.upperType}','{si.escapedDisplayName}')\" title='Klik for tildele papercut brik...' onmouseover=\"this.style.cursor='pointer';\" ";

                        // The default for employees uses the same title key as students.
                        return $" onclick=\"drillDownNew('{si.escapedLogin}','{si.upperType}','{si.escapedDisplayName}')\" title='{GetTranslationText("click_to_view_all_courses_for_this_student")}' onmouseover=\"this.style.cursor='pointer';\" ";
                    }
                case "S":
                    {
                        if (typeOfUser == "absence")
                            return $" onclick=\"AbsenceSearchResultClickNew('{si.escapedLogin}','{si.upperType}','{si.escapedDisplayName}')\" title='Klik for at register fravær...' onmouseover=\"this.style.cursor='pointer';\" ";

                        if (typeOfUser == "absence_stat")
                            return $" onclick=\"AbsenceSearchResultClick('{si.escapedLogin}','{si.upperType}','{si.escapedDisplayName}')\" title='Klik for se statistik...' onmouseover=\"this.style.cursor='pointer';\" ";

                        if (typeOfUser == "absence_headmaster_stat")
                            return $" onclick=\"AbsenceSearchResultClick('{si.escapedLogin}','{si.upperType}','{si.escapedDisplayName}')\" title='Klik for se statistik...' onmouseover=\"this.style.cursor='pointer';\" ";

                        if (typeOfUser == "block")
                            return $"";

                        // absence_card applies only to students: it still uses drillDownNew, but
                        // with a title about card stamps.
                        if (typeOfUser == "absence_card")
                            return $" onclick=\"drillDownNew('{si.escapedLogin}','{si.upperType}','{si.escapedDisplayName}')\" title='Klik for at se kortstemplinger...' onmouseover=\"this.style.cursor='pointer';\" ";

                        if (typeOfUser == "papercut")
                            return $" onclick=\"PaperCutSearchResultClick('{si.escapedLogin}','{si.upperType}','{si.escapedDisplayName}')\" title='Klik for tildele papercut brik...' onmouseover=\"this.style.cursor='pointer';\" ";

                        return $" onclick=\"drillDownNew('{si.escapedLogin}','{si.upperType}','{si.escapedDisplayName}')\" title='{GetTranslationText("click_to_view_all_courses_for_this_student")}' onmouseover=\"this.style.cursor='pointer';\" ";
                    }
                case "D":
                    {
                        if (typeOfUser == "absence_headmaster_stat")
                            return $" onclick=\"AbsenceSearchResultClick('{si.escapedLogin}','{si.upperType}','{si.escapedDisplayName}')\" title='Klik for se statistik...' onmouseover=\"this.style.cursor='pointer';\" ";

                        // break leaves the switch and reaches the final empty return, so
                        // department rows are clickable only in absence_headmaster_stat mode.
                        break;
                    }
                case "U":
                    {
                        if (typeOfUser == "sick_employee")
                            return $" onclick=\"AbsenceSearchResultClick('{si.escapedLogin}','{si.upperType}','{si.escapedDisplayName}')\" title='Klik for se statistik...' onmouseover=\"this.style.cursor='pointer';\" ";

                        // Type U is clickable only in sick_employee mode.
                        break;
                    }
                case "B":
                    {
                        if (typeOfUser == "absence_headmaster_stat")
                            return $" onclick=\"AbsenceSearchResultClick('{si.escapedLogin}','{si.upperType}','{si.escapedDisplayName}')\" title='Klik for se statistik...' onmouseover=\"this.style.cursor='pointer';\" ";

                        // Manager rows are clickable only in absence_headmaster_stat mode.
                        break;
                    }
                case "M": // Gruppe af bruger
                    {
                        // Multiple-user groups always drill down, whatever the mode.
                        return $" onclick=\"drillDownNew('{si.escapedLogin}','{si.upperType}','{si.escapedDisplayName}')\" title='{GetTranslationText("click_to_view_all_courses_for_this_student")}' onmouseover=\"this.style.cursor='pointer';\" ";
                    }
            }

            // Reached by the unmatched D, U and B cases and by any type letter outside the switch.
            return "";
        }

        /// <summary>
        /// Requires the LOGIN, DISPLAYNAME and TYPE columns. DBNull.ToString() returns an empty
        /// string, so null columns become empty strings. JavaScriptStringEncode escapes quotes and
        /// backslashes without adding surrounding quotes, so a name such as O'Brien becomes
        /// O\'Brien and fits inside the single-quoted arguments that CalculateOnClick builds.
        /// </summary>
        private SearchInfo RowToSearchInfo(DataRow Row)
        {
            return new SearchInfo
            {
                login = Row["LOGIN"].ToString(),
                displayName = Row["DISPLAYNAME"].ToString(),
                type = Row["TYPE"].ToString(),
                upperType = Row["TYPE"].ToString().ToUpper(),
                escapedDisplayName = HttpUtility.JavaScriptStringEncode(Row["DISPLAYNAME"].ToString()),
                escapedLogin = HttpUtility.JavaScriptStringEncode(Row["LOGIN"].ToString()),
            };
        }
        /// <summary>
        /// Copies the base fields from RowToSearchInfo and adds the block fields. Both block times
        /// are formatted with the invariant culture as two-digit day, two-digit month, four-digit
        /// year and 24-hour hours:minutes. A DBNull block value makes Convert throw.
        /// </summary>
        private SearchInfoWithBlock ReaderToSearchInfoWithBlock(DataRow Row)
        {
            var si = RowToSearchInfo(Row);

            return new SearchInfoWithBlock
            {
                login = si.login,
                displayName = si.displayName,
                type = si.type,
                upperType = si.upperType,
                escapedDisplayName = si.escapedDisplayName,
                escapedLogin = si.escapedLogin,
                blockId = Convert.ToInt32(Row["BlockID"]),
                blockFrom = Convert.ToDateTime(Row["BLOCKFROM"]).ToString("dd-MM-yyyy HH:mm", CultureInfo.InvariantCulture),
                blockTo = Convert.ToDateTime(Row["BLOCKTO"]).ToString("dd-MM-yyyy HH:mm", CultureInfo.InvariantCulture),
            };
        }
        #endregion

        #region public methods

        /// <summary>
        /// Reads Query Strings (url parameters) and applies changes if needed
        /// </summary>
        public void ReadQueryStrings(UserVariables UserVariablesObject)
        {
            // Without query-string parameters the page state is left as it is.
            if (Request.QueryString.Count > 0)
            {
                if (Request.QueryString["currentday"] != null)
                {
                    DateTime parsedCurrentDay;

                    // The date must match dd-MM-yyyy exactly, or ParseExact throws
                    // FormatException. It must also lie inside the protocol range, bounds
                    // included: a date equal to the minimum or the maximum passes.
                    if ((UserVariablesObject.Absence.Protocol_MinDate > (parsedCurrentDay = DateTime.ParseExact(Request.QueryString["currentday"], "dd-MM-yyyy", CultureInfo.InvariantCulture))) || (parsedCurrentDay > UserVariablesObject.Absence.Protocol_MaxDate))
                        throw new Exception("Selected date is outside of allowed range!");

                    // Setting the calendar here means the timetable load further down uses this
                    // date.
                    radGotoDate.SelectedDate = parsedCurrentDay;
                }

                // Both the ID and the admin server are needed. The server value must be an
                // integer, or Convert throws FormatException.
                if (Request.QueryString["selectedID"] != null & Request.QueryString["selectedAdminServer"] != null)
                {
                    var result = new UMSAppointment()
                    {
                        Id = Request.QueryString["selectedID"],
                        Adminserver = Convert.ToInt32(Request.QueryString["selectedAdminServer"]),
                        IsSelected = true,
                    };

                    var SelectedAppointments = new List<UMSAppointment>();
                    SelectedAppointments.Add(result);
                    // Replaces any earlier selection in the session with this single appointment.
                    Session["SelectedAppointmentsNew"] = SelectedAppointments;
                }

                // With both username and scope present, the search state and the visible search
                // fields are set to the username before the timetable is loaded. SetSelectedType
                // must run before GetAppointmentsForSpecificDay. If no date is selected, the
                // nullable value boxes to null and Convert.ToDateTime gives DateTime.MinValue.
                if (Request.QueryString["username"] != null & Request.QueryString["SearchScope"] != null)
                {
                    dataBindGrid.SearchObject = Request.QueryString["username"];
                    dataBindGrid.SearchScope = Request.QueryString["SearchScope"];

                    Precise.Checked = true;
                    PrevSearch.Text = Request.QueryString["username"];
                    (GetSearchControl()).SearchText.Text = Request.QueryString["username"];

                    // caluclates some search types for timetables
                    SetSelectedType(UserVariablesObject);

                    // now load the timetable
                    GetAppointmentsForSpecificDay(Convert.ToDateTime(radGotoDate.SelectedDate), UserVariablesObject);
                }
            }
        }
        #endregion

        #region HELPER

        /// <summary>
        /// Selects number of NON activities, if activitity it counts members inside group
        /// </summary>
        private async Task<int> CountSelected()
        {
            // The selection lives in the session as a DataTable with Type and UserName columns. A
            // missing or empty table counts as zero without opening a connection.
            var dtInput = (DataTable)Session["SelectedObjects"];

            if (dtInput == null || dtInput.Rows.Count == 0)
            {
                return 0;
            }

            var Count = 0;

            using (SqlConnection LocalSQLDBConnection = await userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
            {
                foreach (DataRow Row in dtInput.Rows)
                {
                    // Rows of any type other than "A" count as one each. Course rows instead add
                    // the number of MultipleUsers members in the group named by the row's
                    // UserName. Two students plus a course group with 12 members give 14.
                    if (Row["Type"].ToString() != "A")
                    {
                        Count += 1;
                    }
                    else
                    {
                        // Runs one query per course row, all on the same connection.
                        var CountCommand = new SqlCommand("SELECT COUNT(*) AS ICOUNT FROM MultipleUsers WHERE GroupName = @GroupName", LocalSQLDBConnection);
                        CountCommand.Parameters.AddWithValue("GroupName", Row["UserName"].ToString());

                        using (SqlDataReader Reader1 = await CountCommand.ExecuteReaderAsync())
                        {
                            // COUNT(*) always returns one row, so a group with no members adds 0.
                            if (Reader1.HasRows)
                            {
                                Reader1.Read();
                                Count += Convert.ToInt32(Reader1["ICOUNT"]);
                            }
                        }
                    }
                }
            }

            return Count;
        }

        private async Task DeleteEmptyMassUserGroups()
        {
            using (SqlConnection LocalSQLDBConnection = await userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
            {
                // Removes student records of the multiple-users type (UserTypes_ID 2) whose
                // StudieNr no longer appears as any UserName in MultipleUsers.
                var cmd = new SqlCommand(@"
Delete From Students
Where
(UserTypes_ID = 2) -- Multiple Users
And (StudieNr Not In (Select UserName From MultipleUsers))
", LocalSQLDBConnection);

                await cmd.ExecuteNonQueryAsync();
            }
        }

        private async Task DeleteMultipleUser(string UserName, string Template)
        {
            var UserVariablesObject = (UserVariables)Session["UserVariables"];

            using (SqlConnection LocalSQLDBConnection = await userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
            {
                // One batch of three statements. The log insert runs first because it reads the
                // MultipleUsers row that the next statement deletes. It joins the configuration to
                // record the template and stores an empty group name when the group is null. If
                // the user has no MultipleUsers row, nothing is logged.
                var cmd = new SqlCommand(@"
Insert Into MultipleUsersLog (PerformedBy, Action, WhenPerformed, UserName, StartDato, EndDato, GroupName, Template)
Select @PerformedBy, 'Delete', GetDate(), @Username, MultipleUsers.StartDato, MultipleUsers.EndDato, IsNull(MultipleUsers.GroupName, ''), ConfigurationTable.Template
From MultipleUsers
Join ConfigurationTable On ConfigurationTable.Number = MultipleUsers.ConfigurationTable_ID
Where
MultipleUsers.UserName = @Username

Delete MultipleUsers Where (UserName = @Username)
Delete Students Where (StudieNr = @Username)
", LocalSQLDBConnection);

                // The logged-in user's name from the session UserVariables is recorded as
                // PerformedBy.
                cmd.Parameters.AddWithValue("PerformedBy", UserVariablesObject.UserName);
                cmd.Parameters.AddWithValue("Username", UserName);

                await cmd.ExecuteNonQueryAsync();
            }

            // Global_asax.Search is updated only after the database batch has succeeded. An
            // exception in the batch skips this step and the directory cleanup.
            await Global_asax.Search.DeleteMultipleUser(UserName);

            // The template passed in by the caller is forwarded, not the one recorded in the log.
            DeleteUserInAd(UserName, Template);
        }

        /// <summary>
        /// Starts the AddUser program to delete the user in ad
        /// </summary>
        private void DeleteUserInAd(string UserName, string Template)
        {
            // An empty install location sends the user to the error page with message 24. Redirect
            // with endResponse false, followed by CompleteRequest, skips the rest of the pipeline
            // without aborting the thread.
            if (string.IsNullOrWhiteSpace(UMSInstallLocation))
            {
                Session["ErrorMessage"] = SetErrorMessage(24);
                Response.Redirect("/ErrorMessage.aspx", false);
                Context.ApplicationInstance.CompleteRequest();
            }
            else
            {
                try
                {
                    System.Diagnostics.ProcessStartInfo procInfo = new System.Diagnostics.ProcessStartInfo();

                    string filename = "AddUser.exe";

                    // The added quotes are removed again by Trim, so FileName is the install
                    // location directly followed by AddUser.exe. The location therefore needs a
                    // trailing path separator: "C:\UMS\" gives "C:\UMS\AddUser.exe".
                    procInfo.FileName = ("\"" + UMSInstallLocation + filename + "\"").Trim('"');
                    // Builds the arguments: the quoted template, the literal cleanup, the quoted
                    // user name, and, if an ini file is set, a switch naming it. Embedded double
                    // quotes are removed so a value cannot break out of its quotes. Template T and
                    // user u1 give "T" cleanup "u1".
                    procInfo.Arguments = " \"" + Template?.Replace("\"", "") + "\" cleanup \"" +
                                         UserName?.Replace("\"", "") + "\" " +
                                         (inifile != null ? "/" + UserManagement.UserManagement.IniFileParameterName + ":" + inifile.Name : "");
                    procInfo.WorkingDirectory = UMSInstallLocation;
                    // Redirecting standard streams requires UseShellExecute to be false.
                    // Process.Start returns once the process has started; this method does not
                    // wait for it to finish.
                    procInfo.UseShellExecute = false;
                    procInfo.RedirectStandardInput = true;
                    procInfo.RedirectStandardError = true;
                    procInfo.RedirectStandardOutput = true;
                    System.Diagnostics.Process.Start(procInfo);
                }
                catch (Exception)
                {
                    // Any failure to start the program shows the error page with message 7.
                    Session["ErrorMessage"] = SetErrorMessage(7);
                    Response.Redirect("/ErrorMessage.aspx", false);
                    Context.ApplicationInstance.CompleteRequest();
                }
            }
        }

        private async Task ShowActivityPaperCut()
        {
            // Builds the PaperCut grid for a course or a single user. Each user has one row,
            // carrying the settings ID and, when the user exists in PaperCut, the current card
            // number.
            var dt = DefineSearchDataTable("PaperCut");

            var Login = GetLogin();
            var Type = GetSearchType();
            using (SqlConnection LocalSQLDBConnection = await userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
            {
                SqlCommand CommandObject = new SqlCommand();
                CommandObject.Connection = LocalSQLDBConnection;
                var sqlQuery =
@"
SELECT Distinct Students.STUDIENR As UserName, Students.Fullname As FullName
, PaperCutSettings.*
From Students
Join ConfigurationTable On Students.TemplateNumber = ConfigurationTable.Number
Join PaperCutSettings On ConfigurationTable.PaperCutSettings_ID = PaperCutSettings.ID
WHERE 
ConfigurationTable.PaperCutSettings_ID Is Not Null
";

                searchResultPostfixLbl.Text = "";
                hitCountLbl.Text = "";

                // Course searches ("a" or "course") filter on the activity, and every other type
                // filters on the user's StudieNr.
                if (Type.Value.ToLower() == "a" || Type.Value.ToLower() == "course")
                {
                    sqlQuery += "And Aktivitet = @SearchObject";
                }
                else
                {
                    sqlQuery += "And StudieNr = @SearchObject";
                }
                // Ordering by user and then settings ID keeps each user's rows adjacent, which the
                // previous-user check below relies on.
                sqlQuery += @"
Order by UserName, PaperCutSettings.ID";

                CommandObject.CommandText = sqlQuery;
                // The login is HTML-decoded first, so an encoded value such as &amp; matches the
                // stored text.
                CommandObject.Parameters.AddWithValue("SearchObject", HttpUtility.HtmlDecode(Login.Value));

                var ds = new DataSet();
                var SqlDap = new SqlDataAdapter(CommandObject);

                SqlDap.Fill(ds);
                global::PaperCut.ServerCommandProxy proxy = null;
                int ID = 0;
                var PreviousUserName = "";

                foreach (DataRow Row in ds.Tables[0].Rows)
                {
                    string UserName = Convert.ToString(Row["UserName"]);

                    // Only the first row of each user, the one with the lowest settings ID, is
                    // kept. A user with settings 3 and 5 gets a single row for settings 3.
                    if (PreviousUserName != UserName)
                    {
                        PreviousUserName = UserName;

                        // A new proxy is created only when the settings ID differs from the last
                        // one connected. ID starts at 0, so the first row connects. The cast
                        // requires the ID column to be an int.
                        if ((int)Row["ID"] != ID)
                        {
                            string URLAddress = Convert.ToString(Row["URL"]);
                            int portnumber = Convert.ToInt32(Row["PortNumber"]);
                            string token = Convert.ToString(Row["Token"]);

                            try
                            {
                                // If the constructor throws, the dialog is shown and the loop goes
                                // on to the next steps.
                                proxy = new global::PaperCut.ServerCommandProxy(URLAddress, portnumber, token);
                            }
                            catch (System.Exception)
                            {
                                NoneSelectedHeaderLbl.Text = "Fejl ved forbindelse til papercut...";
                                NoneSelectedTextLbl.Text = "Fejl ved forbindelse til papercut.";
                                NoneSelectedDialog.Show();
                            }
                            ID = Convert.ToInt32(Row["ID"]);
                        }

                        var rw = dt.NewRow();
                        rw["LOGIN"] = Row["UserName"].ToString();
                        rw["DISPLAYNAME"] = Row["FullName"].ToString().Length > 60 ? Row["FullName"].ToString().Substring(0, 60) + "..." : Row["FullName"].ToString();
                        // The settings ID is stored in the row so that PaperCutSaveInfo can
                        // connect to the right PaperCut server for each item.
                        rw["SettingsID"] = Row["ID"];

                        try
                        {
                            if (proxy != null)
                            {
                                // PinCode and PaperCutID are filled only for users who already
                                // exist in PaperCut. For the others they stay empty, and
                                // PaperCutSaveInfo creates those users when a card number is
                                // entered.
                                if (proxy.UserExists(UserName))
                                {
                                    rw["PinCode"] = proxy.GetUserProperty(UserName, "card-number");
                                    rw["PaperCutID"] = UserName;
                                }
                            }
                                        
                        }
                        catch (Exception Exp)
                        {
                            objEventLog.WriteEntry($@"(" + userManagement.GetActualAsyncMethodName() + $@") Could not connect to PaperCut - {userManagement.StudentsServer}" + @"
" + Exp.Message, EventLogEntryType.Error);

                            NoneSelectedHeaderLbl.Text = "Fejl ved forbindelse til papercut...";
                            NoneSelectedTextLbl.Text = "Fejl ved forbindelse til papercut.";
                            NoneSelectedDialog.Show();
                            // A failed PaperCut call ends the method before binding, so the grid
                            // is not shown.
                            return;
                        }

                        dt.Rows.Add(rw);
                    }
                }
            }

            // Shows the PaperCut list and its save area and hides the ID lookup and the normal
            // result list.
            DataView Data = new DataView(dt);
            PaperCutDataList.DataSource = Data;
            PaperCutDataList.DataBind();
            PaperCutDataList.Visible = true;
            PaperCutSaveInfoDiv.Visible = true;
            FindUserByIDdiv.Visible = false;
            SearchDataList.Visible = false;


        }

        /// <summary>
        /// Reads each bound item back from the PaperCutDataList controls and writes its card
        /// numbers to PaperCut. The settings ID text must be numeric, or Convert throws. A new
        /// connection is opened whenever the settings ID changes between consecutive items: IDs 3,
        /// 3, 5, 3 connect three times.
        /// </summary>
        private async Task PaperCutSaveInfo()
        {
            global::PaperCut.ServerCommandProxy proxy = null;
            int ID = 0;

            foreach (DataListItem row in PaperCutDataList.Items)
            {
                var UserName = ((Label)row.FindControl("lblLoginName")).Text;
                var PaperCutID = ((TextBox)row.FindControl("txtbxPaperCutID")).Text;
                var PinCode = ((TextBox)row.FindControl("txtbxPaperCutPinCode")).Text;
                var SettingsID = Convert.ToInt32(((TextBox)row.FindControl("txtbxPaperCutSettingsID")).Text);

                if (SettingsID != ID)
                {
                    try
                    {
                        using (SqlConnection LocalSQLDBConnection = await userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
                        {
                            SqlCommand CommandObject2 = new SqlCommand("Select * from PaperCutSettings where id = @PaperCutId", LocalSQLDBConnection);
                            CommandObject2.Parameters.AddWithValue("@PaperCutId", SettingsID);
                            using (SqlDataReader Reader2 = await CommandObject2.ExecuteReaderAsync())
                            {
                                Reader2.Read();

                                proxy = new global::PaperCut.ServerCommandProxy(
                                    Convert.ToString(Reader2["URL"]),
                                    Convert.ToInt32(Reader2["PortNumber"]),
                                    Convert.ToString(Reader2["Token"])
                                    );
                            }
                        }
                    }
                    catch (Exception Exp)
                    {

                        objEventLog.WriteEntry($@"(" + userManagement.GetActualAsyncMethodName() + $@") Could not connect to PaperCut - {userManagement.StudentsServer}" + @"
" + Exp.Message, EventLogEntryType.Error);

                        NoneSelectedHeaderLbl.Text = "Fejl ved forbindelse til papercut...";
                        NoneSelectedTextLbl.Text = "Fejl ved forbindelse til papercut.";
                        NoneSelectedDialog.Show();
                        return;
                    }

                    ID = SettingsID;
                }

                try
                {
                    // A card number creates the user if they had no PaperCut ID, then sets the
                    // card numbers. An empty card number with an existing ID clears both card
                    // numbers. When both are empty, nothing is done.
                    if (!string.IsNullOrWhiteSpace(PinCode))
                    {
                        if (string.IsNullOrWhiteSpace(PaperCutID))
                        {
                            proxy.AddNewUser(UserName);
                        }

                        // Exactly 8 characters are stored as the primary card number. Shorter
                        // values are zero-padded for the primary and stored raw as the secondary:
                        // "1234" gives "00001234" and "1234". Longer values stop processing, so
                        // earlier items stay updated and later ones are not touched.
                        if (PinCode.Length == 8)
                        {
                            proxy.SetUserProperty(UserName, "primary-card-number", PinCode);
                        }
                        else if (PinCode.Length < 8)
                        {
                            proxy.SetUserProperty(UserName, "primary-card-number", PinCode.PadLeft(8, '0'));
                            proxy.SetUserProperty(UserName, "secondary-card-number", PinCode);
                        }
                        else
                        {
                            NoneSelectedHeaderLbl.Text = "Kortnummer";
                            NoneSelectedTextLbl.Text = "Kortnummer skal være korte eller lig med 8 tegn.";
                            NoneSelectedDialog.Show();
                            return;
                        }
                    }
                    else if (!string.IsNullOrWhiteSpace(PaperCutID))
                    {
                        // Removing the card number clears both card fields but leaves the PaperCut
                        // user in place.
                        proxy.SetUserProperty(UserName, "primary-card-number", "");
                        proxy.SetUserProperty(UserName, "secondary-card-number", "");
                    }
                }
                catch (System.Exception)
                {
                    // Any PaperCut failure names the user in the dialog and stops; the items
                    // before it have already been written.
                    NoneSelectedHeaderLbl.Text = "Fejl ved opdatering...";
                    NoneSelectedTextLbl.Text = "Fejl ved opdatering af bruger: " + UserName + " i PaperCut, prøv igen.";
                    NoneSelectedDialog.Show();
                    return;
                }
            }
        }
        #endregion
    }
}
