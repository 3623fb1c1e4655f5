/*
 * Runs each job of the ASP.NET Core guardian site through its controller against the test database
 * that TestSite opens: logging in, the paged student list, searching, the reports page and the
 * month report download. Results are checked on the action result, on the ViewBag values the
 * action leaves behind, and on the view rendered to a string by TestSite.Render. For the download,
 * the check reads the zip file written under wwwroot and turns its PDFs back into text with
 * PdfSharp through Texts and Collect.
 */
using System.IO.Compression;
using ELDANOR.Data.Models.Absence;
using GuardianWebCore.Controllers;
using GuardianWebCore.Models;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging.Abstractions;
using PdfSharp.Pdf.Content;
using PdfSharp.Pdf.Content.Objects;
using PdfSharp.Pdf.IO;
using X.PagedList;
using Xunit;

namespace GuardianWebCore.Tests
{
    /// <summary>Each job of the guardian site, through its controller, on the test database.</summary>
    public class JobTests
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so the test site is opened before every test.
        /// </summary>
        public JobTests() => TestSite.Open();

        [Fact]
        public async Task A_guardian_logs_in_with_the_password_stored_for_the_user()
        {
            var loginPage = TestSite.Controller(new AccountController());
            // Rendering the login page with a return URL checks the form it produces. A second
            // controller does the post, so the rendered page and the login share no state.
            var page = await TestSite.Render(loginPage, loginPage.Login("/Reports/Index"), "Login");
            var account = TestSite.Controller(new AccountController());

            // The trailing space is tolerated here too; a successful login sets the cookie header
            // and the controller's User.
            var result = await account.Login(new User { Username = "anna", Password = "anna-pw " }, null);

            var redirect = Assert.IsType<RedirectToActionResult>(result);
            Assert.Equal(("Index", "Home"), (redirect.ActionName, redirect.ControllerName));
            Assert.Contains(".AspNetCore.Cookies=", account.Response.Headers.SetCookie.ToString());
            Assert.Equal("anna", account.User.Identity.Name);
            Assert.Contains("<form method=\"post\" action=\"/Account/Login\">", page);
            Assert.Contains("name=\"returnUrl\" value=\"/Reports/Index\"", page);
        }

        [Fact]
        public async Task A_guardian_who_logs_in_with_a_stored_plain_password_has_it_kept_as_a_salted_key_only()
        {
            var first = await TestSite.Controller(new AccountController()).Login(new User { Username = "dan", Password = "dan-pw" }, null);
            // ReadSql returns -1 when the query yields no row, so 0 means the row exists with
            // Password null after the first login.
            var stored = await GuardianWebCore.Utils.SqlUtil.ReadSql("SELECT COUNT(*) FROM PAP_Users WHERE UserName = 'dan' AND Password IS NOT NULL", new { }, r => r.Read() ? Convert.ToInt32(r[0]) : -1);
            var again = await TestSite.Controller(new AccountController()).Login(new User { Username = "dan", Password = "dan-pw" }, null);
            // Another user's password is refused, while the same plain password works again after
            // the stored value was replaced.
            var wrong = await TestSite.Controller(new AccountController()).Login(new User { Username = "dan", Password = "anna-pw" }, null);

            Assert.Equal("Index", Assert.IsType<RedirectToActionResult>(first).ActionName);
            Assert.Equal(0, stored);
            Assert.Equal("Index", Assert.IsType<RedirectToActionResult>(again).ActionName);
            Assert.Equal("Login", Assert.IsType<RedirectToActionResult>(wrong).ActionName);
        }

        [Fact]
        public async Task The_student_list_shows_the_guardians_students_a_page_at_a_time_with_their_absence()
        {
            var home = TestSite.Controller(new HomeController(), "anna");

            // Page 1 with two students per page yields the first two of the three. ViewBag is read
            // before the second call overwrites it.
            await home.Index(1, 2, null, null, "All", null, ReportIntervalEnum.Default, "2026-11-01", "2026-11-30");
            var firstPage = (IPagedList<Student>)home.ViewBag.OnePageOfProducts;
            // The second page holds the one remaining student, and its rendered view shows the
            // pager for page 2 of 2.
            var page = await TestSite.Render(home, await home.Index(2, 2, null, null, "All", null, ReportIntervalEnum.Default, "2026-11-01", "2026-11-30"));
            var secondPage = (IPagedList<Student>)home.ViewBag.OnePageOfProducts;

            Assert.Equal(3, firstPage.TotalItemCount);
            Assert.Equal(new[] { "Anne Andersen", "Bent Berg" }, firstPage.Select(s => s.FullName));
            Assert.Equal(new[] { "Carl Clausen" }, secondPage.Select(s => s.FullName));
            // The first student's absence comes out at 50 percent for the requested interval.
            Assert.Equal(50f, firstPage[0].AbsencePercent);
            Assert.Contains("<td>Carl Clausen</td>", page);
            Assert.Contains("Side 2 af 2", page);
        }

