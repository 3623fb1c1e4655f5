/*
 * Loads per-student absence details for one search value and date range. It runs a SQL text from
 * the resources and maps each row of the first result table into an AbsenceDataExtended. Counts,
 * identity columns and the active flag must be present. The optional date columns and age go
 * through SafeDate and SafeInt, which turn DBNull into null.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Microsoft.Data.SqlClient;
using ELDANOR.Data.Models.Absence;

namespace FenvoRo.Dallefen.Graphs.Reports
{
    public class ReportsGenerator
    {
        public static AbsenceDataExtended[] GetCourseDetails(string searchObject, DateTime startDate, DateTime endDate)
        {
            string sql = My.Resources.Resources.ReportCourseDetails;
            var parameters = new List<SqlParameter>()
            {
                new SqlParameter("startDate", startDate),
                new SqlParameter() { DbType = DbType.DateTime2, ParameterName = "endDate", Value = endDate.Date.AddDays(1).AddMilliseconds(-1) },
                new SqlParameter("searchObject", searchObject)
            };
            return SqlUtils.ReadSqlDataset(sql, parameters).Tables[0]
                .Rows.Cast<DataRow>().Select(row => RowToItem(row)).ToArray();
        }


        private static AbsenceDataExtended RowToItem(DataRow row)
        {
            return new AbsenceDataExtended()
            {
                Illegal = Convert.ToInt32(row["Illegal"]),
                Late = Convert.ToInt32(row["Late"]),
                Legal = Convert.ToInt32(row["Legal"]),
                Present = Convert.ToInt32(row["Present"]),
                login = Convert.ToString(row["login"]),
                name = Convert.ToString(row["name"]),
                SLI_ID = Convert.ToInt32(row["SLI_ID"]),
                IsActive = Convert.ToBoolean(row["SLI_Student_Active"]),
                TotalMinutes = Convert.ToInt32(row["TotalMinutes"]),
                Accept = SafeDate(row, "Accept"),
                Age = SafeInt(row, "age"),
                Bekymringsbrev = SafeDate(row, "Bekymringsbrev"),
                F1 = SafeDate(row, "F1"),
                F2 = SafeDate(row, "F2"),
                Handlingsplan = SafeDate(row, "Handlingsplan"),
                SchoolCommunityHome = SafeDate(row, "SchoolCommunityHome"),
                Birthday = Convert.ToDateTime(row["Birthday"] != DBNull.Value ? row["Birthday"] : DateTime.MinValue)
            };
        }


        private static DateTime? SafeDate(DataRow row, string name)
        {
            // The unboxing cast needs the column to hold a DateTime when it is not DBNull.
            return row[name] == DBNull.Value ? null : (DateTime?)row[name];
        }

        private static int? SafeInt(DataRow row, string name)
        {
            // The unboxing cast needs an Int32 column, so a bigint or decimal age would throw
            // InvalidCastException.
            return row[name] == DBNull.Value ? null : (int?)row[name];
        }
    }
}
