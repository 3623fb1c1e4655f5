/*
 * Calls the dashboard's web service methods directly, with HttpContext.Current set to a hand-made
 * request whose response goes to a StringWriter. Each service writes its JSON or refusal there,
 * and Answer flushes and reads it. Ask must come before each service call, since it replaces both
 * the current context and the writer. DashboardServicesTests seeds the job log relative to today
 * in its constructor. ViewLogFilesTests seeds fixed dates and opens the log viewer with a master
 * page built in code that holds its two button panels.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using ELDANOR.Data.Models;
using Xunit;

namespace FenvoRo.Tests.Dashboard
{
    // The operations dashboard's data services (job schedule and job log, user counters), asked as the dashboard's
    // scripts ask them: in the session of a global administrator or of a dashboard API key.
    [Collection("Global_asax")]
    public class DashboardServicesTests : IDisposable
    {
        private readonly AccountPages pages = new AccountPages(new WebSettings());
        /// <summary>
        /// Ask sets this writer and Answer reads it, so a second Ask within one fact replaces the
        /// first answer.
        /// </summary>
        private StringWriter output;

        public DashboardServicesTests()
        {
            // One clock reading is used for all rows, so every day offset counts from the same
            // moment.
            var now = DateTime.Now;
            // getstudents has a run thirty days ago, outside the week, and one yesterday whose log
            // has a CR LF between two lines. runtemplates failed two days ago. backup is a program
            // the dashboard doesn't show.
            pages.Db.Execute("INSERT INTO JobLogs (ProgramName, RunDate, RunStart, RunEnd, ElapsedSeconds, HasErrors, Log) VALUES "
                + "('getstudents', '" + Day(now, -30) + "', '" + Day(now, -30) + " 02:00:00', '" + Day(now, -30) + " 02:10:00', 600, 0, 'Old run'),"
                + "('getstudents', '" + Day(now, -1) + "', '" + Day(now, -1) + " 02:00:00', '" + Day(now, -1) + " 02:10:00', 600, 0, 'Read 2 students' || char(13) || char(10) || 'Done'),"
                + "('runtemplates', '" + Day(now, -2) + "', '" + Day(now, -2) + " 03:00:00', '" + Day(now, -2) + " 03:05:00', 300, 1, 'Template 1 failed'),"
                + "('backup', '" + Day(now, -1) + "', '" + Day(now, -1) + " 04:00:00', '" + Day(now, -1) + " 04:01:00', 60, 0, 'Not on the dashboard');");
        }

        private static string Day(DateTime now, int days) => now.AddDays(days).ToString("yyyy-MM-dd");

        public void Dispose() => pages.Dispose();

        /// <summary>Makes the request a dashboard script sends, in a session of the user or of a dashboard key.</summary>
        private void Ask(string path, UserVariables user, string apiKey = null)
        {
            output = new StringWriter();
            // The worker request sends the response body to the output writer.
            var context = new HttpContext(new System.Web.Hosting.SimpleWorkerRequest("/", Path.GetTempPath(), path, "", output)) { ApplicationInstance = new HttpApplication() };
            // An in-process session with a 20-minute timeout is attached so the services can read
            // the values set next.
            SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("s", new SessionStateItemCollection(),
                new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            context.Session["UserVariables"] = user;
            // Without a key, null is stored, and access then rests on the user alone.
            context.Session["UMSDashboardApiKey"] = apiKey;
            HttpContext.Current = context;
        }

        private string Answer()
        {
            // The response is buffered, so it is flushed into the writer before being read.
            HttpContext.Current.Response.Flush();
            return output.ToString();
        }

        private static readonly UserVariables Admin = new UserVariables { UserName = "admin1", GlobalAdmin = true };

        [Fact]
        public void The_job_schedule_holds_the_dashboards_jobs_of_the_last_week()
        {
            Ask("Services/JobSchedule.asmx", Admin);
            new JobSchedule().GetJobSchedule();
            var jobs = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(Answer());

            // The thirty-day-old run and the backup program are left out. runtemplates comes
            // before getstudents, and only its run had errors.
            Assert.Equal(new[] { "runtemplates", "getstudents" }, jobs.Select(j => (string)j["ProgramName"]));
            Assert.Equal(new[] { true, false }, jobs.Select(j => (bool)j["HasErrors"]));
        }

        [Fact]
        public void The_job_log_of_a_program_is_its_last_runs_lines()
        {
            // A plain user is let in because the session holds a dashboard key. The no-access fact
            // shows the same kind of user without a key being refused.
            Ask("Services/JobSchedule.asmx", new UserVariables { UserName = "screen" }, apiKey: "wall-screen-key");
            new JobSchedule().GetJobLog("getstudents");
            var lines = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(Answer());
            // The latest getstudents log is split at its CR LF into one entry per line. The older
            // run's log isn't in the answer.
            Assert.Equal(new[] { "Read 2 students", "Done" }, lines.Select(l => (string)l["LogText"]));
        }

        [Fact]
        public void The_template_runs_log_ends_with_the_heading_of_the_AddUser_runs()
        {
            Ask("Services/JobSchedule.asmx", Admin);
            new JobSchedule().GetJobLog("runtemplates");
            var lines = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(Answer());
            // For runtemplates the answer is expected to hold an empty line, the AddUser heading
            // and another empty line, not the log text stored on the run.
            Assert.Equal(new[] { "", "AddUser", "" }, lines.Select(l => (string)l["LogText"]));
        }

        [Fact]
        public void Without_administrator_rights_or_a_dashboard_key_the_services_answer_no_access()
        {
            Ask("Services/JobSchedule.asmx", new UserVariables { UserName = "teacher1" });
            new JobSchedule().GetJobSchedule();
            // The refusal is the plain text No access, not JSON.
            Assert.Equal("No access", Answer());

            // The user counters service refuses in the same way.
            Ask("Roses/UserCount.asmx", new UserVariables { UserName = "teacher1" });
            new UserCount().GetCounts();
            Assert.Equal("No access", Answer());
        }

        [Fact]
        public void The_user_counters_count_the_students_employees_activities_templates_and_web_log_ins()
        {
            // s1 has two rows for two activities, t1 has user type 0, and t2 has user type 6 and
            // no activity. There are two templates and three login rows by two users.
            pages.Db.Execute(@"INSERT INTO Students (Studienr, UserTypes_ID, Aktivitet) VALUES ('s1', 1, '1a'), ('s1', 1, '1b'), ('s2', 1, '1a'), ('t1', 0, '1a'), ('t2', 6, NULL);
INSERT INTO ConfigurationTable (Number, Template) VALUES (1, 'pupils'), (2, 'staff');
INSERT INTO User_Login_Log (UserName, TimeStamp, Success) VALUES ('s1', '2025-01-01', 1), ('s1', '2025-01-02', 1), ('t1', '2025-01-02', 1);");
            Ask("Roses/UserCount.asmx", Admin);
            new UserCount().GetCounts();
            var counters = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(Answer());

            Assert.Equal(new[] { "Students", "Activities", "Employees", "Templates", "Logins", "" }, counters.Select(c => (string)c["Type"]));
            // Students is 2 because s1 counts once. Activities is 2, from 1a and 1b, with the NULL
            // left out. Employees is 2, from t1 and t2. Templates is 2. Logins is 2 from three
            // rows. The last, untyped entry counts 0.
            Assert.Equal(new[] { 2, 2, 2, 2, 2, 0 }, counters.Select(c => Convert.ToInt32(c["Count"])));
        }
    }

    // The job log viewer: the jobs' runs listed, narrowed to dates and a number of runs.
    [Collection("Global_asax")]
    public class ViewLogFilesTests : IDisposable
    {
        private readonly AccountPages pages = new AccountPages(new WebSettings());

        public ViewLogFilesTests()
        {
            // Two runs fall in one month and the third in the next month, so a one-month range can
            // split them.
            pages.Db.Execute("INSERT INTO JobLogs (ProgramName, RunDate, RunStart, RunEnd, ElapsedSeconds, HasErrors, Log) VALUES "
                + "('getstudents', '2025-03-01 00:00:00.0000000', '2025-03-01 02:00:00', '2025-03-01 02:10:00', 600, 0, 'ok'),"
                + "('runtemplates', '2025-03-02 00:00:00.0000000', '2025-03-02 03:00:00', '2025-03-02 03:05:00', 300, 1, 'failed'),"
                + "('getgrades', '2025-04-10 00:00:00.0000000', '2025-04-10 01:00:00', '2025-04-10 01:01:00', 60, 0, 'ok');");
        }

        public void Dispose() => pages.Dispose();

        private ViewLogFilesReworked Open()
        {
            // The master page holds the home and back button panels that the viewer is given.
            var master = new MasterPage();
            master.Controls.Add(new Panel { ID = "home_button" });
            master.Controls.Add(new Panel { ID = "back_button" });
            return pages.Open(() => new ViewLogFilesReworked(), new UserVariables { UserName = "admin1", GlobalAdmin = true }, "ControlPanel/ViewLogsReworked.aspx", p =>
            {
                p.MasterPageFile = "~/UserManagement/Site.Master";
                master.Page = p;
                // The master is set through Page's non-public masterPage field, so Page.Master
                // returns it without loading the master file.
                typeof(Page).GetField("masterPage", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(p, master);
            });
        }

        private static List<string> Listed(Page page) =>
            ((DataSet)AccountPages.Field<Repeater>(page, "LogTable").DataSource).Tables[0].Rows.Cast<DataRow>().Select(r => (string)r["ProgramName"]).ToList();

        [Fact]
        public void The_runs_are_listed_and_narrowed_to_the_dates_chosen()
        {
            var page = Open();
            AccountPages.Run(page, "Page_Load");
            // With no dates chosen, Page_Load lists all three runs.
            Assert.Equal(3, Listed(page).Count);

            AccountPages.Field<Telerik.Web.UI.RadDatePicker>(page, "startDate").SelectedDate = new DateTime(2025, 3, 1);
            AccountPages.Field<Telerik.Web.UI.RadDatePicker>(page, "endDate").SelectedDate = new DateTime(2025, 3, 31);
            // A count that isn't a number still lets the date range narrow the list to the two
            // runs inside it.
            AccountPages.Field<Telerik.Web.UI.RadTextBox>(page, "count").Text = "many";
            AccountPages.Run(page, "btnFetchReports_Click");
            Assert.Equal(new[] { "getstudents", "runtemplates" }, Listed(page).OrderBy(x => x));

            // A count of 1 keeps a single run from the same range.
            AccountPages.Field<Telerik.Web.UI.RadTextBox>(page, "count").Text = "1";
            AccountPages.Run(page, "btnFetchReports_Click");
            Assert.Single(Listed(page));
        }
    }
}
