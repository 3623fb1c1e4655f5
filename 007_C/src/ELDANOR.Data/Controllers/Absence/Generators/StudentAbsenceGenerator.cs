/*
 * Builds students' absence figures from the timetable and registration tables. The SQL pieces
 * LessonMinutes, AbsenceMinutes and LessonsFrom and the Parameters list are shared with other
 * generators, which place them in their own Select statements. GenerateStudentAbsencePrActivity
 * sums them per student, activity and activity type. GenerateStudentAbsence instead runs an
 * embedded SQL resource through ReadLessons, works out present minutes per lesson in code, and
 * compares the whole period with its last 14 days.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using Microsoft.Data.SqlClient;
using ELDANOR.Data.Models.Absence.Students;
using ELDANOR.Common.Absence;
using ELDANOR.Data.Models.Absence;

namespace ELDANOR.Data.Controllers.Absence.Generators
{
    public static partial class StudentAbsenceGenerator
    {
        /// <summary>
        /// The lessons' minutes of one lesson row and the minutes of it the student was absent: all of it for an
        /// approved or illegal absence (status 2, 3), the minutes too late for a late arrival (status 1).
        /// </summary>
        internal const string LessonMinutes = "DateDiff(minute, Absence_Stat_TimeTableNewEntries.RealStartDate, Absence_Stat_TimeTableNewEntries.RealEndDate)";

        /// <summary>
        /// For a 45-minute lesson, status 2 or 3 gives 45, and status 1 with TooLate 10 gives 10.
        /// Status 1 with TooLate 60 is capped at 45. No registration (a Null status) or any other
        /// status gives 0.
        /// </summary>
        internal const string AbsenceMinutes = @"Case
    When IsNull(Absence_Stat_Register.status, 0) In (2, 3) Then " + LessonMinutes + @"
    When Absence_Stat_Register.status = 1 And IsNull(Absence_Stat_Register.TooLate, 0) > " + LessonMinutes + " Then " + LessonMinutes + @"
    When Absence_Stat_Register.status = 1 Then IsNull(Absence_Stat_Register.TooLate, 0)
    Else 0 End";

        /// <summary>The students' lessons from the first day to the last (both whole), with the registrations, narrowed by the site's filter.</summary>
        internal const string LessonsFrom = @"
From Absence_Stat_TimeTable_Students
Join @SLI_IDs As SLI_IDs On SLI_IDs.ID = Absence_Stat_TimeTable_Students.SLI_ID
Join Absence_Stat_TimeTableNewEntries On Absence_Stat_TimeTableNewEntries.SkemaBegivenhed_ID = Absence_Stat_TimeTable_Students.SkemaBegivenhed_ID
    And Absence_Stat_TimeTableNewEntries.SkemaBrikkerAdminServers_ID = Absence_Stat_TimeTable_Students.SkemaBrikkerAdminServers_ID
Left Join Absence_Stat_Register On Absence_Stat_Register.SLI_ID = Absence_Stat_TimeTable_Students.SLI_ID
    And Absence_Stat_Register.SkemaBegivenhed_ID = Absence_Stat_TimeTable_Students.SkemaBegivenhed_ID
    And Absence_Stat_Register.SkemaBrikkerAdminServers_ID = Absence_Stat_TimeTable_Students.SkemaBrikkerAdminServers_ID
Left Join SLI On SLI.ID = Absence_Stat_TimeTable_Students.SLI_ID
Where
Absence_Stat_TimeTableNewEntries.RealStartDate >= @startDate
And Absence_Stat_TimeTableNewEntries.RealStartDate < @endDate
";

        internal static List<SqlParameter> Parameters(List<int> SLI_IDs, DateTime fromDate, DateTime toDate)
        {
            return new List<SqlParameter>
            {
                SQL.ConvertToSQLParameter(SLI_IDs, "SLI_IDs"),
                new SqlParameter("startDate", fromDate.Date),
                new SqlParameter("endDate", toDate.Date.AddDays(1)),
            };
        }

        /// <summary>Each student's offered and absent minutes per activity (hold) and activity type in the period.</summary>
        public static List<StudentActivityAbsence> GenerateStudentAbsencePrActivity(DbConnection conn, List<int> SLI_IDs, DateTime fromDate, DateTime toDate, string sqlInject)
        {
            // sqlInject is placed straight after the last Where condition, before Group By. It
            // must therefore be empty or continue the condition, as with a leading And.
            var sql = @"
Select Absence_Stat_TimeTable_Students.SLI_ID
, Absence_Stat_TimeTableNewEntries.Activity As activity
, Absence_Stat_TimeTableNewEntries.ActivityType As activityType
, Sum(" + LessonMinutes + @") As AvailableMinutes
, Sum(" + AbsenceMinutes + @") As AbsenceMinutes
" + LessonsFrom + (sqlInject ?? "") + @"
Group By Absence_Stat_TimeTable_Students.SLI_ID, Absence_Stat_TimeTableNewEntries.Activity, Absence_Stat_TimeTableNewEntries.ActivityType
";
            // A Null sum is read as 0.
            return conn.ReadToModelList(sql, Parameters(SLI_IDs, fromDate, toDate), row => new StudentActivityAbsence
            {
                SLI_ID = Convert.ToInt32(row["SLI_ID"]),
                activity = row.SafeGetString("activity"),
                activityType = row.SafeGetString("activityType"),
                AvailableMinutes = row["AvailableMinutes"] is DBNull ? 0 : Convert.ToDouble(row["AvailableMinutes"]),
                AbsenceMinutes = row["AbsenceMinutes"] is DBNull ? 0 : Convert.ToDouble(row["AbsenceMinutes"]),
            });
        }

        /// <summary>
        /// The student's lesson minutes from fromDate to toDate (both days included): all counted minutes and the minutes
        /// present (a late arrival takes its minutes off). Null when the student has no counted lesson in the period.
        /// </summary>
        public static AbsenceData GenerateStudentAbsence(DbConnection conn, int sliId, DateTime fromDate, DateTime toDate)
        {
            // The resource query gets the same half-open bounds: midnight of fromDate up to
            // midnight after toDate.
            var lessons = ReadLessons(conn, sliId, fromDate.Date, toDate.Date.AddDays(1));
            if (lessons.Count == 0)
            {
                return null;
            }

            var data = new AbsenceData();
            var recentTotal = 0;
            var recentPresent = 0;
            // The recent window is the last 14 days of the period: toDate and the 13 days before
            // it.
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

            // Trend is the overall absence percentage minus the recent one, rounded. For example,
            // 1000 minutes with 900 present is 10 %, and 200 recent minutes with 160 present is 20
            // %, so Trend is -10. A positive value means recent absence is lower. With no recent
            // minutes, Trend is not set.
            if (data.TotalMinutes > 0 && recentTotal > 0)
            {
                var absence = 100.0 * (data.TotalMinutes - data.Present) / data.TotalMinutes;
                var recentAbsence = 100.0 * (recentTotal - recentPresent) / recentTotal;
                data.Trend = (int)Math.Round(absence - recentAbsence);
            }

            return data;
        }

        /// <summary>
        /// One lesson as ReadLessons reports it, in whole minutes.
        /// </summary>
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
            // Only the first table of the result is read.
            foreach (DataRow row in SqlHandler.FillDataSet(cmd).Tables[0].Rows)
            {
                // A lesson with no end time is left out of every total.
                if (row["RealEndDate"] == DBNull.Value)
                {
                    continue;
                }

                var start = (DateTime)row["RealStartDate"];
                // The cast to int drops partial minutes, so 44.5 minutes count as 44.
                var minutes = (int)((DateTime)row["RealEndDate"] - start).TotalMinutes;
                var present = minutes;
                if (row["status"] != DBNull.Value)
                {
                    // status holds AbsenceCodes values. A code not listed here, like a Null
                    // status, leaves the whole lesson present.
                    switch ((AbsenceCodes)(int)row["status"])
                    {
                        case AbsenceCodes.TooLate:
                            var late = row["TooLate"] == DBNull.Value ? 0 : (int)row["TooLate"];
                            // Presence never goes below zero, so a 45-minute lesson with 50
                            // minutes late counts 0 minutes present.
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
