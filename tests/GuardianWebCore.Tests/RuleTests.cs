/*
 * Checks the guardian site end to end against the seeded database. It covers log-in answers, the
 * student list's filters, sorting and absence percentages, the SQL filter built for an activity
 * type, the day report generator, the zipped PDF download, and the refusal when no licence is
 * stored. Each test drives a controller built by TestSite.Controller and reads what it leaves in
 * ViewBag, TempData, the result object or the files it writes. Expected values are worked out from
 * the seed rows in TestSite.Create, so changing that data changes these numbers.
 */
using System.IO.Compression;
using ELDANOR.Data.Controllers.Absence.Generators;
using ELDANOR.Data.Models.Absence;
using GuardianWebCore.Controllers;
using GuardianWebCore.Models;
using GuardianWebCore.Providers;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging.Abstractions;
using X.PagedList;
using Xunit;

namespace GuardianWebCore.Tests
{
    /// <summary>The rules the guardian site's jobs rest on.</summary>
    public class RuleTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts from the shared database
        /// and a fresh settings list. Tests below that switch on language-centre features, turn off
        /// CPR or null the settings leave nothing behind for the next one.
        /// </summary>
        public RuleTests() => TestSite.Open();

        /// <summary>
        /// Runs the list page for one signed-in guardian over November 2026, asking for the first
        /// page with up to 50 rows, and returns the page the action leaves in
        /// ViewBag.OnePageOfProducts. As the next tests show, showingOptions "0" gives the active
        /// students and "2" the inactive ones.
        /// </summary>
        private static async Task<IPagedList<Student>> StudentList(string username, string sortString = null, string activityType = "All", string categoryCode = null, string showingOptions = "0")
        {
            var home = TestSite.Controller(new HomeController(), username);
            await home.Index(1, 50, sortString, null, activityType, categoryCode, ReportIntervalEnum.Default, "2026-11-01", "2026-11-30", showingOptions);
            return (IPagedList<Student>)home.ViewBag.OnePageOfProducts;
        }

        [Fact]
        public async Task Log_in_refuses_missing_and_wrong_credentials_with_the_pages_messages()
        {
            // Three refusals: an empty password, a known user with another user's password, and an
            // unknown user with a valid password. The last two expect the same message, so the
            // answer does not show whether the username exists.
            foreach (var (user, expected) in new[]
            {
                (new User { Username = "anna", Password = "" }, "Indtast brugernavn og password, prøv igen."),
                (new User { Username = "anna", Password = "bo-pw" }, "Indtastet oplysninger kunne ikke findes i systemet, prøv igen."),
                (new User { Username = "nobody", Password = "anna-pw" }, "Indtastet oplysninger kunne ikke findes i systemet, prøv igen."),
            })
            {
                // A fresh anonymous controller per case keeps TempData and response headers from
                // one case out of the next.
                var account = TestSite.Controller(new AccountController());

                var result = await account.Login(user, "/Reports/Index");

                Assert.Equal("Login", Assert.IsType<RedirectToActionResult>(result).ActionName);
                Assert.Equal(expected, account.TempData["WrongLogin"]);
                // No Set-Cookie header means no sign-in cookie was issued for the refused log-in.
                Assert.Equal(0, account.Response.Headers.SetCookie.Count);
            }
        }

        [Fact]
        public async Task Log_in_returns_to_a_local_address_only()
        {
            var local = await TestSite.Controller(new AccountController()).Login(new User { Username = "bo", Password = "bo-pw" }, "/Reports/Index");
            // A path starting with // is protocol-relative and leads off the site, so it is
            // expected to be answered with the redirect to Index instead of the given address.
            var foreign = await TestSite.Controller(new AccountController()).Login(new User { Username = "bo", Password = "bo-pw" }, "//example.com/x");

            Assert.Equal("/Reports/Index", Assert.IsType<RedirectResult>(local).Url);
            Assert.Equal("Index", Assert.IsType<RedirectToActionResult>(foreign).ActionName);
        }

        [Fact]
        public async Task The_list_shows_active_or_inactive_students_and_narrows_to_a_category()
        {
            // Guardian 2 has stud4 on an active link and stud5 on an inactive one, so the two
            // showing options split them one each.
            var active = await StudentList("bo");
            var inactive = await StudentList("bo", showingOptions: "2");
            var home = TestSite.Controller(new HomeController(), "anna");
            // Guardian 1 links stud1 and stud2 under category K1 and stud3 under K2, so K2 leaves
            // one student.
            await home.Index(1, 50, null, null, "All", "K2", ReportIntervalEnum.Default, "2026-11-01", "2026-11-30");

            Assert.Equal(new[] { "Dorte Dam" }, active.Select(s => s.FullName));
            Assert.Equal(new[] { "Erik Eriksen" }, inactive.Select(s => s.FullName));
            Assert.Equal(new[] { "Carl Clausen" }, ((IPagedList<Student>)home.ViewBag.OnePageOfProducts).Select(s => s.FullName));
            // The category list still holds both of the guardian's codes while K2 is chosen, so it
            // is built from the links, not from the filtered list.
            Assert.Equal(new[] { "K1", "K2" }, (List<string>)home.ViewBag.CategoryCodeList);
        }

