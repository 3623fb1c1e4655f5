using System;

namespace ELDANOR.Data.Models.Absence
{
    /// <summary>A period absence is counted over.</summary>
    public class ReportInterval
    {
        public ReportIntervalEnum Type { get; set; }
        public DateTime FromDate { get; set; }
        public DateTime ToDate { get; set; }
    }

    /// <summary>The kinds of period absence is counted over (stored by number in TimeIntervalForCalculation).</summary>
    public enum ReportIntervalEnum
    {
        Everything,
        ThisMonth,
        LastMonth,
        Last8Weeks,
        Last7Days,
        Last30Days,
        CurrentSemester,
        SchoolPeriod,
        Education,
        EducationPeriod,
        ThisYear,
        Month_Current_Year,
        Interval,
        Specific,
        CustomInterval,
        Default
    }
}
