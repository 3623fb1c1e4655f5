/*
 * Tests the course statistics endpoints of CourseController by calling them in process. Each test
 * sets up lessons through the AbsencePages helper and registers two students' attendance with
 * Register. It then reads the course's students, tendency, activities report or course lists, and
 * compares minutes, percents or access results with fixed values. Controller sets the missing
 * lesson end times before it builds each controller, so every read sees the lessons added so far.
 * The class is in the shared "Global_asax" collection, so xUnit runs it one test at a time
 * alongside the other classes there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Http.Results;
using ELDANOR.Common.Absence;
using ELDANOR.Data.Controllers.Absence;
using ELDANOR.Data.Models;
using ELDANOR.Data.Models.Absence;
using FenvoRo.Controllers.Absence;
using FenvoRo.Dallefen.Graphs.Tendency;
using Xunit;
using static FenvoRo.Tests.Absence.AbsencePages;
using StatisticsRow = FenvoRo.Dallefen.Graphs.StudentAbsence.AbsenceData;

namespace FenvoRo.Tests.Absence
{
    // The course statistics of the absence API (api/Course/...), called in process with the token the absence app is handed
    // by its host page: a teacher's registration of two students of a class in a course, one present and one absent, shows
    // in the course's students and its tendency; excluded lessons are not counted; lessons to come are the future.
    [Collection("Global_asax")]
    public class CourseStatisticsApiTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own AbsencePages;
        /// Dispose releases it after the test.
        /// </summary>
        private readonly AbsencePages site = new AbsencePages();

        public void Dispose() => site.Dispose();

        /// <summary>
        /// The registration time is today minus daysAgo at 08:00; daysAgo 1 gives yesterday 08:00.
        /// The codes apply to elev1 and elev2 in that order.
        /// </summary>
        private Task Register(string lessonId, int daysAgo, AbsenceCodes elev1, AbsenceCodes elev2) =>
            site.Register(lessonId, DateTime.Today.AddDays(-daysAgo).AddHours(8), elev1, elev2);

        private CourseController Controller(string user, AccessLevel level)
        {
            // the lessons' end times, which the lesson helper gives in RealEndDate only
            site.Db.Execute("UPDATE Absence_Stat_TimeTableNewEntries SET RealEndDateTime = RealEndDate WHERE RealEndDateTime IS NULL");
            return AbsencePages.Api<CourseController>(user, level);
        }

        /// <summary>
        /// Static, so the window is fixed when the class is first used: seven days back to seven
        /// days ahead, which covers lessons from daysAgo 1 to daysAgo -2.
        /// </summary>
        private static readonly DateTime From = DateTime.Today.AddDays(-7), To = DateTime.Today.AddDays(7);

        private async Task<string[]> CourseStudents(string course)
        {
            var rows = Content<StatisticsRow[]>(await Controller("laerer1", AccessLevel.Teacher).GetCourseStudents(course, From, To, true));
            // Each row becomes one string, for example "elev1:45 present 45, illegal 0", so one
            // array compare checks login, total, present and illegal minutes together.
            return rows.Select(r => $"{r.login}:{r.TotalMinutes} present {r.Present}, illegal {r.Illegal}").ToArray();
        }

        [Fact]
        public async Task A_registration_of_a_present_and_an_absent_student_shows_in_the_course_students_and_its_tendency()
        {
            site.Lesson("B-1", "Dansk", 8, daysAgo: 1);
            await Register("B-1", 1, AbsenceCodes.Attended, AbsenceCodes.IllegalAbsence);

            // The 45-minute lesson gives elev1, who attended, 45 present minutes and elev2, who
            // was illegally absent, 45 illegal minutes.
            Assert.Equal(new[] { "elev1:45 present 45, illegal 0", "elev2:45 present 0, illegal 45" }, await CourseStudents("Dansk"));

            var tendency = Content<AbsenceDaysResult>(await Controller("laerer1", AccessLevel.Teacher).GetCourseTendency("Dansk", From, DateTime.Today, true));
            // Past minutes are two students times 45, which is 90; the absence minutes are elev2's
            // 45.
            Assert.Equal((90, 45), (tendency.Past.Minutes, tendency.Past.AbsenceMinutes));
            var day = Assert.Single(tendency.Events);
            // The only day with lessons is yesterday, and 45 absent of 90 minutes is 50.0 percent.
            Assert.Equal((DateTime.Today.AddDays(-1), 50.0, 45), (day.Day, day.AbsencePercent, day.Illegal));
            // With a single day of data the trend is expected flat; the compare allows a tolerance
            // of one decimal place.
            Assert.Equal(0.0, tendency.Trend.Trend, 1);
        }

        [Fact]
        public async Task A_lesson_an_exclusion_rule_takes_out_is_not_counted_and_other_courses_are_left_out()
        {
            site.Lesson("B-1", "Dansk", 8, daysAgo: 1);
            site.Lesson("B-2", "Dansk", 10, daysAgo: 1);
            site.Lesson("B-3", "Matematik", 12, daysAgo: 1);
            await Register("B-1", 1, AbsenceCodes.IllegalAbsence, AbsenceCodes.IllegalAbsence);
            await Register("B-3", 1, AbsenceCodes.IllegalAbsence, AbsenceCodes.IllegalAbsence);

            // Marks B-1 as excluded by rule 1, which takes both students' illegal registrations
            // out of Dansk.
            site.Db.Execute("INSERT INTO Absence_ExcludedTimeTableBlocks (SkemaBegivenhed_ID, SkemaBrikkerAdminServers_ID, Absence_ExcludeRules_ID) VALUES ('B-1', 3, 1)");

            // Only B-2 is left. It has no registration and counts as 45 present minutes for each
            // student, while the Matematik lesson B-3 stays out of Dansk.
            Assert.Equal(new[] { "elev1:45 present 45, illegal 0", "elev2:45 present 45, illegal 0" }, await CourseStudents("Dansk"));
        }

        [Fact]
        public async Task Lessons_to_come_are_the_courses_future_and_a_teacher_sees_the_courses_he_teaches()
        {
            site.Lesson("B-1", "Dansk", 8, daysAgo: 1);
            site.Lesson("B-2", "Matematik", 8, daysAgo: -1);
            site.Lesson("B-3", "Matematik", 10, daysAgo: -2);

            var future = Content<AbsenceDaysResult>(await Controller("laerer1", AccessLevel.Teacher).GetCourseTendency("Matematik", From, DateTime.Today, true)).Future;
            // B-2 is tomorrow and B-3 two days ahead, giving 2 lessons, 2 times 45 = 90 minutes
            // and an end date two days ahead, even though the tendency is asked only up to today.
            Assert.Equal((2, 90, DateTime.Today.AddDays(2).Date), (future.LessonCount, future.Minutes, future.FutureEndDate.Value.Date));

            var mine = Content<List<CourseType>>(await Controller("laerer1", AccessLevel.Teacher).GetMyCourses(From, To, true));
            // laerer1 teaches both courses of class 1a; laerer2, asked next, teaches none.
            Assert.Equal(new[] { "1a Dansk", "1a Matematik" }, mine.Select(c => c.Activity + " " + c.Course).ToArray());
            Assert.Empty(Content<List<CourseType>>(await Controller("laerer2", AccessLevel.Teacher).GetMyCourses(From, To, true)));
        }

        [Fact]
        public async Task The_report_of_a_courses_activities_gives_each_students_absence_percent()
        {
            site.Lesson("B-1", "Dansk", 8, daysAgo: 1);
            await Register("B-1", 1, AbsenceCodes.Attended, AbsenceCodes.ApprovedAbsence);

            var report = Content<CourseActivitiesModel>(await Controller("laerer1", AccessLevel.Teacher).GetCourseActivitiesReport("Dansk", From, To, true));

            var activity = Assert.Single(report.activities);
            Assert.Equal("1a", activity.activity);
            // Attended gives 0 percent and approved absence 100 percent; the values are sorted
            // because the row order is not part of the check.
            Assert.Equal(new[] { 0, 100 }, activity.courseActivityTable.Select(s => s.AbsencePercent).OrderBy(p => p).ToArray());
        }

        [Fact]
        public async Task A_student_gets_no_other_students_absence_in_a_course()
        {
            site.Lesson("B-1", "Dansk", 8, daysAgo: 1);
            await Register("B-1", 1, AbsenceCodes.Attended, AbsenceCodes.IllegalAbsence);

            // A student's token is refused for both the per-student list and the report.
            Assert.IsType<UnauthorizedResult>(await Controller("elev1", AccessLevel.Student).GetCourseStudents("Dansk", From, To, true));
            Assert.IsType<UnauthorizedResult>(await Controller("elev1", AccessLevel.Student).GetCourseActivitiesReport("Dansk", From, To, true));
        }

        [Fact]
        public async Task The_whole_schools_courses_are_only_for_the_school_administration()
        {
            site.Lesson("B-1", "Dansk", 8, daysAgo: 1);

            Assert.IsType<UnauthorizedResult>(await Controller("laerer1", AccessLevel.Teacher).GetAllCourses(From, To, true));
            // The headmaster's call returns the single course that has a lesson.
            Assert.Equal("Dansk", Assert.Single(Content<List<CourseType>>(await Controller("rektor", AccessLevel.Headmaster).GetAllCourses(From, To, true))).Course);
        }
    }
}
