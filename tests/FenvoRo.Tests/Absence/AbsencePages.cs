using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Claims;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Web.Http;
using System.Web.Http.Results;
using System.Web.SessionState;
using ELDANOR.Common.Absence;
using ELDANOR.Data.Controllers.Absence;
using ELDANOR.Data.Models;
using ELDANOR.Data.Models.Absence;
using Microsoft.Data.SqlClient;

namespace FenvoRo.Tests.Absence
{
    /// <summary>
    /// A licensed site's state for driving the absence pages' own code in process: the database, the site's settings with
    /// the absence module licensed, and a request with a session holding the logged-in user.
    /// </summary>
    public sealed class AbsencePages : IDisposable
    {
        public TestDatabase Db { get; } = new TestDatabase();

        public AbsencePages()
        {
            // The application's virtual and physical paths as the host gives them, which System.Web's configuration reads.
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            AppDomain.CurrentDomain.SetData(".appPath", AppDomain.CurrentDomain.BaseDirectory);
            Global_asax.userManagement = new UserManagement.UserManagement { StudentsServer = Db.File };
            Global_asax.WebSiteSettings = new List<WebSettings> { new WebSettings { HostHeaderName = "ums.school.test", AbsenceLicense = true } };
            Db.Execute(@"
INSERT INTO Students (SLI_ID, Studienr, UserDomain, Template, UserType) VALUES
    (1, 'laerer1', 'SCHOOL', 'HF', 'employee'),
    (11, 'elev1', 'SCHOOL', 'HF', 'student'),
    (12, 'elev2', 'SCHOOL', 'HF', 'student');
INSERT INTO AbsenceSettings (ID, AllowStudentsReason, TooLate, ShowPercentOnStudentStat, UseCutoffDay, CutoffDayOfMonth, DaysBack,
    StudentReasonDaysBack, UseCards, ShowCourse, ShowActivity, ShowGrades, TimeIntervalForCalculation, ViewAccessDaysBack, ViewAccessDaysForward)
VALUES (1, 1, 10, 1, 0, 0, 7, 7, 0, 1, 1, 0, 4, 0, 0);
INSERT INTO ConfigurationTable (Number, Template, Absence_ID) VALUES (1, 'HF', 1);");
        }

        /// <summary>A lesson of the class 1a in the course, today (or days ago) at the hour (45 minutes), for both students.</summary>
        public void Lesson(string id, string course, int hour, int daysAgo = 0)
        {
            var start = DateTime.Today.AddDays(-daysAgo).AddHours(hour);
            foreach (var table in new[] { "Absence_TimeTableNewEntries", "Absence_Stat_TimeTableNewEntries" })
            {
                Db.Execute("INSERT INTO " + table + " (SkemaBegivenhed_ID, SkemaBrikkerAdminServers_ID, Subject, Teacher, RealStartDate, RealEndDate, RealStartDateTime, verified, Activity, Course) VALUES ('"
                    + id + "', 3, '" + course + "', 'laerer1', '" + start.ToString("yyyy-MM-dd HH:mm:ss") + "', '" + start.AddMinutes(45).ToString("yyyy-MM-dd HH:mm:ss") + "', '"
                    + start.ToString("yyyy-MM-dd HH:mm:ss") + "', 1, '1a', '" + course + "')");
            }
            foreach (var table in new[] { "Absence_TimeTable_Students", "Absence_Stat_TimeTable_Students" })
            {
                Db.Execute("INSERT INTO " + table + " (SkemaBegivenhed_ID, SkemaBrikkerAdminServers_ID, SLI_ID, Activity) VALUES ('" + id + "', 3, 11, '1a'), ('" + id + "', 3, 12, '1a')");
            }
        }

        /// <summary>The teacher's (laerer1) registration of the students in the lesson starting at the time, as the protocol saves it.</summary>
        public async Task Register(string lessonId, DateTime start, params AbsenceRegistration[] registrations)
        {
            using (var conn = new SqlConnection("Data Source=" + Db.File))
            {
                conn.Open();
                var block = new TimetableBlock { TimeTableID = lessonId, AdminServerID = 3, TimeTableBlockRealDate = start };
                block.AbsenceRegistrations.AddRange(registrations);
                await Registration.UpdateUsersAbsence(conn, "laerer1", new List<TimetableBlock> { block });
            }
        }

        /// <summary>The registration of the class's two students, elev1 and elev2, in the lesson.</summary>
        public Task Register(string lessonId, DateTime start, AbsenceCodes elev1, AbsenceCodes elev2, int elev2TooLate = 0) =>
            Register(lessonId, start, new AbsenceRegistration { SLI_ID = 11, Status = (int)elev1 }, new AbsenceRegistration { SLI_ID = 12, Status = (int)elev2, TooLate = elev2TooLate });

        /// <summary>An API controller of the site, called as the absence app calls it: with the token its host page hands it
        /// (none for a null user), and the body as JSON for a POST.</summary>
        public static T Api<T>(string user, AccessLevel level, IEnumerable<Claim> claims = null, string body = null) where T : ApiController, new()
        {
            var controller = new T
            {
                Request = new HttpRequestMessage(body == null ? HttpMethod.Get : HttpMethod.Post, "http://ums.school.test/api/")
                {
                    Content = body == null ? null : new StringContent(body, System.Text.Encoding.UTF8, "application/json")
                },
                Configuration = new HttpConfiguration()
            };
            if (user != null)
            {
                controller.Request.Headers.Add("Ums-Token", AbsenceTokenManager.GenerateToken(user, "SCHOOL", (int)level,
                    DateTime.UtcNow.AddMinutes(-1), DateTime.UtcNow.AddHours(1), "http://ums.school.test", claims));
            }
            return controller;
        }

        /// <summary>The content of an API call's OK answer.</summary>
        public static T Content<T>(IHttpActionResult result) => ((OkNegotiatedContentResult<T>)result).Content;

        /// <summary>A request of the page's URL by the user, with a session holding the user.</summary>
        public HttpContext Request(string path, UserVariables user, string query = "")
        {
            var context = new HttpContext(new HttpRequest(Path.GetFileName(path), "http://ums.school.test" + path, query), new HttpResponse(new StringWriter()));
            SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("s", new SessionStateItemCollection(),
                new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            context.ApplicationInstance = new HttpApplication();
            Global_asax.KeepLoggedInUser(context.Session, user);
            HttpContext.Current = context;
            return context;
        }

        public static UserVariables User(string userName, int sliId, string userType) =>
            new UserVariables { UserName = userName, Domain = "SCHOOL", SLI_ID = sliId, UserType = userType, WebSiteID = 0 };

        /// <summary>Gives the page's control field a new control of its declared type, as the page's markup does.</summary>
        public static T Control<T>(object page, string name) where T : new()
        {
            var field = page.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
                ?? page.GetType().BaseType.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            var control = new T();
            field.SetValue(page, control);
            return control;
        }

        /// <summary>Gives each control field the page declares and has no control yet a new control of its type, as its markup does.</summary>
        public static void AllControls(object page)
        {
            for (var type = page.GetType(); type != typeof(System.Web.UI.Page); type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly))
                {
                    if (typeof(System.Web.UI.Control).IsAssignableFrom(field.FieldType) && field.GetValue(page) == null && field.FieldType.GetConstructor(Type.EmptyTypes) != null)
                    {
                        field.SetValue(page, Activator.CreateInstance(field.FieldType));
                    }
                }
            }
        }

