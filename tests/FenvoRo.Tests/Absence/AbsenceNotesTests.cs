/*
 * Calls Notes and ExtendedMunicipalityAccess directly against the site's test database and checks
 * the results through their read methods or through SQL on the tables. GetStudentNotesForTooltip
 * takes a student's SLI_ID, a from day and a to day as yyyy-MM-dd text, and the viewing user. It
 * returns null rather than an empty list when there is nothing to show.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using ELDANOR.Common.Absence;
using ELDANOR.Data.Models.Absence.Ambiguous;
using FenvoRo.Dallefen.Absence;
using Xunit;

namespace FenvoRo.Tests.Absence
{
    // The absence notes (Dallefen/Absence/Notes.cs): a teacher's note on a student is created, shown in the notes' tooltip
    // to those allowed to see it, changed, and deleted; a change or deletion of a note on a lesson marks the lesson's
    // registration for export to the administrative system; a student's one "be aware" note is replaced and removed.
    [Collection("Global_asax")]
    public class AbsenceNotesTests : IDisposable
    {
        private readonly AbsencePages site = new AbsencePages();

        public void Dispose() => site.Dispose();

        private static string Today => DateTime.Today.ToString("yyyy-MM-dd");

        private static ELDANOR.Data.Models.UserVariables Teacher(string userName, bool counselor = false) =>
            new ELDANOR.Data.Models.UserVariables { UserName = userName, AbsenceStatCounselorGroup = counselor };

        /// <summary>
        /// Reads through a new connection to the site's database file instead of through site.Db.
        /// </summary>
        private object Scalar(string sql)
        {
            using (var connection = new Microsoft.Data.SqlClient.SqlConnection("Data Source=" + site.Db.File))
            {
                connection.Open();
                return new Microsoft.Data.SqlClient.SqlCommand(sql, connection).ExecuteScalar();
            }
        }

        [Fact]
        public async Task A_note_is_created_shown_in_the_tooltip_changed_and_deleted()
        {
            int id = await Notes.CreateNote(new AbsenceNote { note = "Came late twice", owner = "laerer1", ownerdomain = "SCHOOL", SLI_ID = 12, notetype = NoteType.Teacher, userGroup = "0", IsVisibleForStudent = true });

            // The note is dated today, so a range of today alone finds it.
            var shown = Notes.GetStudentNotesForTooltip(12, Today, Today, Teacher("laerer1")).Single();
            Assert.Equal((id, "Came late twice", "laerer1", NoteType.Teacher, true, DateTime.Today), (shown.ID, shown.text, shown.owner, shown.notetype, shown.VisibleForStudent, shown.notedate));
            Assert.Null(Notes.GetStudentNotesForTooltip(11, Today, Today, Teacher("laerer1")));

            Notes.UpdateNote(new AbsenceNote { id = id, note = "Came late three times", owner = "laerer1", ownerdomain = "SCHOOL", SLI_ID = 12, notetype = NoteType.Teacher, userGroup = "0", IsVisibleForStudent = false });
            shown = Notes.GetStudentNotesForTooltip(12, Today, Today, Teacher("laerer1")).Single();
            Assert.Equal(("Came late three times", false), (shown.text, shown.VisibleForStudent));

            // A note on no lesson is deleted with "0" for both lesson ids, and the call returns 1.
            Assert.Equal(1, Notes.DeleteNote(id, "0", "0", 12));
            Assert.Null(Notes.GetStudentNotesForTooltip(12, Today, Today, Teacher("laerer1")));
        }

        [Fact]
        public async Task Another_users_guardian_note_is_hidden_and_a_counselor_note_shown_to_every_teacher()
        {
            await Notes.CreateNote(new AbsenceNote { note = "Guardian called", owner = "laerer2", ownerdomain = "SCHOOL", SLI_ID = 12, notetype = NoteType.Guardian, userGroup = "0" });
            await Notes.CreateNote(new AbsenceNote { note = "Talk to me first", owner = "vejleder", ownerdomain = "SCHOOL", SLI_ID = 12, notetype = NoteType.Counselor, userGroup = "0" });

            // laerer1 sees the counselor's note but not laerer2's guardian note, while laerer2,
            // the owner of the guardian note, sees both.
            Assert.Equal(new[] { "Talk to me first" }, Notes.GetStudentNotesForTooltip(12, Today, Today, Teacher("laerer1")).Select(n => n.text));
            Assert.Equal(2, Notes.GetStudentNotesForTooltip(12, Today, Today, Teacher("laerer2")).Count);
        }

        [Fact]
        public async Task Changing_or_deleting_a_note_on_a_lesson_marks_the_lessons_registration_for_export()
        {
            // The lesson's statistics registration starts with export2adminsys 0, so each check
            // below shows that the note change set it.
            site.Db.Execute("INSERT INTO Absence_Stat_Register (owner, SLI_ID, SkemaBegivenhed_ID, SkemaBrikkerAdminServers_ID, status, export2adminsys) VALUES ('laerer1', 12, 'B-1', 3, 2, 0)");
            int id = await Notes.CreateNote(new AbsenceNote { note = "Ill", owner = "laerer1", ownerdomain = "SCHOOL", SLI_ID = 12, notetype = NoteType.Teacher, userGroup = "0" });
            // CreateNote is given no lesson here, so the lesson link is written straight into
            // Absence_Notes.
            site.Db.Execute("UPDATE Absence_Notes SET SkemaBegivenhed_ID = 'B-1', SkemaBrikkerAdminServers_ID = 3 WHERE ID = " + id);

            var lesson = Notes.GetTimetableInformationOnNote(id);
            // The lesson ids come back as text, with the admin server id as "3".
            Assert.Equal(("B-1", "3"), (lesson.Skemabegivenhed_ID, lesson.SkemaBrikkerAdminServers_ID));

            Notes.UpdateNote(new AbsenceNote { id = id, note = "Ill, with a doctor's note", owner = "laerer1", ownerdomain = "SCHOOL", SLI_ID = 12, notetype = NoteType.Teacher, userGroup = "0",
                Skemabegivenhed_ID = lesson.Skemabegivenhed_ID, SkemaBrikkerAdminServers_ID = lesson.SkemaBrikkerAdminServers_ID });
            Assert.True(Convert.ToBoolean(Scalar("SELECT export2adminsys FROM Absence_Stat_Register")));

            // The flag is reset so that the deletion's effect is seen on its own.
            site.Db.Execute("UPDATE Absence_Stat_Register SET export2adminsys = 0");
            Notes.DeleteNote(id, "B-1", "3", 12);
            Assert.True(Convert.ToBoolean(Scalar("SELECT export2adminsys FROM Absence_Stat_Register")));
            // Deleting a note on a lesson keeps its row and sets isDeleted.
            Assert.True(Convert.ToBoolean(Scalar("SELECT isDeleted FROM Absence_Notes WHERE ID = " + id)));
        }

        [Fact]
        public void A_students_be_aware_note_is_one_note_replaced_by_the_next_and_removed_by_an_empty_text()
        {
            // Maps SLI row 1 to employee laerer1; the third argument of CreateBeAwareNote is that
            // row's ID, and the note's owner reads back as laerer1.
            site.Db.Execute("INSERT INTO SLI (ID, SLI_ID_Employee) VALUES (1, 'laerer1')");

            Notes.CreateBeAwareNote("Diabetic", 12, 1);
            Notes.CreateBeAwareNote("Diabetic, insulin in the office", 12, 1);

            // The second call replaced the first, leaving one note of notetype 5 with the newer
            // text.
            Assert.Equal(1L, Convert.ToInt64(Scalar("SELECT COUNT(*) FROM Absence_Notes WHERE SLI_ID = 12 AND notetype = 5")));
            Assert.Equal("Diabetic, insulin in the office|laerer1", Scalar("SELECT note || '|' || owner FROM Absence_Notes WHERE SLI_ID = 12"));

            Notes.CreateBeAwareNote("", 12, 1);
            // An empty text removes the note, leaving no note rows at all.
            Assert.Equal(0L, Convert.ToInt64(Scalar("SELECT COUNT(*) FROM Absence_Notes")));
        }

        [Fact]
        public void The_extended_municipality_access_dates_are_saved_once_per_student_and_not_without_an_owner()
        {
            // A second argument of 0 saves nothing.
            ExtendedMunicipalityAccess.SaveExtendedMunicipalityAccessDates(12, 0, DateTime.Today, null);
            Assert.Equal(0L, Convert.ToInt64(Scalar("SELECT COUNT(*) FROM ExtendedMunicipalityAccess")));

            ExtendedMunicipalityAccess.SaveExtendedMunicipalityAccessDates(12, 1, new DateTime(2026, 3, 1, 15, 30, 0), null);
            // The second call for student 12 updates the same row, so one row holds the later
            // dates.
            ExtendedMunicipalityAccess.SaveExtendedMunicipalityAccessDates(12, 1, new DateTime(2026, 4, 1), new DateTime(2026, 5, 1));

            Assert.Equal(1L, Convert.ToInt64(Scalar("SELECT COUNT(*) FROM ExtendedMunicipalityAccess")));
            // Comparing only the first ten characters checks the date parts: SearchableCV holds
            // the third argument, IndependentUseOfJobLog the fourth and SearchableCV_ModifiedBy
            // the second.
            Assert.Equal("2026-04-01|2026-05-01|1", Scalar("SELECT substr(SearchableCV, 1, 10) || '|' || substr(IndependentUseOfJobLog, 1, 10) || '|' || SearchableCV_ModifiedBy FROM ExtendedMunicipalityAccess WHERE SLI_ID = 12"));
        }
    }
}
