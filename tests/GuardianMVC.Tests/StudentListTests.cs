/*
 * Seeds three students for the guardian "kommune" and one for another guardian, then reads the
 * list, search, day overview and zipped month PDFs through HomeController and ReportsController
 * signed in as "kommune". Every lesson lies two to five days back, so all fall in the last-30-days
 * interval the tests ask for, and the fourth student, s4, must never appear. Results come back
 * through ViewBag.OnePageOfProducts, JSON data or a zip file on disk, and each zip is deleted at
 * the end of its test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Web.Mvc;
using ELDANOR.Data.Models.Absence;
using ELDANOR.Data.Models.Absence.Students;
using GuardianMVC.Controllers;
using GuardianMVC.Models;
using GuardianWeb.Controllers;
using PagedList;
using Xunit;

namespace GuardianMVC.Tests
{
    // The guardian's student list with its absence (HomeController) and the reports: day overview and monthly PDFs (ReportsController).
    public class StudentListTests : GuardianSite
    {
        /// <summary>
        /// ID of the "kommune" user every test signs in as.
        /// </summary>
        private readonly int guardian;

        public StudentListTests()
        {
            guardian = AddUser("kommune", pin: "1");
            // absent 2 of 4 lessons (50 %), 1 of 4 (25 %), none of 2 (0 %)
            AddStudent(guardian, "s1", "Anne", "Andersen", "0101001111", new[] { 2, 3, 4, 5 }, new[] { 2, 3 });
            AddStudent(guardian, "s2", "Bent", "Bach", "0202002222", new[] { 2, 3, 4, 5 }, new[] { 4 });
            AddStudent(guardian, "s3", "Carla", "Cold", "0303003333", new[] { 2, 3 }, new int[0]);
            // s4 is absent at its only lesson and is connected only to "anden", so it would show
            // up in any of the guardian's results that leak.
            AddStudent(AddUser("anden", pin: "1"), "s4", "Dorte", "Dahl", "0404004444", new[] { 2 }, new[] { 2 });
        }

        /// <summary>
        /// Calls Index with only paging and sorting set and the last-30-days interval, then reads
        /// the paged list the action leaves in ViewBag.
        /// </summary>
        private IPagedList<Student> Page(int? page, int? pagesize, string sortString)
        {
            var home = Controller<HomeController>("kommune");
            Assert.IsType<ViewResult>(home.Index(page, pagesize, sortString, null, null, null, ReportIntervalEnum.Last30Days, null, null));
            return (IPagedList<Student>)home.ViewBag.OnePageOfProducts;
        }

        [Fact]
        public void The_list_shows_the_guardians_students_with_their_absence_paged_and_sorted()
        {
            // Page 1 of size 2 sorted by absence descending: the 50 % and 25 % students fit, the 0
            // % one falls to page 2.
            var first = Page(1, 2, "absence desc");

            Assert.Equal(new[] { "s1", "s2" }, first.Select(s => s.STUDIENR));
            // AbsencePercent is rounded before comparing, so 2 of 4 lessons checks as exactly 50.
            Assert.Equal(new[] { 50f, 25f }, first.Select(s => (float)Math.Round(s.AbsencePercent)));
            // Three students at two per page give two pages, the second holding one.
            Assert.Equal((3, 2, true), (first.TotalItemCount, first.PageCount, first.HasNextPage));
            Assert.Equal(new[] { "s3" }, Page(2, 2, "absence desc").Select(s => s.STUDIENR));
        }

        [Fact]
        public void Each_sort_key_orders_the_list_as_its_code_says()
        {
            // The last names Andersen, Bach, Cold and user names s1 to s3 sort in the same order
            // as the students, so each expectation is a full ascending or descending run.
            Assert.Equal(new[] { "s3", "s2", "s1" }, Page(1, 50, "absence asc").Select(s => s.STUDIENR));
            Assert.Equal(new[] { "s3", "s2", "s1" }, Page(1, 50, "name asc").Select(s => s.STUDIENR)); // "name asc" orders by last name, descending
            Assert.Equal(new[] { "s1", "s2", "s3" }, Page(1, 50, "name desc").Select(s => s.STUDIENR));
            Assert.Equal(new[] { "s3", "s2", "s1" }, Page(1, 50, "username desc").Select(s => s.STUDIENR));
            Assert.Equal(new[] { "s3", "s2", "s1" }, Page(1, 50, "cpr desc").Select(s => s.STUDIENR));
        }

        [Fact]
        public void The_search_finds_the_guardians_students_by_name_user_name_or_cpr()
        {
            // The filter is read from filter[filters][0][value]; "BACH" in upper case still finds
            // Bach, and otherUserName is sent empty.
            var byName = Controller<HomeController>("kommune", "filter%5Bfilters%5D%5B0%5D%5Bvalue%5D=BACH&otherUserName=");
            Assert.Equal(new[] { "s2" }, ((List<Student>)byName.Search("All").Data).Select(s => s.STUDIENR));

            var byCpr = Controller<HomeController>("kommune", "filter%5Bfilters%5D%5B0%5D%5Bvalue%5D=0303003333&otherUserName=");
            Assert.Equal(new[] { "s3" }, ((List<Student>)byCpr.Search("All").Data).Select(s => s.STUDIENR));

            var other = Controller<HomeController>("kommune", "filter%5Bfilters%5D%5B0%5D%5Bvalue%5D=dahl&otherUserName=");
            // s4's name matches but the student belongs to another guardian, so the search comes
            // back empty.
            Assert.Empty((List<Student>)other.Search("All").Data);
        }

        [Fact]
        public void The_inactive_view_shows_only_students_whose_connection_is_not_active()
        {
            Execute("UPDATE PAP_Connections SET Active = 0 WHERE SLI_ID = (SELECT ID FROM SLI WHERE SLI_ID_Student = 's2')");
            var home = Controller<HomeController>("kommune");

            // The extra last argument "2" picks the inactive view; with s2 set inactive above,
            // only s2 is listed.
            home.Index(1, 50, null, null, null, null, ReportIntervalEnum.Last30Days, null, null, "2");

            Assert.Equal(new[] { "s2" }, ((IPagedList<Student>)home.ViewBag.OnePageOfProducts).Select(s => s.STUDIENR));
        }

        [Fact]
        public void The_day_overview_gives_each_active_students_days_with_offered_and_absent_minutes()
        {
            var reports = Controller<ReportsController>("kommune");

            var days = (List<StudentDays>)reports.GetOverview("kommune", "All", ReportIntervalEnum.Last30Days, null, null).Data;

            var anne = days.Single(d => d.Info.Username == "s1");
            // Anne has a lesson on four days, each offering 45 minutes, and two of them are missed
            // in full.
            Assert.Equal(4, anne.Days.Length);
            Assert.Equal(2, anne.Days.Count(d => d.AbsenceMinutes == 45));
            Assert.All(anne.Days, d => Assert.Equal(45, d.AvailableMinutes));
            // s4 stays out because it belongs to another guardian.
            Assert.Equal(new[] { "s1", "s2", "s3" }, days.Select(d => d.Info.Username).OrderBy(u => u));
        }

        [Fact]
        public void The_month_reports_come_as_a_zip_of_one_pdf_per_student_named_by_cpr()
        {
            var reports = Controller<ReportsController>("kommune");

            // DownloadMonthPdf writes the zip to disk and returns its path; the test deletes the
            // file afterwards.
            var zip = (FilePathResult)reports.DownloadMonthPdf("kommune", "All", ReportIntervalEnum.Last30Days, null, null);

            Assert.Equal("kommune.zip", zip.FileDownloadName);
            using (var archive = ZipFile.OpenRead(zip.FileName))
            {
                // With UseCPR on, each entry is named by the student's CPR number.
                Assert.Equal(new[] { "0101001111.pdf", "0202002222.pdf", "0303003333.pdf" }, archive.Entries.Select(e => e.Name).OrderBy(n => n));
                using (var pdf = new StreamReader(archive.Entries[0].Open()))
                {
                    // A PDF file begins with the %PDF header, which is all that is checked of the
                    // content.
                    Assert.StartsWith("%PDF", pdf.ReadLine());
                }
            }
            File.Delete(zip.FileName);
        }

        [Fact]
        public void Without_cpr_allowed_the_month_reports_are_named_by_user_name_and_only_active_students_unless_asked()
        {
            // The change lasts only for this test, since the next test's constructor installs new
            // settings.
            Settings.WebSettings[0].UseCPR = false;
            Execute("UPDATE PAP_Connections SET Active = 0 WHERE SLI_ID = (SELECT ID FROM SLI WHERE SLI_ID_Student = 's3')");

            var active = (FilePathResult)Controller<ReportsController>("kommune").DownloadMonthPdf("kommune", "All", ReportIntervalEnum.Last30Days, null, null);
            // The extra false argument asks for the students whose connection is not active, so
            // only s3 comes back.
            var inactive = (FilePathResult)Controller<ReportsController>("kommune").DownloadMonthPdf("kommune", "All", ReportIntervalEnum.Last30Days, null, null, false);

            using (var archive = ZipFile.OpenRead(active.FileName))
            {
                Assert.Equal(new[] { "s1.pdf", "s2.pdf" }, archive.Entries.Select(e => e.Name).OrderBy(n => n));
            }
            using (var archive = ZipFile.OpenRead(inactive.FileName))
            {
                Assert.Equal(new[] { "s3.pdf" }, archive.Entries.Select(e => e.Name));
            }
            File.Delete(active.FileName);
            File.Delete(inactive.FileName);
        }
    }
}
