using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Threading.Tasks;
using ELDANOR.Common;
using ELDANOR.Data.Models;

namespace ELDANOR.Data.Controllers
{
    public static class Timetable
    {
        /// <summary>What a timetable is read for: the user's record types, the period and the options.</summary>
        public class ControlOptionsWrapper
        {
            public TimeTableDLL.TimeTableDLL TimeTableDll { get; set; }
            public TimeTableDLL.ControlOptions ControlsOptions { get; set; }
            public List<UserTypes> RecordTypes { get; set; }
            public DateTime StartDateTime { get; set; }
            public DateTime EndDateTime { get; set; }
            public LanguageTypes Language { get; set; }
        }

        /// <summary>
        /// The lessons the user takes part in between the wrapper's start and end, as registered for absence
        /// (Absence_TimeTableNewEntries), with whether the user has verified each.
        /// </summary>
        public static async Task<List<TimetableItem>> GetRealTimetable(DbConnection conn, string username, ControlOptionsWrapper options, bool absence)
        {
            var cmd = conn.CreateCommand();
            cmd.CommandText = Helper.LoadResourceAsString("Absence.GetRealTimetable.sql");
            cmd.Parameters.Add(new Microsoft.Data.SqlClient.SqlParameter { ParameterName = "@username", Value = username, SqlDbType = SqlDbType.NVarChar });
            cmd.Parameters.Add(new Microsoft.Data.SqlClient.SqlParameter { ParameterName = "@fromDate", Value = options.StartDateTime, SqlDbType = SqlDbType.DateTime });
            cmd.Parameters.Add(new Microsoft.Data.SqlClient.SqlParameter { ParameterName = "@toDate", Value = options.EndDateTime.Date.AddDays(1), SqlDbType = SqlDbType.DateTime });
            var dataSet = await SqlHandler.FillDataSetAsync(cmd);
            var list = new List<TimetableItem>();
            foreach (DataRow row in dataSet.Tables[0].Rows)
            {
                list.Add(new TimetableItem
                {
                    TimetableId = row["SkemaBegivenhed_ID"].ToString(),
                    AdminServerId = (int)row["SkemaBrikkerAdminServers_ID"],
                    Subject = row["Subject"].ToString(),
                    TimeTableRealStartDateTime = (DateTime)row["RealStartDate"],
                    TimeTableRealEndDateTime = row["RealEndDate"] == DBNull.Value ? (DateTime)row["RealStartDate"] : (DateTime)row["RealEndDate"],
                    Verified = (bool)row["verified"]
                });
            }
            return list;
        }
    }
}
