/*
 * Renders a month absence report with MonthReport and checks the PDF by pulling every text string
 * out of its page content. The report lists the days from FromDate to ToDate and the student and
 * teacher reasons. It also gives the absence share of the available minutes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ELDANOR.Data.Controllers.Reports;
using ELDANOR.Data.Models.Absence.Students;
using PdfSharp.Pdf.Content;
using PdfSharp.Pdf.Content.Objects;
using PdfSharp.Pdf.IO;
using Xunit;

namespace ELDANOR.Data.Tests
{
    public class MonthReportTests
    {
        /// <summary>
        /// Opens the bytes in import mode and reads each page's content stream into a tree of
        /// content objects, collecting its strings in page order.
        /// </summary>
        private static List<string> Texts(byte[] pdf)
        {
            var texts = new List<string>();
            using var document = PdfReader.Open(new MemoryStream(pdf), PdfDocumentOpenMode.Import);
            foreach (var page in document.Pages)
            {
                Collect(ContentReader.ReadContent(page), texts);
            }
            return texts;
        }

        /// <summary>
        /// Walks the tree depth-first: strings are kept, and sequences and operator operands are
        /// searched further, since text sits inside the operands of text-showing operators.
        /// </summary>
        private static void Collect(CObject obj, List<string> texts)
        {
            if (obj is CString s) texts.Add(s.Value);
            if (obj is CSequence seq) foreach (var o in seq) Collect(o, texts);
            if (obj is COperator op) foreach (var o in op.Operands) Collect(o, texts);
        }

        [Fact]
        public void The_month_report_is_a_pdf_with_the_students_days_reasons_and_totals()
        {
            var settings = new MonthReportSettings
            {
                FromDate = new DateTime(2026, 11, 2),
                ToDate = new DateTime(2026, 11, 4),
                SchoolName = "Skolen",
                LegalNotice = "Udskrevet af skolen",
                LessonLength = 45,
                StudentInfo = new StudentInfo { fullName = "Anna Berg", ssn = "010101-1234", activites = new[] { "1a Dansk" } },
                ContactPersonInfo = new ContactPersonInfo { municipalCode = "101", contactFullName = "Karl Hansen" },
                StudentDays = new[]
                {
                    new StudentAbsenceDayWithReasons { Date = new DateTime(2026, 11, 2), AvailableMinutes = 180, AbsenceMinutes = 90, StudentReasons = new[] { "Syg", " Syg ", "Forkølet" }, TeacherReasons = new[] { "Kom ikke" } },
                    new StudentAbsenceDayWithReasons { Date = new DateTime(2026, 11, 4), AvailableMinutes = 90, AbsenceMinutes = 0 }
                }
            };
            var pdf = new MemoryStream();

            new MonthReport(settings).Save(pdf);

            var bytes = pdf.ToArray();
            Assert.StartsWith("%PDF", System.Text.Encoding.ASCII.GetString(bytes, 0, 4));
            var texts = Texts(bytes);
            Assert.Contains("Navn: Anna Berg", texts);
            Assert.Contains("Hold: 1a Dansk", texts);
            // Date separators are changed to '/' so the check holds under any culture's date
            // format; the middle day has no entry in StudentDays but is still printed.
            Assert.Contains("02/11/2026", texts.Select(t => t.Replace('-', '/').Replace('.', '/')));
            Assert.Contains("03/11/2026", texts.Select(t => t.Replace('-', '/').Replace('.', '/')));
            // "Syg" and " Syg " end up as one printed reason, so reasons are trimmed and repeats
            // dropped.
            Assert.Single(texts, "Syg");
            Assert.Contains("Kom ikke", texts);
            Assert.Contains("Forkølet", texts);
            // 90 absent minutes out of 180 + 90 = 270 available is 33.33%; the decimal separator
            // is taken from the current culture by formatting 1.5.
            Assert.Contains("Fraværende 33" + (1.5.ToString("0.0").Contains(',') ? "," : ".") + "33%", texts);
        }
    }
}
