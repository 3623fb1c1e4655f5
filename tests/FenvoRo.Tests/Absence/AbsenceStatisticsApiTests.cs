/*
 * Each test sets up lessons and registrations through the shared AbsencePages helper, then calls
 * the ActivityCourseController action directly and compares the rows it returns. One helper
 * instance holds the site and its database for a single test and is disposed after it. Register
 * always places the registration at 08:00 today. Statistics first fills in the lessons' end times
 * and then reads the seven days up to today. Rows turns each row into one string, so a whole
 * result, including its order, is checked with a single Assert.Equal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.Results;
using ELDANOR.Common.Absence;
using ELDANOR.Data.Controllers.Absence;
using ELDANOR.Data.Models;
using ELDANOR.Data.Models.Absence;
using FenvoRo.Controllers.Absence;
using Xunit;

namespace FenvoRo.Tests.Absence
{
    // The absence statistics API for the dashboards (api/ActivityCourse/GetActivityCourse), called in process with the token
    // the absence app is handed by its host page: a teacher's registration of two students of a class in a course, one
    // present and one absent, shows in the class's statistics, and an exclusion rule for the course takes it out of them.
    [Collection("Global_asax")]
    public class AbsenceStatisticsApiTests : IDisposable
    {
        private readonly AbsencePages site = new AbsencePages();

        public void Dispose() => site.Dispose();

        /// <summary>
        /// Only the second student can be given late minutes, and the default of zero leaves the
        /// registration without any.
        /// </summary>
        private Task Register(string lessonId, AbsenceCodes elev1, AbsenceCodes elev2, int elev2TooLate = 0) =>
            site.Register(lessonId, DateTime.Today.AddHours(8), elev1, elev2, elev2TooLate);

        /// <summary>
        /// Passing null in place of the user name builds the controller without the app's token,
        /// which the refusal test relies on; otherwise the call is made as elev1 with student
        /// access.
        /// </summary>
        private static ActivityCourseController Controller(bool withToken = true)
        {
            return AbsencePages.Api<ActivityCourseController>(withToken ? "elev1" : null, AccessLevel.Student);
        }

        /// <summary>
        /// Must run after the registrations, because the end-time update only touches lessons that
        /// already exist.
        /// </summary>
        private async Task<List<AbsenceData>> Statistics(string activity, string course)
        {
            // the lessons' end times, which the lesson helper gives in RealEndDate only
            site.Db.Execute("UPDATE Absence_Stat_TimeTableNewEntries SET RealEndDateTime = RealEndDate WHERE RealEndDateTime IS NULL");
            // The period runs from seven days ago to today, so every lesson these tests create
            // falls inside it.
            var result = await Controller().GetActivityCourse(activity, course, DateTime.Today.AddDays(-7), DateTime.Today, true);
            // If the action returns any other result type, for example an unauthorized one, the
            // cast throws and the test fails at this point.
            return ((OkNegotiatedContentResult<List<AbsenceData>>)result).Content;
        }

        private static string[] Rows(List<AbsenceData> rows) =>
            rows.Select(r => $"{r.login}:{r.TotalMinutes} present {r.Present}, late {r.Late}, legal {r.Legal}, illegal {r.Illegal}").ToArray();

        [Fact]
        public async Task A_registration_of_a_present_and_an_absent_student_shows_in_the_class_statistics_of_the_course()
        {
            site.Lesson("B-1", "Dansk", 8);

            await Register("B-1", AbsenceCodes.Attended, AbsenceCodes.IllegalAbsence);

            // A lesson counts 45 minutes: elev1's 45 minutes are all present and elev2's 45 are
            // all illegal.
            Assert.Equal(new[] { "elev1:45 present 45, late 0, legal 0, illegal 0", "elev2:45 present 0, late 0, legal 0, illegal 45" }, Rows(await Statistics("1a", "Dansk")));
        }

        [Fact]
        public async Task Late_minutes_legal_absence_and_unregistered_lessons_are_counted_by_their_kind_and_other_courses_are_left_out()
        {
            site.Lesson("B-1", "Dansk", 8);
            site.Lesson("B-2", "Dansk", 10);
            site.Lesson("B-3", "Matematik", 12);
            await Register("B-1", AbsenceCodes.ApprovedAbsence, AbsenceCodes.TooLate, elev2TooLate: 15);
            await Register("B-3", AbsenceCodes.IllegalAbsence, AbsenceCodes.IllegalAbsence);

            // elev1 has 45 legal minutes from B-1 and 45 present minutes from the unregistered
            // B-2, 90 in total; elev2 arrives 15 minutes late to B-1, giving 30 present plus 45
            // from B-2 (75) and 15 late. B-3 is in Matematik and is not counted.
            Assert.Equal(new[] { "elev1:90 present 45, late 0, legal 45, illegal 0", "elev2:90 present 75, late 15, legal 0, illegal 0" }, Rows(await Statistics("1a", "Dansk")));
            // The test expects no rows for class 1b from these lessons.
            Assert.Empty(await Statistics("1b", "Dansk"));
        }

        [Fact]
        public async Task An_exclusion_rule_for_the_course_takes_its_lessons_out_of_the_statistics()
        {
            site.Lesson("B-1", "Dansk", 8);
            await Register("B-1", AbsenceCodes.Attended, AbsenceCodes.IllegalAbsence);

            // the rule made on the exclusion rule pop-up, for the course, for the whole period
            site.Request("/popups/Absence_Exclude.aspx", AbsencePages.User("laerer1", 1, "employee"), "Course=true");
            var page = new Absence_Exclude();
            var course = AbsencePages.Control<System.Web.UI.WebControls.DropDownList>(page, "SearchField");
            // The item is added before it is selected, because a DropDownList with items refuses a
            // SelectedValue that matches none of them.
            course.Items.Add(new System.Web.UI.WebControls.ListItem("(Dansk)", "Dansk"));
            course.SelectedValue = "Dansk";
            AbsencePages.Control<System.Web.UI.WebControls.CheckBox>(page, "FullPeriod").Checked = true;
            // These calls are made only for their effect on the page; the test does not use the
            // controls they return.
            AbsencePages.Control<Telerik.Web.UI.RadDatePicker>(page, "StartDate");
            AbsencePages.Control<Telerik.Web.UI.RadDatePicker>(page, "EndDate");
            AbsencePages.Control<System.Web.UI.WebControls.CheckBox>(page, "chkExcludeFromAbsence");
            AbsencePages.Control<System.Web.UI.WebControls.Label>(page, "ConfirmHeaderText");
            AbsencePages.Control<System.Web.UI.WebControls.Label>(page, "ConfirmText");
            AbsencePages.Control<AjaxControlToolkit.ModalPopupExtender>(page, "ChangeConfirmDialog");
            AbsencePages.Handle(page, "MakeExceptionButton_Click");

            // B-1 was the only Dansk lesson, so once the rule excludes it the class has no rows
            // left.
            Assert.Empty(await Statistics("1a", "Dansk"));
        }

        [Fact]
        public async Task A_call_without_the_apps_token_is_refused()
        {
            var refused = await Assert.ThrowsAsync<HttpResponseException>(() => Controller(withToken: false).GetActivityCourse("1a", "Dansk", DateTime.Today, DateTime.Today, true));

            // The refusal comes as an HttpResponseException that carries a 401 response, not as a
            // returned result.
            Assert.Equal(HttpStatusCode.Unauthorized, refused.Response.StatusCode);
        }
    }
}