        /// <summary>Runs the page's or control's own Page_Load.</summary>
        public static void Load(object page) => Handle(page, "Page_Load");

        /// <summary>
        /// Runs the page's event handler and, as ASP.NET does for an async page, waits for the async work it started.
        /// </summary>
        public static void Handle(object page, string handler)
        {
            var previous = SynchronizationContext.Current;
            var context = new PageSynchronizationContext(HttpContext.Current);
            SynchronizationContext.SetSynchronizationContext(context);
            if (page is System.Web.UI.Page)
            {
                // The request the page serves, as ProcessRequest hands it to the page.
                foreach (var field in typeof(System.Web.UI.Page).GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
                {
                    if (field.FieldType == typeof(HttpContext)) field.SetValue(page, HttpContext.Current);
                    if (field.FieldType == typeof(HttpRequest)) field.SetValue(page, HttpContext.Current.Request);
                    if (field.FieldType == typeof(HttpResponse)) field.SetValue(page, HttpContext.Current.Response);
                }
            }
            try
            {
                context.OperationStarted();
                page.GetType().GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
                    .Invoke(page, new object[] { page, EventArgs.Empty });
                context.OperationCompleted();
                context.Wait();
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
            }
        }

        private sealed class PageSynchronizationContext : SynchronizationContext
        {
            private readonly HttpContext http;
            private readonly ManualResetEventSlim done = new ManualResetEventSlim();
            private int pending;
            private Exception error;

            public PageSynchronizationContext(HttpContext http) => this.http = http;

            public override void OperationStarted() => Interlocked.Increment(ref pending);

            public override void OperationCompleted()
            {
                if (Interlocked.Decrement(ref pending) == 0) done.Set();
            }

            public override void Post(SendOrPostCallback d, object state)
            {
                OperationStarted();
                ThreadPool.QueueUserWorkItem(_ =>
                {
                    SetSynchronizationContext(this);
                    HttpContext.Current = http;
                    try { d(state); }
                    catch (Exception ex) { error = ex; }
                    finally { OperationCompleted(); }
                });
            }

            public void Wait()
            {
                if (!done.Wait(TimeSpan.FromSeconds(30))) throw new TimeoutException("The page's async work did not end");
                if (error != null) throw error;
            }
        }

        public void Dispose()
        {
            HttpContext.Current = null;
            Db.Dispose();
        }
    }
}
