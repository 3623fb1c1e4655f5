/*
 * Drives the self-evaluation site end to end, the way a browser would, and checks the results both
 * in returned pages and in the site's SQLite database. All tests share one RunningSite through the
 * class fixture. Each test signs in as the administrator with Administrator, builds its own
 * department, division, users or template under names from Data.Unique, and then acts on pages by
 * form posts or by Open/Set/Click. CreateDepartment, IdOf, UsersWorkbook and UserRow build the
 * inputs and read back the ids the pages assign. Query opens the database file directly, so a test
 * can confirm what a page stored or refused to store.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using ClosedXML.Excel;
using Microsoft.Data.Sqlite;
using Xunit;

namespace SelfEvaluation.Tests
{
    // what a user does in the browser, against the site that start.sh serves
    public partial class SiteTests : IClassFixture<RunningSite>
    {
        /// <summary>
        /// One instance per test class through IClassFixture, so every test here talks to the same
        /// running site and database and must not depend on rows that other tests create.
        /// </summary>
        private readonly RunningSite site;

        public SiteTests(RunningSite site)
        {
            this.site = site;
        }

        /// <summary>
        /// Returns a browser holding a signed-in administrator session for the test to reuse.
        /// </summary>
        private Browser Administrator()
        {
            var browser = site.Browser();
            browser.Post("Login.aspx", new Dictionary<string, string> { { "tbLogin", "usr0001" }, { "tbPassword", RunningSite.AdminPassword }, { "btnLogin", "Sign in" } });
            // Fails the test right at sign-in if the administrator lands anywhere but the admin
            // home page, rather than later on some unrelated page.
            Assert.Equal("/Admin/Home.aspx", browser.Location);
            return browser;
        }

        /// <summary>
        /// Posts the department form straight to the organisation page without loading it first,
        /// and returns the generated name for later lookups by IdOf.
        /// </summary>
        private static string CreateDepartment(Browser browser)
        {
            var name = Data.Unique("Department");
            browser.Post("Admin/Departments/List.aspx", new Dictionary<string, string> { { "tbDepartmentName", name }, { "btnSaveDepartment", "Save" } });
            return name;
        }

        /// <summary>
        /// Reads the id from the data-{kind}-id attribute of the list item whose link text starts
        /// with the given name; the name is escaped, so regex characters in it are taken literally.
        /// With no match the group value is the empty string, which callers such as the
        /// organisation-page test check for.
        /// </summary>
        private static string IdOf(Browser browser, string kind, string name)
        {
            return Regex.Match(browser.Body, "data-" + kind + "-id=\"(\\d+)\"><a[^>]*>" + Regex.Escape(name)).Groups[1].Value;
        }

        /// <summary>
        /// Builds an in-memory .xlsx whose first sheet is named Users. Only A1 holds a header; row
        /// r of the input is written to sheet row r + 2, so the first user lands on row 2.
        /// </summary>
        private static byte[] UsersWorkbook(params string[][] rows)
        {
            using (var workbook = new XLWorkbook())
            using (var stream = new MemoryStream())
            {
                var sheet = workbook.Worksheets.Add("Users");
                sheet.Cell(1, 1).Value = "Username";
                for (var r = 0; r < rows.Length; r++)
                {
                    for (var c = 0; c < rows[r].Length; c++)
                    {
                        sheet.Cell(r + 2, c + 1).Value = rows[r][c];
                    }
                }
                workbook.SaveAs(stream);
                // ToArray is taken while the stream is still open, before the using blocks dispose
                // it.
                return stream.ToArray();
            }
        }

        // login, e-mail, number, first, middle, last, role, delegate-eligible, excluded, evaluation required, reason, details, department, division, subdivision, rank, ten delegates, review type
        private static string[] UserRow(string login, string role, string department, string division, params string[] delegates)
        {
            // Always yields 27 cells: 16 fixed ones, the delegates padded with blanks to ten, then
            // "Annual". With one delegate, Repeat adds 9 blanks. With more than ten, Repeat gets a
            // negative count and throws. The fixed cells set middle name and subdivision empty,
            // delegate-eligible and excluded to "No", and evaluation required to "Yes".
            return new[] { login, login + "@example.org", "E" + login, "First", "", "Last" + login, role, "No", "No", "Yes", "", "", department, division, "", "Professor" }
                .Concat(delegates).Concat(Enumerable.Repeat("", 10 - delegates.Length)).Concat(new[] { "Annual" }).ToArray();
        }

        [Fact]
        public void SigningInNeedsTheRightPasswordAndOpensTheStartPageOfTheRole()
        {
            var browser = site.Browser();
            // An anonymous request to the default page must redirect to the login page.
            browser.Get("Default.aspx");
            Assert.Equal("/Login.aspx", browser.Location);

            browser.Post("Login.aspx", new Dictionary<string, string> { { "tbLogin", "usr0001" }, { "tbPassword", "wrong" }, { "btnLogin", "Sign in" } });
            // A wrong password gives a 200 with a message on the same page, not a redirect.
            Assert.Equal(200, browser.Status);
            Assert.Contains("not correct", browser.Body);

            browser = Administrator();
            browser.Get("Admin/Home.aspx");
            Assert.Contains("Departments and divisions", browser.Body);
            Assert.Contains("SystemQueue.aspx", browser.Body);
        }

        [Fact]
        public void DepartmentsAndDivisionsAreAddedOnTheOrganisationPage()
        {
            var browser = Administrator();
            var department = Data.Unique("Department");
            // Set fills a field by name and Click takes a CSS selector; [id$=...] matches any
            // element whose id ends with the button name.
            var page = browser.Open("Admin/Departments/List.aspx").Set("tbDepartmentName", department).Click("input[id$='btnSaveDepartment']");
            var departmentId = IdOf(browser, "department", department);
            // An empty id here means IdOf found no list entry for the new department.
            Assert.NotEqual(string.Empty, departmentId);

            var division = Data.Unique("Division");
            // Clicking the department link selects it, so the division saved next goes under that
            // department.
            page.Click("li[data-department-id='" + departmentId + "'] > a").Set("tbDivisionName", division).Click("input[id$='btnSaveDivision']");
            // Proves nesting: the captured department id must belong to the li whose first nested
            // ul starts with the new division.
            Assert.Equal(departmentId, Regex.Match(page.Body, "data-department-id=\"(\\d+)\"><a[^>]*>[^<]*</a>\\s*<ul><li data-division-id=\"\\d+\"><a[^>]*>" + division).Groups[1].Value);

            var renamed = Data.Unique("Division");
            // Selecting an existing division and saving with a new name renames it in place; the
            // old name must no longer be shown as a link text.
            page.Click("li[data-division-id='" + IdOf(browser, "division", division) + "'] > a").Set("tbDivisionName", renamed).Click("input[id$='btnSaveDivision']");
            Assert.Contains(">" + renamed + "</a>", page.Body);
            Assert.DoesNotContain(">" + division + "</a>", page.Body);
        }

        [Fact]
        public void AFacultyMemberCannotAddADepartmentOnTheOrganisationPage()
        {
            // The non-administrator user comes from the evaluation setup, so the test has a
            // faculty account to sign in with.
            var e = Evaluation(Administrator());
            var faculty = SignIn(e.Faculty, "Faculty-pass-1");
            var department = Data.Unique("Department");
            faculty.Post("Admin/Departments/List.aspx", new Dictionary<string, string> { { "tbDepartmentName", department }, { "btnSaveDepartment", "Save" } });
            // The post is answered with a redirect to the permission error page.
            Assert.Equal("/Error.aspx?errorKey=permissionError", faculty.Location);
            // COUNT comes back from SQLite as a 64-bit integer, so the expected value must be 0L,
            // not 0.
            Assert.Equal(0L, Query("SELECT COUNT(*) FROM Departments WHERE Name = '" + department + "'"));
        }

        [Fact]
        public void UsersAreImportedFromExcelWithTheirDelegatesAndExportedAgain()
        {
            var browser = Administrator();
            var department = CreateDepartment(browser);
            var chief = Data.Unique("chief");
            var faculty = Data.Unique("fac");
            var wizard = Data.Unique("wiz");
            // Three users: a chief, a faculty member whose first delegate is the chief, and a row
            // with the role "Wizard".
            var workbook = UsersWorkbook(UserRow(chief, "Division Chief", department, ""), UserRow(faculty, "Faculty", department, "", chief), UserRow(wizard, "Wizard", department, ""));

            // Multipart post: the workbook goes in the fuUserFile field along with the import
            // button.
            browser.Post("Admin/Users/Import.aspx", new Dictionary<string, string> { { "btnImportUsers", "Import" } }, "fuUserFile", "users.xlsx", workbook);
            Assert.Contains("The users were imported", browser.Body);

            browser.Get("Admin/Users/Export.aspx");
            // The export response bytes are parsed as a workbook again.
            using (var exported = new XLWorkbook(new MemoryStream(browser.Bytes)))
            {
                // Rows are matched by login in column A, because row order in the export is not
                // checked.
                var rows = exported.Worksheet(1).RowsUsed().ToList();
                var row = rows.Single(r => r.Cell("A").GetString() == faculty);
                // Columns follow UserRow's layout: M is the 13th cell (department), Q the 17th
                // (first delegate), AA the 27th (review type).
                Assert.Equal(department, row.Cell("M").GetString());
                Assert.Equal(chief, row.Cell("Q").GetString());
                Assert.Equal("Annual", row.Cell("AA").GetString());
                // The "Wizard" row must not be among the exported users.
                Assert.DoesNotContain(rows, r => r.Cell("A").GetString() == wizard);
            }
        }

        [Fact]
        public void AnActiveTemplateGivesEligibleUsersResponsesThatTheQueuesAndReportsShow()
        {
            var browser = Administrator();
            var department = CreateDepartment(browser);
            var departmentId = IdOf(browser, "department", department);
            var division = Data.Unique("Division");
            // Posting hfDepartmentId together with the division fields does what clicking the
            // department first does in the UI.
            browser.Post("Admin/Departments/List.aspx", new Dictionary<string, string> { { "hfDepartmentId", departmentId }, { "tbDivisionName", division }, { "btnSaveDivision", "Save" } });
            var chief = Data.Unique("chief");
            var faculty = Data.Unique("fac");
            browser.Post("Admin/Users/Import.aspx", new Dictionary<string, string> { { "btnImportUsers", "Import" } }, "fuUserFile", "users.xlsx",
                UsersWorkbook(UserRow(chief, "Division Chief", department, division), UserRow(faculty, "Faculty", department, division, chief)));

            // Template JSON as the builder posts it. New objects and fields carry negative ids,
            // and hfLastFormScopeUniqueId is set to the count of those ids (2 here, 3 in the later
            // templates, which also have a choice).
            var template = "[{\"id\":-1,\"objectType\":\"SingleLineTextObject\",\"objectKey\":\"title\",\"position\":1,\"properties\":{\"labelText\":\"Current title\",\"labelFormatting\":{}},"
                + "\"field\":{\"id\":-2,\"fieldType\":\"TextBoxField\",\"key\":\"title\",\"properties\":{\"width\":300}}}]";
            browser.Post("Evaluations/Build.aspx", new Dictionary<string, string>
            {
                { "hfFormObjectsJson", template }, { "hfLastFormScopeUniqueId", "2" }, { "ddlDepartment", departmentId },
                { "ddlYear", "2026" }, { "ddlReviewType", "Annual" }, { "ddlStatus", "Active" }, { "btnSaveForm", "Save" }
            });
            // Saving an Active template for the department redirects to the admin evaluation list.
            Assert.Equal("/Admin/Evaluations/List.aspx", browser.Location);

            browser.Get("SystemQueue.aspx");
            // The system queue is expected to list the faculty member but not the chief.
            Assert.Contains("Last" + faculty, browser.Body);
            Assert.DoesNotContain("Last" + chief, browser.Body);
            // The faculty member's response row must exist with status "Not Started".
            Assert.Equal("Not Started", Query("SELECT r.Status FROM Responses r JOIN Users u ON u.Id = r.UserId WHERE u.Login = '" + faculty + "'"));

            browser.Post("Admin/Reports/UserCount.aspx?departmentId=" + departmentId, new Dictionary<string, string> { { "ddlShowUsers", "Yes" }, { "btnRun", "Run" } });
            Assert.Contains("Last" + faculty, browser.Body);

            browser.Post("HttpActionHandler.aspx", new Dictionary<string, string>
            {
                { "action", "GetCustomReportResults" }, { "departmentId", departmentId }, { "excludeSecondary", "false" }, { "expressions", "[]" }
            });
            // The custom report handler answers in JSON; the display name is "First" plus "Last"
            // plus the login, since the middle name is empty.
            Assert.Contains("\"userDisplayName\":\"First Last" + faculty + "\"", browser.Body);

            // The imported chief has no password that the test knows, so one is set through the
            // fixture before signing in through the form.
            site.AddPassword(chief, "Chief-pass-1");
            var reviewer = site.Browser();
            reviewer.Post("Login.aspx", new Dictionary<string, string> { { "tbLogin", chief }, { "tbPassword", "Chief-pass-1" }, { "btnLogin", "Sign in" } });
            // A Division Chief's sign-in lands on the delegate queue, where the delegated faculty
            // member must appear.
            Assert.Equal("/DelegateQueue.aspx", reviewer.Location);
            reviewer.Get("DelegateQueue.aspx");
            Assert.Contains("Last" + faculty, reviewer.Body);
            reviewer.Get("Admin/Home.aspx");
            // The same chief is refused the admin home page.
            Assert.Equal("/Error.aspx?errorKey=permissionError", reviewer.Location);
        }

        [Fact]
        public void ASavedTemplateIsPreviewedAndASecondOneForTheSameYearIsRefused()
        {
            var browser = Administrator();
            var department = CreateDepartment(browser);
            var departmentId = IdOf(browser, "department", department);
            var template = "[{\"id\":-1,\"objectType\":\"DropDownObject\",\"objectKey\":\"rank\",\"position\":1,\"properties\":{\"labelText\":\"Academic rank\",\"labelFormatting\":{}},"
                + "\"field\":{\"id\":-2,\"fieldType\":\"DropDownField\",\"key\":\"rank\",\"properties\":{\"width\":200},\"choices\":[{\"id\":-3,\"text\":\"Associate Professor\",\"position\":1,\"active\":true}]}}]";
            // The same form is posted twice: the first save succeeds, the second must be refused.
            var form = new Dictionary<string, string>
            {
                { "hfFormObjectsJson", template }, { "hfLastFormScopeUniqueId", "3" }, { "ddlDepartment", departmentId },
                { "ddlYear", "2027" }, { "ddlReviewType", "Annual" }, { "ddlStatus", "Pending" }, { "btnSaveForm", "Save" }
            };
            browser.Post("Evaluations/Build.aspx", form);
            Assert.Equal("/Admin/Evaluations/List.aspx", browser.Location);

            // The department was just created and has one evaluation, so the scalar query gives
            // its id for the preview URL.
            browser.Get("Admin/Evaluations/Preview.aspx?evaluationId=" + Query("SELECT Id FROM Evaluations WHERE DepartmentId = " + departmentId));
            Assert.Contains("Academic rank", browser.Body);
            Assert.Contains("Associate Professor</option>", browser.Body);

            browser.Post("Evaluations/Build.aspx", form);
            // No redirect on the second save; the builder page comes back with the error message.
            Assert.Null(browser.Location);
            Assert.Contains("An evaluation already exists", browser.Body);
        }

        [Fact]
        public void ATemplateIsBuiltFromObjectsAddedAndSetInTheBuilderAndEditedAgain()
        {
            var browser = Administrator();
            var department = CreateDepartment(browser);
            var departmentId = IdOf(browser, "department", department);
            var division = Data.Unique("Division");
            browser.Post("Admin/Departments/List.aspx", new Dictionary<string, string> { { "hfDepartmentId", departmentId }, { "tbDivisionName", division }, { "btnSaveDivision", "Save" } });
            var divisionId = IdOf(browser, "division", division);

            // Drives the builder page's own scripts instead of posting JSON: pick scope and
            // status, then add objects one at a time.
            var build = browser.Open("Evaluations/Build.aspx").Set("ddlDepartment", departmentId).Set("ddlDivision", divisionId).Set("ddlYear", "2027").Set("ddlStatus", "Pending");
            // Adds a required drop-down with one choice typed into the new choice input, then
            // applies the settings.
            build.Set("newObjectType", "DropDownObject").Click("#addObject").Set("objectKey", "rank").Set("objectLabel", "Academic rank").Set("field-is-required", "on")
                .Click("#objectRenderedSettings .add-choice-button").Set("#objectRenderedSettings div[data-field-id] input", "Associate Professor").Click("#applySettings");
            Assert.Contains("Associate Professor</option>", build.Body);
            // The text object is added after the drop-down, and its up control moves it above, so
            // the saved order becomes title, rank, welcome.
            build.Set("newObjectType", "SingleLineTextObject").Click("#addObject").Set("objectKey", "title").Set("objectLabel", "Current title").Click("#applySettings")
                .Click("div[data-object-key='title'] .up");
            // The body text holds markup and an ampersand; the preview later has to show them
            // unchanged.
            build.Set("newObjectType", "PredefinedTextObject").Click("#addObject").Set("objectKey", "welcome").Set("objectBodyText", "<b>Welcome</b> & thanks").Click("#applySettings")
                .Click("input[id$='btnSaveForm']");
            Assert.EndsWith("/Admin/Evaluations/List.aspx", build.Document.Url);

            var evaluationId = Query("SELECT Id FROM Evaluations WHERE DepartmentId = " + departmentId + " AND DivisionId = " + divisionId).ToString();
            // group_concat runs over a subquery ordered by Position, so the joined keys show the
            // saved order.
            Assert.Equal("title,rank,welcome", Query("SELECT group_concat(ObjectKey) FROM (SELECT ObjectKey FROM FormObjects WHERE EvaluationId = " + evaluationId + " ORDER BY Position)"));
            // The preview must show the required marker after the rank label, the choice as an
            // option, and the welcome markup as raw HTML, in that order.
            Assert.Matches("Academic rank<span class=\"required-indicator\">\\*</span>[\\s\\S]*Associate Professor</option>[\\s\\S]*<b>Welcome</b> & thanks",
                browser.Get("Admin/Evaluations/Preview.aspx?evaluationId=" + evaluationId).Body);

            // Reopens the saved evaluation in the builder, removes the title object and saves
            // again, leaving rank then welcome.
            browser.Open("Evaluations/Build.aspx?evaluationId=" + evaluationId).Click("div[data-object-key='title'] .remove").Click("input[id$='btnSaveForm']");
            Assert.Equal("rank,welcome", Query("SELECT group_concat(ObjectKey) FROM (SELECT ObjectKey FROM FormObjects WHERE EvaluationId = " + evaluationId + " ORDER BY Position)"));
            Assert.Contains("<b>Welcome</b> & thanks", browser.Get("Admin/Evaluations/Preview.aspx?evaluationId=" + evaluationId).Body);
        }

        [Fact]
        public void TheQuantifiableQuestionsReportIsOpenedFromTheReportsMenuForTheChosenEvaluationAndQuestions()
        {
            var browser = Administrator();
            var department = CreateDepartment(browser);
            var departmentId = IdOf(browser, "department", department);
            var division = Data.Unique("Division");
            browser.Post("Admin/Departments/List.aspx", new Dictionary<string, string> { { "hfDepartmentId", departmentId }, { "tbDivisionName", division }, { "btnSaveDivision", "Save" } });
            var template = "[{\"id\":-1,\"objectType\":\"DropDownObject\",\"objectKey\":\"rank\",\"position\":1,\"properties\":{\"labelText\":\"Academic rank\",\"labelFormatting\":{}},"
                + "\"field\":{\"id\":-2,\"fieldType\":\"DropDownField\",\"key\":\"rank\",\"properties\":{\"width\":200},\"choices\":[{\"id\":-3,\"text\":\"Associate Professor\",\"position\":1,\"active\":true}]}}]";
            browser.Post("Evaluations/Build.aspx", new Dictionary<string, string>
            {
                { "hfFormObjectsJson", template }, { "hfLastFormScopeUniqueId", "3" }, { "ddlDepartment", departmentId },
                { "ddlYear", "2026" }, { "ddlReviewType", "Annual" }, { "ddlStatus", "Pending" }, { "btnSaveForm", "Save" }
            });

            var menu = browser.Open("Admin/Reports/Home.aspx");
            // The reports menu for this administrator must not link to the data export page.
            Assert.DoesNotContain("DataExport.aspx", menu.Body);
            // Opens the report from the menu link, picks the department, ticks the question
            // checkboxes and runs the report, which navigates to a URL carrying the department id.
            var report = menu.Click("a[id$='hlQuantifiableQuestions']").Set("ddlDepartment", departmentId).Set("#quantifiableQuestionList input", "on").Click("#quantifiableReport");
            Assert.Contains("/Admin/Reports/QuantifiableQuestions.aspx?departmentId=" + departmentId, report.Document.Url);
            Assert.Contains("rank - Academic rank", report.Body);
            // The division row for the single choice is expected with a count of 0.
            Assert.Matches(division + "</td><td[^>]*>Associate Professor</td><td[^>]*>0</td>", report.Body);
        }

        /// <summary>
        /// Runs one SQL statement against the site's database file under the run folder and returns
        /// ExecuteScalar's result: the first column of the first row, or null when no row comes
        /// back. A new connection is opened and disposed on each call.
        /// </summary>
        private object Query(string sql)
        {
            new SelfEvaluation.Helpers.SqliteDriver();
            using (var db = new SqliteConnection("Data Source=" + Path.Combine(site.RunFolder, "site/App_Data/selfeval.db")))
            {
                db.Open();
                var command = db.CreateCommand();
                command.CommandText = sql;
                return command.ExecuteScalar();
            }
        }
    }
}
