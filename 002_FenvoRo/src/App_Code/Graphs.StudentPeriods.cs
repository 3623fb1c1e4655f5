/*
 * Builds a student's report interval from the StudentDates resource query, whose first result
 * table holds the current education's dates and whose second holds the current school period's.
 * The two public methods differ only in the table index, the column prefix and the interval type
 * they pass to StudentPeriod, which starts from Everything's dates and overwrites them when the
 * table has a row.
 */
using System;
using System.Data;
using ELDANOR.Data.Models.Absence;
using Microsoft.Data.SqlClient;
using FenvoRo.My.Resources;

namespace FenvoRo.Dallefen.Graphs
{
    // The student's own periods, which the student's card of the statistics shows.
    public partial class ReportIntervalGenerator
    {
        /// <summary>The student's current education (Students' ELEV_I_SKOLEFORLOB dates), else everything.</summary>
        public static ReportInterval EducationPeriod(SqlConnection conn, string student)
        {
            return StudentPeriod(conn, student, 0, "current_education", ReportIntervalEnum.EducationPeriod);
        }

        /// <summary>The student's current school period (his first to his last lesson), else everything.</summary>
        public static ReportInterval SchoolPeriod(SqlConnection conn, string student)
        {
            return StudentPeriod(conn, student, 1, "current_schoolperiod", ReportIntervalEnum.SchoolPeriod);
        }

        private static ReportInterval StudentPeriod(SqlConnection conn, string student, int table, string column, ReportIntervalEnum type)
        {
            var interval = new ReportInterval { Type = type, FromDate = Everything.FromDate, ToDate = Everything.ToDate };
            // Disposes the connection it is given, so each call needs its own connection.
            using (conn)
            using (var command = new SqlCommand(Resources.StudentDates, conn))
            {
                // A null student is sent as an empty string, so the parameter always carries a
                // value.
                command.Parameters.AddWithValue("searchObject", student ?? "");
                var recordSet = new DataSet();
                new SqlDataAdapter(command).Fill(recordSet);
                if (recordSet.Tables.Count > table && recordSet.Tables[table].Rows.Count > 0)
                {
                    var row = recordSet.Tables[table].Rows[0];
                    // Column names come from the column argument, e.g. current_schoolperiod gives
                    // current_schoolperiod_startdate and current_schoolperiod_enddate; only the
                    // first row is read.
                    interval.FromDate = Convert.ToDateTime(row[column + "_startdate"]);
                    interval.ToDate = Convert.ToDateTime(row[column + "_enddate"]);
                }
            }
            return interval;
        }
    }
}
