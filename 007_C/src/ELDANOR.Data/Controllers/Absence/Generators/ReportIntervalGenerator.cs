/*
 * Turns an interval kind into a concrete date range for the absence reports and statistics. The
 * static properties and the three small methods are shortcuts into GetStudentInterval. The
 * calendar kinds need no database, while the semester and period kinds read their start date
 * through the connection.
 */
using System;
using System.Data.Common;
using ELDANOR.Data.Models.Absence;

namespace ELDANOR.Data.Controllers.Absence.Generators
{
    public static partial class ReportIntervalGenerator
    {
        /// <summary>
        /// These are expression-bodied, so each read recomputes the range from the current day
        /// rather than fixing it once.
        /// </summary>
        public static ReportInterval Everything => GetStudentInterval(null, null, ReportIntervalEnum.Everything);
        public static ReportInterval ThisMonth => GetStudentInterval(null, null, ReportIntervalEnum.ThisMonth);
        public static ReportInterval LastMonth => GetStudentInterval(null, null, ReportIntervalEnum.LastMonth);
        public static ReportInterval Last7Days => GetStudentInterval(null, null, ReportIntervalEnum.Last7Days);
        public static ReportInterval Last30Days => GetStudentInterval(null, null, ReportIntervalEnum.Last30Days);
        public static ReportInterval Last8Weeks => GetStudentInterval(null, null, ReportIntervalEnum.Last8Weeks);

        public static ReportInterval EducationPeriod(DbConnection conn, string username) => GetStudentInterval(conn, username, ReportIntervalEnum.EducationPeriod);
        public static ReportInterval SchoolPeriod(DbConnection conn, string username) => GetStudentInterval(conn, username, ReportIntervalEnum.SchoolPeriod);
        public static ReportInterval CurrentSemester(DbConnection conn) => GetStudentInterval(conn, null, ReportIntervalEnum.CurrentSemester);

        /// <summary>The period a student's absence is counted over, for the interval kind of the settings.</summary>
        public static ReportInterval GetStudentInterval(DbConnection conn, string username, ReportIntervalEnum type)
        {
            var today = DateTime.Today;
            switch (type)
            {
                case ReportIntervalEnum.ThisMonth:
                    // The last day of the month is the first of the next month minus one day,
                    // which works for months of any length.
                    return new ReportInterval { Type = type, FromDate = new DateTime(today.Year, today.Month, 1), ToDate = new DateTime(today.Year, today.Month, 1).AddMonths(1).AddDays(-1) };
                case ReportIntervalEnum.LastMonth:
                    var first = new DateTime(today.Year, today.Month, 1).AddMonths(-1);
                    return new ReportInterval { Type = type, FromDate = first, ToDate = first.AddMonths(1).AddDays(-1) };
                case ReportIntervalEnum.Last7Days:
                    // Parameters includes the end day whole, so a range passed to it covers eight
                    // calendar days: the seven before today and today.
                    return new ReportInterval { Type = type, FromDate = today.AddDays(-7), ToDate = today };
                case ReportIntervalEnum.Last30Days:
                    return new ReportInterval { Type = type, FromDate = today.AddDays(-30), ToDate = today };
                case ReportIntervalEnum.Last8Weeks:
                    // (DayOfWeek + 6) % 7 numbers Monday 0 to Sunday 6, so adding 6 minus that
                    // lands on the Sunday that closes the current Monday-based week. On a
                    // Wednesday that is 4 days ahead, and on a Sunday it is 0. Going back 55 days
                    // from that Sunday reaches a Monday, which gives eight whole weeks.
                    var lastSaturday = today.AddDays(7 - (((int)today.DayOfWeek + 6) % 7) - 1);
                    return new ReportInterval { Type = type, FromDate = lastSaturday.AddDays(-55), ToDate = lastSaturday };
                case ReportIntervalEnum.ThisYear:
                    return new ReportInterval { Type = type, FromDate = new DateTime(today.Year, 1, 1), ToDate = today };
                case ReportIntervalEnum.CurrentSemester:
                case ReportIntervalEnum.SchoolPeriod:
                case ReportIntervalEnum.EducationPeriod:
                case ReportIntervalEnum.Education:
                    // All four kinds start at the date Settings returns for the connection and
                    // username and end today. CurrentSemester passes a null username.
                    return new ReportInterval { Type = type, FromDate = Settings.GetSemesterStartdate(conn, username), ToDate = today };
                default:
                    // Any other kind, Everything included, becomes Everything from a fixed start
                    // date.
                    return new ReportInterval { Type = ReportIntervalEnum.Everything, FromDate = new DateTime(2010, 1, 1), ToDate = today };
            }
        }
    }
}
