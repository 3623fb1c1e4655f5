using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using ELDANOR.Common.Absence;
using ELDANOR.Data.Models.Absence;

namespace ELDANOR.Data.Controllers.Absence.Generators
{
    public static class StudentAbsenceGenerator
    {
        /// <summary>
        /// The student's lesson minutes from fromDate to toDate (both days included): all counted minutes and the minutes
        /// present (a late arrival takes its minutes off). Null when the student has no counted lesson in the period.
        /// </summary>
        public static AbsenceData GenerateStudentAbsence(DbConnection conn, int sliId, DateTime fromDate, DateTime toDate)
        {
            var lessons = ReadLessons(conn, sliId, fromDate.Date, toDate.Date.AddDays(1));
            if (lessons.Count == 0)
            {
                return null;
            }

            var data = new AbsenceData();
            var recentTotal = 0;
            var recentPresent = 0;
            var recentFrom = toDate.Date.AddDays(-13);
            foreach (var lesson in lessons)
            {
                data.TotalMinutes += lesson.Minutes;
                data.Present += lesson.Present;
                if (lesson.Start >= recentFrom)
                {
                    recentTotal += lesson.Minutes;
                    recentPresent += lesson.Present;
                }
            }

            if (data.TotalMinutes > 0 && recentTotal > 0)
            {
                var absence = 100.0 * (data.TotalMinutes - data.Present) / data.TotalMinutes;
                var recentAbsence = 100.0 * (recentTotal - recentPresent) / recentTotal;
                data.Trend = (int)Math.Round(absence - recentAbsence);
            }

            return data;
        }

        private class Lesson
        {
            public DateTime Start;
            public int Minutes;
            public int Present;
        }

        private static List<Lesson> ReadLessons(DbConnection conn, int sliId, DateTime fromDate, DateTime toDate)
        {
            var cmd = conn.CreateCommand();
            cmd.CommandText = Helper.LoadResourceAsString("Absence.Generators.StudentAbsence.sql");
            cmd.Parameters.Add(new Microsoft.Data.SqlClient.SqlParameter { ParameterName = "@sliId", Value = sliId, SqlDbType = SqlDbType.Int });
            cmd.Parameters.Add(new Microsoft.Data.SqlClient.SqlParameter { ParameterName = "@fromDate", Value = fromDate, SqlDbType = SqlDbType.DateTime });
            cmd.Parameters.Add(new Microsoft.Data.SqlClient.SqlParameter { ParameterName = "@toDate", Value = toDate, SqlDbType = SqlDbType.DateTime });
            cmd.Parameters.Add(new Microsoft.Data.SqlClient.SqlParameter { ParameterName = "@today", Value = DateTime.Today, SqlDbType = SqlDbType.DateTime });

            var lessons = new List<Lesson>();
            foreach (DataRow row in SqlHandler.FillDataSet(cmd).Tables[0].Rows)
            {
                if (row["RealEndDate"] == DBNull.Value)
                {
                    continue;
                }

                var start = (DateTime)row["RealStartDate"];
                var minutes = (int)((DateTime)row["RealEndDate"] - start).TotalMinutes;
                var present = minutes;
                if (row["status"] != DBNull.Value)
                {
                    switch ((AbsenceCodes)(int)row["status"])
                    {
                        case AbsenceCodes.TooLate:
                            var late = row["TooLate"] == DBNull.Value ? 0 : (int)row["TooLate"];
                            present = Math.Max(0, minutes - late);
                            break;
                        case AbsenceCodes.ApprovedAbsence:
                        case AbsenceCodes.IllegalAbsence:
                            present = 0;
                            break;
                    }
                }

                lessons.Add(new Lesson { Start = start, Minutes = minutes, Present = present });
            }

            return lessons;
        }
    }
}
