/*
 * Holds a student's absence data for one day: the minutes offered and missed on a date, a subtype
 * that adds the reasons recorded by student, administration and teacher, and the student's
 * identity and contact-person records.
 */
using System;

namespace ELDANOR.Data.Models.Absence.Students
{
    /// <summary>A student's offered and absent minutes on one day.</summary>
    public class StudentAbsenceDay
    {
        public DateTime Date { get; set; }
        /// <summary>
        /// Both counts are doubles, so part minutes are kept, and this type does not check
        /// AbsenceMinutes against AvailableMinutes.
        /// </summary>
        public double AvailableMinutes { get; set; }
        public double AbsenceMinutes { get; set; }
    }

    /// <summary>A student's day with the reasons given for the absence.</summary>
    public class StudentAbsenceDayWithReasons : StudentAbsenceDay
    {
        public string[] StudentReasons { get; set; }
        public string[] AdminReasons { get; set; }
        public string[] TeacherReasons { get; set; }
    }

    public class StudentInfo
    {
        public int SLI_ID { get; set; }
        public string Username { get; set; }
        public string fullName { get; set; }
        public string ssn { get; set; }
        /// <summary>
        /// These two arrays are kept separately, and nothing here ties their lengths or order to
        /// each other.
        /// </summary>
        public string[] activites { get; set; }
        public string[] activityTypes { get; set; }
        public string categorycode { get; set; }
    }

    public class ContactPersonInfo
    {
        public string municipalCode { get; set; }
        public string contactFullName { get; set; }
    }
}
