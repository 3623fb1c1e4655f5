/*
 * Reads per-user location and absence minute totals for a date range from the SchoolGeoMap SQL
 * resource and maps each row into a UserLocation.
 */
using System;
using Microsoft.Data.SqlClient;
using System.Collections.Generic;
using System.Data;
using ELDANOR.Data.Models.Absence;

namespace FenvoRo.Dallefen.Graphs.GeoMap;

public class GeoMapGenerator
{
    /// <summary>
    /// endDate is widened to 23:59:59.999 of its day and sent as DateTime2 so it stays on that day.
    /// activeOnly goes to the SQL as given.
    /// </summary>
    public static List<UserLocation> Generate(DateTime startDate, DateTime endDate, bool activeOnly)
    {
        var sql = My.Resources.Resources.SchoolGeoMap;
        List<SqlParameter> parameters =
        [
            new SqlParameter("startDate", startDate),
            new SqlParameter { DbType = DbType.DateTime2, ParameterName = "endDate", Value = endDate.Date.AddDays(1).AddMilliseconds(-1)},
            new SqlParameter("activeOnly", activeOnly),
        ];

        return SqlUtils.ReadToModel(sql, parameters, ReaderToUserLocation);
    }

    /// <summary>
    /// There is no DBNull check, so SLI_ID, the coordinates and both minute totals must come back
    /// as non-null numbers. The string columns turn DBNull into an empty string through
    /// Convert.ToString.
    /// </summary>
    private static UserLocation ReaderToUserLocation(DataRow row)
    {
        return new UserLocation
        {
            sli_id = Convert.ToInt32(row["SLI_ID"]),
            latitude = Convert.ToDouble(row["latitude"]),
            longtitude = Convert.ToDouble(row["longtitude"]),
            zip = Convert.ToString(row["zipcode"]),
            city = Convert.ToString(row["city"]),
            username = Convert.ToString(row["UserName"]),
            absence = Convert.ToDouble(row["TotalMinutesAbsent"]),
            minutes = Convert.ToDouble(row["TotalMinutes"]),
            fullName = Convert.ToString(row["FullName"]),
        };
    }
}
