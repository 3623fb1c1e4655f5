/*
 * Tests the operations dashboard in two ways. Its panels and page methods are called directly on a
 * page built by AccountPages, and in one fact the whole page is compiled from its markup inside a
 * hosted site and its HTML read. The data for each fact is inserted as SQL, with times from At
 * relative to now, so the 24-hour and day-based windows hold on any clock. Panel gives a user
 * control fresh instances of the control fields it declares and adds it to the page, so its
 * methods find their controls without its markup. Session state links the stat object to the job
 * methods.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using ELDANOR.Data.Models;
using Telerik.Web.UI;
using Xunit;

namespace FenvoRo.Tests.Dashboard
{
    // The operations dashboard: the page opened from its markup; the jobs and services of the last 24 hours with their state,
    // the failsafe log, the users missing a UNI-Login and today's changes in the directory.
    [Collection("Global_asax")]
    public class DashboardPanelsTests : IDisposable
    {
        /// <summary>
        /// The absence licence is on, and each fact gets its own AccountPages.
        /// </summary>
        private readonly AccountPages pages = new AccountPages(new WebSettings { AbsenceLicense = true });
        /// <summary>
        /// Timestamps in a seven-digit-fraction text form, offset in hours from now. For example,
        /// At(-1.9) is 114 minutes, or one hour 54 minutes, ago.
        /// </summary>
        private static string At(double hours) => DateTime.Now.AddHours(hours).ToString("yyyy-MM-dd HH:mm:ss.fffffff");

        public void Dispose() => pages.Dispose();

        /// <summary>
        /// Every fact here opens the dashboard as the same global administrator.
        /// </summary>
        private UmsDashBoard Dashboard() => pages.Open(() => new UmsDashBoard(), new UserVariables { UserName = "admin1", GlobalAdmin = true }, "Public/UMSDashboard.aspx");

        /// <summary>A panel of the dashboard with the controls its markup gives it.</summary>
        private T Panel<T>(UmsDashBoard page, string name) where T : UserControl
        {
            var panel = AccountPages.Field<T>(page, name);
            // Only fields declared on the control type itself whose type is a Control are filled.
            // Each gets a new instance of its declared type, so every such type needs a public
            // parameterless constructor or Activator throws.
            foreach (var field in typeof(T).GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(f => typeof(Control).IsAssignableFrom(f.FieldType)))
                field.SetValue(panel, Activator.CreateInstance(field.FieldType));
            // Adding the panel puts it in the page's control tree before any of its methods run.
            page.Controls.Add(panel);
            return panel;
        }

        /// <summary>The dashboard (/Public/UMSDashboard.aspx) requested by a global administrator, its markup compiled as the site hosts it.</summary>
        public class DashboardFromMarkup : MarshalByRefObject
        {
            /// <summary>
            /// As a MarshalByRefObject it is called through a proxy from the test. Only the
            /// database path goes in, and only the HTML string comes out.
            /// </summary>
            public string Open(string database)
            {
                // The global state the page reads is set here: user management pointed at the test
                // database, one default site setting and an event log source.
                Global_asax.userManagement = new UserManagement.UserManagement { StudentsServer = database };
                Global_asax.WebSiteSettings = new System.Collections.Generic.List<WebSettings> { new WebSettings() };
                Global_asax.objEventLog = new System.Diagnostics.EventLog("Application", ".", "UMS Web");
                FenvoRo.Tests.Search.LoggedInRequest.Begin("Public/UMSDashboard.aspx");
                // The session holds a global administrator before the page is built, as the
                // dashboard is requested by one.
                System.Web.HttpContext.Current.Session["UserVariables"] = new UserVariables { UserName = "admin1", GlobalAdmin = true };
                var page = (Page)System.Web.Compilation.BuildManager.CreateInstanceFromVirtualPath("~/Public/UMSDashboard.aspx", typeof(Page));
                // The request is processed inside AsyncPageEvent.Run. The response is then flushed
                // so all of the page's output is in the captured text before it is read.
                FenvoRo.Tests.Search.AsyncPageEvent.Run(() => page.ProcessRequest(System.Web.HttpContext.Current));
                System.Web.HttpContext.Current.Response.Flush();
                return FenvoRo.Tests.Search.LoggedInRequest.Output.ToString();
            }
        }

        [Fact]
        public void The_dashboard_opens_for_a_global_administrator_with_the_sites_templates()
        {
            // Template 1 has an enabled run-templates setting and two students. The absence of the
            // no-active-template notice below rests on this row.
            pages.Db.Execute("INSERT INTO ConfigurationTable (Number, Template) VALUES (1, 'Students'), (2, 'Employees'); INSERT INTO RunTemplatesSettings (ConfigurationTable_ID, Enabled) VALUES (1, 1);"
                + "INSERT INTO Students (Studienr, TemplateNumber) VALUES ('s1', 1), ('s2', 1), ('t1', 2);");
            // The site is given the page, its master and the panels' user controls so the markup
            // can compile. It is disposed when the fact ends.
            using (var site = new FenvoRo.Tests.Search.MarkupSite("Public/UMSDashboard.aspx", "FenvoRo/UMSDashboard.Master", "_cs/UMSDashBoard/Failsafe.ascx", "_cs/UMSDashBoard/MissingUNILogin.ascx",
                "_cs/UMSDashBoard/WebActivityMicroChart.ascx", "_cs/UMSDashBoard/SMSOutMicroChart.ascx", "_cs/UMSDashBoard/SMSInMicroChart.ascx", "_cs/UMSDashBoard/GetSkemabrikkerMicroChart.ascx",
                "_cs/UMSDashBoard/GetStudentsMicroChart.ascx", "_cs/UMSDashBoard/RunTemplatesMicroChart.ascx", "_cs/UMSDashBoard/UserCountInfoPanel.ascx", "_cs/UMSDashBoard/LastRunDetails.ascx"))
            {
                string html = site.Host<DashboardFromMarkup>().Open(pages.Db.File);
                Assert.Contains("UMS Dashboard", html);
                Assert.DoesNotContain("No active template found", html);
            }
        }

        [Fact]
        public void The_jobs_and_services_of_the_last_day_are_listed_with_their_state()
        {
            // GetStudents ran cleanly two hours ago. RunTemplates ran cleanly three days ago,
            // outside the window, and failed three hours ago. Absence is a service with a clean
            // run one hour ago. GetSkemaBrikker has no run at all.
            pages.Db.Execute("INSERT INTO Services (Name, RunOnServer) VALUES ('Absence', 'SERVER1');"
                + "INSERT INTO JobLogs (ProgramName, RunStart, RunEnd, HasErrors) VALUES "
                + "('GetStudents', '" + At(-2) + "', '" + At(-1.9) + "', 0), ('RunTemplates', '" + At(-72) + "', '" + At(-71.9) + "', 0),"
                + "('RunTemplates', '" + At(-3) + "', '" + At(-2.9) + "', 1), ('Absence', '" + At(-1) + "', '" + At(-0.9) + "', 0);");
            var page = Dashboard();
            // GenerateNewStatObject puts the stat object in the session, and it is read back from
            // there.
            page.GenerateNewStatObject();
            var stat = (UMSDashboardObject)page.Session["DashboardStat"];
            // The two fills run in order, last runs first, and the test blocks until both finish.
            Task.Run(async () => { await page.FillJoblogLastRunObject(); await page.FillJoblog24HoursObject(); }).GetAwaiter().GetResult();
            // The list is drawn with both flag values. Jobs and the service are then both found in
            // the one list.
            page.DrawJobServicelist24H(stat, false);
            page.DrawJobServicelist24H(stat, true);

            var jobs = stat.JobServiceStatus_DataList.Where(x => !x.IsService).ToDictionary(x => x.ProgramName, x => x);
            Assert.Equal("text-success", jobs["GetStudents"].cssClass);
            // Only the failed run inside the last day counts, because the clean run is three days
            // old. So the tooltip reads one failure of one run and the state is danger.
            Assert.Equal("text-danger", jobs["RunTemplates"].cssClass);
            Assert.Contains("failed 1 times out of 1 total runs", jobs["RunTemplates"].ToolTip);
            // A job with no run in the log shows as danger with N/A as its time.
            Assert.Equal(("text-danger", "N/A"), (jobs["GetSkemaBrikker"].cssClass, jobs["GetSkemaBrikker"].DisplayTime));
            var service = Assert.Single(stat.JobServiceStatus_DataList.Where(x => x.IsService));
            Assert.Equal(("Absence", "text-success"), (service.ProgramName, service.cssClass));
        }

        [Fact]
        public void The_failsafe_log_since_the_last_user_read_is_shown_and_the_failsafe_can_be_lifted()
        {
            // The flag starts at 0. The two log lines fall inside the failed run two hours ago,
            // and the Old line is thirty hours back.
            pages.Db.Execute("INSERT INTO Failsafe (GetStudentsAllow2Run) VALUES (0);"
                + "INSERT INTO JobLogs (ProgramName, RunStart, RunEnd, HasErrors) VALUES ('GetStudents', '" + At(-2) + "', '" + At(-1.9) + "', 1);"
                + "INSERT INTO Failsafe_Log (UMSProgram, ErrorText, WhenCreated) VALUES ('GetStudents', 'Too many users deleted', '" + At(-1.95) + "'), ('GetStudents', 'Too many groups deleted', '" + At(-1.94) + "'), ('GetStudents', 'Old', '" + At(-30) + "');");
            var page = Dashboard();
            var failsafe = Panel<Failsafe>(page, "FailsafePanel");
            failsafe.FillFailsafeLog();
            string log = AccountPages.Field<HtmlGenericControl>(failsafe, "Failsafelog").InnerHtml;
            // The lines are joined with <br> in time order, oldest first.
            Assert.StartsWith("Too many users deleted<br>Too many groups deleted<br>", log);
            Assert.DoesNotContain("Old", log);

            // The click handler isn't public, so it is invoked by reflection with a null sender.
            failsafe.GetType().GetMethod("DeactivateFailsafe_Click", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(failsafe, new object[] { null, EventArgs.Empty });
            // Lifting the failsafe is expected to move the flag from 0 to 2.
            Assert.Equal(2L, Convert.ToInt64(pages.Scalar("SELECT GetStudentsAllow2Run FROM Failsafe")));
        }

        [Fact]
        public void The_users_missing_a_uni_login_since_yesterday_and_todays_directory_changes_are_listed()
        {
            // Anna and Bo were added 48 and 30 hours ago and are expected in the list, while Carl,
            // added just now, is not. In the user log, rows of type 8 are expected under users and
            // type 7 under groups. The s0 row from two days ago stays out of today's counts.
            pages.Db.Execute("INSERT INTO Students_Before_Criteria (CPR, Fornavne, Efternavn) VALUES ('0101051111', 'Anna', 'Berg'), ('0202052222', 'Bo', 'Dahl'), ('0303053333', 'Carl', 'Eg');"
                + "INSERT INTO SLI_UsersWihtNoUniLogin (SSN, BirthDay, WhenAdded) VALUES ('0101051111', '010105', '" + At(-48) + "'), ('0202052222', '020205', '" + At(-30) + "'), ('0303053333', '030305', '" + At(0) + "');"
                + "INSERT INTO AddUserLog (ObjectName, ObjectType, Created, Deleted, TimeStamp) VALUES ('s1', 8, 1, 0, '" + At(0) + "'), ('s2', 8, 1, 0, '" + At(0) + "'), ('1a', 7, 0, 1, '" + At(0) + "'), ('s0', 8, 1, 0, '" + At(-48) + "');");
            var page = Dashboard();
            var missing = Panel<MissingUNILogin>(page, "UNILoginsPanel");
            missing.CheckUNILogins();
            string log = AccountPages.Field<HtmlGenericControl>(missing, "UNILoginlog").InnerHtml;
            // Each name comes from the students table matched on the SSN, followed by the birthday
            // and a masked tail.
            Assert.Contains("Anna Berg 010105-XXXX<br>", log);
            Assert.Contains("Bo Dahl 020205-XXXX<br>", log);
            Assert.DoesNotContain("Carl", log);

            var changes = Panel<LastRunDetails>(page, "RunDetails");
            changes.FillChangeLog();
            // FillChangeLog binds a DataTable to the list view. Its rows are keyed here by job
            // name, with the created and deleted counts as a pair.
            var rows = ((System.Data.DataTable)AccountPages.Field<RadListView>(changes, "RADUserChangeList").DataSource).Rows.Cast<System.Data.DataRow>()
                .ToDictionary(r => (string)r["jobname"], r => (Convert.ToInt32(r["created_count"]), Convert.ToInt32(r["deleted_count"])));
            Assert.Equal((2, 0), rows["Active Directory users"]);
            Assert.Equal((0, 1), rows["Active Directory groups"]);
        }
    }
}