        [Fact]
        public async Task A_language_centre_lists_its_students_without_the_appended_hold_and_with_their_DU_dates_and_current_module()
        {
            // Open in the next test's constructor builds a new settings object, so this switch
            // lasts for this test only.
            Settings.WebSettings[0].LanguageCenterFeatures = true;

            // Guardian 3's one student has three Students rows (one with the DU dates and two
            // module rows) yet must come out as a single list entry.
            var frida = (await StudentList("cia")).Single();

            // The stored surname carries a parenthesised suffix; the suffix is cut off but the
            // space before it stays, hence the trailing blanks in both expected values.
            Assert.Equal(("Frida Friis ", "Friis "), (frida.FullName, frida.LastName));
            // The DU dates come from ExtraDateField1 and Current_Education_StartDate, formatted
            // day-month-year: 2027-01-31 becomes 31-01-2027.
            Assert.Equal(("31-01-2027", "01-08-2026"), (frida.DURetEndDate, frida.DURetStartDate));
            // The current module is the one whose end date 15-12-2099 is still ahead, not the one
            // that ended 15-06-2026. Its name and end date are joined with no separator.
            Assert.Equal("Dansk modul 315-12-2099", frida.CurrentModule);
        }

        [Fact]
        public async Task The_list_sorts_by_the_chosen_column_with_name_asc_written_as_descending()
        {
            // stud1 is absent 90 of 180 minutes (50%), stud2 75 of 240 (31.25%), and stud3 has no
            // lessons at all, which gives this descending order.
            var byAbsence = await StudentList("anna", "absence desc");
            var byName = await StudentList("anna", "name asc");

            Assert.Equal(new[] { "stud1", "stud2", "stud3" }, byAbsence.Select(s => s.STUDIENR));
            // Although the string says asc, the expected last names run from C down to A.
            Assert.Equal(new[] { "Clausen", "Berg", "Andersen" }, byName.Select(s => s.LastName));
        }

        [Fact]
        public async Task Absence_counts_whole_lessons_for_absence_late_minutes_up_to_the_lesson_and_only_the_chosen_activity_type()
        {
            // Compared to three decimal places. With every type, stud2 has 240 minutes offered.
            // The 15 late minutes plus the 75 late minutes capped at the 60-minute FVU lesson give
            // 75 absent, i.e. 31.25%.
            float Bent(IPagedList<Student> list) => list.Single(s => s.STUDIENR == "stud2").AbsencePercent;

            // stud2: DU 08:00-09:30 twice, 15 minutes late once; FVU 10:00-11:00, registered 75 minutes late
            Assert.Equal(75f * 100 / 240, Bent(await StudentList("anna", activityType: "All")), 3);
            // DU only: 180 minutes offered and the 15 late minutes, about 8.333%.
            Assert.Equal(15f * 100 / 180, Bent(await StudentList("anna", activityType: "DU")), 3);
            // FVU only: the 75 late minutes exceed the 60-minute lesson and count as the whole
            // lesson, 100%.
            Assert.Equal(100f, Bent(await StudentList("anna", activityType: "FVU")), 3);
        }

        [Fact]
        public void The_activity_type_filter_replaces_the_sites_null_type_clause_appends_otherwise_and_quotes_the_type()
        {
            // With "all", the leading And is dropped and the rest of the clause gets one more pair
            // of parentheses. It is then OR-ed with rows that have no activity type, behind an
            // uppercase AND.
            Assert.Equal("AND ((((1 = 1))) OR (Absence_Stat_TimeTableNewEntries.ActivityType IS NULL))",
                StudentsProvider.InjectActivityTypeFilterInline("And ((1 = 1))", "all"));
            // When the site's clause already holds the ActivityType IS NULL test, that exact part
            // is swapped for an equality on the type, with NULL read as an empty string.
            Assert.Equal("And (x = 1) And (ISNULL(Absence_Stat_TimeTableNewEntries.ActivityType, '') = 'DU')",
                StudentsProvider.InjectActivityTypeFilterInline("And (x = 1) And (Absence_Stat_TimeTableNewEntries.ActivityType IS NULL)", "DU"));
            // With no such part, the equality is appended straight after the clause with no space.
            // A single quote in the type is doubled, as SQL string literals require.
            Assert.Equal("And (1 = 1)And (ISNULL(Absence_Stat_TimeTableNewEntries.ActivityType, '') = 'D''U')",
                StudentsProvider.InjectActivityTypeFilterInline("And (1 = 1)", "D'U"));
        }

        [Fact]
        public async Task Search_answers_an_empty_list_without_a_filter()
        {
            // Called without a narrowing filter, Search is expected to return an empty collection
            // as its value, not every student.
            var result = await TestSite.Controller(new HomeController(), "anna").Search("All");

            Assert.Empty((IEnumerable<Student>)result.Value);
        }

