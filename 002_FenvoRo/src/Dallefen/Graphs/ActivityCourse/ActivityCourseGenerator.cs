/*
 * Loads per-student absence figures for one activity within one course and date range. It runs the
 * ActivityCourse SQL from the resources and maps each row to AbsenceData.
 */
using Microsoft.Data.SqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using ELDANOR.Data.Models.Absence;

namespace FenvoRo.Dallefen.Graphs.ActivityCourse
{
    public class ActivityCourseGenerator
    {
        /// <summary>
        /// As in the other generators, endDate is widened to the last millisecond of its day, with
        /// DateTime2 keeping that precision.
        /// </summary>
        public static List<ELDANOR.Data.Models.Absence.AbsenceData> GenerateActivityCourse(string Activity, string Course, DateTime startDate, DateTime endDate, bool activeOnly)
        {
            return SqlUtils.ReadToModel(
                My.Resources.Resources.ActivityCourse, new List<SqlParameter>
            {
                new SqlParameter("Activity", Activity),
                new SqlParameter("activeOnly", activeOnly),
                new SqlParameter("startDate", startDate),
                new SqlParameter("endDate", endDate.Date.AddDays(1).AddMilliseconds(-1)) { DbType = DbType.DateTime2 },
                new SqlParameter("Course", Course)
            }, ReaderToActivityCourse);
        }

        private static AbsenceData ReaderToActivityCourse(DataRow row)
        {
            var hasNotes = false;

            // hasNotes is optional in the result set; when the column is absent, the value stays
            // false instead of throwing.
            if (row.Table.Columns.Contains("hasNotes"))
            {
                hasNotes = Convert.ToBoolean(row["hasNotes"]);
            }

            // The four counts, SLI_ID and TotalMinutes go through Convert.ToInt32 and must be
            // present, while the other fields use the SafeGet helpers. The two numeric flags
            // become true for any nonzero value.
            return new AbsenceData
            {
                Illegal = Convert.ToInt32(row["Illegal"]),
                Late = Convert.ToInt32(row["Late"]),
                Legal = Convert.ToInt32(row["Legal"]),
                Present = Convert.ToInt32(row["Present"]),
                login = Extensions.SafeGetString(row, "login"),
                name = Extensions.SafeGetString(row, "name"),
                SLI_ID = Convert.ToInt32(row["SLI_ID"]),
                TotalMinutes = Convert.ToInt32(row["TotalMinutes"]),
                Trend = (int)Extensions.SafeGetNumber(row, "trend"),
                IsActive = Convert.ToBoolean(row.SafeGetNumber("SLI_Student_Active")),
                reason = Extensions.SafeGetString(row, "reason"),
                hasNotes = hasNotes,
                ActiveOnActivity = Convert.ToBoolean(row.SafeGetNumber("ActiveOnActivity"))
            };
        }
    }
}
