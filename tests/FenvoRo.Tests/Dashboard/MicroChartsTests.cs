/*
 * Runs the dashboard chart web service methods and the web activity page against rows dated
 * relative to today, so each count falls on a known day. Ask builds a bare HttpContext whose
 * response is written into a StringWriter, puts the user into its session and makes it current. It
 * then calls one MicroCharts method, flushes, and parses the written JSON into rows, or returns
 * null when the text is "No access". The web activity test instead opens the page through
 * AccountPages and reads its charts' series.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.SessionState;
using ELDANOR.Data.Models;
using Telerik.Web.UI;
using Xunit;

namespace FenvoRo.Tests.Dashboard
{
    // The dashboard's micro-charts: a count per day of the days back asked for (SMS sent and received, web log-ins)
    // and a job's run times; and the web activity page's log-ins per day by user type.
    [Collection("Global_asax")]
    public class MicroChartsTests : IDisposable
    {
        private readonly AccountPages pages = new AccountPages(new WebSettings());
        /// <summary>
        /// Holds the raw response of the latest Ask call, so a test can still read the text after
        /// Ask returned null.
        /// </summary>
        private StringWriter output;
        /// <summary>
        /// Date of today plus the given days as yyyy-MM-dd; callers append the time, so Day(-1) + "
        /// 10:00:00.0000000" is ten o'clock yesterday.
        /// </summary>
        private static string Day(int days) => DateTime.Today.AddDays(days).ToString("yyyy-MM-dd");

        public void Dispose() => pages.Dispose();

        /// <summary>
        /// Without a user, the session gets the global administrator "admin1".
        /// </summary>
        private List<Dictionary<string, object>> Ask(Action<MicroCharts> call, UserVariables user = null)
        {
            output = new StringWriter();
            var context = new HttpContext(new System.Web.Hosting.SimpleWorkerRequest("/", Path.GetTempPath(), "Roses/MicroCharts.asmx", "", output)) { ApplicationInstance = new HttpApplication() };
            // An in-process session with a 20-minute timeout, attached to the context so the
            // service can read "UserVariables" from it.
            SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("s", new SessionStateItemCollection(),
                new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            context.Session["UserVariables"] = user ?? new UserVariables { UserName = "admin1", GlobalAdmin = true };
            HttpContext.Current = context;
            call(new MicroCharts());
            // Flushing pushes the response into output before it is read below.
            context.Response.Flush();
            return output.ToString() == "No access" ? null : Newtonsoft.Json.JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(output.ToString());
        }

        [Fact]
        public void The_sms_sent_and_the_log_ins_are_counted_for_each_day_back()
        {
            // Four SMS: two yesterday, one today and one nine days back; one successful log-in two
            // days back.
            pages.Db.Execute("INSERT INTO SMSLog (WhenSentFromGateway) VALUES ('" + Day(-1) + " 10:00:00.0000000'), ('" + Day(-1) + " 11:00:00.0000000'), ('" + Day(0) + " 08:00:00.0000000'), ('" + Day(-9) + " 08:00:00.0000000');"
                + "INSERT INTO User_Login_Log (UserName, TimeStamp, Success) VALUES ('s1', '" + Day(-2) + " 08:00:00.0000000', 1);");

            // Three days back covers days -2, -1 and 0, oldest first: no SMS, two, then one. The
            // row nine days back lies outside and is left out.
            var sent = Ask(m => m.CountOutGoingSMSForChart(3));
            Assert.Equal(new[] { 0, 2, 1 }, sent.Select(d => Convert.ToInt32(d["count"])));
            Assert.Equal(DateTime.Today.AddDays(-2), Convert.ToDateTime(sent[0]["stat_date"]).Date);

            // The only log-in, two days back, lands in the first of the three days.
            Assert.Equal(new[] { 1, 0, 0 }, Ask(m => m.CountLoginsForChart(3)).Select(d => Convert.ToInt32(d["count"])));
        }

        [Fact]
        public void A_jobs_run_times_of_the_last_month_are_charted_and_only_for_an_administrator()
        {
            // Two runs of getstudents, one yesterday and one 40 days back, and one run of backup
            // yesterday.
            pages.Db.Execute("INSERT INTO JobLogs (ProgramName, RunStart, ElapsedSeconds) VALUES ('getstudents', '" + Day(-1) + " 02:00:00.0000000', 600), ('getstudents', '" + Day(-40) + " 02:00:00.0000000', 900), ('backup', '" + Day(-1) + " 03:00:00.0000000', 60);");

            var runs = Ask(m => m.GetJobRuntimeForChart("getstudents"));
            // One row for each of 30 days, including days without a run.
            Assert.Equal(30, runs.Count);
            // Only yesterday's 600 seconds show: the 40-day-old run is outside the month and
            // backup is another job.
            Assert.Equal(600, Convert.ToInt32(runs.Single(r => Convert.ToInt32(r["ElapsedSeconds"]) != 0)["ElapsedSeconds"]));

            // A user who is not a global administrator gets the text "No access", which Ask turns
            // into null.
            Assert.Null(Ask(m => m.GetJobRuntimeForChart("getstudents"), new UserVariables { UserName = "teacher1" }));
            Assert.Equal("No access", output.ToString());
        }

        [Fact]
        public void The_web_activity_shows_each_days_log_ins_by_user_type()
        {
            // s1 is a student and t1 an employee in SLI, while x9 is in neither; t1's last log-in
            // failed (Success 0).
            pages.Db.Execute("INSERT INTO SLI (SLI_ID_Student, SLI_ID_Employee) VALUES ('s1', NULL), (NULL, 't1');"
                + "INSERT INTO User_Login_Log (UserName, TimeStamp, Success) VALUES ('s1', '" + Day(-1) + " 08:00:00.0000000', 1), ('t1', '" + Day(-1) + " 09:00:00.0000000', 1), ('t1', '" + Day(-2) + " 09:00:00.0000000', 1), ('x9', '" + Day(-2) + " 10:00:00.0000000', 1), ('t1', '" + Day(-2) + " 11:00:00.0000000', 0);");
            var page = pages.Open(() => new WebActivity(), new UserVariables { UserName = "admin1", GlobalAdmin = true }, "Administrator/WebActivity.aspx");
            AccountPages.Run(page, "Page_Load");

            var chart = AccountPages.Field<RadHtmlChart>(page, "WebActivityChart");
            var series = chart.PlotArea.Series.Cast<ColumnSeries>().ToList();
            Assert.Equal(30, chart.PlotArea.XAxis.Items.Count);
            // The axis has 30 days ending yesterday, so items 28 and 29 are days -2 and -1.
            // Students (series 0) have s1 yesterday only. Employees (series 1) have t1 once on
            // each day, because the failed log-in is not counted. Series 2 has x9 two days back.
            Assert.Equal(new decimal?[] { 0, 1 }, series[0].SeriesItems.Skip(28).Select(x => x.YValue));
            Assert.Equal(new decimal?[] { 1, 1 }, series[1].SeriesItems.Skip(28).Select(x => x.YValue));
            Assert.Equal(new decimal?[] { 1, 0 }, series[2].SeriesItems.Skip(28).Select(x => x.YValue));
            var donut = AccountPages.Field<RadHtmlChart>(page, "WebActivityDistributionChart").PlotArea.Series.Cast<DonutSeries>().Single();
            // The donut totals the same log-ins: one by the student and two by the employee.
            Assert.Equal(new decimal?[] { 1, 2 }, donut.SeriesItems.Take(2).Select(x => x.YValue));
        }
    }
}
