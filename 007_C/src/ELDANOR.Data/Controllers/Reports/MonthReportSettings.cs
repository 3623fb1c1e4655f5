using System;
using System.Collections.Generic;
using System.Drawing;
using ELDANOR.Data.Models.Absence.Students;

namespace ELDANOR.Data.Controllers.Reports
{
    /// <summary>What a month report shows: the student, the period and the student's days.</summary>
    public class MonthReportSettings
    {
        public DateTime FromDate { get; set; }
        public DateTime ToDate { get; set; }
        public string SchoolName { get; set; }
        public string LegalNotice { get; set; }
        /// <summary>Minutes of one lesson: minutes are shown as lessons.</summary>
        public double LessonLength { get; set; }
        public IEnumerable<StudentAbsenceDayWithReasons> StudentDays { get; set; }
        public StudentInfo StudentInfo { get; set; }
        public ContactPersonInfo ContactPersonInfo { get; set; }
        public MontReportLayoutSettings Layout { get; set; } = new MontReportLayoutSettings();
    }

    /// <summary>The row colours of a month report by the day's absence.</summary>
    public class MontReportLayoutSettings
    {
        public Color noLessonsColor = Color.White;
        public Color noAbsColor = Color.FromArgb(0xDF, 0xF0, 0xD8);
        public Color someAbsColor = Color.FromArgb(0xFC, 0xF8, 0xE3);
        public Color fullAbsColor = Color.FromArgb(0xF2, 0xDE, 0xDE);
    }
}
