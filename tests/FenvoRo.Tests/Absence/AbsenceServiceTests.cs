/*
 * AbsencePages gives each test a database holding the teacher laerer1, the students elev1 and
 * elev2 of class 1a, and licensed site settings. Service makes a request in the user's session and
 * returns a new AbsenceService together with a function that parses what the service wrote to the
 * response, so the methods are checked by the JSON they write. Watches counts watch rows for owner
 * 5 and student 12 straight from the database, and Headmaster gives the user rektor, SLI_ID 5, in
 * the headmaster statistics group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Web.Services.Protocols;
using ELDANOR.Common.Absence;
using ELDANOR.Data.Controllers.Absence;
using ELDANOR.Data.Models;
using Microsoft.Data.SqlClient;
using Newtonsoft.Json.Linq;
using Xunit;

namespace FenvoRo.Tests.Absence
{
    // The absence web app's JSON service (/Services/AbsenceService.asmx), its methods run in process in the logged-in
    // user's session: a teacher's registration of two students, one present and one absent, shows in the teacher's
    // students; the service refuses a user without a statistics group; a watch is made and removed.
    [Collection("Global_asax")]
    public class AbsenceServiceTests : IDisposable
    {
        private readonly AbsencePages site = new AbsencePages();

        public void Dispose() => site.Dispose();

        /// <summary>
        /// Seven days back through today, so yesterday's lesson falls inside the range.
        /// </summary>
        private static readonly DateTime From = DateTime.Today.AddDays(-7), To = DateTime.Today;

        private async Task Lesson(string id, AbsenceCodes elev1, AbsenceCodes elev2)
        {
            site.Lesson(id, "Dansk", 8, daysAgo: 1);
            // The statistics copy of the lesson gets a RealEndDateTime, taken from RealEndDate,
            // since AbsencePages.Lesson leaves it unset.
            site.Db.Execute("UPDATE Absence_Stat_TimeTableNewEntries SET RealEndDateTime = RealEndDate WHERE SkemaBegivenhed_ID = '" + id + "'");
            // Yesterday at 8, the same start that Lesson gave the lesson, so the registration
            // matches it.
            await site.Register(id, DateTime.Today.AddDays(-1).AddHours(8), elev1, elev2);
        }

        // the service in a request of the user's session; the JSON it answered
        private (AbsenceService Service, Func<JToken> Answer) Service(UserVariables user)
        {
            var context = site.Request("/Services/AbsenceService.asmx", user);
            // The response writes into the StringWriter the request was built with; the function
            // reads it when called, so it must be called after the service method.
            var output = (System.IO.StringWriter)context.Response.Output;
            return (new AbsenceService(), () => JToken.Parse(output.ToString()));
        }

        private int Watches()
        {
            using (var conn = new SqlConnection("Data Source=" + site.Db.File))
            {
                conn.Open();
                return Convert.ToInt32(new SqlCommand("SELECT COUNT(*) FROM Absence_MonitorStudents WHERE owner_sli = 5 AND monitored_sli = 12", conn).ExecuteScalar());
            }
        }

        private static UserVariables Headmaster()
        {
            var user = AbsencePages.User("rektor", 5, "employee");
            user.AbsenceStatHeadmasterGroup = true;
            return user;
        }

        [Fact]
        public async Task A_teachers_registration_of_a_present_and_an_absent_student_shows_in_his_students()
        {
            await Lesson("B-1", AbsenceCodes.Attended, AbsenceCodes.IllegalAbsence);
            var (service, answer) = Service(Headmaster());

            service.GetTeacherAbsence("laerer1", From, To, true);

            // One 45-minute lesson: elev1 attended all 45 minutes and elev2 was illegally absent
            // for all 45, listed elev1 first.
            Assert.Equal("elev1 45 0, elev2 0 45", string.Join(", ", ((JArray)answer()).Select(s => $"{s["login"]} {s["Present"]} {s["Illegal"]}")));
        }

        [Fact]
        public void A_user_without_a_statistics_group_is_refused()
        {
            var (service, _) = Service(AbsencePages.User("elev1", 11, "student"));

            var refused = Assert.Throws<SoapException>(() => service.GetTeacherAbsence("laerer1", From, To, true));

            Assert.Equal("Unauthorized", refused.Message);
        }

        [Fact]
        public void A_watch_on_a_student_is_made_and_removed_by_its_owner()
        {
            var (service, _) = Service(Headmaster());
            // A watch on student 12 ending 30 days from today; no owner is passed, and Watches
            // finds the row under owner_sli 5, the session user's SLI_ID.
            service.WatchStudent(12, "watch", true, false, false, true, true, false, DateTime.Today.AddDays(30), false, 0, From, To);
            Assert.Equal(1, Watches());

            // A second request, so the delete's answer is read from its own response and is not
            // mixed with the first call's output.
            var (again, answer) = Service(Headmaster());
            again.DeleteMonitored(12);

            Assert.Equal(1, (int)answer()["Success"]);
            Assert.Equal(0, Watches());
        }
    }
}
