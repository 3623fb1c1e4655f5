/*
 * Renders a hover panel with one student's absence information: an absence percentage with a trend
 * arrow for the configured report interval, and a table of the latest registration per timetable
 * block. The host sets `arguments` to a pipe-separated string, which is kept in ViewState so that
 * it survives postbacks. On each load the control splits that string, then blocks until
 * `GenerateAbsenceData` finishes. That method fills the percentage controls and then calls
 * `GetRegistrations`, which queries the absence log and returns ready-made HTML table markup. Both
 * methods open their own SQL connection and dispose of it before returning.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using Telerik.Web.UI;
using ELDANOR.Common;
using ELDANOR.Data.Controllers.Absence;
using ELDANOR.Data.Controllers.Absence.Generators;
using ELDANOR.Data.Models;
using ELDANOR.Data.Models.Absence;

namespace FenvoRo
{
    public partial class AbsenceInfoHover : System.Web.UI.UserControl
    {
        public string arguments
        {
            get
            {
                // A missing ViewState entry reads as an empty string, so the getter never returns
                // null.
                if (ViewState["arguments"] == null)
                {
                    return "";
                }
                else
                {
                    return Convert.ToString(ViewState["arguments"]);
                }
            }
            set
            {
                // Null and empty are treated as equal here, so Reset runs only when the text
                // really changes, and it runs before the new value is stored.
                if ((arguments ?? "") != (value ?? ""))
                {
                    Reset();
                }
                ViewState["arguments"] = value;
            }
        }

        public AbsenceInfoHover()
        {
            // Load is wired here in the constructor, so Page_Load runs as part of the control's
            // normal Load event.
            this.Load += new System.EventHandler(Page_Load);
        }

        protected void Page_Load(System.Object sender, System.EventArgs e)
        {
            // The login and role checks run only on the first request, and postbacks skip them;
            // the data below is loaded on every request.
            if (!Page.IsPostBack)
            {
                if (Session["UserName"] == null)
                {
                    // The requested path is remembered in the session before the transfer to the
                    // login page, and it is cleared again once a logged-in user gets past this
                    // check.
                    Session["FromHTTP"] = System.Web.HttpContext.Current.Request.Url.AbsolutePath;
                    Server.Transfer("/Login/Default.aspx");
                    return;
                }

                Session["FromHTTP"] = "";

                // Users with an empty user type, or with the type "student", get the no-access
                // error page. The `|` operator evaluates both comparisons.
                if ((string.IsNullOrEmpty(((UserVariablesCore)((UserVariables)Session["UserVariables"])).UserType) == true) | (((UserVariablesCore)((UserVariables)Session["UserVariables"])).UserType == "student"))
                {
                    Session["ErrorMessage"] = Global_asax.SetErrorMessage((int)Global_asax.ErrorMessages.NOPAGEACCESS);
                    Response.Redirect("/ErrorMessage.aspx", false);
                    // CompleteRequest does not stop this method from running, so the return that
                    // follows is what keeps the data loading from going ahead.
                    Context.ApplicationInstance.CompleteRequest();
                    return;
                }

            }

            // The expected format is SLI id, timetable block id, admin server id, a single-block
            // flag written as 0 or 1, and a date in dd-MM-yyyy, in that order. For example,
            // "42|B7|3|1|…" gives IsSingle = true. Fewer than five parts makes the indexing throw.
            string[] Args = arguments.Split('|');
            int SLI_ID = Convert.ToInt32(Args[0]);
            string TimeTableBlockID = Convert.ToString(Args[1]);
            int AdminserverID = Convert.ToInt32(Args[2]);
            bool bSingle = Convert.ToBoolean(Convert.ToInt32(Args[3]));
            DateTime RetreiveDate = DateTime.ParseExact(Convert.ToString(Args[4]), "dd-MM-yyyy", System.Globalization.CultureInfo.InvariantCulture);

            // The async work runs on a pool thread, and the page thread waits for it to finish, so
            // the labels are filled before rendering.
            Task.Run(async () =>
            {
                await GenerateAbsenceData(SLI_ID, TimeTableBlockID, AdminserverID, bSingle, RetreiveDate);
            }).GetAwaiter().GetResult();
        }

        private async Task GenerateAbsenceData(
            int SLI_ID, string TimeTableBlockID, int AdminserverID, bool IsSingle, DateTime RetreiveDate)
        {

            using (var LocalSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync())
            {
                // Get user variables from the session object
                UserVariables uservar = (UserVariables)Session["UserVariables"];

                // If no settings exist for the user, the whole percentage area is hidden instead
                // of being filled.
                AbsenceSettings settings = await Settings.GetAbsenceSettings(SqlUtils.GetConnection(), uservar.UserName);
                if (settings != null)
                {
                    ReportInterval range = settings.ReportInterval;

                    // Genererer først dagens absence pct.
                    AbsenceData stat = StudentAbsenceGenerator.GenerateStudentAbsence(LocalSQLDBConnection, SLI_ID, range.FromDate, range.ToDate);
                    if (stat != null)
                    {
                        // The percentage is absent minutes over total minutes. For example, 400
                        // total and 300 present gives (100 * 100) / 400 = 25. A total of zero
                        // gives 0 rather than a division by zero.
                        decimal Percent = stat.TotalMinutes == 0 ? 0m : (decimal)((double)((stat.TotalMinutes - stat.Present) * 100) / stat.TotalMinutes);
                        int trend = stat.Trend;

                        // A negative trend shows the up arrow and a positive trend shows the down
                        // arrow.
                        if (trend < 0)
                        {
                            AbsenceTrendDiv.InnerHtml = "<Image src='/images/Absence_Up.png' class='AbsenceExtendedTrendArrow_New'/>";
                        }
                        else if (trend > 0)
                        {
                            AbsenceTrendDiv.InnerHtml = "<Image src='/images/Absence_Down.png' class='AbsenceExtendedTrendArrow_New'/>";
                        }
                        else if (trend == 0)
                        {
                            AbsenceTrendDiv.InnerHtml = "<Image src='/images/Absence_Equal.png' class='AbsenceExtendedTrendArrow_New'/>";
                        }

                        // The "f" format gives two decimals in the current culture, so 25 is shown
                        // as "25.00" or "25,00".
                        lblAbsencePercent.Text = Percent.ToString("f");
                    }
                    // The interval text is set even when no statistics were returned.
                    LblPrecentHelpText.Text = range.FromDate.ToString("dd-MM-yyyy") + " til " + range.ToDate.ToString("dd-MM-yyyy");
                }
                else
                {
                    // Det er ikke konfigureret, så vi skjuler det hele. 
                    absencePercent.Visible = false;
                    LblPrecentHelpText.Visible = false;
                }

            }

            // The registrations are fetched after the first connection has been disposed, and the
            // section is shown only when some markup comes back.
            string htmlRegistrations = await GetRegistrations(SLI_ID, TimeTableBlockID, AdminserverID, IsSingle, RetreiveDate);
            if (!string.IsNullOrWhiteSpace(htmlRegistrations))
            {
                registrationHolder.InnerHtml = htmlRegistrations;
                Registrations.Visible = true;
            }
            else
            {
                Registrations.Visible = false;
            }
        }

        private async Task<string> GetRegistrations(int SLI_ID, string TimeTableBlockID, int AdminserverID, bool IsSingle,
            DateTime RetreiveDate)
        {
            var LocalSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync();
            try
            {
                // The inner query keeps the highest Absence_Log ID, which is the latest entry, for
                // each block and admin server pair. The outer query returns that row together with
                // its start time. In single mode the filter is one block on one admin server.
                // Otherwise it is every entry whose RealStartDateTime falls on RetreiveDate, where
                // style 105 parses the dd-mm-yyyy literal. Rows are ordered by start time, then by
                // newest timestamp.
                string selectText = $@"
Select Distinct Absence_Log.owner, Absence_Log.timestamp, Absence_TimeTableNewEntries.RealStartDateTime
From Absence_Log
Join Absence_TimeTable_Students On Absence_TimeTable_Students.SkemaBegivenhed_ID = Absence_Log.SkemaBegivenhed_ID and Absence_TimeTable_Students.SkemaBrikkerAdminServers_ID = Absence_Log.SkemaBrikkerAdminServers_ID
    And (Absence_Log.SLI_ID = Absence_TimeTable_Students.SLI_ID)
Join Absence_TimeTableNewEntries On Absence_TimeTable_Students.SkemaBegivenhed_ID = Absence_TimeTableNewEntries.SkemaBegivenhed_ID and Absence_TimeTable_Students.SkemaBrikkerAdminServers_ID = Absence_TimeTableNewEntries.SkemaBrikkerAdminServers_ID
    And Absence_TimeTable_Students.Activity = Absence_TimeTableNewEntries.Activity
where
(Absence_TimeTable_Students.SLI_ID = {SLI_ID})

{(IsSingle ? $@"
And (Absence_Log.SkemaBegivenhed_ID = @timetableblockid)
And (Absence_Log.SkemaBrikkerAdminServers_ID = {AdminserverID})
":
$@"
And (DateDiff(Day, Convert(datetime, '{RetreiveDate:dd-MM-yyyy}', 105), Absence_TimeTableNewEntries.RealStartDateTime) = 0)
")}

And (Absence_Log.ID In
(select Max(Absence_Log.ID) As MaxID
From Absence_Log
Join Absence_TimeTableNewEntries On (Absence_Log.SkemaBegivenhed_ID = Absence_TimeTableNewEntries.SkemaBegivenhed_ID) and (Absence_Log.SkemaBrikkerAdminServers_ID = Absence_TimeTableNewEntries.SkemaBrikkerAdminServers_ID)
where
(Absence_Log.SLI_ID = {SLI_ID})

{(IsSingle ? $@"
And (Absence_Log.SkemaBegivenhed_ID = @timetableblockid)
And (Absence_Log.SkemaBrikkerAdminServers_ID = {AdminserverID})
":
$@"
And (DateDiff(Day, Convert(datetime, '{RetreiveDate:dd-MM-yyyy}', 105), Absence_TimeTableNewEntries.RealStartDateTime) = 0)
")}

Group By Absence_Log.SkemaBegivenhed_ID, Absence_Log.SkemaBrikkerAdminServers_ID
))

Order By Absence_TimeTableNewEntries.RealStartDateTime, Absence_Log.timestamp Desc
";

                // For dates before today, the whole text is lowercased and every "absence_time"
                // table prefix is rewritten to "absence_stat_time". This covers both timetable
                // tables but leaves Absence_Log untouched.
                if (RetreiveDate < DateTime.Today)
                {
                    selectText = selectText.ToLower().Replace("absence_time", "absence_stat_time");
                    selectText = selectText.ToLower().Replace("absence_register", "absence_stat_register");
                }

                using (var SQLCmd = new Microsoft.Data.SqlClient.SqlCommand(selectText, LocalSQLDBConnection))
                {
                    // The parameter is added in both modes, though only the single-block query
                    // refers to it. A null block id is sent as an empty string.
                    SQLCmd.Parameters.AddWithValue("@timetableblockid", TimeTableBlockID ?? "");

                    using (var reader = await SQLCmd.ExecuteReaderAsync())
                    {
                        var sb = new StringBuilder();

                        while (reader.Read())
                        {
                            string registreringer;
                            // The owner is lowercased so that the cases match regardless of letter
                            // case. Unknown owners fall through to the raw database value with its
                            // original casing.
                            string owner = reader["owner"].ToString()?.ToLower() ?? "";
                            switch (owner)
                            {
                                case "checkin":
                                    registreringer = "Indstempling";
                                    break;
                                case "checkout":
                                    registreringer = "Udstempling";
                                    break;
                                case "smsreceive":
                                case "receivesms":
                                    registreringer = "SMS Besked";
                                    break;
                                case "exclude":
                                    registreringer = "Undtaget";
                                    break;
                                case "autonoshow":
                                    registreringer = "Ingen indstempling";
                                    break;
                                case "autocheck_stat":
                                    registreringer = "Genberegning";
                                    break;
                                case "autocheckout":
                                    registreringer = "Ingen udstempling";
                                    break;
                                case "autorecheck":
                                    registreringer = "Genberegning";
                                    break;
                                default:
                                    registreringer = Convert.ToString(reader["owner"]);
                                    break;
                            }

                            // Each row shows the block's start as HH:mm, the log timestamp as
                            // dd-MM HH:mm, and the display label for the owner.
                            sb.AppendLine($@"
<tr>
<td>{Convert.ToDateTime(reader["RealStartDateTime"]):HH:mm}</td>
<td>{Convert.ToDateTime(reader["timestamp"]):dd-MM HH:mm}</td>
<td>{registreringer}</td>
</tr>
");
                        }

                        // The heading and table opening are inserted in front only when at least
                        // one row was written, so an empty result returns an empty string and the
                        // caller hides the section.
                        if (!string.IsNullOrWhiteSpace(sb.ToString()))
                        {
                            sb.Insert(0, @"
Seneste registering(er) for dagen:
<table style='width:100%;border-collapse:collapse;'>
<thead style='font-weight:bold;'>
<tr>
    <td>Start</td>
    <td>Tidspunkt</td>
    <td>Udført af</td>
 </tr>
</thead>
<tbody>
");
                            sb.AppendLine("</tbody></table>");
                        }

                        return sb.ToString();
                    }
                }
            }
            finally
            {
                // The connection is disposed of here even when the query throws.
                LocalSQLDBConnection?.Dispose();
            }
        }

        private void Reset()
        {

        }
    }
}