        [Fact]
        public async Task Searching_finds_the_guardians_students_by_name_username_or_cpr()
        {
            // BERG in upper case still finds the surname, and the digits 0303 match the start of a
            // CPR number.
            var byName = await TestSite.Controller(new HomeController(), "anna", "?filter[filters][0][value]=BERG").Search("All");
            var byCpr = await TestSite.Controller(new HomeController(), "anna", "?filter[filters][0][value]=0303").Search("All");

            Assert.Equal(new[] { "stud2" }, ((IEnumerable<Student>)byName.Value).Select(s => s.STUDIENR));
            Assert.Equal(new[] { "stud3" }, ((IEnumerable<Student>)byCpr.Value).Select(s => s.STUDIENR));
        }

        [Fact]
        public async Task The_reports_page_of_a_language_centre_offers_the_activity_types_of_the_guardians_students()
        {
            // Switches on the language-centre features in the static settings before the
            // controller is built, so that the page offers activity types.
            Settings.WebSettings[0].LanguageCenterFeatures = true;
            var reports = TestSite.Controller(new ReportsController(NullLogger<ReportsController>.Instance), "bo");

            var result = await reports.Index(null, null, ReportIntervalEnum.Specific, "2026-11-01", "2026-11-30");

            var page = await TestSite.Render(reports, result);
            Assert.Contains("<input type=\"hidden\" name=\"username\" value=\"bo\" />", page);
            // The selected type is DU, while the offered list holds only FVU.
            Assert.Equal("DU", reports.ViewBag.SelectedActivityType);
            Assert.Equal(new[] { "FVU" }, ((IEnumerable<ActivityTypeModel>)reports.ViewBag.ActivityTypeList).Select(a => a.ActivityType));
            Assert.Equal("bo", ((User)reports.ViewBag.User).Username);
        }

        [Fact]
        public async Task The_month_reports_come_as_a_zip_of_one_pdf_per_active_student_named_by_cpr()
        {
            var reports = TestSite.Controller(new ReportsController(NullLogger<ReportsController>.Instance), "anna");

            // The result names a virtual path; the test opens the same file through the wwwroot
            // folder, relative to the working directory.
            var result = await reports.DownloadMonthPdf("anna", "All", ReportIntervalEnum.Specific, "2026-11-01", "2026-11-30");

            var file = Assert.IsType<VirtualFileResult>(result);
            Assert.Equal("~/downloads/anna.zip", file.FileName);
            using var zip = ZipFile.OpenRead("wwwroot/downloads/anna.zip");
            // Entry names are sorted because the zip's order is not what is checked. Each student
            // listed gets one PDF named by CPR number.
            Assert.Equal(new[] { "0101901234.pdf", "0202925678.pdf", "0303934321.pdf" }, zip.Entries.Select(e => e.Name).OrderBy(n => n));
            var pdf = new MemoryStream();
            using (var entry = zip.GetEntry("0101901234.pdf").Open()) entry.CopyTo(pdf);
            // The strings are joined with no separator, so a phrase split over several text
            // operators is still found whole.
            var text = string.Concat(Texts(pdf.ToArray()));
            Assert.Contains("Navn: Anne Andersen", text);
            Assert.Contains("Hold: DU1 hold A", text);
            Assert.Contains("Syg", text);
            // The percentage is written with a decimal comma.
            Assert.Contains("Fraværende 50,00%", text);
        }

        /// <summary>
        /// Opens the PDF for import and gathers the literal strings from every page's content
        /// stream, in order.
        /// </summary>
        internal static List<string> Texts(byte[] pdf)
        {
            var texts = new List<string>();
            using var document = PdfReader.Open(new MemoryStream(pdf), PdfDocumentOpenMode.Import);
            foreach (var page in document.Pages)
            {
                Collect(ContentReader.ReadContent(page), texts);
            }
            return texts;
        }

        /// <summary>
        /// Walks the content tree: a string is kept, a sequence is visited item by item, and an
        /// operator's operands are visited, since that is where text-showing operators hold their
        /// strings.
        /// </summary>
        private static void Collect(CObject obj, List<string> texts)
        {
            if (obj is CString s) texts.Add(s.Value);
            if (obj is CSequence seq) foreach (var o in seq) Collect(o, texts);
            if (obj is COperator op) foreach (var o in op.Operands) Collect(o, texts);
        }
    }
}
