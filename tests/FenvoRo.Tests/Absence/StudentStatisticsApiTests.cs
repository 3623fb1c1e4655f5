/*
 * Runs the student endpoints in process against the data AbsencePages sets up for each test, with
 * laerer1 added to SLI by the constructor. Lesson adds a lesson, gives it its real end time and
 * the activity type 'Hold', and registers both students at its start. Controller builds a
 * StudentController for a user and access level, passing UserVariables as a JSON claim and an
 * optional request body. Tests read results through Content and expect UnauthorizedResult where
 * access is refused, and OwnAbsence turns a student's absence into a short text to compare.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Text.Json;
using System.Threading.Tasks;
using System.Web.Http.Results;
using ELDANOR.Common.Absence;
using ELDANOR.Data.Controllers.Absence;
using ELDANOR.Data.Models;
using ELDANOR.Data.Models.Absence;
using ELDANOR.Data.Models.UserManagement;
using FenvoRo.Controllers.Absence;
using FenvoRo.Dallefen.Graphs.StudenNotes;
using FenvoRo.Models;
using Xunit;
using static FenvoRo.Tests.Absence.AbsencePages;

namespace FenvoRo.Tests.Absence
{
    // The student's statistics of the absence API (api/Student/...), called in process with the token the absence app is
    // handed by its host page: a teacher's registration of two students, one present and one absent, shows in each
    // student's own absence, which an exclusion rule of the lesson for the student changes; a student sees only his own;
    // his reason for an absence, the notes on him and the follow-up of a class.
    [Collection("Global_asax")]
    public class StudentStatisticsApiTests : IDisposable
    {
        private readonly AbsencePages site = new AbsencePages();

        public StudentStatisticsApiTests()
        {
            site.Db.Execute("INSERT INTO SLI (SLI_ID_Employee, GivenName, SurName) VALUES ('laerer1', 'Tina', 'Teacher')");
        }

        public void Dispose() => site.Dispose();

        private static readonly DateTime From = DateTime.Today.AddDays(-7), To = DateTime.Today;

        // a lesson of the class yesterday (days ago) with the teacher's registration of the two students
        private async Task Lesson(string id, int hour, AbsenceCodes elev1, AbsenceCodes elev2, int daysAgo = 1)
        {
            // The registration below uses the same day and hour, so it lands on this lesson.
            site.Lesson(id, "Dansk", hour, daysAgo);
            // 'Hold' is the activity type the follow-up search in the last test asks for.
            site.Db.Execute("UPDATE Absence_Stat_TimeTableNewEntries SET RealEndDateTime = RealEndDate, ActivityType = 'Hold' WHERE SkemaBegivenhed_ID = '" + id + "'");
            await site.Register(id, DateTime.Today.AddDays(-daysAgo).AddHours(hour), elev1, elev2);
        }

        /// <summary>
        /// With no variables the claims list is null; otherwise the variables go in as one
        /// UserVariables claim, which the tests for reasons, notes and follow-up pass.
        /// </summary>
        private static StudentController Controller(string user, AccessLevel level, UserVariables variables = null, string body = null) =>
            Api<StudentController>(user, level, variables == null ? null : new List<Claim> { new Claim("UserVariables", JsonSerializer.Serialize(variables)) }, body);

        private static async Task<string> OwnAbsence(string student)
        {
            var data = Content<AbsenceData>(await Controller(student, AccessLevel.Student).GetStudentAbsence(student, From, To));
            // Absent minutes are total minus present, and a null result gives 'none' instead of an
            // exception: after B-1 absent and B-2 present, elev2 has 90 − 45 = 45 of 90.
            return data == null ? "none" : $"{data.TotalMinutes - data.Present} of {data.TotalMinutes} minutes absent";
        }

        [Fact]
        public async Task A_registration_of_a_present_and_an_absent_student_shows_in_each_ones_own_absence_and_an_exclusion_rule_changes_it()
        {
            await Lesson("B-1", 8, AbsenceCodes.Attended, AbsenceCodes.IllegalAbsence);
            // A second lesson at 10:00 where both students attend, so each has 90 minutes in all.
            await Lesson("B-2", 10, AbsenceCodes.Attended, AbsenceCodes.Attended);

            Assert.Equal("0 of 90 minutes absent", await OwnAbsence("elev1"));
            Assert.Equal("45 of 90 minutes absent", await OwnAbsence("elev2"));

            // an exclusion rule takes the absent lesson out of elev2's count
            site.Db.Execute("INSERT INTO Absence_ExcludedTimeTableStudents (SkemaBegivenhed_ID, SkemaBrikkerAdminServers_ID, SLI_ID, Absence_ExcludeRules_ID) VALUES ('B-1', 3, 12, 1)");
            Assert.Equal("0 of 45 minutes absent", await OwnAbsence("elev2"));
        }

        [Fact]
        public async Task The_students_card_shows_his_name_and_address_to_him_and_not_to_another_student()
        {
            // Gives elev2 an SLI row with ID 12 and an address on his student row.
            site.Db.Execute("INSERT INTO SLI (ID, SLI_ID_Student, GivenName, SurName) VALUES (12, 'elev2', 'Bo', 'Dahl'); UPDATE Students SET Adresse = 'School Street 2' WHERE Studienr = 'elev2'");

            var card = Content<StudentBase>(await Controller("elev2", AccessLevel.Student).GetStudentInfo("elev2"));

            Assert.Equal("Bo Dahl", card.DisplayName);
            // Trimmed so that any padding in the stored address does not fail the comparison.
            Assert.Equal("School Street 2", card.Address.Trim());
            // Another student is refused the same card.
            Assert.IsType<UnauthorizedResult>(await Controller("elev1", AccessLevel.Student).GetStudentInfo("elev2"));
        }

        [Fact]
        public async Task A_student_sees_only_his_own_absence_and_a_teacher_sees_his_students_registrations()
        {
            await Lesson("B-1", 8, AbsenceCodes.Attended, AbsenceCodes.IllegalAbsence);

            // A student is refused another student's absence, and also his own tendency.
            Assert.IsType<UnauthorizedResult>(await Controller("elev1", AccessLevel.Student).GetStudentAbsence("elev2", From, To));
            Assert.IsType<UnauthorizedResult>(await Controller("elev1", AccessLevel.Student).GetStudentTendency("elev1", From, To));

            // The teacher sees one registration for elev2, B-1 with status 3, and none for elev1,
            // who attended.
            var registered = Content<List<RegisteredAbsence>>(await Controller("laerer1", AccessLevel.Teacher).GetStudentRegisteredAbsenceNew("elev2", From, To));
            Assert.Equal("B-1 3", Assert.Single(registered.Select(r => r.TimetableId + " " + r.Status)));
            Assert.Empty(Content<List<RegisteredAbsence>>(await Controller("laerer1", AccessLevel.Teacher).GetStudentRegisteredAbsenceNew("elev1", From, To)));
        }

        [Fact]
        public async Task A_student_gives_a_reason_for_his_absence_in_the_lessons_of_the_days_he_may_go_back()
        {
            await Lesson("B-1", 8, AbsenceCodes.Attended, AbsenceCodes.IllegalAbsence);
            await Lesson("B-2", 10, AbsenceCodes.Attended, AbsenceCodes.IllegalAbsence);
            await Lesson("B-3", 8, AbsenceCodes.Attended, AbsenceCodes.IllegalAbsence, daysAgo: 5);
            // Copies every lesson into Absence_Stat_TimeTable with its start date.
            site.Db.Execute("INSERT INTO Absence_Stat_TimeTable (SkemaBegivenhed_ID, SkemaBrikkerAdminServers_ID, StartDate) SELECT SkemaBegivenhed_ID, SkemaBrikkerAdminServers_ID, RealStartDate FROM Absence_Stat_TimeTableNewEntries");
            var student = new UserVariables { UserName = "elev2", Domain = "SCHOOL" };
            student.Absence.AllowStudentsReason = true;
            // Reasons are allowed two days back: B-1 and B-2 are one day old, B-3 five.
            student.Absence.StudentReasonDaysBack = 2;

            // giveAllDay on B-1 also puts the reason on B-2, the other lesson that day.
            var given = await Controller("elev2", AccessLevel.Student, student).GiveStudentReason(new StudentReasonRequest { eventId = "B-1", serverId = 3, reason = "Sick", giveAllDay = true });
            // B-3 is five days back, more than the two allowed, so it is refused.
            var tooOld = await Controller("elev2", AccessLevel.Student, student).GiveStudentReason(new StudentReasonRequest { eventId = "B-3", serverId = 3, reason = "Sick" });

            Assert.True(Content<bool>(given));
            Assert.IsType<UnauthorizedResult>(tooOld);
            var registered = Content<List<RegisteredAbsence>>(await Controller("elev2", AccessLevel.Student).GetStudentRegisteredAbsenceNew("elev2", From, To));
            // The five-day-old B-3 has no reason; B-1 and B-2 both carry 'Sick'.
            Assert.Equal(new[] { "B-3 ", "B-1 Sick", "B-2 Sick" }, registered.Select(r => r.TimetableId + " " + r.Reason).ToArray());
        }

        [Fact]
        public async Task A_teachers_note_on_a_student_is_his_to_change_and_others_see_it_by_its_kind()
        {
            var teacher = new UserVariables { UserName = "laerer1", Domain = "SCHOOL" };
            // Two notes by laerer1 on student 12: one for a user group and hidden from the
            // student, one visible to him.
            foreach (var (text, type, visible) in new[] { ("Talked with the student", NoteType.USER_GROUP, false), ("Remember the doctor's note", NoteType.VISIBLE_FOR_STUDENT, true) })
            {
                var body = JsonSerializer.Serialize(new { SLI_ID = 12, notetext = text, notetype = (int)type, isVisibleForStudent = visible });
                // Each note is sent as the request body and answered with an OK carrying an int.
                Assert.IsType<OkNegotiatedContentResult<int>>(await Controller("laerer1", AccessLevel.Teacher, teacher, body).CreateAbsenceNote());
            }

            var notes = Content<List<NewNote>>(await Controller("laerer1", AccessLevel.Teacher).GetStudentNotes("elev2", From, To));
            // Sorted, since the order is not asserted; the author may edit both notes.
            Assert.Equal(new[] { "Remember the doctor's note True", "Talked with the student True" }, notes.Select(n => n.text + " " + n.editable).OrderBy(t => t).ToArray());
            // another teacher sees the note visible to the student, not the one of a user group he is not in
            Assert.Equal("Remember the doctor's note False", Assert.Single(Content<List<NewNote>>(await Controller("laerer2", AccessLevel.Teacher).GetStudentNotes("elev2", From, To)).Select(n => n.text + " " + n.editable)));

            // In the student's own view only the note visible to him remains.
            var forStudent = Content<IEnumerable<NewNote>>(await Controller("elev2", AccessLevel.Student).GetStudentNotesForStudents("elev2", From, To));
            Assert.Equal("Remember the doctor's note", Assert.Single(forStudent).text);
        }

        [Fact]
        public async Task The_follow_up_of_a_class_lists_its_students_absence_and_when_each_was_last_followed_up_on()
        {
            await Lesson("B-1", 8, AbsenceCodes.Attended, AbsenceCodes.IllegalAbsence);
            var teacher = new UserVariables { UserName = "laerer1", Domain = "SCHOOL", SLI_ID = 1 };
            // Only student 12 is marked as followed up, so elev1 should show 'never'.
            var body = JsonSerializer.Serialize(new { SLI_IDs = new[] { 12 }, Message = "Come to school", IsEmail = false, IsCSV = false });
            await Controller("laerer1", AccessLevel.Teacher, teacher, body).MarkFollowUp();

            // Searches activity 1a with the 'Hold' type that Lesson set.
            var search = JsonSerializer.Serialize(new { Activity = "1a", ActivityTypes = new[] { new { label = "Hold", value = "Hold" } } });
            var rows = Content<IEnumerable<FollowupData>>(await Controller("laerer1", AccessLevel.Teacher, teacher).GetAbsenceFollowUp(From, To, search));

            // elev1 was present, 0/45, and never followed up; elev2 was absent, 45/45, and last
            // followed up today.
            Assert.Equal(new[] { "elev1 0/45 never", "elev2 45/45 " + DateTime.Today.ToShortDateString() },
                rows.OrderBy(r => r.login).Select(r => $"{r.login} {r.AbsenceMinutes}/{r.AvailableMinutes} {(r.LastFollowUp == null ? "never" : r.LastFollowUp.Value.ToShortDateString())}").ToArray());
            // A student is refused the follow-up list.
            Assert.IsType<UnauthorizedResult>(await Controller("elev1", AccessLevel.Student).GetAbsenceFollowUp(From, To, search));
        }
    }
}
