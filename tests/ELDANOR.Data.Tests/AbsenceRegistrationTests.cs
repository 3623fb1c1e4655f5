/*
 * Writes absence registrations for one seeded lesson through Registration.UpdateUsersAbsence and
 * reads them back with GetAbsenceUsersForTimetableId. A lesson dated today is written to
 * Absence_Register, with one Absence_Log row per update. A lesson three days back is written to
 * and read from the statistics tables. Each write clears the verified flag of the timetable table
 * in the set it writes.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ELDANOR.Common.Absence;
using ELDANOR.Data.Controllers.Absence;
using ELDANOR.Data.Models;
using Xunit;

namespace ELDANOR.Data.Tests
{
    public class AbsenceRegistrationTests
    {
        /// <summary>
        /// Seeds student elev1 (SLI_ID 1, template HF) on lesson B-1 of admin server 3 in both the
        /// live and the statistics timetable tables, each marked verified, so a test can tell which
        /// set a write touched.
        /// </summary>
        private static void SeedBlock(TestDatabase db, DateTime start)
        {
            db.Execute(@"
INSERT INTO Students (SLI_ID, Studienr, UserDomain, Template) VALUES (1, 'elev1', 'school', 'HF')
INSERT INTO SLI (SLI_ID_Student, GivenName, SurName) VALUES ('elev1', 'Anna', 'Berg')
INSERT INTO Absence_TimeTableNewEntries (SkemaBegivenhed_ID, SkemaBrikkerAdminServers_ID, Subject, Teacher, RealStartDate, verified)
VALUES ('B-1', 3, 'Dansk', 'laerer1', @start, 1)
INSERT INTO Absence_TimeTable_Students (SkemaBegivenhed_ID, SkemaBrikkerAdminServers_ID, SLI_ID) VALUES ('B-1', 3, 1)
INSERT INTO Absence_Stat_TimeTableNewEntries (SkemaBegivenhed_ID, SkemaBrikkerAdminServers_ID, RealStartDate, verified) VALUES ('B-1', 3, @start, 1)
INSERT INTO Absence_Stat_TimeTable_Students (SkemaBegivenhed_ID, SkemaBrikkerAdminServers_ID, SLI_ID) VALUES ('B-1', 3, 1)", ("start", start));
        }

        /// <summary>
        /// Builds the update payload: one block holding one registration for SLI_ID 1, matching the
        /// seeded lesson.
        /// </summary>
        private static List<TimetableBlock> Block(DateTime date, int status, int tooLate) => new List<TimetableBlock>
        {
            new TimetableBlock
            {
                TimeTableID = "B-1",
                AdminServerID = 3,
                TimeTableBlockRealDate = date,
                AbsenceRegistrations = { new AbsenceRegistration { SLI_ID = 1, Status = status, TooLate = tooLate } }
            }
        };

        [Fact]
        public async Task A_registration_is_written_and_read_back_for_the_block()
        {
            using var db = new TestDatabase();
            var today = DateTime.Today.AddHours(8);
            SeedBlock(db, today);

            await Registration.UpdateUsersAbsence(db.Connection, "laerer1", Block(today, (int)AbsenceCodes.IllegalAbsence, 0));
            // The second update for the same student and lesson replaces the first registration
            // instead of adding one, but is still logged.
            await Registration.UpdateUsersAbsence(db.Connection, "laerer1", Block(today, (int)AbsenceCodes.TooLate, 10));
            var users = await Registration.GetAbsenceUsersForTimetableId(db.Connection, "B-1", 3);

            var user = Assert.Single(users);
            Assert.Equal("elev1", user.UserName);
            Assert.Equal("Anna", user.FirstName);
            Assert.Equal(AbsenceCodes.TooLate, user.Status);
            // TooLate reads back as the minute text "10", not as a number.
            Assert.Equal("10", user.TooLate);
            Assert.True(user.AllowChange);
            // The result is one row in the live register, one log row per update and no row in the
            // statistics register.
            Assert.Equal(1L, Convert.ToInt64(db.Scalar("Select Count(*) From Absence_Register")));
            Assert.Equal(2L, Convert.ToInt64(db.Scalar("Select Count(*) From Absence_Log")));
            Assert.Equal(0L, Convert.ToInt64(db.Scalar("Select Count(*) From Absence_Stat_Register")));
            Assert.False((bool)db.Scalar("Select verified From Absence_TimeTableNewEntries"));
        }

        [Fact]
        public async Task A_past_block_is_written_to_and_read_from_the_statistics_tables()
        {
            using var db = new TestDatabase();
            var past = DateTime.Today.AddDays(-3).AddHours(8);
            SeedBlock(db, past);

            await Registration.UpdateUsersAbsence(db.Connection, "laerer1", Block(past, (int)AbsenceCodes.IllegalAbsence, 0));
            // With the live register's status overwritten to 0, the IllegalAbsence read back below
            // can only come from Absence_Stat_Register.
            db.Execute("Update Absence_Register Set status = 0");
            var user = Assert.Single(await Registration.GetAbsenceUsersForTimetableId(db.Connection, "B-1", 3));

            Assert.Equal(AbsenceCodes.IllegalAbsence, user.Status);
            Assert.False((bool)db.Scalar("Select verified From Absence_Stat_TimeTableNewEntries"));
        }
    }
}
