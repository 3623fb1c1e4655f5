/*
 * Each test seeds yesterday's lessons or the rows for sickness, watching or translations, then
 * calls CommonController actions directly as a given user and access level, and reads the results
 * with AbsencePages.Content. The Lesson helper creates a Dansk lesson one day back, fills in that
 * lesson's end time and registers both students at its hour. Cells formats heat-map rows as day,
 * start time, absent out of total lessons and absent out of total minutes. From and To cover the
 * last seven days up to today.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Http.Results;
using ELDANOR.Common;
using ELDANOR.Common.Absence;
using ELDANOR.Data.Controllers.Absence;
using ELDANOR.Data.Models;
using ELDANOR.Data.Models.Absence;
using ELDANOR.Data.Models.Localization;
using FenvoRo.Controllers.Absence;
using FenvoRo.Dallefen.Graphs.StudentAbsence;
using Xunit;
using static FenvoRo.Tests.Absence.AbsencePages;
using StatisticsRow = FenvoRo.Dallefen.Graphs.StudentAbsence.AbsenceData;

namespace FenvoRo.Tests.Absence
{
    // The common statistics of the absence API (api/Common/...), called in process with the token the absence app is handed
    // by its host page: a teacher's registration of two students, one present and one absent, shows in the heat maps of the
    // student and of the class; the students a user watches, the students sick today and the app's texts.
    [Collection("Global_asax")]
    public class CommonStatisticsApiTests : IDisposable
    {
        private readonly AbsencePages site = new AbsencePages();

        public void Dispose() => site.Dispose();

        private static readonly DateTime From = DateTime.Today.AddDays(-7), To = DateTime.Today;

        private async Task Lesson(string id, int hour, AbsenceCodes elev1, AbsenceCodes elev2)
        {
            site.Lesson(id, "Dansk", hour, daysAgo: 1);
            // Only this lesson's end time is filled in, so each call handles its own lesson, and
            // that lesson must already exist.
            site.Db.Execute("UPDATE Absence_Stat_TimeTableNewEntries SET RealEndDateTime = RealEndDate WHERE SkemaBegivenhed_ID = '" + id + "'");
            await site.Register(id, DateTime.Today.AddDays(-1).AddHours(hour), elev1, elev2);
        }

        private static CommonController Controller(string user, AccessLevel level) => Api<CommonController>(user, level);

        private static string[] Cells(List<HeatMapRow> rows) => rows.Select(r => $"{r.Day} {r.StartTime}: {r.AbsenceLessons}/{r.Lessons}, {r.AbsenceMinutes}/{r.Minutes}").ToArray();

        [Fact]
        public async Task A_registration_of_a_present_and_an_absent_student_shows_in_the_heat_maps_of_the_student_and_the_class()
        {
            await Lesson("B-1", 8, AbsenceCodes.Attended, AbsenceCodes.IllegalAbsence);
            await Lesson("B-2", 10, AbsenceCodes.Attended, AbsenceCodes.Attended);
            // DayOfWeek counts Sunday as 0, so adding 1 makes Sunday 1 and Monday 2; the heat map
            // numbers its days this way.
            var day = (int)DateTime.Today.AddDays(-1).DayOfWeek + 1;

            // elev2 missed the 08:00 lesson (1 of 1 lessons, 45 of 45 minutes) and attended the
            // 10:00 one.
            Assert.Equal(new[] { $"{day} 08:00: 1/1, 45/45", $"{day} 10:00: 0/1, 0/45" },
                Cells(Content<List<HeatMapRow>>(await Controller("elev2", AccessLevel.Student).GetHeatMap("elev2", ObjectTypes.Student, From, To, true))));
            // For class 1a each slot holds both students: one absence at 08:00 gives 1/2 lessons
            // and 45/90 minutes.
            Assert.Equal(new[] { $"{day} 08:00: 1/2, 45/90", $"{day} 10:00: 0/2, 0/90" },
                Cells(Content<List<HeatMapRow>>(await Controller("laerer1", AccessLevel.Teacher).GetHeatMap("1a", ObjectTypes.Activity, From, To, true))));
        }

        [Fact]
        public async Task A_student_the_user_watches_is_monitored_for_him_only()
        {
            await Lesson("B-1", 8, AbsenceCodes.Attended, AbsenceCodes.IllegalAbsence);
            // SLI rows 1 and 2 tie the two teachers' logins to the ids used for the watch below.
            site.Db.Execute("INSERT INTO SLI (ID, SLI_ID_Employee) VALUES (1, 'laerer1'), (2, 'laerer2')");
            // The watch belongs to SLI 1 (laerer1) and covers student 12 (elev2).
            StudentAbsenceGenerator.CreateMonitored(1, 12, null, "watch", true, false, false, true, true, false, 0, From, To);

            var watched = Content<StatisticsRow[]>(Controller("laerer1", AccessLevel.Teacher).GetMonitoredStudents(From, To, true));
            Assert.Equal("elev2 45", Assert.Single(watched.Select(s => s.login + " " + s.Illegal)));
            // laerer2 has no watch, so it gets an empty list even though the same absence exists.
            Assert.Empty(Content<StatisticsRow[]>(Controller("laerer2", AccessLevel.Teacher).GetMonitoredStudents(From, To, true)));
        }

        [Fact]
        public async Task The_students_sick_today_are_those_whose_called_in_absence_takes_in_today()
        {
            // elev1's called-in absence runs from 08:00 to 16:00 today; elev2's ended two days
            // ago.
            site.Db.Execute("INSERT INTO Absence_FutureStudentAbsence (SLI_ID, StartDateTime, EndDateTime, Reason) VALUES "
                + "(11, '" + DateTime.Today.AddHours(8).ToString("yyyy-MM-dd HH:mm:ss") + "', '" + DateTime.Today.AddHours(16).ToString("yyyy-MM-dd HH:mm:ss") + "', 'Sick'), "
                + "(12, '" + DateTime.Today.AddDays(-3).ToString("yyyy-MM-dd HH:mm:ss") + "', '" + DateTime.Today.AddDays(-2).ToString("yyyy-MM-dd HH:mm:ss") + "', 'Sick')");

            // Only elev1's absence takes in today, so the count is 1.
            Assert.Equal(1, Content<int>(await Controller("laerer1", AccessLevel.Teacher).GetTodaysSick()));
        }

        [Fact]
        public async Task The_attendance_apps_texts_are_its_own_and_the_users_settings_are_for_the_staff_only()
        {
            site.Db.Execute("INSERT INTO Translations (TextKey, LanguageID, Text) VALUES ('Attendance.Title', 6, 'Fremmøde'), ('Attendance.Title', 9, 'Attendance'), ('Exam.Title', 6, 'Eksamen')");

            var texts = Content<List<Translation>>(await Controller("elev1", AccessLevel.Student).TranslationsAttendance());

            // Only the Attendance keys come back, in both languages; the Exam text is left out.
            Assert.Equal(new[] { "Attendance.Title 6 Fremmøde", "Attendance.Title 9 Attendance" }, texts.Select(t => $"{t.TextKey} {t.LanguageID} {t.Text}").ToArray());
            // A student asking for user info or the last absence change gets UnauthorizedResult
            // rather than an exception.
            Assert.IsType<UnauthorizedResult>(await Controller("elev1", AccessLevel.Student).GetUserInfo("da-DK"));
            Assert.IsType<UnauthorizedResult>(await Controller("elev1", AccessLevel.Student).LastAbsenceChange());
        }
    }
}
