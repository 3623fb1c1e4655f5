/*
 * Builds activity lists and per-student absence tables for the graphs by running SQL and mapping
 * each row to a model. Two methods each run one SQL text from the resources.
 * GetCourseActivitiesStudentAbsence first lists the distinct activities of a course, then runs one
 * more query per activity and attaches its rows. Each method turns endDate into the last moment of
 * that day, so the whole end day is included in the query.
 */
using Microsoft.Data.SqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using ELDANOR.Data.Models.Absence;

namespace FenvoRo.Dallefen.Graphs.Activites
{
    public class ActivitesGenerator
    {
        public static List<TeacherActivity> GenerateCourseActivities(string searchObject, DateTime startDate, DateTime endDate, bool activeOnly)
        {
            string selectSql = My.Resources.Resources.CourseActivities;
            // endDate becomes the last millisecond of its own day; for example, an endDate at
            // 14:30 yields 23:59:59.999 on that day. DateTime2 keeps the .999, which SQL datetime
            // would round up to midnight of the next day.
            List<SqlParameter> parameters = new List<SqlParameter>
            {
                new SqlParameter("startDate", startDate),
                new SqlParameter("endDate", endDate.Date.AddDays(1).AddMilliseconds(-1)) { DbType = DbType.DateTime2 },
                new SqlParameter("searchObject", searchObject),
                new SqlParameter("activeOnly", activeOnly),
            };

            return SqlUtils.ReadToModel(selectSql, parameters, ReaderToActivity);
        }

        public static List<TeacherActivity> GenerateMyActivities(string username, DateTime startDate, DateTime endDate, bool activeOnly)
        {
            string selectSql = My.Resources.Resources.MyActivities;
            List<SqlParameter> parameters = new List<SqlParameter>
            {
                new SqlParameter("startDate", startDate),
                new SqlParameter("endDate", endDate.Date.AddDays(1).AddMilliseconds(-1)) { DbType = DbType.DateTime2 },
                new SqlParameter("searchObject", username),
                new SqlParameter("activeOnly", activeOnly),
            };

            return SqlUtils.ReadToModel(selectSql, parameters, ReaderToActivity);
        }

        /// <summary>
        /// Returns the course with one ActivityModel per distinct activity, each holding the
        /// CourseActivitiesAbsence rows for that activity. A course with no activities gives an
        /// empty list.
        /// </summary>
        public static CourseActivitiesModel GetCourseActivitiesStudentAbsence(string searchObject, DateTime startDate, DateTime endDate, bool activeOnly)
        {
            string selectSql = @"Select distinct Absence_Stat_TimeTableNewEntries.Activity from Absence_Stat_TimeTableNewEntries where Absence_Stat_TimeTableNewEntries.Course = @searchObject";
            List<SqlParameter> parameters = new List<SqlParameter>
            {
                new SqlParameter("startDate", startDate),
                new SqlParameter("endDate", endDate.Date.AddDays(1).AddMilliseconds(-1)) { DbType = DbType.DateTime2 },
                new SqlParameter("searchObject", searchObject),
                new SqlParameter("activeOnly", activeOnly),
            };
            var activityModels = SqlUtils.ReadToModel(selectSql, parameters, ReaderToCourseActivitiesModel);
            // One query runs per activity, so n activities cost n + 1 round trips. Each result
            // replaces the null courseActivityTable that the reader set.
            for (int i = 0; i <= activityModels.Count - 1; i++)
            {
                string selectSql1 = My.Resources.Resources.CourseActivitiesAbsence;
                List<SqlParameter> parameters1 = new List<SqlParameter>
                {
                    new SqlParameter("startDate", startDate),
                    new SqlParameter("endDate", endDate.Date.AddDays(1).AddMilliseconds(-1)) { DbType = DbType.DateTime2 },
                    new SqlParameter("searchObject", searchObject),
                    new SqlParameter("activity", activityModels[i].activity),
                };

                var courseActivityTables = SqlUtils.ReadToModel(selectSql1, parameters1, ReaderToCourseActivityTable);
                activityModels[i].courseActivityTable = courseActivityTables;
            }

            return new CourseActivitiesModel { course = searchObject, activities = activityModels };
        }

        /// <summary>
        /// Convert.ToString of null gives an empty string and Convert.ToDateTime of null gives
        /// DateTime.MinValue, so missing values come out as those instead of null.
        /// </summary>
        private static TeacherActivity ReaderToActivity(DataRow row)
        {
            return new TeacherActivity
            {
                Activity = Convert.ToString(row["Activity"] == DBNull.Value ? null : row["Activity"]),
                Description = Convert.ToString(row["ActivityDescription"] == DBNull.Value ? null : row["ActivityDescription"]),
                LastDate = Convert.ToDateTime(row["lastdate"] == DBNull.Value ? null : row["lastdate"]),
                ActivityType = Convert.ToString(row["ActivityType"] == DBNull.Value ? null : row["ActivityType"]),
            };
        }

        private static ActivityModel ReaderToCourseActivitiesModel(DataRow row)
        {
            return new ActivityModel()
            {
                activity = Convert.ToString(row["activity"]),
                courseActivityTable = null,
            };
        }

        /// <summary>
        /// All three numeric columns must be non-null, since Convert.ToInt32 throws on DBNull.
        /// </summary>
        private static CourseActivityTable ReaderToCourseActivityTable(DataRow row)
        {
            return new CourseActivityTable()
            {
                AbsencePercent = Convert.ToInt32(row["AbsencePercent"]),
                AbsenceMinutes = Convert.ToInt32(row["AbsenceMinutes"]),
                AvailableMinutes = Convert.ToInt32(row["AvailableMinutes"]),
                StudentName = Convert.ToString(row["StudentName"]),
            };
        }
    }
}