        [Fact]
        public async Task Other_users_sharing_a_grouping_code_are_offered_on_language_centre_sites_only()
        {
            // With the default settings no other users are offered. After language-centre features
            // are switched on, the same call is expected to list the asking user's own name.
            var plain = await TestSite.Controller(new HomeController(), "anna").GetOtherUsers();
            Settings.WebSettings[0].LanguageCenterFeatures = true;
            var centre = await TestSite.Controller(new HomeController(), "anna").GetOtherUsers();

            Assert.Empty((IEnumerable<OtherUser>)plain.Value);
            Assert.Equal(new[] { "anna" }, ((IEnumerable<OtherUser>)centre.Value).Select(u => u.UserName));
        }

        [Fact]
        public async Task The_days_of_a_report_hold_offered_and_absent_minutes_and_with_reasons_the_notes_of_the_day()
        {
            using var conn = await SQLFunctions.Connect();
            // The trailing true asks for reasons; the second call leaves it out and must give no
            // teacher reasons.
            var days = StudentDaysGenerator.GenerateStudentDays(conn, new List<int> { 1, 2 }, new DateTime(2026, 11, 1), new DateTime(2026, 11, 30), "", true);
            var withoutReasons = StudentDaysGenerator.GenerateStudentDays(conn, new List<int> { 1 }, new DateTime(2026, 11, 1), new DateTime(2026, 11, 30), "");

            var anne = days.Single(d => d.Info.SLI_ID == 1).Days;
            var bent = days.Single(d => d.Info.SLI_ID == 2).Days.Single(d => d.Date == new DateTime(2026, 11, 3));
            // Anne's first day is 2 November: one 90-minute lesson registered as whole-lesson
            // absence, so offered and absent minutes are equal.
            Assert.Equal((90d, 90d), (anne[0].AvailableMinutes, anne[0].AbsenceMinutes));
            Assert.Equal(new[] { "Syg" }, anne[0].StudentReasons);
            // The teacher reason is the note stored for that student on that date.
            Assert.Equal(new[] { "Ringede ind" }, anne[0].TeacherReasons);
            // On 3 November stud2 has 90 + 60 = 150 minutes offered, and 15 late minutes plus 60
            // (the 75 capped at the lesson) gives 75 absent.
            Assert.Equal((150d, 75d), (bent.AvailableMinutes, bent.AbsenceMinutes));
            Assert.Empty(withoutReasons[0].Days[0].TeacherReasons);
        }

        [Fact]
        public async Task The_zip_holds_the_inactive_students_when_asked_named_by_birth_date_where_cpr_is_not_allowed()
        {
            // Without CPR the PDF is named from the birth date in ddMMyy form: 05-05-1995 becomes
            // 050595.
            Settings.WebSettings[0].UseCPR = false;
            var reports = TestSite.Controller(new ReportsController(NullLogger<ReportsController>.Instance), "bo");

            // The final false is expected to select guardian 2's inactive link, stud5, and leave
            // out the active stud4.
            await reports.DownloadMonthPdf("bo", "All", ReportIntervalEnum.Specific, "2026-11-01", "2026-11-30", false);

            // The zip is named after the user and read from wwwroot/downloads, relative to the
            // current directory.
            using var zip = ZipFile.OpenRead("wwwroot/downloads/bo.zip");
            Assert.Equal(new[] { "050595.pdf" }, zip.Entries.Select(e => e.Name));
        }

        [Fact]
        public async Task A_student_linked_without_a_grouping_code_gets_his_report_with_no_referrer()
        {
            // Guardian 4's link to stud7 has a NULL grouping code.
            var reports = TestSite.Controller(new ReportsController(NullLogger<ReportsController>.Instance), "dan");

            await reports.DownloadMonthPdf("dan", "All", ReportIntervalEnum.Specific, "2026-11-01", "2026-11-30");

            using var zip = ZipFile.OpenRead("wwwroot/downloads/dan.zip");
            var pdf = new MemoryStream();
            using (var entry = Assert.Single(zip.Entries).Open()) entry.CopyTo(pdf);
            // The strings taken from the single PDF are joined so the labels can be searched.
            var text = string.Concat(JobTests.Texts(pdf.ToArray()));
            Assert.Contains("Navn: Gert Gregersen", text);
            // The referrer label is followed straight by the next label, so the referrer came out
            // empty.
            Assert.Contains("Henviser: Kontaktperson:", text);
        }

        [Fact]
        public async Task Without_a_stored_licence_the_settings_do_not_load_and_the_pages_refuse_with_the_reason()
        {
            // Nulling the settings makes Load read them from the database, and the seeded database
            // holds no licence.
            Settings.WebSettings = null;

            var ex = await Assert.ThrowsAsync<ELDANOR.ELDANORException>(Settings.Load);

            Assert.Equal("License not found in database", ex.Message);
            // With the settings still unloaded, a page action is expected to fail with an
            // InvalidOperationException carrying the same reason.
            var refusal = await Assert.ThrowsAsync<InvalidOperationException>(() => TestSite.Controller(new HomeController(), "anna").Index(null, null, null, null, null, null, null, null, null));
            Assert.Equal("License not found in database", refusal.Message);
        }
    }
}
