/*
 * Supplies what the tests share: one database built lazily from the schema and seed scripts plus
 * inline rows, the settings a site holds after start, controllers wired like an MVC request, and
 * rendering of an action's result to text. Open is called at the start of every test and must come
 * before any controller runs, because it sets the static connection string and replaces the static
 * settings list. Since that state is static and shared, the assembly attribute below turns off
 * parallel test runs. Controller builds a fresh service provider, HttpContext and TempData store
 * on each call, so controllers never share request state.
 */
using System.Security.Claims;
using ELDANOR.Data.Models.Absence;
using GuardianWebCore;
using GuardianWebCore.Controllers;
using GuardianWebCore.Models;
using GuardianWebCore.Providers;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Routing;
using Microsoft.AspNetCore.Mvc.ViewFeatures;
using Microsoft.AspNetCore.Routing;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.DependencyInjection;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace GuardianWebCore.Tests
{
    /// <summary>
    /// The guardian site's database on the SQL Server stand-in, made from the schema and seed files once for all tests,
    /// with three guardians and their students, and the settings a licensed site holds after start.
    /// </summary>
    public static class TestSite
    {
        /// <summary>
        /// Created on first use of Value and reused by every later Open, so the scripts run once
        /// per test process and all tests read the same rows.
        /// </summary>
        private static readonly Lazy<string> Database = new Lazy<string>(Create);

        public static void Open()
        {
            // Repointing the connection on every Open is cheap after the first call. The settings
            // list is rebuilt, so a test that changes WebSettings[0] or sets the list to null does
            // not affect the next test.
            SQLFunctions.ConnectionString = Database.Value;
            Settings.WebSettings = new List<WebsiteSettings>
            {
                new WebsiteSettings
                {
                    // SQLSentence is the site's extra filter clause; "And (1 = 1)" is always true,
                    // narrows nothing, and is the clause the activity-type filter extends.
                    DisplayName = "Skolen",
                    ReportLegalNotice = "Udskrevet af skolen",
                    SQLSentence = "And (1 = 1)",
                    UseCPR = true,
                    ReportIntervalEnum = ReportIntervalEnum.ThisMonth,
                }
            };
        }

        private static string Create()
        {
            // A fresh GUID in the N format (32 hex digits, no hyphens) keeps separate runs, or
            // leftover files, from sharing one file.
            var file = Path.Combine(Path.GetTempPath(), "guardian-" + Guid.NewGuid().ToString("N") + ".db");
            var connectionString = "Data Source=" + file;
            // The handler is registered before the file exists; File.Delete on a missing file does
            // not throw, and deletion happens only on a normal process exit.
            AppDomain.CurrentDomain.ProcessExit += (_, _) => File.Delete(file);
            using var connection = new SqlConnection(connectionString);
            connection.Open();
            // Each script is read from the test output directory and run as one command, in this
            // order, on the same open connection.
            foreach (var sql in new[] { "sql/eldanor-schema.sql", "sql/schema.sql", "sql/seed.sql" })
            {
                new SqlCommand(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, sql)), connection).ExecuteNonQuery();
            }
            // Rows the tests' expected values rest on: guardians 1 and 2 each hold one grouping
            // code. Guardian 1 links stud1 and stud2 under K1 and stud3 under K2; guardian 2 links
            // stud4 active and stud5 inactive. Three lessons fall on 2 and 3 November (two DU of
            // 90 minutes, one FVU of 60), with stud1 absent from the first, stud2 late 15 and 75
            // minutes, and one note on stud1's first day. Guardian 3 links stud6, which has one
            // row with DU dates and two module rows; guardian 4 links stud7 with a NULL grouping
            // code.
            new SqlCommand(@"
INSERT INTO PAP_Users (UserName, Password, MobilePhone, Email, LanguageID, GivenName, SurName, IsAdmin) VALUES ('anna', 'anna-pw', '11111111', 'anna@kommune.dk', 0, 'Anna', 'Holm', 'False')
INSERT INTO PAP_Users (UserName, Password, MobilePhone, Email, LanguageID, GivenName, SurName, IsAdmin) VALUES ('bo', 'bo-pw', '22222222', 'bo@kommune.dk', 0, 'Bo', 'Lund', 'False')
INSERT INTO PAP_GroupingCodes (Code) VALUES ('0101')
INSERT INTO PAP_GroupingCodes (Code) VALUES ('0202')
INSERT INTO PAP_Users_Xref_PAP_GroupingCodes VALUES (1, 1, 'False')
INSERT INTO PAP_Users_Xref_PAP_GroupingCodes VALUES (2, 2, 'False')
INSERT INTO SLI (SLI_ID_Student, CPR, GivenName, SurName) VALUES ('stud1', '0101901234', 'Anne', 'Andersen')
INSERT INTO Students (SLI_ID, Studienr, Birthday) VALUES (1, 'stud1', '01-01-1990')
INSERT INTO SLI (SLI_ID_Student, CPR, GivenName, SurName) VALUES ('stud2', '0202925678', 'Bent', 'Berg')
INSERT INTO Students (SLI_ID, Studienr, Birthday) VALUES (2, 'stud2', '02-02-1992')
INSERT INTO SLI (SLI_ID_Student, CPR, GivenName, SurName) VALUES ('stud3', '0303934321', 'Carl', 'Clausen')
INSERT INTO Students (SLI_ID, Studienr, Birthday) VALUES (3, 'stud3', '03-03-1993')
INSERT INTO SLI (SLI_ID_Student, CPR, GivenName, SurName) VALUES ('stud4', '0404944444', 'Dorte', 'Dam')
INSERT INTO Students (SLI_ID, Studienr, Birthday) VALUES (4, 'stud4', '04-04-1994')
INSERT INTO SLI (SLI_ID_Student, CPR, GivenName, SurName) VALUES ('stud5', '0505955555', 'Erik', 'Eriksen')
INSERT INTO Students (SLI_ID, Studienr, Birthday) VALUES (5, 'stud5', '05-05-1995')
INSERT INTO PAP_Users_Xref_SLI VALUES (1, 1, 1, 'K1', 'True')
INSERT INTO PAP_Users_Xref_SLI VALUES (1, 2, 1, 'K1', 'True')
INSERT INTO PAP_Users_Xref_SLI VALUES (1, 3, 1, 'K2', 'True')
INSERT INTO PAP_Users_Xref_SLI VALUES (2, 4, 2, 'K2', 'True')
INSERT INTO PAP_Users_Xref_SLI VALUES (2, 5, 2, 'K2', 'False')
INSERT INTO Absence_Stat_TimeTableNewEntries VALUES ('L1', 1, 'Dansk', 'tea', '2026-11-02 08:00', '2026-11-02 09:30', 'True', 'DU1 hold A', 'DU')
INSERT INTO Absence_Stat_TimeTableNewEntries VALUES ('L2', 1, 'Dansk', 'tea', '2026-11-03 08:00', '2026-11-03 09:30', 'True', 'DU1 hold A', 'DU')
INSERT INTO Absence_Stat_TimeTableNewEntries VALUES ('L3', 1, 'Matematik', 'tea', '2026-11-03 10:00', '2026-11-03 11:00', 'True', 'FVU hold B', 'FVU')
INSERT INTO Absence_Stat_TimeTable_Students VALUES ('L1', 1, 1, 0)
INSERT INTO Absence_Stat_TimeTable_Students VALUES ('L2', 1, 1, 0)
INSERT INTO Absence_Stat_TimeTable_Students VALUES ('L1', 1, 2, 0)
INSERT INTO Absence_Stat_TimeTable_Students VALUES ('L2', 1, 2, 0)
INSERT INTO Absence_Stat_TimeTable_Students VALUES ('L3', 1, 2, 0)
INSERT INTO Absence_Stat_TimeTable_Students VALUES ('L3', 1, 4, 0)
INSERT INTO Absence_Stat_Register (owner, SLI_ID, SkemaBegivenhed_ID, SkemaBrikkerAdminServers_ID, status, TooLate, StudentReason) VALUES ('tea', 1, 'L1', 1, 3, 0, 'Syg')
INSERT INTO Absence_Stat_Register (owner, SLI_ID, SkemaBegivenhed_ID, SkemaBrikkerAdminServers_ID, status, TooLate, StudentReason) VALUES ('tea', 2, 'L2', 1, 1, 15, '')
INSERT INTO Absence_Stat_Register (owner, SLI_ID, SkemaBegivenhed_ID, SkemaBrikkerAdminServers_ID, status, TooLate, StudentReason) VALUES ('tea', 2, 'L3', 1, 1, 75, '')
INSERT INTO Absence_Notes (SLI_ID, note, note_date, note_type, owner) VALUES (1, 'Ringede ind', '2026-11-02', 1, 'tea')
INSERT INTO PAP_Users (UserName, Password, MobilePhone, Email, LanguageID, GivenName, SurName, IsAdmin) VALUES ('cia', 'cia-pw', '33333333', 'cia@kommune.dk', 0, 'Cia', 'Krog', 'False')
INSERT INTO SLI (SLI_ID_Student, CPR, GivenName, SurName) VALUES ('stud6', '0606966666', 'Frida', 'Friis (DU2)')
INSERT INTO PAP_Users_Xref_SLI VALUES (3, 6, 2, 'K3', 'True')
INSERT INTO Students (SLI_ID, Studienr, RowType, AdminSystems_ID, ExtraDateField1, Current_Education_StartDate, Birthday) VALUES (6, 'stud6', 'WebHold.ludusHoldId DU', 2, '2027-01-31 00:00:00', '2026-08-01 00:00:00', '06-06-1996')
INSERT INTO Students (SLI_ID, Studienr, skolefag, SkoleFag_betegnelse, slutdato, Birthday) VALUES (6, 'stud6', 'DA', 'Dansk modul 3', '15-12-2099', '06-06-1996')
INSERT INTO Students (SLI_ID, Studienr, skolefag, SkoleFag_betegnelse, slutdato, Birthday) VALUES (6, 'stud6', 'DA', 'Dansk modul 2', '15-06-2026', '06-06-1996')
INSERT INTO PAP_Users (UserName, Password, MobilePhone, Email, LanguageID, GivenName, SurName) VALUES ('dan', 'dan-pw', '44444444', 'dan@kommune.dk', 0, 'Dan', 'Dahl')
INSERT INTO SLI (SLI_ID_Student, CPR, GivenName, SurName) VALUES ('stud7', '0707977777', 'Gert', 'Gregersen')
INSERT INTO Students (SLI_ID, Studienr, Birthday) VALUES (7, 'stud7', '07-07-1997')
INSERT INTO PAP_Users_Xref_SLI VALUES (4, 7, NULL, 'K1', 'True')
", connection).ExecuteNonQuery();
            // Open stores this as the connection string.
            return connectionString;
        }

        /// <summary>A controller as MVC hands it a request: signed in as <paramref name="username"/> (or anonymous), with the site's services.</summary>
        public static T Controller<T>(T controller, string username = null, string query = "") where T : Controller
        {
            // A new collection per call, so each controller gets its own provider and no
            // registration carries over between tests.
            var services = new ServiceCollection();
            services.AddLogging();
            // Cookie authentication lets a sign-in write its Set-Cookie header, which the log-in
            // tests count.
            services.AddAuthentication(CookieAuthenticationDefaults.AuthenticationScheme).AddCookie();
            // Registered both as DiagnosticListener and as DiagnosticSource, resolving to one
            // instance, for MVC services that ask for either.
            services.AddSingleton(new System.Diagnostics.DiagnosticListener("GuardianWebCore.Tests"));
            services.AddSingleton<System.Diagnostics.DiagnosticSource>(p => p.GetRequiredService<System.Diagnostics.DiagnosticListener>());
            // The environment defined below points every path at the test output directory.
            services.AddSingleton<Microsoft.AspNetCore.Hosting.IWebHostEnvironment>(new WebHostEnvironment());
            // Adding the site's assembly as an application part lets MVC find the site's
            // controllers and compiled views when a result is rendered.
            services.AddControllersWithViews().AddApplicationPart(typeof(HomeController).Assembly);
            var httpContext = new DefaultHttpContext { RequestServices = services.BuildServiceProvider() };
            // An empty string gives an empty query; any other value must start with '?', as
            // QueryString requires.
            httpContext.Request.QueryString = new QueryString(query);
            // Without a name the context stays anonymous. With one, the identity carries the
            // cookie scheme as its authentication type, which makes IsAuthenticated true, and the
            // Name claim becomes Identity.Name.
            if (username != null)
            {
                httpContext.User = new ClaimsPrincipal(new ClaimsIdentity(new[] { new Claim(ClaimTypes.Name, username) }, CookieAuthenticationDefaults.AuthenticationScheme));
            }
            // Route data starts empty and the descriptor blank; Render fills in the controller and
            // action values it needs.
            var actionContext = new ActionContext(httpContext, new RouteData(), new Microsoft.AspNetCore.Mvc.Controllers.ControllerActionDescriptor());
            // Set first, because the controller reads its HttpContext, Request, Response and User
            // through ControllerContext.
            controller.ControllerContext = new ControllerContext(actionContext);
            controller.Url = new UrlHelper(actionContext);
            // TempData lives in memory, so tests read values such as the log-in message straight
            // back.
            controller.TempData = new TempDataDictionary(httpContext, new MemoryTempData());
            return controller;
        }

        /// <summary>The page the action's <paramref name="result"/> renders, as the site sends it.</summary>
        public static async Task<string> Render(Controller controller, IActionResult result, string action = "Index")
        {
            // Swapping the response body for a memory stream captures what the result writes.
            var body = new MemoryStream();
            controller.Response.Body = body;
            // View lookup uses these route values, and the type name with Controller removed names
            // the view folder, e.g. HomeController gives Home. Replace removes every occurrence of
            // Controller in the name, not only the suffix.
            controller.RouteData.Values["controller"] = controller.GetType().Name.Replace("Controller", "");
            controller.RouteData.Values["action"] = action;
            await result.ExecuteResultAsync(controller.ControllerContext);
            // The bytes written are decoded as UTF-8.
            return System.Text.Encoding.UTF8.GetString(body.ToArray());
        }

        /// <summary>
        /// Paths point at the test output directory and both file providers are empty, so nothing
        /// is read from disk through them; the environment name is Production.
        /// </summary>
        private sealed class WebHostEnvironment : Microsoft.AspNetCore.Hosting.IWebHostEnvironment
        {
            public string WebRootPath { get; set; } = AppContext.BaseDirectory;
            public Microsoft.Extensions.FileProviders.IFileProvider WebRootFileProvider { get; set; } = new Microsoft.Extensions.FileProviders.NullFileProvider();
            public string ApplicationName { get; set; } = "GuardianWebCore";
            public Microsoft.Extensions.FileProviders.IFileProvider ContentRootFileProvider { get; set; } = new Microsoft.Extensions.FileProviders.NullFileProvider();
            public string ContentRootPath { get; set; } = AppContext.BaseDirectory;
            public string EnvironmentName { get; set; } = "Production";
        }

        /// <summary>
        /// Keeps one dictionary per instance: Load hands back the last dictionary Save stored,
        /// starting empty, and Controller makes a new instance for each controller.
        /// </summary>
        private sealed class MemoryTempData : ITempDataProvider
        {
            private IDictionary<string, object> values = new Dictionary<string, object>();
            public IDictionary<string, object> LoadTempData(HttpContext context) => values;
            public void SaveTempData(HttpContext context, IDictionary<string, object> values) => this.values = values;
        }
    }
}
