/*
 * Runs the exam overview through HostedSite, with its markup and Global.asax start, using a
 * browser that keeps its login between requests. The constructor registers the directory's service
 * account for its domain, ties teacher1 to that domain and makes the directory group ExamEd-U an
 * exam editor group. It also adds one exam a week ahead, owned by that group. If any of this
 * throws, Dispose runs before the exception is rethrown, because xUnit does not dispose an
 * instance whose constructor failed.
 */
using System;
using System.Collections.Generic;
using Xunit;

namespace FenvoRo.Tests.Exams
{
    // The exam overview (/Exam/default.aspx) on the site as it is hosted (its markup, modules and Global.asax start), behind the
    // licence check: an editor of the site's exam editor group (his group in the directory, named with capitals) logs in with the log-in form.
    [Collection("Global_asax")]
    public class ExamOverviewSiteTests : IDisposable
    {
        private readonly StandInDirectory directory = new StandInDirectory(
            "dn: cn=teacher1\nobjectClass: user\ncn: teacher1\nsn: Teacher\nsAMAccountName: teacher1\ndistinguishedName: cn=teacher1\n\n" +
            "dn: cn=ExamEd-U\nobjectClass: group\ncn: ExamEd-U\nsAMAccountName: ExamEd-U\nmember: cn=teacher1\n");
        private readonly HostedSite site = new HostedSite();
        /// <summary>
        /// The exam date is a week from today, and its year is what the filter test posts.
        /// </summary>
        private readonly DateTime examDate = DateTime.Today.AddDays(7);

        // his exam of next week
        public ExamOverviewSiteTests()
        {
            try
            {
                // teacher1 is a member of ExamEd-U in the directory, and the
                // Exams_Monitored_Settings row links exam 1 to that editor group.
                site.Execute(@"
INSERT INTO DomainAccounts (Domain, Username, Password) VALUES ('" + directory.Domain + "', '" + StandInDirectory.ServiceAccount + "', '" + StandInDirectory.ServicePassword + @"');
UPDATE Students SET UserDomain = '" + directory.Domain + @"' WHERE Studienr = 'teacher1';
INSERT INTO ExamEditor_Groups (Description, GroupName, UMSWebGeneralSettings_ID) VALUES ('Main school', 'ExamEd-U', 1);
INSERT INTO Exams_Monitored (Exam_ID, EventName, ExamDate, StartTime, EndTime, RoomDescription) VALUES (1, 'Mathematics A', '"
                + examDate.ToString("yyyy-MM-dd HH:mm:ss.fffffff") + @"', '09:00:00', '12:00:00', 'Hall 1');
INSERT INTO Exams_Monitored_Settings (Exams_Monitored_ID, ExamEditor_Groups_ID) VALUES (1, 1);");
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        public void Dispose()
        {
            site.Dispose();
            directory.Dispose();
        }

        [Fact]
        public void The_exam_of_an_editor_group_named_with_capitals_is_listed_and_its_yes_removes_it_from_the_list()
        {
            // its participants held in an internet block group
            site.Execute("INSERT INTO Exams_ADGroupsBlock (Exams_Monitored_ID, InADGroup) VALUES (1, 1);");
            // Logs in through the log-in form; the browser then carries the session through the
            // gets and posts below.
            var browser = site.LogIn("teacher1", "Teacher-2024", "ExamLicense");

            var overview = browser.Get("/Exam/default.aspx");
            Assert.Equal(200, overview.Status);
            Assert.Contains("Mathematics A", overview.Body);

            // the exam clicked in the list, the delete button, "Yes"
            browser.Post(new Dictionary<string, string> { ["__EVENTARGUMENT"] = "0" }, "AdminExamPaneHolder");
            browser.Post(new Dictionary<string, string> { ["DeleteButton"] = "" });
            // Answering "Yes" redirects back to the overview.
            Assert.Equal("/Exam/default.aspx", browser.Post(new Dictionary<string, string> { ["btnPopupYes"] = "Yes" }).Location);

            Assert.DoesNotContain("Mathematics A", browser.Get("/Exam/default.aspx").Body);
            // The exam row is kept but marked: MarkedForDeletion becomes 1, and the list leaves
            // the exam out.
            Assert.Equal(1L, Convert.ToInt64(site.Scalar("SELECT MarkedForDeletion FROM Exams_Monitored_Settings WHERE Exams_Monitored_ID = 1")));
        }

        [Fact]
        public void The_year_filter_lists_an_exam_of_that_year()
        {
            var browser = site.LogIn("teacher1", "Teacher-2024", "ExamLicense");
            browser.Get("/Exam/default.aspx");

            // The year and the apply button are posted together, as the form submits them.
            var filtered = browser.Post(new Dictionary<string, string> { ["ddlYear"] = examDate.Year.ToString(), ["btnApplyFilter"] = "" });

            Assert.Contains("Mathematics A", filtered.Body);
        }
    }
}
