/*
 * The core of a user's absence settings: switches, day ranges, the report period, colours and
 * pages. Further parts add the labels and the statistics flags.
 */
using System.Collections.Generic;

namespace ELDANOR.Data.Models.Absence
{
    /// <summary>A user's absence settings, as read by Controllers.Absence.Settings.GetAbsenceSettings.</summary>
    public partial class AbsenceSettings
    {
        /// <summary>
        /// The Statistics part also exposes this value as AllowStudentsReason.
        /// </summary>
        public bool ShowAbsenceReason { get; set; }
        public int TooLate { get; set; }
        public bool ShowPercentOnStudentStat { get; set; }
        public int DaysBack { get; set; }
        public int StudentReasonDaysBack { get; set; }
        public bool UseCards { get; set; }
        public bool ShowCourse { get; set; }
        public bool ShowActivity { get; set; }
        public bool ShowGrades { get; set; }
        /// <summary>
        /// This and Pages have no initializer, so they are null until a reader sets them.
        /// </summary>
        public ReportInterval ReportInterval { get; set; }
        public int ViewAccessDaysBack { get; set; }
        public int ViewAccessDaysForward { get; set; }
        public bool ShowAdminTeacherNotes { get; set; }
        public string AbsenceColorPresent { get; set; }
        public string AbsenceColorLate { get; set; }
        public string AbsenceColorLegal { get; set; }
        public string AbsenceColorIllegal { get; set; }
        public List<ELDANOR.Common.App.AbsencePage> Pages { get; set; }
    }
}
