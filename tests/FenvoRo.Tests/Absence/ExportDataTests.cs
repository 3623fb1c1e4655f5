/*
 * Each test runs ExportDataGenerator over students, lessons, registrations and notes seeded by the
 * constructor, then reads back what it produced. That means the CSV written into a folder of its
 * own, the files GetExportedFiles lists under the download prefix, and the institutes
 * GetInstitutes names. Dispose releases the pages and deletes the folder.
 */
using System;
using System.IO;
using System.Linq;
using FenvoRo.Dallefen.ExportData;
using Xunit;

namespace FenvoRo.Tests.Absence
{
    // The attendance export (ExportDataGenerator): an institute's students of the categories asked for, per day their
    // lessons (TL) and absence (FL) in 45-minute lessons with the reasons, in a CSV file recorded as exported.
    [Collection("Global_asax")]
    public class ExportDataTests : IDisposable
    {
        private readonly AccountPages pages = new AccountPages(new WebSettings());
        /// <summary>
        /// A new folder for each test instance, so no test sees another's file; the empty-period
        /// test relies on it not existing beforehand.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "export-" + Guid.NewGuid().ToString("N"));

        public ExportDataTests()
        {
            string future = DateTime.Today.AddDays(10).ToString("yyyy-MM-dd");
            // Anna (1) is category 1 of Nord, Bo (2) category 2 of Nord and Carl (3) category 1 of
            // Syd, so only Anna matches the model with category "1". L1 is registered with status
            // 3 and reason Sick and noted Doctor, and L3 with TooLate 15; L9 is dated ten days
            // from today.
            pages.Db.Execute("INSERT INTO Students (SLI_ID, Studienr, UserTypes_ID, Fullname, Department, Internship_CategoryCode, Internship_MunicipalCode, Internship_ContactName, Internship_ContactSurName) VALUES "
                + "(1, 's1', 1, 'Anna Berg (2)', 'Sprogcenter Nord', '1', '0101', 'Eva', 'Holm'), (2, 's2', 1, 'Bo Dahl', 'Sprogcenter Nord', '2', '', '', ''), (3, 's3', 1, 'Carl Eg', 'Sprogcenter Syd', '1', '', '', '');"
                + "INSERT INTO SLI (SLI_ID_Student, CPR, IDFromAdministrativeSystem) VALUES ('s1', '0101901234', 'K1'), ('s2', '0202902345', 'K2'), ('s3', '', 'K3');"
                + "INSERT INTO Absence_Stat_TimeTableNewEntries (SkemaBegivenhed_ID, SkemaBrikkerAdminServers_ID, Activity, Teacher, RealStartDate, RealEndDate) VALUES "
                + "('L1', 1, 'DA1', 'tea', '2026-11-02 08:00:00', '2026-11-02 08:45:00'), ('L2', 1, 'DA1', 'tea', '2026-11-02 09:00:00', '2026-11-02 09:45:00'),"
                + "('L3', 1, 'DA2', 'tea', '2026-11-03 08:00:00', '2026-11-03 09:30:00'), ('L9', 1, 'DA1', 'tea', '" + future + " 08:00:00', '" + future + " 08:45:00');"
                + "INSERT INTO Absence_Stat_TimeTable_Students (SkemaBegivenhed_ID, SkemaBrikkerAdminServers_ID, SLI_ID) VALUES ('L1', 1, 1), ('L2', 1, 1), ('L3', 1, 1), ('L9', 1, 1), ('L1', 1, 2), ('L1', 1, 3);"
                + "INSERT INTO Absence_Stat_Register (SLI_ID, SkemaBegivenhed_ID, SkemaBrikkerAdminServers_ID, status, TooLate, StudentReason) VALUES (1, 'L1', 1, 3, 0, 'Sick'), (1, 'L3', 1, 1, 15, '');"
                + "INSERT INTO Absence_Notes (SLI_ID, note, owner, SkemaBegivenhed_ID, SkemaBrikkerAdminServers_ID) VALUES (1, 'Doctor', 'tea', 'L1', 1);");
        }

