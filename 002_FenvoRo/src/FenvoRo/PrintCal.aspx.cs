/*
 * Builds a printable HTML timetable for one student, teacher, room or activity, and writes it into
 * a server-side element together with a startup script that prints the page and then closes the
 * window. Page_Load first checks the session user, then reads working hours from WebSchemaSettings
 * and fills the weekday and month name arrays with translated text. Only after that does it pick a
 * day, Monday–Friday, Monday–Sunday or month layout from the session's CalPrintView. Each layout
 * builder fetches timetable items for its date range through GetAppointments, groups them by
 * TimeTableRealDate, and has MakeAppointmentText turn each group into view-specific HTML. The name
 * arrays and working hours are static, so one request's values are seen by every later request in
 * the same application.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace FenvoRo
{
    /// <summary>
    /// Page_Load is attached to the Load event in the constructor, so all rendering runs once per
    /// request when Load fires.
    /// </summary>
    public class PrintCal : UMSPage
    {
        /// <summary>
        /// Control fields bound to the page markup; only PrintPage and the page's client script
        /// manager are used by this code.
        /// </summary>
        protected Telerik.Web.UI.RadCodeBlock rcbCssHandler;
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        /// <summary>
        /// Receives the whole generated HTML through InnerHtml, which replaces whatever the element
        /// held before.
        /// </summary>
        protected System.Web.UI.HtmlControls.HtmlGenericControl PrintPage;

        /// <summary>
        /// Indexed by the integer value of DayOfWeek, so 0 is Sunday and 6 is Saturday.
        /// ChangeLanguage fills it, and GenerateHTML reads it only after that call.
        /// </summary>
        static readonly string[] weekDayNames = new string[7];
        /// <summary>
        /// Index 0 is January; GenerateMonth reads it with the calendar month minus one, so March
        /// maps to index 2.
        /// </summary>
        static readonly string[] monthNames = new string[12];
        #region startWorkHour
        /// <summary>
        /// Default working hours of 8 and 16 hold until ReadSettingsFromDB overwrites them. Because
        /// the fields are static, a value read for one request stays in place for later requests,
        /// including those where the settings table returns no row.
        /// </summary>
        private static int StartWorkHour = 8;
        private static int EndWorkHour = 16;
        #endregion

        public PrintCal() : base(true)
        {
            // Subscribing here means Page_Load runs without relying on method-name auto wiring.
            Load += Page_Load;
        }
        /// <summary>
        /// The order of steps matters: working hours and translated names must be loaded before
        /// GenerateHTML, since the day layout reads the hours and every layout reads the name
        /// arrays.
        /// </summary>
        protected void Page_Load(object sender, System.EventArgs e)
        {
            // The script is built as a plain string and injected once; in preview mode it is an
            // empty script block.
            string sPrint = "<script language=\"JavaScript\">";

            if (System.Convert.ToDouble(Request.QueryString["PreView"]) != 1)
            {
                sPrint += " window.print(); ";
                // The close is delayed by 1500 ms after the print call returns, giving the print
                // dialog time to take the page.
                sPrint += " window.setTimeout('window.close();', 1500);";
            }
            sPrint += " </script>";

            // Registering under the fixed key "Print" with the Page type means a second
            // registration with the same key in one request is ignored. The script is emitted at
            // the end of the form, so it runs after the content exists.
            Page.ClientScript.RegisterStartupScript(typeof(Page), "Print", sPrint);

            // Check om brugeren er logget ind:
            if (Session["Username"] == null || Session["Username"].ToString() == "")
            {
                // Redirect til forsiden:
                Response.Redirect("/Default.aspx", false);
                // Redirect is called without ending the response, so CompleteRequest skips the
                // rest of the pipeline and the return keeps the settings read and HTML build from
                // running for an anonymous session.
                Context.ApplicationInstance.CompleteRequest();
                return;
            }

            // Henter nødvendige variabler fra databasen:
            ReadSettingsFromDB();

            // Opdaterer sproget i kalenderen:
            ChangeLanguage();

            // Genererer print-siden ud fra de primære variabler:
            GenerateHTML(System.Convert.ToString(Session["CalPrintView"].ToString().ToLower()));
        }

        /// <summary>
        /// Loads the working-day start and end hours used by the day layout into the static fields.
        /// </summary>
        protected void ReadSettingsFromDB()
        {
            // The using block disposes the connection whether the read finishes or throws.
            using (var objFLLesConn = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
            {
                // TOP 1 limits the read to one settings row.
                Microsoft.Data.SqlClient.SqlCommand objFLCommand = new Microsoft.Data.SqlClient.SqlCommand("SELECT TOP 1 StartWorkHour, EndWorkHour FROM WebSchemaSettings", objFLLesConn);
                Microsoft.Data.SqlClient.SqlDataReader objFLReader = objFLCommand.ExecuteReader();

                // With an empty settings table the method returns early, leaving the current
                // static hours (defaults or earlier loaded values) in effect.
                if (!(objFLReader.HasRows))
                {
                    objFLReader.Close();
                    return;
                }

                // Læs fra DB:
                objFLReader.Read();

                // Only the text before the first colon is used as the hour, so "08:30" gives 8 and
                // "16:00:00" gives 16, and the minutes are dropped. Text with no digits before the
                // colon throws FormatException.
                StartWorkHour = System.Convert.ToInt32(objFLReader["StartWorkHour"].ToString().Split(':')[0].Trim());
                EndWorkHour = System.Convert.ToInt32(objFLReader["EndWorkHour"].ToString().Split(':')[0].Trim());
                objFLReader.Close();
            }
        }

        /// <summary>
        /// Generate HTML:
        /// </summary>
        /// <param name="sView"></param>
        private void GenerateHTML(string sView)
        {
            // Collects a header table plus the chosen layout's HTML, and assigns the result to
            // PrintPage in one step at the end.
            System.Text.StringBuilder objFLStringBuilder = new System.Text.StringBuilder();
            // The session value is converted with the current culture; a null session entry yields
            // DateTime.MinValue.
            DateTime dDate = System.Convert.ToDateTime(Session["CalPrintStartDate"]);
            // Week numbers use weeks starting on Monday, where week 1 is the first week with at
            // least four days in the new year.
            int iWeekNr = CultureInfo.CurrentCulture.Calendar.GetWeekOfYear(dDate, CalendarWeekRule.FirstFourDayWeek, DayOfWeek.Monday);

            // Any week the calendar numbers 53 is shown as week 1.
            if (iWeekNr > 52)
            {
                iWeekNr = 1;
            }

            // The session view name was lowercased by the caller; an unknown name falls to
            // default, so PrintPage is set to an empty string.
            switch (sView)
            {
                // Day layout: a header naming the object and the weekday, then one row per working
                // hour from GenerateDaySchema.
                case "dayview":
                    //**********************************
                    objFLStringBuilder.Append("<table style='width:100%; border:1px solid black; border-collapse:collapse; margin-bottom:15px; padding:20px;'><tr><td>");
                    // The object's full name is HTML-encoded; the translation text is appended as
                    // it is.
                    objFLStringBuilder.Append((Global_asax.GetTranslationText("daily_timetable_for")) + HttpUtility.HtmlEncode(Session["CalPrintObjectFullname"].ToString()));
                    objFLStringBuilder.Append("</td></tr>");
                    objFLStringBuilder.Append("<tr><td>");
                    objFLStringBuilder.Append("<span class='DateHeaderText'>");
                    // DayOfWeek as an integer indexes weekDayNames directly, since the array is
                    // laid out Sunday-first.
                    objFLStringBuilder.Append(weekDayNames[(int)dDate.DayOfWeek]);
                    // The date is shown as the raw session value's string form, not reformatted.
                    objFLStringBuilder.Append(", " + Session["CalPrintStartDate"].ToString());
                    objFLStringBuilder.Append("</span>");
                    objFLStringBuilder.Append("</td></tr></table>");
                    //**********************************

                    // Generer Schema for dag:
                    objFLStringBuilder.Append(GenerateDaySchema());
                    break;
                // Monday–Friday layout: the header shows the Monday-to-Friday range and the week
                // number, and GenerateSchema builds five columns.
                case "schemaview":
                    //**********************************
                    objFLStringBuilder.Append("<table style='width:100%; border:1px solid black; border-collapse:collapse; margin-bottom:15px; padding:20px;'><tr><td>");

                    System.DateTime StartWeek = new System.DateTime();
                    System.DateTime EndWeek = new System.DateTime();

                    // ((DayOfWeek + 6) % 7) counts days since Monday: Monday gives 0, Wednesday 2
                    // and Sunday 6. Subtracting it gives the Monday of the same week, so a Sunday
                    // maps back six days and not forward. The time of day of dDate is carried
                    // along.
                    StartWeek = System.Convert.ToDateTime(dDate.AddDays(-(((int)dDate.DayOfWeek + 6) % 7)));
                    // Adding five days and removing one leaves StartWeek plus four, which is the
                    // Friday.
                    EndWeek = StartWeek.AddDays(5);
                    EndWeek = EndWeek.AddDays(-1);

                    objFLStringBuilder.Append((Global_asax.GetTranslationText("timetable_for")) + HttpUtility.HtmlEncode(Session["CalPrintObjectFullname"].ToString()));
                    objFLStringBuilder.Append("</td></tr>");
                    objFLStringBuilder.Append("<tr><td>");
                    objFLStringBuilder.Append("<span class='DateHeaderText'>");
                    // Convert.ToString on a DateTime uses the current culture's full format, so
                    // the range text includes the time of day.
                    objFLStringBuilder.Append(System.Convert.ToString(StartWeek) + " - " + System.Convert.ToString(EndWeek));
                    // dDate lies in the same Monday-based week as StartWeek, so the week number
                    // computed earlier matches the range shown.
                    objFLStringBuilder.Append("<br />" + (Global_asax.GetTranslationText("week")) + " " + iWeekNr.ToString());
                    objFLStringBuilder.Append("</span>");
                    objFLStringBuilder.Append("</td></tr></table>");
                    //**********************************


                    // Generer Schema for uge nr:
                    objFLStringBuilder.Append(GenerateSchema(StartWeek));
                    break;
                // Monday–Sunday layout: the same Monday calculation, but the end date is
                // StartWeek2 plus six days, the Sunday.
                case "weekview":
                    //**********************************
                    objFLStringBuilder.Append("<table style='width:100%; border:1px solid black; border-collapse:collapse; margin-bottom:15px; padding:20px;'><tr><td>");

                    System.DateTime StartWeek2 = new System.DateTime();
                    System.DateTime EndWeek2 = new System.DateTime();

                    StartWeek2 = System.Convert.ToDateTime(dDate.AddDays(-(((int)dDate.DayOfWeek + 6) % 7)));
                    // Adding seven days and then removing one gives the Sunday closing the week
                    // started by StartWeek2.
                    EndWeek2 = StartWeek2.AddDays(7);
                    EndWeek2 = EndWeek2.AddDays(-1);

                    // The header uses its own translation key, while the date range and week
                    // number are built the same way as in the five-day layout.
                    objFLStringBuilder.Append((Global_asax.GetTranslationText("weekly_timetable_for")) + HttpUtility.HtmlEncode(Session["CalPrintObjectFullname"].ToString()));
                    objFLStringBuilder.Append("</td></tr>");
                    objFLStringBuilder.Append("<tr><td>");
                    objFLStringBuilder.Append("<span class='DateHeaderText'>");
                    objFLStringBuilder.Append(System.Convert.ToString(StartWeek2) + " - " + System.Convert.ToString(EndWeek2));
                    objFLStringBuilder.Append("<br />" + (Global_asax.GetTranslationText("week")) + " " + iWeekNr.ToString());
                    objFLStringBuilder.Append("</span>");
                    objFLStringBuilder.Append("</td></tr></table>");
                    //**********************************

                    // Generer Schema for uge nr:
                    objFLStringBuilder.Append(GenerateWeekSchema(StartWeek2));
                    break;
                // Subtracting Day and adding one lands on the 1st of the month, e.g. the 17th
                // moves back 16 days.
                case "monthview":
                    DateTime firstDayInTheMonth = dDate.AddDays(-dDate.Day + 1);

                    DateTime firstDayInTheWeek;
                    // Finds the Monday on or before the 1st to start the grid: a Wednesday 1st
                    // (DayOfWeek 3) moves back two days, and a Monday 1st stays put.
                    if (firstDayInTheMonth.DayOfWeek != DayOfWeek.Sunday)
                    {
                        firstDayInTheWeek = firstDayInTheMonth.AddDays(-(((int)firstDayInTheMonth.DayOfWeek) - 1));
                    }
                    else
                    {
                        // Sunday's DayOfWeek value is 0, so the general formula would move forward
                        // a day; the Sunday case instead steps back six days to the previous
                        // Monday.
                        firstDayInTheWeek = firstDayInTheMonth.AddDays(-6);
                    }
                    // Generer måned:
                    objFLStringBuilder.Append(GenerateMonth(firstDayInTheWeek, dDate, firstDayInTheMonth));
                    break;
                default:
                    break;
            }

            // Smid den genererede html på siden:
            PrintPage.InnerHtml = objFLStringBuilder.ToString();


        }
        #region monthView
        /// <summary>
        /// Generate Month schema:
        /// </summary>
        private string GenerateMonth(DateTime dStartDate, DateTime dViewDate, DateTime firstDayOfMonth)
        {
            // Builds one block per grid row (Monday to Sunday) from the Monday on or before the
            // 1st until a row starts after the viewed month. Each block has a header table, a
            // weekday header row, a date row and an appointment row.
            int iWeekNr;
            StringBuilder objFLStringBuilder = new StringBuilder();
            System.DateTime dWeekEndDate;

            DateTime displaydate = dStartDate;
            ELDANOR.Data.Models.UserVariables objFLVariables = (ELDANOR.Data.Models.UserVariables)Session["UserVariables"];
            // One fetch covers the whole grid: from the first Monday to six days past the 1st of
            // the next month, which includes the days of the final row that spill into the next
            // month.
            ELDANOR.Data.Models.TimetableItem[] oFLAppointments = GetAppointments(dStartDate.Date, firstDayOfMonth.AddMonths(1).AddDays(6).Date);
            if (oFLAppointments != null)
            {
                // Keeps adding rows while the row's Monday is not in a later month of the same
                // year, and not in an earlier-numbered month of another year. For a January view
                // the grid can start in December of the prior year (month 12 is not less than 1),
                // so that row is kept. For a December view, the first Monday in January of the
                // next year stops the loop.
                while (!((displaydate.Month > dViewDate.Month && displaydate.Year == dViewDate.Year) || (displaydate.Year != dViewDate.Year && displaydate.Month < dViewDate.Month)))
                {
                    // Each row gets its own week number from its Monday, with the same rule that
                    // shows 53 as 1.
                    iWeekNr = CultureInfo.CurrentCulture.Calendar.GetWeekOfYear(displaydate, CalendarWeekRule.FirstFourDayWeek, DayOfWeek.Monday);
                    if (iWeekNr > 52)
                    {
                        iWeekNr = 1;
                    }

                    // dWeekEndDate is the Monday of the next row, used only to decide the page
                    // break below.
                    dWeekEndDate = displaydate;
                    dWeekEndDate = dWeekEndDate.AddDays(7);

                    //**********************************
                    objFLStringBuilder.Append("<table style='width:100%; border:1px solid black; border-collapse:collapse; margin-bottom:15px; padding:20px;'><tr><td>");

                    // The header is repeated for every row; the month and year come from the 1st
                    // of the viewed month, not from the row's own dates.
                    objFLStringBuilder.Append((Global_asax.GetTranslationText("weekly_timetable_for")) + HttpUtility.HtmlEncode(Session["CalPrintObjectFullname"].ToString()));
                    objFLStringBuilder.Append("</td></tr>");
                    objFLStringBuilder.Append("<tr><td>");
                    objFLStringBuilder.Append("<span class='DateHeaderText'>");
                    // GetMonth returns 1 to 12, so subtracting one gives the zero-based index into
                    // monthNames.
                    objFLStringBuilder.Append(monthNames[CultureInfo.CurrentCulture.Calendar.GetMonth(firstDayOfMonth) - 1] + ", " + CultureInfo.CurrentCulture.Calendar.GetYear(firstDayOfMonth));
                    objFLStringBuilder.Append("<br />" + (Global_asax.GetTranslationText("week")) + " " + iWeekNr.ToString());
                    objFLStringBuilder.Append("</span>");
                    objFLStringBuilder.Append("</td></tr></table>");
                    //**********************************

                    // Tabeloverskrift:
                    objFLStringBuilder.Append("<table class='ContentTable'>");
                    objFLStringBuilder.Append("<tr>");
                    // The columns run Monday to Saturday through indexes 1 to 6, then Sunday from
                    // index 0, to match the Monday-first rows.
                    for (int i = 0; i <= 6; i++)
                    {
                        if (i < 6)
                        {
                            objFLStringBuilder.Append("<td class='DayMonthCol'><span class='DateHeaderText'>" + weekDayNames[i + 1] + "</span></td>");
                        }
                        else
                        {
                            objFLStringBuilder.Append("<td class='DayMonthCol'><span class='DateHeaderText'>" + weekDayNames[0] + "</span></td>");
                        }
                    }
                    objFLStringBuilder.Append("</tr>");

                    // Uge N og uge N + 1 skulle gerne udskrives sammen
                    if (dWeekEndDate.Month > dViewDate.Month && dWeekEndDate.Year == dViewDate.Year)
                    {
                        objFLStringBuilder.Append("<table class='ContentTable'>");
                    }
                    else
                    {
                        objFLStringBuilder.Append("<table class='ContentTable' style='page-break-after: always;'>");
                    }

                    // Dato:
                    objFLStringBuilder.Append("<tr>");
                    // Seven date cells in the current culture's short date format ("{0:d}"),
                    // starting at the row's Monday.
                    for (int i = 0; i <= 6; i++)
                    {
                        objFLStringBuilder.Append("<td class='DateMonthCol'>" + String.Format("{0:d}", displaydate.AddDays(i)) + "</td>");
                    }
                    objFLStringBuilder.Append("</tr>");

                    // Udskriv:
                    objFLStringBuilder.Append("<tr>");
                    for (int i = 0; i <= 6; i++)
                    {
                        // The lambda captures this copy of the loop index; ToArray runs the filter
                        // at once, so each cell gets only items whose TimeTableRealDate equals
                        // that day's DateTime exactly, time of day included.
                        int Dummy = i;

                        // Skema:
                        ELDANOR.Data.Models.TimetableItem[] tempAppointments = oFLAppointments.Where(num => num.TimeTableRealDate == displaydate.AddDays(Dummy)).ToArray();

                        // For the month view MakeAppointmentText formats every item passed in, so
                        // the index argument 0 is not used there.
                        objFLStringBuilder.Append("<td class='MonthAppointmentCell'>" + MakeAppointmentText("monthview", tempAppointments, 0) + "</td>");
                    }
                    objFLStringBuilder.Append("</tr>");

                    // Moves to the next row's Monday; the loop condition then tests whether that
                    // row still belongs to the viewed month.
                    displaydate = displaydate.AddDays(7);

                    objFLStringBuilder.Append("</table>");

                }
            }
            else
            {
                // Reached only when GetAppointments returns null; an empty array still draws the
                // full grid with empty cells.
                objFLStringBuilder.AppendLine("Der blev ikke fundet noget skema.");
            }
            return objFLStringBuilder.ToString();
        }
        #endregion

        #region schemaView
        /// <summary>
        /// Generate Schema:
        /// </summary>
        private string GenerateSchema(DateTime dStartDate)
        {
            // Builds five columns, Monday to Friday, each listing that day's items in the
            // Monday–Friday style.
            StringBuilder objFLStringBuilder = new StringBuilder();

            // Skema:
            ELDANOR.Data.Models.TimetableItem[] temp = GetAppointments(dStartDate.Date, dStartDate.AddDays(4).Date);
            // A null result means the timetable call returned nothing, so the fixed message is
            // shown in place of the table.
            if (temp != null)
            {
                objFLStringBuilder.Append("<table class='ContentTable'>");
                objFLStringBuilder.Append("<tr>");
                // Indexes 1 to 5 of the Sunday-first array are Monday to Friday.
                objFLStringBuilder.Append("<td class='DaySchemaCol'><span class='DateHeaderText'>" + weekDayNames[1] + "</span></td>");
                objFLStringBuilder.Append("<td class='DaySchemaCol'><span class='DateHeaderText'>" + weekDayNames[2] + "</span></td>");
                objFLStringBuilder.Append("<td class='DaySchemaCol'><span class='DateHeaderText'>" + weekDayNames[3] + "</span></td>");
                objFLStringBuilder.Append("<td class='DaySchemaCol'><span class='DateHeaderText'>" + weekDayNames[4] + "</span></td>");
                objFLStringBuilder.Append("<td class='DaySchemaCol'><span class='DateHeaderText'>" + weekDayNames[5] + "</span></td>");
                objFLStringBuilder.Append("</tr>");
                objFLStringBuilder.Append("<tr>");
                objFLStringBuilder.Append("<td class='AppointmentSchemaCol' style='vertical-align:top;'>");
                // Each column filters items by exact equality with dStartDate plus the day offset;
                // dStartDate keeps the time of day of the session date.
                objFLStringBuilder.Append(MakeAppointmentText("schemaview", (temp.Where(num => num.TimeTableRealDate == dStartDate.AddDays(0))).ToArray(), 0));
                objFLStringBuilder.Append("</td>");

                objFLStringBuilder.Append("<td class='AppointmentSchemaCol' style='vertical-align:top;'>");
                objFLStringBuilder.Append(MakeAppointmentText("schemaview", (temp.Where(num => num.TimeTableRealDate == dStartDate.AddDays(1))).ToArray(), 0));
                objFLStringBuilder.Append("</td>");

                objFLStringBuilder.Append("<td class='AppointmentSchemaCol' style='vertical-align:top;'>");
                objFLStringBuilder.Append(MakeAppointmentText("schemaview", (temp.Where(num => num.TimeTableRealDate == dStartDate.AddDays(2))).ToArray(), 0));
                objFLStringBuilder.Append("</td>");

                objFLStringBuilder.Append("<td class='AppointmentSchemaCol' style='vertical-align:top;'>");
                objFLStringBuilder.Append(MakeAppointmentText("schemaview", (temp.Where(num => num.TimeTableRealDate == dStartDate.AddDays(3))).ToArray(), 0));
                objFLStringBuilder.Append("</td>");

                objFLStringBuilder.Append("<td class='AppointmentSchemaCol' style='vertical-align:top;'>");
                objFLStringBuilder.Append(MakeAppointmentText("schemaview", (temp.Where(num => num.TimeTableRealDate == dStartDate.AddDays(4))).ToArray(), 0));
                objFLStringBuilder.Append("</td>");
                objFLStringBuilder.Append("</tr>");
                objFLStringBuilder.Append("</table>");
            }
            else
            {
                objFLStringBuilder.AppendLine("Der blev ikke fundet noget skema.");
            }
            return objFLStringBuilder.ToString();
        }
        #endregion

        #region weekView
        /// <summary>
        /// Generate Week Schema:
        /// </summary>
        private string GenerateWeekSchema(DateTime dStartDate)
        {
            // Lays out seven days in two columns: Monday/Tuesday, Wednesday/Thursday and
            // Friday/Saturday, with Sunday stacked under Saturday. Each day has a header cell
            // holding the weekday and its short date, and a content cell below it.
            StringBuilder objFLStringBuilder = new StringBuilder();
            // Skema:
            ELDANOR.Data.Models.TimetableItem[] temp = GetAppointments(dStartDate.Date, dStartDate.AddDays(6).Date);
            if (temp != null)
            {
                objFLStringBuilder.Append("<table class='ContentTable'>");
                // ToShortDateString follows the current culture, matching the dates in the month
                // view.
                objFLStringBuilder.Append("<tr><td class='DayWeekCol'>" + weekDayNames[1] + ", " + dStartDate.AddDays(0).ToShortDateString() + "</td>");
                objFLStringBuilder.Append("<td class='DayWeekCol'>" + weekDayNames[2] + ", " + dStartDate.AddDays(1).ToShortDateString());
                objFLStringBuilder.Append("</td></tr>");
                objFLStringBuilder.Append("<tr><td class='AppointmentWeekCol' style='vertical-align:top;'>");
                objFLStringBuilder.Append(MakeAppointmentText("weekview", (temp.Where(num => num.TimeTableRealDate == dStartDate.AddDays(0))).ToArray(), 0));
                objFLStringBuilder.Append("</td><td class='AppointmentWeekCol' style='vertical-align:top;'>");
                objFLStringBuilder.Append(MakeAppointmentText("weekview", (temp.Where(num => num.TimeTableRealDate == dStartDate.AddDays(1))).ToArray(), 0));
                objFLStringBuilder.Append("</td></tr>");
                objFLStringBuilder.Append("<tr><td class='DayWeekCol'>" + weekDayNames[3] + ", " + dStartDate.AddDays(2).ToShortDateString() + "</td>");
                objFLStringBuilder.Append("<td class='DayWeekCol'>" + weekDayNames[4] + ", " + dStartDate.AddDays(3).ToShortDateString());
                objFLStringBuilder.Append("</td></tr>");
                objFLStringBuilder.Append("<tr><td class='AppointmentWeekCol'  style='vertical-align:top;'>");
                objFLStringBuilder.Append(MakeAppointmentText("weekview", (temp.Where(num => num.TimeTableRealDate == dStartDate.AddDays(2))).ToArray(), 0));
                objFLStringBuilder.Append("</td><td class='AppointmentWeekCol' style='vertical-align:top;'>");
                objFLStringBuilder.Append(MakeAppointmentText("weekview", (temp.Where(num => num.TimeTableRealDate == dStartDate.AddDays(3))).ToArray(), 0));
                objFLStringBuilder.Append("</td></tr>");
                objFLStringBuilder.Append("<tr><td class='DayWeekCol'>" + weekDayNames[5] + ", " + dStartDate.AddDays(4).ToShortDateString() + "</td>");
                objFLStringBuilder.Append("<td class='DayWeekCol'>" + weekDayNames[6] + ", " + dStartDate.AddDays(5).ToShortDateString());
                objFLStringBuilder.Append("</td></tr>");
                // Friday's content cell spans three rows, so the left column holds Friday alone
                // while the right column holds Saturday's content, Sunday's header and Sunday's
                // content.
                objFLStringBuilder.Append("<tr><td rowspan='3' class='AppointmentWeekCol' style='vertical-align:top;'>");
                objFLStringBuilder.Append(MakeAppointmentText("weekview", (temp.Where(num => num.TimeTableRealDate == dStartDate.AddDays(4))).ToArray(), 0));
                objFLStringBuilder.Append("</td><td class='AppointmentWeekColBig' style='vertical-align:top;'>");
                objFLStringBuilder.Append(MakeAppointmentText("weekview", (temp.Where(num => num.TimeTableRealDate == dStartDate.AddDays(5))).ToArray(), 0));
                objFLStringBuilder.Append("</td></tr>");
                // This row has a single cell, which falls into the right column because Friday's
                // rowspan still fills the left one.
                objFLStringBuilder.Append("<tr><td class='DayWeekCol'>" + weekDayNames[0] + ", " + dStartDate.AddDays(6).ToShortDateString() + "</td></tr>");
                objFLStringBuilder.Append("<tr><td rowspan='3' class='AppointmentWeekColBig' style='vertical-align:top;'>");
                objFLStringBuilder.Append(MakeAppointmentText("weekview", (temp.Where(num => num.TimeTableRealDate == dStartDate.AddDays(6))).ToArray(), 0));
                objFLStringBuilder.Append("</td></tr>");
                objFLStringBuilder.Append("</table>");
            }
            else
            {
                objFLStringBuilder.AppendLine("Der blev ikke fundet noget skema.");
            }
            return objFLStringBuilder.ToString();
        }
        #endregion

        #region dayView
        /// <summary>
        /// Builds one table row per working hour plus single rows for everything before and after
        /// working hours, using the static StartWorkHour and EndWorkHour. The day loops over 48
        /// half-hour slots, and slot s belongs to hour s / 2.
        /// </summary>
        private string GenerateDaySchema()
        {
            // True means the next slot outside working hours may emit its catch-all row; it is
            // cleared after one such row and set again during working hours. With hours 8 to 16
            // this gives one early row at slot 0 and one late row at slot 32.
            bool bFLPrintTime = true;

            string sFLPrintTime;
            int iFLTimeCounter = 0;
            StringBuilder objFLStringBuilder = new StringBuilder();
            // Start and end are the same session date, so the fetch covers a single day.
            ELDANOR.Data.Models.TimetableItem[] oFLAppointments = GetAppointments(System.Convert.ToDateTime(Session["CalPrintStartDate"]), System.Convert.ToDateTime(Session["CalPrintStartDate"]));
            if (oFLAppointments != null)
            {
                objFLStringBuilder.Append("<table class='ContentTable'>");
                // Working-hour slots for hours 8 to 16 are 16 through 31; slot 32, hour 16, is the
                // first late slot.
                for (int iFLCellCounter = 0; iFLCellCounter <= 47; iFLCellCounter++) // 2 celler pr time
                {
                    // Kun arbejdstiden skal vises:
                    if (iFLCellCounter >= (StartWorkHour * 2) & iFLCellCounter < (EndWorkHour * 2))
                    {

                        // Only even slots (the full hour) get a label; the half-hour slot gets an
                        // empty label and produces no row.
                        if (iFLCellCounter % 2 == 0)
                        {
                            // Dividing an even slot by 2 gives a whole number, e.g. slot 18 gives
                            // "9", which the padding below turns into "09".
                            sFLPrintTime = Convert.ToString(iFLCellCounter / Convert.ToDouble((2).ToString()));
                            // Holds the hour this row lists, compared with each item's start hour.
                            iFLTimeCounter = (int)Math.Round(iFLCellCounter / 2d);

                            if (sFLPrintTime.Length < 2)
                            {
                                sFLPrintTime = "0" + sFLPrintTime;
                            }
                        }
                        else
                        {
                            sFLPrintTime = "";
                        }

                        if (!string.IsNullOrEmpty(sFLPrintTime))
                        {
                            objFLStringBuilder.Append("<tr><td class='TimeCellDay'><span class='HourTextDay'>" + sFLPrintTime + "</span><span class='MinuteTextDay'><sup>00</sup></span></td><td class='AppointmentCellDay'>");
                            if (oFLAppointments != null)
                            {
                                // Every item is scanned for every hour row; an item is listed
                                // under the hour of its StartTime, so a 9:45 start appears in the
                                // 09 row.
                                for (int i = 0; i <= oFLAppointments.GetUpperBound(0); i++)
                                {
                                    DateTime dStartTime = Convert.ToDateTime(oFLAppointments[i].StartTime);
                                    if (dStartTime.Hour == iFLTimeCounter)
                                    {
                                        // The whole array is passed with the index i, because the
                                        // day view formats only the single item at that index.
                                        objFLStringBuilder.Append(MakeAppointmentText("dayview", oFLAppointments, i));
                                    }
                                }
                            }
                            objFLStringBuilder.Append("</td></tr>");
                        }
                        // Working hours clear any earlier suppression, so the first slot at
                        // EndWorkHour emits one late catch-all row.
                        bFLPrintTime = true;
                    }
                    else if (iFLCellCounter < (StartWorkHour * 2) | iFLCellCounter >= (EndWorkHour * 2))
                    {
                        // Outside working hours only the first slot of each block emits a row;
                        // later slots in the same block are skipped.
                        if (bFLPrintTime)
                        {
                            if (iFLCellCounter % 2 == 0)
                            {
                                iFLTimeCounter = (int)Math.Round(iFLCellCounter / 2d);
                            }

                            if (oFLAppointments != null)
                            {
                                objFLStringBuilder.Append("<tr><td class='TimeCellDay'>&nbsp;</td><td class='AppointmentCellDay'>");
                                for (int i = 0; i <= oFLAppointments.GetUpperBound(0); i++)
                                {
                                    DateTime dStartTime = Convert.ToDateTime(oFLAppointments[i].StartTime);
                                    // Which side of working hours the slot lies on picks the
                                    // filter: before working hours it lists items starting earlier
                                    // than StartWorkHour, and after it lists items starting at or
                                    // after EndWorkHour.
                                    if (iFLCellCounter < (StartWorkHour * 2) ? dStartTime.Hour < StartWorkHour : dStartTime.Hour >= EndWorkHour)
                                    {
                                        objFLStringBuilder.Append(MakeAppointmentText("dayview", oFLAppointments, i));
                                    }
                                }
                                objFLStringBuilder.Append("</td></tr>");
                            }
                            else
                            {
                                objFLStringBuilder.Append("<tr><td class='TimeCellDay'>&nbsp;</td><td class='AppointmentCellDay'>&nbsp;</td></tr>");
                            }
                            // Suppresses more catch-all rows until working hours reset the flag.
                            bFLPrintTime = false;
                        }
                    }
                }
                objFLStringBuilder.Append("</table>");
            }
            else
            {
                objFLStringBuilder.AppendLine("Der blev ikke fundet noget skema.");
            }
            return objFLStringBuilder.ToString();
        }
        #endregion

        #region make appointment
        /// <summary>
        /// Returns an HTML fragment as a string. The day view formats only the item at iIndex and
        /// ends it with a line break. The other three views ignore iIndex, loop over every item,
        /// and wrap each item in its own small table. An unknown view name returns an empty string.
        /// </summary>
        private object MakeAppointmentText(string ViewType, ELDANOR.Data.Models.TimetableItem[] aAppointments, int iIndex)
        {
            DateTime newstart, newend;
            string sretstr = "";
            // The view name is lowercased, so any casing matches.
            switch (ViewType.ToLower())
            {
                case "dayview":
                    newstart = Convert.ToDateTime(aAppointments[iIndex].StartTime);
                    newend = Convert.ToDateTime(aAppointments[iIndex].EndTime);

                    // All-day and multi-day items show only the subject; timed items show start
                    // and end times in the current culture's short time format, followed by the
                    // subject.
                    if (aAppointments[iIndex].AllDayEvent == true)
                    {
                        sretstr += HttpUtility.HtmlEncode(aAppointments[iIndex].Subject);
                    }
                    else
                    {
                        if (aAppointments[iIndex].MultipleDayEvent)
                        {
                            sretstr += HttpUtility.HtmlEncode(aAppointments[iIndex].Subject);
                        }
                        else
                        {
                            sretstr += newstart.ToShortTimeString() + "<br>" + newend.ToShortTimeString() + " ";
                            sretstr += HttpUtility.HtmlEncode(aAppointments[iIndex].Subject);
                        }
                    }
                    // Location and teacher follow with a bullet separator; when the text ends with
                    // ": " (a label with no value), the literal word Intet is appended.
                    if (!string.IsNullOrEmpty(aAppointments[iIndex].Location))
                    {
                        sretstr += " &bull; " + HttpUtility.HtmlEncode(aAppointments[iIndex].Location);
                        if (aAppointments[iIndex].Location.EndsWith(": "))
                        {
                            sretstr += "Intet";
                        }
                    }
                    if (!string.IsNullOrEmpty(aAppointments[iIndex].Teacher))
                    {
                        sretstr += " &bull; " + HttpUtility.HtmlEncode(aAppointments[iIndex].Teacher);
                        if (aAppointments[iIndex].Teacher.EndsWith(": "))
                        {
                            sretstr += "Intet";
                        }
                    }

                    // Each item ends with a line break, so several items in one hour row stack
                    // vertically.
                    sretstr += "<br>";
                    break;
                // Monday–Friday style: timed items get a time cell beside a text cell, while
                // all-day and multi-day items get one text cell. Location and teacher go in the
                // text cell, and the table is closed after them.
                case "schemaview":
                    if (aAppointments != null)
                    {
                        for (int i = 0, loopTo = aAppointments.GetUpperBound(0); i <= loopTo; i++)
                        {
                            newstart = Convert.ToDateTime(aAppointments[i].StartTime);
                            newend = Convert.ToDateTime(aAppointments[i].EndTime);

                            if (aAppointments[i].AllDayEvent == true)
                            {
                                sretstr += "<table><tr><td class='WeekAppointmentText' style='vertical-align:top;'>";
                                sretstr += HttpUtility.HtmlEncode(aAppointments[i].Subject);
                            }
                            else if (aAppointments[i].MultipleDayEvent)
                            {
                                sretstr += "<table><tr><td class='WeekAppointmentText' style='vertical-align:top;'>";
                                sretstr += HttpUtility.HtmlEncode(aAppointments[i].Subject);
                            }
                            else
                            {
                                sretstr += "<table><tr><td class='WeekAppointmentTime' style='vertical-align:top;'>";
                                sretstr += newstart.ToShortTimeString() + "<br>" + newend.ToShortTimeString();

                                sretstr += "</td><td class='WeekAppointmentText' style='vertical-align:top;'>";
                                sretstr += HttpUtility.HtmlEncode(aAppointments[i].Subject);
                            }
                            if (!string.IsNullOrEmpty(aAppointments[i].Location))
                            {
                                sretstr += " &bull; " + HttpUtility.HtmlEncode(aAppointments[i].Location);
                                if (aAppointments[i].Location.EndsWith(": "))
                                {
                                    sretstr += "Intet";
                                }
                            }
                            if (!string.IsNullOrEmpty(aAppointments[i].Teacher))
                            {
                                sretstr += " &bull; " + HttpUtility.HtmlEncode(aAppointments[i].Teacher);
                                if (aAppointments[i].Teacher.EndsWith(": "))
                                {
                                    sretstr += "Intet";
                                }
                            }

                            sretstr += "</td></tr></table>";
                        }
                    }
                    break;
                // The week style matches the Monday–Friday style, except that the text cell of a
                // timed item carries no top-alignment style.
                case "weekview":
                    if (aAppointments != null)
                    {
                        for (int i = 0, loopTo1 = aAppointments.GetUpperBound(0); i <= loopTo1; i++)
                        {
                            newstart = Convert.ToDateTime(aAppointments[i].StartTime);
                            newend = Convert.ToDateTime(aAppointments[i].EndTime);

                            if (aAppointments[i].AllDayEvent == true)
                            {
                                sretstr += "<table><tr><td class='WeekAppointmentText' style='vertical-align:top;'>";
                                sretstr += HttpUtility.HtmlEncode(aAppointments[i].Subject);
                            }
                            else if (aAppointments[i].MultipleDayEvent)
                            {
                                sretstr += "<table><tr><td class='WeekAppointmentText' style='vertical-align:top;'>";
                                sretstr += HttpUtility.HtmlEncode(aAppointments[i].Subject);
                            }
                            else
                            {
                                sretstr += "<table><tr><td class='WeekAppointmentTime' style='vertical-align:top;'>";
                                sretstr += newstart.ToShortTimeString() + "<br>" + newend.ToShortTimeString();

                                sretstr += "</td><td class='WeekAppointmentText'>";
                                sretstr += HttpUtility.HtmlEncode(aAppointments[i].Subject);
                            }
                            if (!string.IsNullOrEmpty(aAppointments[i].Location))
                            {
                                sretstr += " &bull; " + HttpUtility.HtmlEncode(aAppointments[i].Location);
                                if (aAppointments[i].Location.EndsWith(": "))
                                {
                                    sretstr += "Intet";
                                }
                            }
                            if (!string.IsNullOrEmpty(aAppointments[i].Teacher))
                            {
                                sretstr += " &bull; " + HttpUtility.HtmlEncode(aAppointments[i].Teacher);
                                if (aAppointments[i].Teacher.EndsWith(": "))
                                {
                                    sretstr += "Intet";
                                }
                            }

                            sretstr += "</td></tr></table>";
                        }
                    }
                    break;
                // Month cells are compact: each item shows only its time and subject, with no
                // location or teacher.
                case "monthview":
                    if (aAppointments != null)
                    {
                        for (int i = 0, loopTo2 = aAppointments.GetUpperBound(0); i <= loopTo2; i++)
                        {
                            newstart = Convert.ToDateTime(aAppointments[i].StartTime);
                            newend = Convert.ToDateTime(aAppointments[i].EndTime);

                            if (aAppointments[i].AllDayEvent == true)
                            {
                                sretstr += "<table><tr><td class='WeekAppointmentText'>";
                                sretstr += HttpUtility.HtmlEncode(aAppointments[i].Subject);
                                sretstr += "</td></tr></table>";
                            }
                            else if (aAppointments[i].MultipleDayEvent)
                            {
                                sretstr += "<table><tr><td class='WeekAppointmentText'>";
                                sretstr += HttpUtility.HtmlEncode(aAppointments[i].Subject);
                                sretstr += "</td></tr></table>";
                            }
                            else
                            {
                                sretstr += "<table><tr><td class='WeekAppointmentTime'>";
                                sretstr += newstart.ToShortTimeString() + "<br>" + newend.ToShortTimeString();

                                sretstr += "</td><td class='WeekAppointmentText'>";
                                sretstr += HttpUtility.HtmlEncode(aAppointments[i].Subject);
                                sretstr += "</td></tr></table>";
                            }
                        }
                    }
                    break;
            }
            return sretstr;
        }
        #endregion

        #region getappointments
        /// <summary>
        /// Builds a SQL filter for RealStartDate between the two dates plus a condition for the
        /// selected object. It passes the filter to TimeTableDLL together with the object type and
        /// the session's language, and returns the items as an array.
        /// </summary>
        private ELDANOR.Data.Models.TimetableItem[] GetAppointments(DateTime StartDate, DateTime EndDate)
        {
            ELDANOR.Common.ObjectTypes eFLObjType;

            System.Text.StringBuilder objFLSQLCriteria = new System.Text.StringBuilder();

            // Hent sprog:
            ELDANOR.Data.Models.UserVariables objFLVariables = (ELDANOR.Data.Models.UserVariables)Session["UserVariables"];

            // Skemabrikker i perioden:
            objFLSQLCriteria.Append(" (RealStartDate >= Convert(Date, '" + StartDate.ToString("dd-MM-yyyy") + "', 105))");
            // Both dates are written as dd-MM-yyyy and read back with SQL Server style 105, the
            // same day-month-year order. Both bounds are compared with >= and <=.
            objFLSQLCriteria.AppendLine(" AND (RealStartDate <=Convert(Date, '" + EndDate.ToString("dd-MM-yyyy") + "', 105))");

            TimeTableDLL.ControlOptions objFLParameters;

            // The object value is taken from CalPrintObjectType, and each single quote is doubled
            // so the value stays inside the quoted SQL literal.
            string sFLObjectValue = Session["CalPrintObjectType"].ToString().Replace("'", "''");

            // Opsætter skema parametrene:
            switch (Session["CalPrintObject"].ToString().Substring(0, 1).ToLower() ?? "")
            {
                // The first letter of CalPrintObject, lowercased, picks the object type. "s"
                // matches the CPR of a student (UserTypes_ID 1) with the given STUDIENR, and "e"
                // or "t" uses the same subquery with UserTypes_ID 0 against the teachers table. An
                // empty CalPrintObject makes Substring throw.
                case "s":
                    eFLObjType = ELDANOR.Common.ObjectTypes.Students;
                    objFLSQLCriteria.Append(" AND SkemaBrikker_Students.CPR IN ");
                    objFLSQLCriteria.Append("(SELECT DISTINCT TOP 1 cpr FROM Students,ConfigurationTable ");
                    objFLSQLCriteria.Append("WHERE students.primarytemplate = ConfigurationTable.Template ");
                    objFLSQLCriteria.Append("AND Students.UserTypes_ID = 1 AND STUDIENR='" + sFLObjectValue + "')");
                    break;
                case "e":
                case "t":
                    eFLObjType = ELDANOR.Common.ObjectTypes.Teachers;
                    objFLSQLCriteria.Append(" AND SkemaBrikker_Teachers.CPR IN ");
                    objFLSQLCriteria.Append("(SELECT DISTINCT TOP 1 cpr FROM Students,ConfigurationTable ");
                    objFLSQLCriteria.Append("WHERE students.primarytemplate = ConfigurationTable.Template ");
                    objFLSQLCriteria.Append("AND Students.UserTypes_ID = 0 AND STUDIENR='" + sFLObjectValue + "')");
                    break;
                // "r" filters on the room number; any other letter is treated as an activity name.
                case "r":
                    eFLObjType = ELDANOR.Common.ObjectTypes.Rooms;
                    objFLSQLCriteria.Append(" AND SkemaBrikker_Rooms.RoomNumber = '" + sFLObjectValue + "'");
                    break;
                default:
                    eFLObjType = ELDANOR.Common.ObjectTypes.Activities;
                    objFLSQLCriteria.Append(" AND SkemaBrikker_Activities.Activity = '" + sFLObjectValue + "'");
                    break;
            }

            // Get Skemabrikker fra SQLServer:
            TimeTableDLL.TimeTableDLL objFLTimeTableDLL = new TimeTableDLL.TimeTableDLL(Global_asax.userManagement.StudentsServer, Global_asax.userManagement.StudentsServerDataBaseName, Global_asax.userManagement.StudentsServerUser, Global_asax.userManagement.StudentsServerPassword, Global_asax.userManagement.SQLConnectionEncryption, Global_asax.userManagement.SQLConnectionTrustServerCertificate);

            // The language comes from the session's UserVariables, so a missing entry there makes
            // this line throw NullReferenceException.
            objFLParameters = new TimeTableDLL.ControlOptions()
            {
                ObjectType = eFLObjType,
                SQLCriteria = objFLSQLCriteria.ToString(),
                CallerSystemName = "WebTimetable",
                Language = objFLVariables.LanguageID,
                Prefix = true
            };
            // A null result from TimeTable comes back as null, which every layout builder shows as
            // the fixed message.
            return objFLTimeTableDLL.TimeTable(objFLParameters)?.ToArray();
        }
        #endregion

        #region setlanguage
        /// <summary>
        /// Opdaterer sproget på alle tekster og knapper.
        /// </summary>
        private void ChangeLanguage()
        {
            // Ugedage:
            if (weekDayNames[0] != Global_asax.GetTranslationText("sunday") | string.IsNullOrEmpty(weekDayNames[0]))
            {
                // The weekday names are reloaded when the array is still empty or when the stored
                // Sunday differs from the current translation, so a language change is picked up
                // on the next request.
                weekDayNames[0] = (Global_asax.GetTranslationText("sunday"));
                weekDayNames[1] = (Global_asax.GetTranslationText("monday"));
                weekDayNames[2] = (Global_asax.GetTranslationText("tuesday"));
                weekDayNames[3] = (Global_asax.GetTranslationText("wednesday"));
                weekDayNames[4] = (Global_asax.GetTranslationText("thursday"));
                weekDayNames[5] = (Global_asax.GetTranslationText("friday"));
                weekDayNames[6] = (Global_asax.GetTranslationText("saturday"));
            }
            // Måneder:
            if (monthNames[4] != Global_asax.GetTranslationText("may") | string.IsNullOrEmpty(monthNames[0]))
            {
                // Month names use the same check against index 4 ("may") and an empty first entry,
                // and all twelve are reloaded together.
                monthNames[0] = (Global_asax.GetTranslationText("january"));
                monthNames[1] = (Global_asax.GetTranslationText("february"));
                monthNames[2] = (Global_asax.GetTranslationText("marts"));
                monthNames[3] = (Global_asax.GetTranslationText("april"));
                monthNames[4] = (Global_asax.GetTranslationText("may"));
                monthNames[5] = (Global_asax.GetTranslationText("june"));
                monthNames[6] = (Global_asax.GetTranslationText("july"));
                monthNames[7] = (Global_asax.GetTranslationText("august"));
                monthNames[8] = (Global_asax.GetTranslationText("september"));
                monthNames[9] = (Global_asax.GetTranslationText("october"));
                monthNames[10] = (Global_asax.GetTranslationText("november"));
                monthNames[11] = (Global_asax.GetTranslationText("december"));
            }
        }
        #endregion
    }
}
