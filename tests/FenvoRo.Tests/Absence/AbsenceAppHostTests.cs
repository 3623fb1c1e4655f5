/*
 * Runs the attendance host page's Page_Load for a logged-in user and scrapes the token it writes
 * into the page head. That token is then passed to AbsenceTokenManager and
 * ActivityCourseController to check what it carries and what data it opens.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Web;
using System.Web.Http;
using System.Web.Http.Results;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using ELDANOR.Common.Absence;
using ELDANOR.Data.Controllers.Absence;
using ELDANOR.Data.Models;
using ELDANOR.Data.Models.Absence;
using FenvoRo.Controllers.Absence;
using Xunit;

namespace FenvoRo.Tests.Absence
{
    // The host page of the Blazor attendance app (/Attendance/Attendance.aspx), driven in process behind the log-in: it hands
    // the logged-in user's app a signed token with his access level and absence settings, and that token opens the
    // statistics API, which shows a teacher's registration of the student's class.
    [Collection("Global_asax")]
    public class AbsenceAppHostTests : IDisposable
    {
        private readonly AbsencePages site = new AbsencePages();

        public void Dispose() => site.Dispose();

        /// <summary>
        /// Builds the page by hand. The page is created while HttpContext.Current is cleared, then
        /// the context is restored. The private HtmlHead field is set by reflection so the page
        /// sees the added head, and Page_Load is called directly.
        /// </summary>
        private string Host(UserVariables user)
        {
            FenvoRo.Tests.Search.LoggedInRequest.Begin("Attendance/Attendance.aspx");
            Global_asax.KeepLoggedInUser(HttpContext.Current.Session, user);
            var context = HttpContext.Current;
            HttpContext.Current = null;
            var page = new FenvoRo.Attendance.Attendance();
            HttpContext.Current = context;
            var head = new HtmlHead();
            page.Controls.Add(head);
            typeof(Page).GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Single(f => f.FieldType == typeof(HtmlHead)).SetValue(page, head);
            AbsencePages.AllControls(page);
            AbsencePages.Handle(page, "Page_Load");
            // The token script is the last generic control in the head; the regex takes the second
            // argument of its localStorage.setItem call, and a missing match gives an empty
            // string.
            var script = head.Controls.OfType<HtmlGenericControl>().Last().InnerHtml;
            return Regex.Match(script, "localStorage.setItem\\('ums-attendance-token','([^']+)'\\)").Groups[1].Value;
        }

        [Fact]
        public async Task The_apps_token_from_the_host_page_opens_the_statistics_api_with_the_registration_of_the_class()
        {
            site.Lesson("B-1", "Dansk", 8);
            site.Db.Execute("UPDATE Absence_Stat_TimeTableNewEntries SET RealEndDateTime = RealEndDate"); // the lesson's end time
            // The two codes read back below as elev1 present and elev2 illegally absent.
            await site.Register("B-1", DateTime.Today.AddHours(8), AbsenceCodes.Attended, AbsenceCodes.IllegalAbsence);
            var student = AbsencePages.User("elev1", 11, "student");
            student.Absence.AllowStudentsReason = true;
            student.Absence.StudentReasonDaysBack = 7;
            student.Absence.DaysBack = 7;

            var token = Host(student);

            var controller = new ActivityCourseController { Request = new HttpRequestMessage(HttpMethod.Get, "http://ums.school.test/api/ActivityCourse/GetActivityCourse"), Configuration = new HttpConfiguration() };
            controller.Request.Headers.Add("Ums-Token", token);
            // The token must carry the student's name, the Student access level, SLI_ID 11 and the
            // reason settings set on the user above.
            var (variables, login) = AbsenceTokenManager.GetLoginVariables(controller.Request);
            Assert.Equal(("elev1", (int)AccessLevel.Student, 11, true, 7), (login.Username, login.AccessLevel, variables.SLI_ID, variables.Absence.AllowStudentsReason, variables.Absence.StudentReasonDaysBack));

            var result = (OkNegotiatedContentResult<List<ELDANOR.Data.Models.Absence.AbsenceData>>)await controller.GetActivityCourse("1a", "Dansk", DateTime.Today, DateTime.Today, true);
            // Each row reads as login:present/illegal minutes, so elev1 has 45 minutes present and
            // elev2 has 45 minutes illegal.
            Assert.Equal(new[] { "elev1:45/0", "elev2:0/45" }, result.Content.Select(r => r.login + ":" + r.Present + "/" + r.Illegal));
        }

        [Fact]
        public void A_teachers_token_carries_the_teacher_level_and_a_counselors_the_counselor_level()
        {
            var teacher = AbsencePages.User("laerer1", 1, "employee");
            teacher.AbsenceStatTeacherGroup = true;
            var counselor = AbsencePages.User("vejleder", 2, "employee");
            counselor.AbsenceStatCounselorGroup = true;
            // The counselor is in both groups yet must get the counselor level, so the counselor
            // group outranks the teacher group.
            counselor.AbsenceStatTeacherGroup = true;

            foreach (var (user, level) in new[] { (teacher, AccessLevel.Teacher), (counselor, AccessLevel.Counsoler) })
            {
                var request = new HttpRequestMessage();
                request.Headers.Add("Ums-Token", Host(user));
                Assert.Equal((int)level, AbsenceTokenManager.GetAbsenceLoginInfo(request).AccessLevel);
            }
        }
    }
}
