/*
 * Drives four pages in process: each one is subclassed, the controls its markup would declare are
 * built by hand, and its protected handlers are called directly. Each test gets a fresh database
 * seeded with two students and three lessons in one week. Each test also gets a fake request from
 * Open, which logs in the first student before any handler runs. The pages read the static
 * Global_asax settings and HttpContext.Current, so the constructor sets them and Dispose clears
 * the context. The shared collection keeps xUnit from running these tests at the same time as
 * others that touch the same statics.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using ELDANOR.Common;
using ELDANOR.Data.Models;
using Xunit;

namespace FenvoRo.Tests.Timetable
{
    // The timetable print (/FenvoRo/PrintCal.aspx) that the web timetable's print button opens, the scheduler timetable
    // (/FenvoRo/WebTimeTableBeta.aspx), the study pictures page (/ControlPanel/TakePhoto.aspx) and the date picker pop-up
    // (/FenvoRo/DatePicker.aspx) of the exam date, driven in process for a logged-in student.
    [Collection("Global_asax")]
    public class PrintCalTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance of the class for each test, so every test has its own
        /// database, which Dispose removes.
        /// </summary>
        private readonly TestDatabase db = new TestDatabase();

        private class Print : PrintCal
        {
            public Print()
            {
                // Without this div, PrintPage would stay null and Page_Load would have nowhere to
                // write the print.
                Controls.Add(PrintPage = new HtmlGenericControl("div") { ID = "PrintPage" });
            }

            public string Show()
            {
                Page_Load(this, EventArgs.Empty);
                return PrintPage.InnerHtml;
            }
        }

        private class Picker : DatePicker
        {
            public Picker()
            {
                Controls.Add(Calendar1 = new System.Web.UI.WebControls.Calendar { ID = "Calendar1" });
                Controls.Add(minDate = new System.Web.UI.WebControls.TextBox { ID = "minDate" });
                Controls.Add(maxDate = new System.Web.UI.WebControls.TextBox { ID = "maxDate" });
            }

            /// <summary>
            /// No postback happens here, so the page is loaded, the day is selected and the
            /// selection handler is fired by hand. It returns "script" when the handler registered
            /// the ReturnSelectedValue startup script under this page type, and "" when it did not.
            /// </summary>
            public string Pick(DateTime day)
            {
                Page_Load(this, EventArgs.Empty);
                Calendar1.SelectedDate = day;
                Calendar1_SelectionChanged(Calendar1, EventArgs.Empty);
                return ClientScript.IsStartupScriptRegistered(GetType(), "ReturnSelectedValue") ? "script" : "";
            }
        }

        private class Scheduler : WebTimeTableBeta
        {
            public Scheduler()
            {
                // Inside this nested class the bare name Scheduler means the class itself, so
                // base. is needed to reach the inherited control field.
                Controls.Add(base.Scheduler = new Telerik.Web.UI.RadScheduler { ID = "Scheduler" });
            }

            public string[] Week(string userName, ObjectTypes kind)
            {
                GetTimeTable(new Factory.Person { Username = userName, objectType = kind }, new DateTime(2026, 12, 7), new DateTime(2026, 12, 11));
                // The invariant culture keeps day names in English on any machine, so Mathematics
                // at 08:00 on the Monday gives "Mathematics Mon 08:00".
                return base.Scheduler.Appointments.Select(a => a.Subject + " " + a.Start.ToString("ddd HH:mm", System.Globalization.CultureInfo.InvariantCulture)).ToArray();
            }
        }

        private class StudyPictures : TakePhoto
        {
            public void LoadPage() => Page_Load(this, EventArgs.Empty);
        }

        public PrintCalTests()
        {
            // HttpRuntime takes the application's physical and virtual paths from these AppDomain
            // keys, which a host would otherwise set; the temp folder serves as the site root.
            AppDomain.CurrentDomain.SetData(".appPath", Path.GetTempPath());
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            // The pages reach the database through this static user management object, pointed
            // here at this test's database file.
            Global_asax.userManagement = new UserManagement.UserManagement { StudentsServer = db.File };
            Global_asax.WebSiteSettings = new List<WebSettings> { new WebSettings() };
            // The first student is linked to Mathematics on Monday and English on Wednesday, and
            // the second only to Biology on Tuesday. A page that filters by the logged-in student
            // must therefore leave Biology out.
            db.Execute(@"
INSERT INTO ConfigurationTable (Number, Template) VALUES (1, 'STUD');
INSERT INTO Students (SLI_ID, Studienr, UserDomain, Fullname, CPR, UserTypes_ID, PrimaryTemplate) VALUES (1, 'anha01', 'SCHOOL', 'Anna Hansen', '0101', 1, 'STUD'), (2, 'bola02', 'SCHOOL', 'Bo Larsen', '0202', 1, 'STUD');
INSERT INTO SkemaBrikkerNewEntries (SkemaBrikkerAdminServers_ID, SkemaBegivenhed_ID, Subject, Dato, RealStartDate, RealEndDate, RealStartDateTime, RealEndDateTime) VALUES
 (1, 'L1', 'Mathematics', '07-12-2026', '2026-12-07 00:00:00.0000000', '2026-12-07 00:00:00.0000000', '2026-12-07 08:00:00.0000000', '2026-12-07 09:30:00.0000000'),
 (1, 'L2', 'English', '09-12-2026', '2026-12-09 00:00:00.0000000', '2026-12-09 00:00:00.0000000', '2026-12-09 10:00:00.0000000', '2026-12-09 11:30:00.0000000'),
 (1, 'L3', 'Biology', '08-12-2026', '2026-12-08 00:00:00.0000000', '2026-12-08 00:00:00.0000000', '2026-12-08 08:00:00.0000000', '2026-12-08 09:30:00.0000000');
INSERT INTO SkemaBrikker_Students (SkemaBrikkerAdminServers_ID, SkemaBegivenhed_ID, CPR) VALUES (1, 'L1', '0101'), (1, 'L2', '0101'), (1, 'L3', '0202');");
        }

        public void Dispose()
        {
            // The current context is static and shared across the collection, so it is cleared to
            // keep the next test from seeing this request.
            HttpContext.Current = null;
            db.Dispose();
        }

        private static T Open<T>(string query) where T : Page, new()
        {
            // The page is constructed while no context is current, so its constructor cannot pick
            // up the previous test's request.
            HttpContext.Current = null;
            var page = new T { ClientIDMode = ClientIDMode.AutoID };
            var context = new HttpContext(new System.Web.Hosting.SimpleWorkerRequest("/", Path.GetTempPath(), "FenvoRo/page.aspx", query, new StringWriter()))
            { ApplicationInstance = new HttpApplication() };
            // The in-process session is attached by hand; without it context.Session is null and
            // KeepLoggedInUser has nowhere to keep the user.
            SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("s", new SessionStateItemCollection(),
                new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            HttpContext.Current = context;
            Global_asax.KeepLoggedInUser(context.Session, new UserVariables { UserName = "anha01", UserType = "student", LanguageID = LanguageTypes.en });
            // SetContext is not public, so it is called by reflection; it ties the page's Context,
            // and so its Request and Session, to this fake request.
            typeof(Page).GetMethod("SetContext", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(page, new object[] { context });
            return page;
        }

        [Fact]
        public void The_print_of_a_students_week_lists_her_two_lessons()
        {
            var print = Open<Print>("PreView=1");
            // what the web timetable's print button keeps for the print
            HttpContext.Current.Session["CalPrintView"] = "SchemaView";
            HttpContext.Current.Session["CalPrintObject"] = "S";
            HttpContext.Current.Session["CalPrintObjectType"] = "anha01";
            HttpContext.Current.Session["CalPrintStartDate"] = new DateTime(2026, 12, 7);
            HttpContext.Current.Session["CalPrintObjectFullname"] = "Anna Hansen";

            var html = print.Show();

            Assert.Contains("Anna Hansen", html);
            Assert.Contains("Mathematics", html);
            Assert.Contains("English", html);
            Assert.DoesNotContain("Biology", html);
        }

        [Fact]
        public void The_scheduler_timetable_holds_the_students_two_lessons_of_the_week()
        {
            // The expected array fixes both content and order: Monday's 08:00 lesson before
            // Wednesday's 10:00, with the second student's lesson absent.
            Assert.Equal(new[] { "Mathematics Mon 08:00", "English Wed 10:00" }, Open<Scheduler>("").Week("anha01", ObjectTypes.Students));
        }

        [Fact]
        public void The_study_pictures_page_sends_a_student_to_the_error_page()
        {
            Open<StudyPictures>("").LoadPage();

            Assert.Equal("/ErrorMessage.aspx", HttpContext.Current.Response.RedirectLocation);
            Assert.NotNull(HttpContext.Current.Session["ErrorMessage"]);
        }

        [Fact]
        public void The_exam_date_picker_hands_back_a_day_to_come_and_no_day_gone_by()
        {
            // Each call opens a new picker; a day three days ahead registers the return script,
            // while yesterday registers none.
            Assert.Equal("script", Open<Picker>("Field=form1.ExamDate").Pick(DateTime.Today.AddDays(3)));
            Assert.Equal("", Open<Picker>("Field=form1.ExamDate").Pick(DateTime.Today.AddDays(-1)));
        }
    }
}
