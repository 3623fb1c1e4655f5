/*
 * Runs the teacher and school statistics endpoints in process against the data that AbsencePages
 * sets up for each test and releases in Dispose. The constructor does four things: it gives
 * students 11 and 12 a user type and names, adds the teacher laerer1 to SLI, and adds admin server
 * 3 with its default absence code. Each test then builds lessons through Lesson, which marks a
 * lesson verified or not, links it to laerer1 on server 3 and can register both students. It then
 * reads the controllers' results through Content, or checks for a refusal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Http.Results;
using ELDANOR;
using ELDANOR.Common.Absence;
using ELDANOR.Data.Controllers.Absence;
using ELDANOR.Data.Models;
using ELDANOR.Data.Models.Absence;
using FenvoRo.Controllers.Absence;
using FenvoRo.Dallefen.Graphs.StudentAbsence;
using FenvoRo.Dallefen.Graphs.Tendency;
using Microsoft.Data.SqlClient;
using Xunit;
using static FenvoRo.Tests.Absence.AbsencePages;
using StatisticsRow = FenvoRo.Dallefen.Graphs.StudentAbsence.AbsenceData;

namespace FenvoRo.Tests.Absence
{
    // The teacher's and the school's statistics of the absence API (api/Teacher/..., api/School/...), called in process with
    // the token the absence app is handed by its host page: a teacher's registration of two students, one present and one
    // absent, shows in his students' absence and in the school's days; lessons he has not registered are his missing
    // registrations; the school's lists are for the school administration only.
    [Collection("Global_asax")]
    public class SchoolTeacherStatisticsApiTests : IDisposable
    {
        /// <summary>
        /// xUnit creates the class once for each test, so each test gets its own AbsencePages and
        /// constructor data.
        /// </summary>
        private readonly AbsencePages site = new AbsencePages();

        public SchoolTeacherStatisticsApiTests()
        {
            // Students 11 and 12 are the ones the assertions call elev1 and elev2; server 3 is the
            // one the teacher link rows in Lesson use.
            site.Db.Execute(@"
UPDATE Students SET UserTypes_ID = 1, Fullname = CASE SLI_ID WHEN 11 THEN 'Anna Berg' ELSE 'Bo Dahl' END WHERE SLI_ID IN (11, 12);
INSERT INTO SLI (SLI_ID_Employee, GivenName, SurName) VALUES ('laerer1', 'Tina', 'Teacher');
INSERT INTO SkemaBrikkerAdminServers (SkemaBrikkerAdminServers_ID, DefaultAbsenceCode) VALUES (3, 0);");
        }

        public void Dispose() => site.Dispose();

        /// <summary>
        /// A window from a week ago through today, which holds the lessons Lesson places one day
        /// back.
        /// </summary>
        private static readonly DateTime From = DateTime.Today.AddDays(-7), To = DateTime.Today;

        // a lesson of laerer1 yesterday, verified (approved without a registration) or not, or with the students' registration
        private async Task Lesson(string id, int hour, bool verified = true, AbsenceCodes? elev1 = null, AbsenceCodes? elev2 = null)
        {
            site.Lesson(id, "Dansk", hour, daysAgo: 1);
            // Copies RealEndDate into RealEndDateTime and sets the verified flag, then links the
            // lesson to laerer1 by looking up his SLI row; the teacher's and the school's lists in
            // these tests rely on this link.
            site.Db.Execute(@"UPDATE Absence_Stat_TimeTableNewEntries SET RealEndDateTime = RealEndDate, verified = " + (verified ? 1 : 0) + @" WHERE SkemaBegivenhed_ID = '" + id + @"';
INSERT INTO Absence_Stat_TimeTable_Teachers (SkemaBegivenhed_ID, SkemaBrikkerAdminServers_ID, SLI_ID) VALUES ('" + id + "', 3, (SELECT ID FROM SLI WHERE SLI_ID_Employee = 'laerer1'))");
            // Without a code for the first student no registration is made; the second code is
            // read with .Value, so a caller that passes elev1 must also pass elev2.
            if (elev1 == null) return;
            // Registers at the lesson's start: hour 8 gives 08:00 yesterday.
            await site.Register(id, DateTime.Today.AddDays(-1).AddHours(hour), elev1.Value, elev2.Value);
        }

        [Fact]
        public async Task A_teachers_registration_of_a_present_and_an_absent_student_shows_in_his_students_and_the_schools_days()
        {
            await Lesson("B-1", 8, elev1: AbsenceCodes.Attended, elev2: AbsenceCodes.IllegalAbsence);

            // Both students are listed: the present one has the whole 45-minute lesson as present
            // minutes, the absent one none.
            var students = Content<StatisticsRow[]>(await Api<TeacherController>("laerer1", AccessLevel.Teacher).GetTeacherAbsence("laerer1", From, To, true, false));
            Assert.Equal(new[] { "elev1 present 45", "elev2 present 0" }, students.Select(s => s.login + " present " + s.Present).ToArray());

            // The one school day holds both students' 45 minutes, 90 in all, of which elev2's 45
            // are absence.
            var day = Assert.Single(Content<AbsenceDaysResult>(await Api<SchoolController>("rektor", AccessLevel.Headmaster).GetAbsenceDaysSchool(From, To, true)).Events);
            Assert.Equal((DateTime.Today.AddDays(-1), 90, 45), (day.Day, day.Minutes, day.AbsenceMinutes));
        }

        [Fact]
        public async Task The_lessons_a_teacher_has_not_verified_are_his_missing_registrations_and_the_school_sees_which_hold_a_registration()
        {
            // B-1 is verified with no registration, B-2 is not verified, and B-3 is verified and
            // registered.
            await Lesson("B-1", 8);
            await Lesson("B-2", 10, verified: false);
            await Lesson("B-3", 12, elev1: AbsenceCodes.Attended, elev2: AbsenceCodes.IllegalAbsence);

            var mine = Content<List<MissingRegistration>>(await Api<TeacherController>("laerer1", AccessLevel.Teacher).GetTeacherMissingRegistrations(From, To));
            // B-1 is left out; B-2 and B-3 are listed with course, activity 1a and the teacher's
            // full name.
            Assert.Equal(new[] { "B-2 Dansk 1a Tina Teacher", "B-3 Dansk 1a Tina Teacher" }, mine.Select(m => $"{m.SkemaBegivenhed_ID} {m.Course} {m.Activity} {m.FullName}").ToArray());

            var school = Content<List<MissingRegistration>>(await Api<SchoolController>("rektor", AccessLevel.Headmaster).GetSchoolMissingRegistrations(From, To));
            // The school's list has the same two lessons with the teacher's user name, and
            // HasRegister is true only for B-3, the registered one.
            Assert.Equal(new[] { "B-2 laerer1 False", "B-3 laerer1 True" }, school.Select(m => $"{m.SkemaBegivenhed_ID} {m.Username} {m.HasRegister}").ToArray());
        }

        [Fact]
        public async Task Another_teachers_missing_registrations_are_refused()
        {
            // Asking for another teacher's list throws instead of returning UnauthorizedResult;
            // the message is the name of the exception code.
            var refused = await Assert.ThrowsAsync<UMSException>(() => Api<TeacherController>("laerer1", AccessLevel.Teacher).GetTeacherMissingRegistrations("laerer2", From, To));

            Assert.Equal(UMSExceptionCode.AccessDenied.ToString(), refused.Message);
        }

        [Fact]
        public async Task The_students_a_user_watches_are_listed_until_the_watch_is_removed()
        {
            await Lesson("B-1", 8, elev1: AbsenceCodes.Attended, elev2: AbsenceCodes.ApprovedAbsence);
            // Let disposes the connection once the scalar is read.
            var teacherSli = Convert.ToInt32(Global_asax.userManagement.Connect2SQLServerNoErrorHandling().Let(c => new SqlCommand("SELECT ID FROM SLI WHERE SLI_ID_Employee = 'laerer1'", c).ExecuteScalar()));
            // Puts student 12, elev2, under laerer1's watch for the test window.
            StudentAbsenceGenerator.CreateMonitored(teacherSli, 12, null, "watch", true, false, false, true, true, false, 0, From, To);

            // Called as a teacher on the school controller; only the watched student comes back,
            // with his 45 minutes of approved absence as legal.
            var watched = Content<StatisticsRow[]>(await Api<SchoolController>("laerer1", AccessLevel.Teacher).GetMonitoredStudents(From, To, true));
            Assert.Equal("elev2 legal 45", Assert.Single(watched.Select(s => s.login + " legal " + s.Legal)));
        }

        [Fact]
        public async Task The_schools_map_places_each_student_with_his_absence()
        {
            await Lesson("B-1", 8, elev1: AbsenceCodes.Attended, elev2: AbsenceCodes.IllegalAbsence);
            // Coordinates for both students, which the map pairs with each one's absence.
            site.Db.Execute("INSERT INTO Users_GeoCode (SLI_ID, lat, long) VALUES (11, 55.676, 12.568), (12, 56.162, 10.203)");

            var map = Content<List<UserLocation>>(await Api<SchoolController>("rektor", AccessLevel.Headmaster).GetGeoMap(From, To, true));

            Assert.Equal(new[] { "elev1 55.676 0/45", "elev2 56.162 45/45" },
                map.OrderBy(l => l.username).Select(l => $"{l.username} {l.latitude.ToString(System.Globalization.CultureInfo.InvariantCulture)} {l.absence}/{l.minutes}").ToArray());
        }

        [Fact]
        public async Task The_schools_lists_are_for_the_school_administration_only()
        {
            // These refusals come back as UnauthorizedResult rather than an exception: a teacher
            // on the school lists and a student on a teacher's tendency.
            Assert.IsType<UnauthorizedResult>(await Api<SchoolController>("laerer1", AccessLevel.Teacher).GetTodaysAbsence(true));
            Assert.IsType<UnauthorizedResult>(await Api<SchoolController>("laerer1", AccessLevel.Teacher).GetSchoolMissingRegistrations(From, To));
            Assert.IsType<UnauthorizedResult>(await Api<TeacherController>("elev1", AccessLevel.Student).GetTeacherTendency("laerer1", From, To, true));
        }
    }

    internal static class ConnectionExtensions
    {
        /// <summary>
        /// Runs the function on the connection and returns its result; the connection is disposed
        /// afterwards, also when the function throws.
        /// </summary>
        public static T Let<T>(this SqlConnection connection, Func<SqlConnection, T> use)
        {
            using (connection) return use(connection);
        }
    }
}
