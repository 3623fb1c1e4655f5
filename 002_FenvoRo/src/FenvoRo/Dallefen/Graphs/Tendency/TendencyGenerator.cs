/*
 * Runs absence-statistics queries stored in Resources for an activity, a course, a student, a
 * teacher, the whole school or a single day. It maps the returned DataSet into an
 * AbsenceDaysResult. The activity, course, student and teacher queries must return four tables,
 * which GetFutureChartResult reads: table 0 is a single row of past totals, table 1 holds per-day
 * rows, table 2 is a single row of future totals, and table 3 holds trend rows. The school and
 * single-day queries are read only as per-day rows from table 0, leaving Trend, Future and Past
 * unset. Every range widens endDate to the last millisecond of its day.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Microsoft.Data.SqlClient;
using ELDANOR.Data.Models.Absence.Tendency;
using FenvoRo.My.Resources;

namespace FenvoRo.Dallefen.Graphs.Tendency
{
    public class TendencyGenerator
    {
        /// <summary>
        /// The activity is bound as "activity", while the course, student and teacher methods bind
        /// their key as "searchObject".
        /// </summary>
        public static AbsenceDaysResult GenerateActivtyTendency(string activity, DateTime startDate, DateTime endDate, bool activeOnly)
        {
            string trendRequest = Resources.ActivityTendency;
            var parameters = new List<SqlParameter>()
            {
                new SqlParameter("startDate", startDate),
                new SqlParameter
                {
                    DbType = DbType.DateTime2,
                    ParameterName = "endDate",
                    Value = endDate.Date.AddDays(1).AddMilliseconds(-1)
                },
                new SqlParameter("activeOnly", activeOnly),
                new SqlParameter("activity", activity)
            };
            return GetFutureChartResult(SqlUtils.ReadSqlDataset(trendRequest, parameters));
        }

        public static AbsenceDaysResult GenerateCourseTendency(string course, DateTime startDate, DateTime endDate, bool activeOnly)
        {
            string trendRequest = Resources.CourseTendency;
            var parameters = new List<SqlParameter>()
            {
                new SqlParameter("searchObject", course),
                new SqlParameter("activeOnly", activeOnly),
                new SqlParameter("startDate", startDate),
                new SqlParameter
                {
                    DbType = DbType.DateTime2,
                    ParameterName = "endDate",
                    Value = endDate.Date.AddDays(1).AddMilliseconds(-1)
                }
            };
            return GetFutureChartResult(SqlUtils.ReadSqlDataset(trendRequest, parameters));
        }

        /// <summary>
        /// Only table 0 is read, as per-day events, so Trend, Future and Past stay unset.
        /// </summary>
        public static AbsenceDaysResult GenerateSchoolTendency(DateTime startDate, DateTime endDate, bool activeOnly)
        {
            string trendRequest = Resources.SchoolTendency;
            var parameters = new List<SqlParameter>()
            {
                new SqlParameter("activeOnly", activeOnly),
                new SqlParameter("startDate", startDate),
                new SqlParameter
                {
                    DbType = DbType.DateTime2,
                    ParameterName = "endDate",
                    Value = endDate.Date.AddDays(1).AddMilliseconds(-1)
                }
            };
            var dataset = SqlUtils.ReadSqlDataset(trendRequest, parameters);
            return new AbsenceDaysResult
            {
                Events = GetEvents(dataset, 0),
            };
        }

        /// <summary>
        /// Unlike the other tendency methods, this one sends no activeOnly parameter.
        /// </summary>
        public static AbsenceDaysResult GenerateStudentTendency(string student, DateTime startDate, DateTime endDate)
        {
            string trendRequest = Resources.StudentTendency;
            var parameters = new List<SqlParameter>()
            {
                new SqlParameter("searchObject", student),
                new SqlParameter("startDate", startDate),
                new SqlParameter
                {
                    DbType = DbType.DateTime2,
                    ParameterName = "endDate",
                    Value = endDate.Date.AddDays(1).AddMilliseconds(-1)
                }
            };
            return GetFutureChartResult(SqlUtils.ReadSqlDataset(trendRequest, parameters));
        }

        public static AbsenceDaysResult GenerateTeacherTendency(string teacher, DateTime startDate, DateTime endDate, bool activeOnly)
        {
            string trendRequest = Resources.TeacherTendency;
            var parameters = new List<SqlParameter>()
            {
                new SqlParameter("startDate", startDate),
                new SqlParameter
                {
                    DbType = DbType.DateTime2,
                    ParameterName = "endDate",
                    Value = endDate.Date.AddDays(1).AddMilliseconds(-1)
                },
                new SqlParameter("searchObject", teacher),
                new SqlParameter("activeOnly", activeOnly)
            };
            return GetFutureChartResult(SqlUtils.ReadSqlDataset(trendRequest, parameters));
        }

        public static AbsenceDaysResult TodaysAbsence(bool activeOnly)
        {
            // Uses the server's local clock.
            return TodaysAbsence(DateTime.Now, activeOnly);
        }

        /// <summary>
        /// Only the date part of today is used: startDate is midnight and endDate is 23:59:59.999
        /// on the same day.
        /// </summary>
        public static AbsenceDaysResult TodaysAbsence(DateTime today, bool activeOnly)
        {
            string trendRequest = Resources.SchoolTodaysAbsence;
            DateTime date = today;
            var parameters = new List<SqlParameter>()
            {
                new SqlParameter("startDate", date.Date),
                new SqlParameter
                {
                    DbType = DbType.DateTime2,
                    ParameterName = "endDate",
                    Value = date.Date.AddDays(1).AddMilliseconds(-1)
                },
                new SqlParameter("activeOnly", activeOnly),
            };
            var dataset = SqlUtils.ReadSqlDataset(trendRequest, parameters);
            return new AbsenceDaysResult
            {
                Events = GetEvents(dataset, 0),
            };
        }

        /// <summary>
        /// Maps one table's rows to AbsenceDay and sorts them by Day, ascending. Table 0 is used
        /// for school and single-day results, and table 1 for the four-table results.
        /// </summary>
        private static List<AbsenceDay> GetEvents(DataSet dataset, int tableIndex)
        {
            return dataset.Tables[tableIndex].Rows.Cast<DataRow>()
                .Select(row => RowToFutureEvent(row))
                .OrderBy(futureEvent => futureEvent.Day)
                .ToList();
        }

        private static AbsenceDaysResult GetFutureChartResult(DataSet dataset)
        {
            return new AbsenceDaysResult
            {
                Events = GetEvents(dataset, 1),
                Trend = GetTrendInfo(dataset),
                Future = GetFutureInfo(dataset),
                Past = GetPastInfo(dataset)
            };
        }

        private static FutureInfo GetFutureInfo(DataSet dataset)
        {
            // Expects at least one row; an empty table makes the Rows[0] indexer throw.
            var row = dataset.Tables[2].Rows[0];
            var result = new FutureInfo
            {
                Minutes = Convert.ToInt32(row["minutes"]),
                LessonCount = Convert.ToInt32(row["lessoncount"]),
            };
            // maxdate is read only when lessoncount is nonzero, so a DBNull maxdate with no
            // lessons gives a null end date. With lessons, maxdate must hold a DateTime, or the
            // cast throws.
            result.FutureEndDate = result.LessonCount == 0 ? null : (DateTime?)row["maxdate"];
            return result;
        }

        private static PastInfo GetPastInfo(DataSet dataset)
        {
            var row = dataset.Tables[0].Rows[0];
            var result = new PastInfo
            {
                Minutes = Convert.ToInt32(row["minutes"]),
                AbsenceMinutes = Convert.ToInt32(row["absminutes"])
            };
            return result;
        }

        private static TrendInfo GetTrendInfo(DataSet dataset)
        {
            // Each row overwrites Trend, so the last row wins. An empty table leaves Trend
            // unassigned.
            var rows = dataset.Tables[3].Rows;
            var result = new TrendInfo();
            foreach (DataRow row in rows)
            {
                result.Trend = Convert.ToDouble(row["trend"]);
            }
            return result;
        }

        private static AbsenceDay RowToFutureEvent(DataRow row)
        {
            // The percentage is computed in decimal: 45 absence minutes out of 180 gives 25.0. A
            // row with zero minutes throws on division. Illegal, Late and Legal fall back to 0
            // when the query has no such column, so queries without those columns still map.
            return new AbsenceDay
            {
                Day = Convert.ToDateTime(row["realdate"]),
                AbsenceMinutes = Convert.ToInt32(row["absminutes"]),
                AbsencePercent = (double)(Convert.ToDecimal(row["absminutes"]) / Convert.ToDecimal(row["minutes"]) * 100),
                Minutes = Convert.ToInt32(row["minutes"]),
                Illegal = Convert.ToInt32(row.Table.Columns.Contains("Illegal")?row["Illegal"]:0),
                Late = Convert.ToInt32(row.Table.Columns.Contains("Late")?row["Late"]:0),
                Legal = Convert.ToInt32(row.Table.Columns.Contains("Legal")?row["Legal"]:0)
            };
        }
    }
}