        public void Dispose()
        {
            pages.Dispose();
            if (Directory.Exists(folder)) Directory.Delete(folder, true);
        }

        /// <summary>
        /// Nord, over the fixed period 2 to 3 November 2026, with the categories asked for.
        /// </summary>
        private static ExportData_InputModel Model(string categories) => new ExportData_InputModel
        {
            EntityName = "Sprogcenter Nord", categories = categories, FromDate = new DateTime(2026, 11, 2), ToDate = new DateTime(2026, 11, 3)
        };

        [Fact]
        public void The_students_days_of_the_categories_asked_for_are_exported_and_the_file_is_listed()
        {
            // The count returned is the students exported: only Anna is both of Nord and of
            // category 1.
            Assert.Equal(1, ExportDataGenerator.GenerateData(Model("1"), folder, "/export/"));

            string file = Directory.GetFiles(folder).Single();
            // The institute name with its space as an underscore, and both dates as dd_MM_yy.
            Assert.Equal("Sprogcenter_Nord_export_(02_11_26)_(03_11_26).csv", Path.GetFileName(file));
            var lines = File.ReadAllLines(file);
            Assert.Equal(2, lines.Length);
            // Pairs each header cell with the value cell at the same position, so columns are
            // looked up by header.
            var cells = lines[0].Split(';').Zip(lines[1].Split(';'), (h, v) => (h, v)).ToDictionary(c => c.h, c => c.v);
            Assert.Equal("0101901234".Insert(6, "-"), cells["Personnummer"]);
            // The "(2)" of the stored name is not in the exported name.
            Assert.Equal("Anna Berg", cells["Navn"]);
            Assert.Equal("Eva Holm", cells["Kontaktpersoner"]);
            Assert.Equal("DA1 DA2", cells["Hold"]);
            Assert.Equal("DA1", cells.Single(c => c.Key.StartsWith("Aktive hold")).Value);
            // 2 November: L1 and L2 of 45 minutes each give 2,00 lessons, and the absent L1 gives
            // 1,00; its reason and note are joined.
            Assert.Equal("2,00|1,00|Sick, Doctor", cells["TL - 02.11.26"] + "|" + cells["FL - 02.11.26"] + "|" + cells["Årsag - 02.11.26"]);
            // L3 of 90 minutes is 2,00 lessons; 15 minutes late is 15/45 = 0,33 lessons of
            // absence.
            Assert.Equal("2,00|0,33", cells["TL - 03.11.26"] + "|" + cells["FL - 03.11.26"]);
            // 2+2 = 4,00 and 1,00+0,33 = 1,33; attended (4 − 1,333)/4 = 66,67 %.
            Assert.Equal("4,00|1,33|66,67", cells["Total TL"] + "|" + cells["Total FL"] + "|" + cells["Mødt i % af de tilbudte lektioner"]);

            // The listed link is the given prefix followed by the file's name.
            var listed = ExportDataGenerator.GetExportedFiles("/export/").Single();
            Assert.Equal("/export/" + Path.GetFileName(file), listed.fileDownloadLink);
            Assert.Equal(ExportedFileStatus.PENDING, listed.status);
            Assert.Equal(new[] { "Sprogcenter Nord", "Sprogcenter Syd" }, ExportDataGenerator.GetInstitutes().Select(i => i.InstituteName));
        }

        [Fact]
        public void Without_lessons_of_the_categories_in_the_period_nothing_is_written()
        {
            // No student has category 9, so 0 is returned, no folder is created and nothing is
            // listed.
            Assert.Equal(0, ExportDataGenerator.GenerateData(Model("9"), folder, "/export/"));
            Assert.False(Directory.Exists(folder));
            Assert.Empty(ExportDataGenerator.GetExportedFiles("/export/"));
        }
    }
}
