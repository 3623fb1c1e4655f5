namespace ELDANOR.Data.Models.Absence.Students
{
    /// <summary>A student's days in a period.</summary>
    public class StudentDays
    {
        public StudentInfo Info { get; set; }
        public StudentAbsenceDayWithReasons[] Days { get; set; }
    }

    /// <summary>A student's offered and absent minutes on the lessons of one activity (hold) in a period.</summary>
    public class StudentActivityAbsence
    {
        public int SLI_ID { get; set; }
        public string activity { get; set; }
        public string activityType { get; set; }
        public double AvailableMinutes { get; set; }
        public double AbsenceMinutes { get; set; }
    }
}

namespace ELDANOR.Data.Models.Absence.Students
{
    /// <summary>A student's offered and absent minutes in one course.</summary>
    public class StudentCourseAbsence
    {
        public int SLI_ID { get; set; }
        public string course { get; set; }
        public string description { get; set; }
        public double AvailableMinutes { get; set; }
        public double AbsenceMinutes { get; set; }
    }
}
