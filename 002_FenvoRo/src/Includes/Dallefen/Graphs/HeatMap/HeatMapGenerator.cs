/*
 * Builds heat-map rows of lesson and absence counts by day number and start time, either for one
 * activity or for one student search value, over a date range. Both public methods build a
 * parameter list and pass it to Convert, which runs the chosen SQL resource through
 * SqlUtils.ReadToModel with the shared row mapper.
 */
using System.Collections.Generic;
using System.Data;
using System;
using Microsoft.Data.SqlClient;
using ELDANOR.Data.Models.Absence;

namespace FenvoRo.Dallefen.Graphs.HeatMap;

public class HeatMapGenerator
{

    /// <summary>
    /// activity is bound to searchObject as given. activeOnly is sent as well, which the student
    /// heat map does not do.
    /// </summary>
    public static List<HeatMapRow> GenerateActivityHeatMap(object activity, DateTime startDate, DateTime endDate, bool activeOnly)
    {
        var sql = My.Resources.Resources.ActivityHeatmap;

        List<SqlParameter> parameters =
        [
            new SqlParameter("searchObject", activity),
            new SqlParameter("activeOnly", activeOnly),
            new SqlParameter("startDate", startDate),
            new SqlParameter { DbType = DbType.DateTime2, ParameterName = "endDate", Value = endDate.Date.AddDays(1).AddMilliseconds(-1)},
        ];

        return Convert(sql, parameters);
    }
    /// <summary>
    /// Sends only searchObject, startDate and the widened endDate, with no activeOnly flag.
    /// </summary>
    public static List<HeatMapRow> GenerateStudentHeatMap(object searchString, DateTime startDate, DateTime endDate)
    {
        var sql = My.Resources.Resources.StudentHeatMap;

        List<SqlParameter> parameters =
        [
            new SqlParameter("searchObject", searchString),
            new SqlParameter("startDate", startDate),
            new SqlParameter { DbType = DbType.DateTime2, ParameterName = "endDate", Value = endDate.Date.AddDays(1).AddMilliseconds(-1)},
        ];

        return Convert(sql, parameters);
    }
    /// <summary>
    /// Inside this class the short name Convert resolves to this method, so System.Convert needs
    /// its full name here.
    /// </summary>
    private static List<HeatMapRow> Convert(string sql, List<SqlParameter> parameters)
    {
        return SqlUtils.ReadToModel(sql, parameters, ReaderToHeatmapRow);
    }

    /// <summary>
    /// The unboxing casts need each count column to arrive as a non-null int, or they throw
    /// InvalidCastException. StartTime uses ToString, so a DBNull start time becomes an empty
    /// string.
    /// </summary>
    private static HeatMapRow ReaderToHeatmapRow(DataRow row)
    {
        return new HeatMapRow
        {
            AbsenceLessons = (int)row["AbsenceLessons"],
            Lessons = (int)row["Lessons"],
            StartTime = row["StartTime"].ToString(),
            Day = (int)row["DayNumber"],
            Minutes = (int)row["TotalMinutes"],
            AbsenceMinutes = (int)row["AbsentMinutes"],
        };
    }
}
