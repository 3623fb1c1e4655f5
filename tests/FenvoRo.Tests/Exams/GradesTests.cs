/*
 * Tests the grade list and its print page for a logged-in student, run in process against an
 * SsoSite with the grades licence switched on. The constructor seeds grades for two users. Request
 * builds a request for a page and logs a user into its session. The tests then call the pages'
 * non-public methods directly and read the bound list or the rendered print.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using ELDANOR.Common;
using ELDANOR.Data.Models;
using FenvoRo.Tests.Sso;
using Xunit;

namespace FenvoRo.Tests.Exams
{
    // The grade pages (/ELDANOR-WEB/Public/Grades.aspx and its print, PrintGrades.aspx) driven in process for a student:
    // the student's own grades from the administrative system, newest first, and the print of them; a logged-off print is sent away.
    [Collection("Global_asax")]
    public class GradesTests : IDisposable
    {
        /// <summary>
        /// A site with its own database and settings for each test, disposed afterwards.
        /// </summary>
        private readonly SsoSite site = new SsoSite();

        public GradesTests()
        {
            // Two grades for the student, with different due dates, and one for another user that
            // must not show up in the student's list or print.
            site.Settings.GradesLicense = true;
            site.Db.Execute(@"INSERT INTO Grades (UserName, DueDate, EducationDescription, CourseDescription, CourseLevel, GradeValue, EvaluationFormDescription, EvaluationFormShortDescription, Comment, ECTS) VALUES
 ('student1', '2026-06-20 00:00:00', 'STX', 'Mathematics', 'A', '10', 'Written exam', 'SKR', '', '7.5'),
 ('student1', '2026-12-01 00:00:00', 'STX', 'English', 'B', '7', 'Oral exam', 'MDT', 'Good <b>effort</b>', '5'),
 ('teacher1', '2026-12-01 00:00:00', 'STX', 'Danish', 'A', '12', 'Oral exam', 'MDT', '', '5');");
        }

        public void Dispose() => site.Dispose();

        /// <summary>
        /// The user is kept in the request's session; an empty user name stands for a visitor who
        /// is not logged in.
        /// </summary>
        private HttpContext Request(string page, string userName)
        {
            var context = site.Request(page);
            Global_asax.KeepLoggedInUser(context.Session, new UserVariables { UserName = userName, FullNameDisplay = "Sam Student", LanguageID = LanguageTypes.Danish });
            return context;
        }

        [Fact]
        public void The_student_s_own_grades_are_listed_newest_first_and_printed()
        {
            var grades = SsoSite.Open<Grades>(Request("ELDANOR-WEB/Public/Grades.aspx", "student1"));
            // PopulateGrades is called directly instead of through the page's events; the
            // repeater's DataSource then holds the list it bound.
            typeof(Grades).GetMethod("PopulateGrades", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(grades, null);
            var list = (List<GradeItem>)((Repeater)grades.FindControl("repGrades")).DataSource;
            // The English grade has the later due date, so it comes first.
            Assert.Equal(new[] { "English", "Mathematics" }, list.Select(x => x.CourseDescription));

            var context = Request("ELDANOR-WEB/Public/PrintGrades.aspx", "student1");
            var print = SsoSite.Open<PrintGrades>(context);
            SsoSite.Call(print, "Page_Load");
            string html = ((HtmlGenericControl)print.FindControl("PrintPage")).InnerHtml;
            // The print writes the due date as day-month-year with dashes, in a table cell.
            Assert.Contains("<td>01-12-2026</td>", html);
            // The comment's markup is HTML-encoded in the print, not rendered.
            Assert.Contains("Good &lt;b&gt;effort&lt;/b&gt;", html);
            Assert.DoesNotContain("Danish", html);
        }

        [Fact]
        public void A_print_without_a_logged_in_user_is_sent_to_the_front_page()
        {
            var context = Request("ELDANOR-WEB/Public/PrintGrades.aspx", "");
            var print = SsoSite.Open<PrintGrades>(context);
            SsoSite.Call(print, "Page_Load");

            // With no logged-in user the load redirects to the front page and writes nothing into
            // the print area.
            Assert.EndsWith("/Default.aspx", context.Response.RedirectLocation);
            Assert.Equal("", ((HtmlGenericControl)print.FindControl("PrintPage")).InnerHtml);
        }
    }
}
