/*
 * Reads a user's absence settings through Settings.GetAbsenceSettings, which follows the student's
 * template through ConfigurationTable to an AbsenceSettings row and adds colours and mobile pages.
 * Flags stored as 'True'/'False' text come back as booleans. With UseCutoffDay set, both days-back
 * values are recomputed from the cutoff day.
 */
using System.Threading.Tasks;
using ELDANOR.Common.Absence;
using ELDANOR.Data.Controllers.Absence;
using ELDANOR.Data.Models.Absence;
using Xunit;

namespace ELDANOR.Data.Tests
{
    public class AbsenceSettingsTests
    {
        /// <summary>
        /// Seeds student elev1 on template HF, settings row 1 with DaysBack 14,
        /// StudentReasonDaysBack 7 and cutoff day 10, colour types 0 and 3 mapped to green and red,
        /// and mobile page 2 for elev1; useCutoffDay decides whether the cutoff day overrides the
        /// stored days back.
        /// </summary>
        private static void Seed(TestDatabase db, bool useCutoffDay)
        {
            db.Execute(@"
INSERT INTO Students (SLI_ID, Studienr, Template) VALUES (1, 'elev1', 'HF')
INSERT INTO ConfigurationTable (Number, Template, Absence_ID) VALUES (1, 'HF', 1)
INSERT INTO AbsenceSettings (AllowStudentsReason, TooLate, ShowPercentOnStudentStat, UseCutoffDay, CutoffDayOfMonth, DaysBack,
    StudentReasonDaysBack, UseCards, ShowCourse, ShowActivity, ShowGrades, TimeIntervalForCalculation, ViewAccessDaysBack)
VALUES ('True', 15, 'False', @cutoff, 10, 14, 7, 'True', 'False', 'True', 'False', 1, 30)
INSERT INTO Absence_Colors_Allowed (htmlcolour) VALUES ('#00ff00')
INSERT INTO Absence_Colors_Allowed (htmlcolour) VALUES ('#ff0000')
INSERT INTO Absence_Color_settings (Type, Absence_Colors_Allowed_ID) VALUES (0, 1)
INSERT INTO Absence_Color_settings (Type, Absence_Colors_Allowed_ID) VALUES (3, 2)
INSERT INTO Absence_MobileAdminAccess (UserName, Page) VALUES ('elev1', 2)", ("cutoff", useCutoffDay));
        }

        [Fact]
        public async Task GetAbsenceSettings_reads_the_users_settings_colours_and_pages()
        {
            using var db = new TestDatabase();
            Seed(db, false);

            // The upper-case user name still finds elev1, so the lookup ignores case.
            var settings = await Settings.GetAbsenceSettings(db.Connection, "ELEV1");

            Assert.True(settings.ShowAbsenceReason);
            Assert.Equal(15, settings.TooLate);
            Assert.Equal(14, settings.DaysBack);
            Assert.Equal(7, settings.StudentReasonDaysBack);
            Assert.True(settings.UseCards);
            Assert.True(settings.ShowActivity);
            Assert.Equal(30, settings.ViewAccessDaysBack);
            // ViewAccessDaysForward and ShowAdminTeacherNotes are not seeded and read back as 0
            // and false.
            Assert.Equal(0, settings.ViewAccessDaysForward);
            Assert.False(settings.ShowAdminTeacherNotes);
            // The stored TimeIntervalForCalculation of 1 maps to ThisMonth.
            Assert.Equal(ReportIntervalEnum.ThisMonth, settings.ReportInterval.Type);
            Assert.Equal("#00ff00", settings.AbsenceColorPresent);
            Assert.Equal("#ff0000", settings.AbsenceColorIllegal);
            Assert.Equal(new[] { (ELDANOR.Common.App.AbsencePage)2 }, settings.Pages);
        }

        [Fact]
        public async Task With_a_cutoff_day_both_days_back_come_from_the_cutoff_day_of_month()
        {
            using var db = new TestDatabase();
            Seed(db, true);

            var settings = await Settings.GetAbsenceSettings(db.Connection, "elev1");

            // Both values come from the calculator for cutoff day 10 and replace the stored 14 and
            // 7.
            var expected = CuttoffDayCalculator.CalculateDaysBackBasedOnCutoffMonthDay(10);
            Assert.Equal(expected, settings.DaysBack);
            Assert.Equal(expected, settings.StudentReasonDaysBack);
        }

        [Fact]
        public async Task A_user_without_settings_gets_none_and_no_reason_right()
        {
            using var db = new TestDatabase();
            Seed(db, false);

            // An unknown user gets null settings and no right to give a reason.
            Assert.Null(await Settings.GetAbsenceSettings(db.Connection, "someone"));
            Assert.False(Settings.GetAllowReason(db.Connection, "someone"));
            Assert.True(Settings.GetAllowReason(db.Connection, "elev1"));
        }
    }
}
