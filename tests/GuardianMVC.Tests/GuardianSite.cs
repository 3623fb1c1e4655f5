/*
 * Sets up a throwaway guardian site for each test: the static constructor makes System.Web treat
 * the test output folder as the application root and registers the routes once per process, and
 * each instance points SQLFunctions at a fresh database file, builds it from the schema scripts,
 * installs a single WebsiteSettings entry and empties the student caches. Tests then seed rows
 * through Execute, AddUser and AddStudent and call actions on controllers from Controller<T>,
 * which installs a new HttpContext.Current on every call. Dispose deletes the database file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Principal;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using ELDANOR.Data.Models.Absence;
using GuardianMVC;
using GuardianMVC.Models.Settings;
using GuardianMVC.Providers;
using GuardianMVC.Utils;
using GuardianWeb.Providers;
using Microsoft.Data.SqlClient;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GuardianMVC.Tests
{
    /// <summary>
    /// A guardian database made from the schema files, and the site as a licensed site holds it: its settings loaded
    /// (the licence check itself stays in the settings loader), controllers built around an in-process request.
    /// </summary>
    public abstract class GuardianSite : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so each test gets its own database file name
        /// under the temp folder.
        /// </summary>
        protected readonly string DbFile = Path.Combine(Path.GetTempPath(), "guardianmvc-" + Guid.NewGuid().ToString("N") + ".db");
        public static readonly string MailFolder = "/tmp/GuardianMVC.Tests/mail";

        static GuardianSite()
        {
            // Mono reads this variable to decide where EventLog writes go; here they land in files
            // under the temp folder.
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + Path.Combine(Path.GetTempPath(), "GuardianMVC.Tests", "eventlog"));
            // the test folder stands as the application root: its Web.config is the site's configuration
            var root = Path.GetDirectoryName(new Uri(typeof(GuardianSite).Assembly.CodeBase).LocalPath);
            // The client configuration system is captured before System.Web is touched, so it can
            // be put back once System.Web has installed its own.
            ClientConfiguration = ConfigSystemField.GetValue(null);
            // These AppDomain values are the ones System.Web consults for a hosted application's
            // physical and virtual paths; with them it takes the test folder as the site root.
            AppDomain.CurrentDomain.SetData(".appPath", root + Path.DirectorySeparatorChar);
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            AppDomain.CurrentDomain.SetData(".hostingVirtualPath", "/");
            AppDomain.CurrentDomain.SetData(".hostingInstallDir", Path.GetDirectoryName(typeof(object).Assembly.Location));
            // Reading a section makes System.Web set up its configuration now, so the swap happens
            // here and is undone on the next line.
            System.Web.Configuration.WebConfigurationManager.GetSection("system.web/authentication");
            ConfigSystemField.SetValue(null, ClientConfiguration);
            // RouteTable.Routes lives for the whole process, so the routes are added only while
            // the table is still empty.
            if (RouteTable.Routes.Count == 0)
            {
                RouteConfig.RegisterRoutes(RouteTable.Routes);
            }
        }

        // System.Web swaps in its own configuration system, which outside a hosted site finds only machine.config:
        // the tests keep reading the test folder's configuration file
        private static readonly System.Reflection.FieldInfo ConfigSystemField =
            typeof(System.Configuration.ConfigurationManager).GetField("configSystem", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
        /// <summary>
        /// Assigned only in the static constructor; ConfigSystemField, though written above it, is
        /// initialised before that constructor body runs, because static field initializers come
        /// first.
        /// </summary>
        private static readonly object ClientConfiguration;

        protected GuardianSite()
        {
            // Points SQLFunctions at the new file before the schema scripts run against it.
            SQLFunctions.ConnectionString = "Data Source=" + DbFile;
            var dir = Path.GetDirectoryName(new Uri(typeof(GuardianSite).Assembly.CodeBase).LocalPath);
            // The three scripts run in this order into the empty file, giving each test the full
            // schema and no rows.
            foreach (var file in new[] { "sql/eldanor-schema.sql", "sql/core-schema.sql", "sql/schema.sql" })
            {
                Execute(System.IO.File.ReadAllText(Path.Combine(dir, file)));
            }
            Directory.CreateDirectory(MailFolder);
            // Assigning WebSettings directly skips MvcApplication.LoadSettings and its licence
            // check; a test that changes a field here gets a fresh entry in the next test.
            Settings.WebSettings = new List<WebsiteSettings>
            {
                new WebsiteSettings
                {
                    DisplayName = "Skolen", SQLSentence = "And (1 = 1)", ReportLegalNotice = "Udtrukket af fraværsregistreringen.",
                    ReportIntervalEnum = ReportIntervalEnum.Last30Days, UseCPR = true, SupportMail = "support@school.test",
                }
            };
            // The student caches are static, so they are replaced to keep students read from an
            // earlier test's database from showing up.
            StudentsProvider.studentsCache = new SimpleMemoryCache<List<Models.Student>>();
            StudentsProvider.studentsCacheNoAbs = new SimpleMemoryCache<List<Models.Student>>();
        }

        public void Dispose()
        {
            // Removes the per-test database; the mail folder is left in place.
            System.IO.File.Delete(DbFile);
        }

        protected void Execute(string sql, object parameters = null)
        {
            // SqlUtil always receives a parameter object; an empty anonymous object is passed when
            // there are none.
            SqlUtil.ExecuteSql(sql, parameters ?? new { });
        }

        protected T Scalar<T>(string sql, object parameters = null)
        {
            // Returns default(T) when the query yields no row; otherwise the first column is
            // unboxed, so T must be the exact type the reader returns, and a NULL value (DBNull)
            // throws.
            return SqlUtil.ReadSql(sql, parameters ?? new { }, reader => reader.Read() ? (T)reader[0] : default(T));
        }

        /// <summary>A guardian user; with a password it is stored as the salted key, with a PIN as the plain PIN.</summary>
        protected int AddUser(string username, bool isAdmin = false, string password = null, string pin = null, string mobile = null, string email = null)
        {
            // Without a password the tuple is (null, null) and both key columns are written as
            // NULL; a null PIN likewise becomes DBNull.
            var key = password == null ? (null, null) : PasswordUtil.GenerateKeyAndSalt(password);
            Execute(@"INSERT INTO PAP_Users (UserName, Password, rfKey, rfSalt, MobilePhone, Email, GivenName, SurName, IsAdmin, LanguageID)
VALUES (@UserName, @Pin, @Key, @Salt, @Mobile, @Email, 'Given', 'Sur', @IsAdmin, 0)",
                new { UserName = username, Pin = (object)pin ?? DBNull.Value, Key = (object)key.key ?? DBNull.Value, Salt = (object)key.salt ?? DBNull.Value,
                    Mobile = mobile ?? "", Email = email ?? "", IsAdmin = isAdmin });
            // The ID is looked up by user name, so adding the same name twice returns whichever
            // matching row the query reads first.
            return Scalar<int>("SELECT ID FROM PAP_Users WHERE UserName = @UserName", new { UserName = username });
        }

        /// <summary>A student connected to the guardian user, with one lesson a day on the given past days, absent from those in absentDays.</summary>
        protected int AddStudent(int papUserId, string username, string givenName, string surName, string cpr, int[] lessonDaysAgo, int[] absentDaysAgo)
        {
            Execute("INSERT INTO SLI (SLI_ID_Student, CPR, GivenName, SurName) VALUES (@username, @cpr, @givenName, @surName)",
                new { username, cpr, givenName, surName });
            var sliId = Scalar<int>("SELECT ID FROM SLI WHERE SLI_ID_Student = @username", new { username });
            // Birthday is the first six digits of the CPR number, e.g. "0101001234" gives
            // "010100".
            Execute("INSERT INTO Students (SLI_ID, Studienr, Birthday) VALUES (@sliId, @username, @birthDay)", new { sliId, username, birthDay = cpr.Substring(0, 6) });
            // The connection is active and manual (Automatic = 0), with category K1.
            Execute("INSERT INTO PAP_Connections (PAP_Users_ID, SLI_ID, CategoryCode, Active, Automatic) VALUES (@papUserId, @sliId, 'K1', 1, 0)", new { papUserId, sliId });
            foreach (var daysAgo in lessonDaysAgo)
            {
                // Each lesson ID is the user name and the day offset, e.g. "s1-3" for three days
                // ago, at 08:00 for 45 minutes; a day listed twice would repeat the ID.
                var lesson = username + "-" + daysAgo;
                var start = DateTime.Today.AddDays(-daysAgo).AddHours(8);
                Execute(@"INSERT INTO Absence_Stat_TimeTableNewEntries (SkemaBegivenhed_ID, SkemaBrikkerAdminServers_ID, Subject, RealStartDate, RealEndDate, Activity)
VALUES (@lesson, 1, 'Dansk', @start, @end, 'Dansk 1')", new { lesson, start, end = start.AddMinutes(45) });
                Execute("INSERT INTO Absence_Stat_TimeTable_Students (SkemaBegivenhed_ID, SkemaBrikkerAdminServers_ID, SLI_ID) VALUES (@lesson, 1, @sliId)", new { lesson, sliId });
                // Only days that are also in absentDaysAgo get an absence registration; an absent
                // day with no lesson gets nothing.
                if (Array.IndexOf(absentDaysAgo, daysAgo) >= 0)
                {
                    Execute("INSERT INTO Absence_Stat_Register (SLI_ID, SkemaBegivenhed_ID, SkemaBrikkerAdminServers_ID, status, TooLate) VALUES (@sliId, @lesson, 1, 2, 0)", new { lesson, sliId });
                }
            }
            return sliId;
        }

        /// <summary>The controller around a request of the path, signed in as the user (none when null).</summary>
        protected static T Controller<T>(string user, string query = "") where T : Controller, new()
        {
            var context = new HttpContext(new HttpRequest("", "http://127.0.0.1/", query), new HttpResponse(new StringWriter()));
            // A null user gives an identity with an empty name.
            context.User = new GenericPrincipal(new GenericIdentity(user ?? ""), new string[0]);
            // Code that reads HttpContext.Current sees this request and user; each call replaces
            // the previous request.
            HttpContext.Current = context;
            // The captured configuration system is put back on every call, keeping
            // ConfigurationManager on the test folder's file.
            ConfigSystemField.SetValue(null, ClientConfiguration);
            var controller = new T();
            var wrapper = new HttpContextWrapper(context);
            controller.ControllerContext = new ControllerContext(wrapper, new RouteData(), controller);
            // A UrlHelper over the shared route table lets actions build URLs and redirects.
            controller.Url = new UrlHelper(new RequestContext(wrapper, new RouteData()), RouteTable.Routes);
            return controller;
        }
    }
}
