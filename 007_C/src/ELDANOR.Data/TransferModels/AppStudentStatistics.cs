using System.Collections.Generic;
using ELDANOR.Data.Models.Absence;
using ELDANOR.Data.Models.Absence.Students;

namespace ELDANOR.Data.TransferModels
{
    /// <summary>A student's own absence as the app shows it: totals, registrations, per activity and per course.</summary>
    public class AppStudentStatistics
    {
        public AbsenceData StudentAbsence { get; set; }
        public List<RegisteredAbsence> StudentRegisteredAbsence { get; set; }
        public List<StudentActivityAbsence> StudentAbsencePrActivity { get; set; }
        public List<StudentCourseAbsence> StudentAbsencePrCourse { get; set; }
    }
}
