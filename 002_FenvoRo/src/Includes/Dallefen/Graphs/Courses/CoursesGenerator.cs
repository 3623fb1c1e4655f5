/*
 * Loads course lists for a date range from three SQL texts kept as resources. Each is read through
 * SqlUtils.ReadToModel with the one row mapper below. The methods differ only in the resource they
 * pick and in whether a searchObject parameter is added.
 */
using System;
using Microsoft.Data.SqlClient;
using System.Collections.Generic;
using System.Data;
using ELDANOR.Data.Models.Absence;

namespace FenvoRo.Dallefen.Graphs.Courses;

public class CoursesGenerator
{
    public static List<CourseType> GenerateActivityCourses(string searchObject, DateTime startDate, DateTime endDate, bool activeOnly)
    {
        var sql = My.Resources.Resources.ActivityCourses;

        // startDate is sent with any time part it has. endDate is cut to its date and moved to
        // 23:59:59.999, so an end of 09:15 on a day covers that whole day. DbType.DateTime2 keeps
        // the .999 exact, where SQL Server's datetime type would round it up to the next midnight.
        List<SqlParameter> parameters =
        [
            new SqlParameter("startDate", startDate),
            new SqlParameter { DbType = DbType.DateTime2, ParameterName = "endDate", Value = endDate.Date.AddDays(1).AddMilliseconds(-1) },
            new SqlParameter("searchObject", searchObject),
            new SqlParameter("activeOnly", activeOnly),
        ];

        return SqlUtils.ReadToModel(sql, parameters, ReaderRowToCourse);
    }
    /// <summary>
    /// Works like the activity query but over all courses, with no searchObject parameter and the
    /// same end-of-day widening.
    /// </summary>
    public static List<CourseType> GenerateAllCourses(DateTime startDate, DateTime endDate, bool activeOnly)
    {
        var sql = My.Resources.Resources.AllCources;
        List<SqlParameter> parameters =
        [
            new SqlParameter("startDate", startDate),
            new SqlParameter { DbType = DbType.DateTime2, ParameterName = "endDate", Value = endDate.Date.AddDays(1).AddMilliseconds(-1) },
            new SqlParameter("activeOnly", activeOnly),
        ];

        return SqlUtils.ReadToModel(sql, parameters, ReaderRowToCourse);
    }
    /// <summary>
    /// Takes the same parameters as GenerateActivityCourses, including searchObject, but runs the
    /// MyCources resource.
    /// </summary>
    public static List<CourseType> GenerateMyCourses(string searchObject, DateTime startDate, DateTime endDate, bool activeOnly)
    {
        var sql = My.Resources.Resources.MyCources;
        List<SqlParameter> parameters =
        [
            new SqlParameter("startDate", startDate),
            new SqlParameter { DbType = DbType.DateTime2, ParameterName = "endDate", Value = endDate.Date.AddDays(1).AddMilliseconds(-1) },
            new SqlParameter("searchObject", searchObject),
            new SqlParameter("activeOnly", activeOnly),
        ];

        return SqlUtils.ReadToModel(sql, parameters, ReaderRowToCourse);
    }
    /// <summary>
    /// String columns go through SafeGetString. lastdate is converted directly, so each row needs a
    /// value there that Convert.ToDateTime accepts.
    /// </summary>
    private static CourseType ReaderRowToCourse(DataRow row)
    {
        return new CourseType
        {
            Activity = row.SafeGetString("activity"),
            ActivityType = row.SafeGetString("activityType"),
            Course = row.SafeGetString("course"),
            CourseLevel = row.SafeGetString("courseLevel"),
            Description = row.SafeGetString("description"),
            LastDate = Convert.ToDateTime(row["lastdate"]),
        };
    }
}
