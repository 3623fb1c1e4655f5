/*
 * Reads and writes a user's timetable data. GetRealTimetable runs an SQL script loaded as a
 * resource, and GetTimetableSettings reads the single settings row; both return models.
 * SaveAddonInfo adds a lesson's row if it is missing and then sets one of its columns.
 * GetBodyTimetable asks the wrapper's timetable component for one lesson and joins its texts. Each
 * call that reads or writes the database takes an open DbConnection.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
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
            /// <summary>
            /// GetBodyTimetable runs this component with ControlsOptions and overwrites
            /// ControlsOptions.SQLCriteria, so the change stays on the wrapper that was passed in.
            /// </summary>
            public TimeTableDLL.TimeTableDLL TimeTableDll { get; set; }
            public TimeTableDLL.ControlOptions ControlsOptions { get; set; }
            public List<UserTypes> RecordTypes { get; set; }
            /// <summary>
            /// GetRealTimetable reads from StartDateTime as given, and up to the start of the day
            /// after EndDateTime's date.
            /// </summary>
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
            // Taking the date and adding a day takes in the whole end day. An end of 14:30 on some
            // day becomes midnight at the start of the next day.
            cmd.Parameters.Add(new Microsoft.Data.SqlClient.SqlParameter { ParameterName = "@toDate", Value = options.EndDateTime.Date.AddDays(1), SqlDbType = SqlDbType.DateTime });
            // The synchronous fill runs on a thread-pool thread. Only the first result set is read
            // below.
            var dataSet = await SqlHandler.FillDataSetAsync(cmd);
            var list = new List<TimetableItem>();
            foreach (DataRow row in dataSet.Tables[0].Rows)
            {
                // The ID and verified columns are cast directly, so the script must return
                // non-NULL int and bit values. A NULL RealEndDate falls back to the start, which
                // makes the item zero-length.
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

        /// <summary>The web timetable's settings (WebSchemaSettings) the app shows its timetable by.</summary>
        public static async Task<TimetableSettings> GetTimetableSettings(DbConnection conn)
        {
            var cmd = conn.CreateCommand();
            // Top 1 without Order By takes whichever row the server returns first.
            cmd.CommandText = "Select Top 1 StartWorkHour, EndWorkHour, SaturdayOffHour, SundayOffHour, StartupView, ScrollToOnHour, ShowTimeOnBlocks From WebSchemaSettings";
            using (var reader = await cmd.ExecuteReaderAsync())
            {
                // With no settings row, the app gets a default object: null texts and false flags.
                if (!reader.Read()) return new TimetableSettings();
                // `as string` turns NULL into null, and `as bool? ?? false` turns NULL or any
                // non-bool value into false.
                return new TimetableSettings
                {
                    StartWorkHour = reader["StartWorkHour"] as string,
                    EndWorkHour = reader["EndWorkHour"] as string,
                    SaturdayOffHour = reader["SaturdayOffHour"] as bool? ?? false,
                    SundayOffHour = reader["SundayOffHour"] as bool? ?? false,
                    StartupView = reader["StartupView"] as string,
                    ScrollToOnHour = reader["ScrollToOnHour"] as bool? ?? false,
                    ShowTimeOnBlocks = reader["ShowTimeOnBlocks"] as bool? ?? false
                };
            }
        }

        /// <summary>Saves the lesson's comment (TimeTableBlocks_AddonInfo) from the item's UmsComment.</summary>
        public static Task UpdateComment(DbConnection conn, TimetableItem item) => SaveAddonInfo(conn, item.AdminServerId, item.TimetableId, "Comments", item.UmsComment);

        /// <summary>Saves a lesson's homework or comment, making the lesson's row when it has none.</summary>
        internal static async Task SaveAddonInfo(DbConnection conn, int adminServerId, string timetableId, string column, string text)
        {
            var cmd = conn.CreateCommand();
            // Both statements run in one batch. The insert makes sure the Update has a row to
            // change. The column name is placed into the SQL text, not passed as a parameter, so
            // callers pass a column name; UpdateComment passes "Comments".
            cmd.CommandText = $@"
If Not Exists (Select * From TimeTableBlocks_AddonInfo Where SkemaBrikkerAdminServers_ID = @AdminServerId And SkemaBegivenhed_ID = @TimetableId)
    Insert Into TimeTableBlocks_AddonInfo (SkemaBrikkerAdminServers_ID, SkemaBegivenhed_ID) Values (@AdminServerId, @TimetableId);
Update TimeTableBlocks_AddonInfo Set {column} = @Text Where SkemaBrikkerAdminServers_ID = @AdminServerId And SkemaBegivenhed_ID = @TimetableId";
            cmd.Parameters.Add(new Microsoft.Data.SqlClient.SqlParameter("@AdminServerId", adminServerId));
            cmd.Parameters.Add(new Microsoft.Data.SqlClient.SqlParameter("@TimetableId", timetableId));
            // A parameter whose Value is null counts as not supplied, so DBNull.Value is passed to
            // store NULL.
            cmd.Parameters.Add(new Microsoft.Data.SqlClient.SqlParameter("@Text", (object)text ?? DBNull.Value));
            await cmd.ExecuteNonQueryAsync();
        }

        /// <summary>The body the app shows for a lesson: its subject, place, homework and comment, one a line.</summary>
        public static string GetBodyTimetable(ControlOptionsWrapper options, int adminServerId, string timetableId)
        {
            // Quotes are doubled in the same way as SqlHandler.InjectProtect, and a null ID
            // becomes an empty string. The admin server ID is an int and goes in as a number.
            options.ControlsOptions.SQLCriteria = "SkemaBrikkerNewEntries.SkemaBrikkerAdminServers_ID = " + adminServerId + " And SkemaBrikkerNewEntries.SkemaBegivenhed_ID = '" + (timetableId ?? "").Replace("'", "''") + "'";
            var item = options.TimeTableDll.TimeTable(options.ControlsOptions).FirstOrDefault();
            // When no lesson matches, the body is empty.
            if (item == null) return "";
            // Empty parts are skipped. For example, subject "Math", no location, homework "p. 12"
            // and no comment give "Math\np. 12".
            return string.Join("\n", new[] { item.Subject, item.Location, item.UmsHomework, item.UmsComment }.Where(x => !string.IsNullOrEmpty(x)));
        }
    }
}
