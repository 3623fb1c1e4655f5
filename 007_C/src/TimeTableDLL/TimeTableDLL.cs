/*
 * Reads timetable lessons from a SQL Server database given by server, database and login, and
 * turns each row into a TimetableItem for display. TimeTable reads the statistics tables or the
 * absence tables, or, when neither option is set, the timetable tables themselves through
 * WebTimeTable. Both queries take their Where condition from ControlOptions.SQLCriteria and join
 * tables that the condition can refer to. Each query builds its connection string through
 * ConnectionString from the constructor's values and opens and closes its own connection.
 */
using System;
using System.Collections.Generic;
using Microsoft.Data.SqlClient;

namespace TimeTableDLL
{
    /// <summary>The timetable reader of the students' database (its server and login).</summary>
    public partial class TimeTableDLL
    {
        /// <summary>
        /// The values are only kept here; nothing connects until a query runs.
        /// </summary>
        public TimeTableDLL(string server, string databaseName, string user, string password, bool encryption, bool trustServerCertificate)
        {
            Server = server;
            DatabaseName = databaseName;
            User = user;
            Password = password;
            Encryption = encryption;
            TrustServerCertificate = trustServerCertificate;
        }

        public string Server { get; }
        public string DatabaseName { get; }
        public string User { get; }
        public string Password { get; }
        public bool Encryption { get; }
        public bool TrustServerCertificate { get; }

        /// <summary>
        /// The lessons (absence timetable blocks) the options' SQL criteria select, with their teachers and activity,
        /// from the statistics tables when the options say so; in start order.
        /// </summary>
        public List<ELDANOR.Data.Models.TimetableItem> TimeTable(ControlOptions options)
        {
            // With neither absence option set, the timetable tables are read instead.
            if (!options.UseAbsence_TimeTable && !options.UseAbsence_Stat_TimeTable)
            {
                return WebTimeTable(options);
            }
            // When both options are set, the statistics tables are used.
            string entries = options.UseAbsence_Stat_TimeTable ? "Absence_Stat_TimetableNewEntries" : "Absence_TimetableNewEntries";
            string teachers = options.UseAbsence_Stat_TimeTable ? "Absence_Stat_Timetable_Teachers" : "Absence_Timetable_Teachers";
            string students = options.UseAbsence_Stat_TimeTable ? "Absence_Stat_Timetable_Students" : "Absence_Timetable_Students";
            var builder = ConnectionString();
            var items = new List<ELDANOR.Data.Models.TimetableItem>();
            using (var connection = new SqlConnection(builder.ConnectionString))
            {
                connection.Open();
                // The left joins give one row per teacher and student of a lesson, and Distinct
                // folds them back to one row per distinct lesson, since none of their columns is
                // selected. The criteria text becomes the whole Where condition, so it can name
                // the entries, teachers and students tables. Blank criteria become "1 = 1" and
                // select every lesson.
                var command = new SqlCommand($@"
Select Distinct {entries}.SkemaBegivenhed_ID, {entries}.SkemaBrikkerAdminServers_ID, {entries}.Subject, {entries}.Teacher,
    IsNull({entries}.Activity, '') As Activity, IsNull({entries}.ActivityDescription, '') As ActivityDescription, IsNull({entries}.LessonNumber, '') As LessonNumber,
    {entries}.RealStartDateTime, {entries}.RealEndDateTime, IsNull({entries}.verified, 0) As verified,
    {(options.InternetBlock ? $"(Case When Exists (Select ID From InternetBlock Where InternetBlock.SkemaBegivenhed_ID = {entries}.SkemaBegivenhed_ID And InternetBlock.SkemaBrikkerAdminServers_ID = {entries}.SkemaBrikkerAdminServers_ID) Then 1 Else 0 End)" : "0")} As Blocked
From {entries}
Left Join {teachers} On ({teachers}.SkemaBegivenhed_ID = {entries}.SkemaBegivenhed_ID And {teachers}.SkemaBrikkerAdminServers_ID = {entries}.SkemaBrikkerAdminServers_ID)
Left Join {students} On ({students}.SkemaBegivenhed_ID = {entries}.SkemaBegivenhed_ID And {students}.SkemaBrikkerAdminServers_ID = {entries}.SkemaBrikkerAdminServers_ID)
Where
{(string.IsNullOrWhiteSpace(options.SQLCriteria) ? "1 = 1" : options.SQLCriteria)}
Order By {entries}.RealStartDateTime", connection);
                // Blocked is 1 only when InternetBlock is on and an InternetBlock row has the
                // lesson's two key columns; otherwise the query selects a constant 0.
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // LessonNumber, Activity and ActivityDescription are already '' for Null
                        // in SQL. Other text columns go through Convert.ToString, which gives ""
                        // for DBNull.
                        string lesson = Convert.ToString(reader["LessonNumber"]);
                        DateTime start = Convert.ToDateTime(reader["RealStartDateTime"]), end = Convert.ToDateTime(reader["RealEndDateTime"]);
                        // With Prefix, a non-empty lesson number gets "<br>" in front, as "<br>3".
                        // Body is the subject alone, or "Math<br>Lab" when an activity is set.
                        items.Add(new ELDANOR.Data.Models.TimetableItem
                        {
                            TimetableId = Convert.ToString(reader["SkemaBegivenhed_ID"]),
                            AdminServerId = Convert.ToInt32(reader["SkemaBrikkerAdminServers_ID"]),
                            Subject = Convert.ToString(reader["Subject"]),
                            Teacher = Convert.ToString(reader["Teacher"]),
                            Activity = Convert.ToString(reader["Activity"]),
                            ActivityDescription = Convert.ToString(reader["ActivityDescription"]),
                            LessonNumberStr = (options.Prefix && lesson != "" ? "<br>" : "") + lesson,
                            TimeTableRealStartDateTime = start,
                            TimeTableRealEndDateTime = end,
                            StartTime = start.ToString("HH:mm"),
                            EndTime = end.ToString("HH:mm"),
                            Body = Convert.ToString(reader["Subject"]) + (Convert.ToString(reader["Activity"]) == "" ? "" : "<br>" + Convert.ToString(reader["Activity"])),
                            TimeTableBlocked = Convert.ToInt32(reader["Blocked"]) == 1,
                            Verified = Convert.ToBoolean(reader["verified"])
                        });
                    }
                }
            }
            return items;
        }
    }

    public partial class TimeTableDLL
    {
        /// <summary>
        /// Returns a general builder using the key names SqlConnection reads. A new builder is made
        /// on each call.
        /// </summary>
        private System.Data.Common.DbConnectionStringBuilder ConnectionString()
        {
            // A server given as a relative path of a file under the site's folder lies there, as the site's own connections resolve it.
            string server = !string.IsNullOrEmpty(Server) && !System.IO.Path.IsPathRooted(Server) && System.IO.File.Exists(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Server)) ? System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Server) : Server;
            var builder = new System.Data.Common.DbConnectionStringBuilder { ["Server"] = server, ["Database"] = DatabaseName };
            // Encrypt and TrustServerCertificate are always written, true or false.
            builder["Encrypt"] = Encryption;
            builder["TrustServerCertificate"] = TrustServerCertificate;
            // A user name selects a SQL Server login with the stored password. Without one,
            // Windows integrated security is used and Password is ignored.
            if (!string.IsNullOrEmpty(User))
            {
                builder["User ID"] = User;
                builder["Password"] = Password;
            }
            else
            {
                builder["Integrated Security"] = true;
            }
            return builder;
        }

        /// <summary>
        /// The lessons of the timetable itself (SkemaBrikkerNewEntries) that the options' SQL criteria select over the lesson, its
        /// students, teachers, rooms and activities; with the site's own homework and comments, the number of students taking part,
        /// and whether a lesson is blocked for the internet when the options say so; in start order.
        /// </summary>
        private List<ELDANOR.Data.Models.TimetableItem> WebTimeTable(ControlOptions options)
        {
            const string entries = "SkemaBrikkerNewEntries";
            // The template joins a table to the lesson on its two id columns. For example,
            // string.Format(key, "Participants") gives "Participants.SkemaBegivenhed_ID =
            // SkemaBrikkerNewEntries.SkemaBegivenhed_ID And
            // Participants.SkemaBrikkerAdminServers_ID =
            // SkemaBrikkerNewEntries.SkemaBrikkerAdminServers_ID".
            const string key = "{0}.SkemaBegivenhed_ID = " + entries + ".SkemaBegivenhed_ID And {0}.SkemaBrikkerAdminServers_ID = " + entries + ".SkemaBrikkerAdminServers_ID";
            var items = new List<ELDANOR.Data.Models.TimetableItem>();
            using (var connection = new SqlConnection(ConnectionString().ConnectionString))
            {
                connection.Open();
                // NumberOfParticipants comes from its own subquery, so the joined students,
                // teachers, rooms and activities that Distinct folds away do not change the count.
                // The criteria can name any of the five joined tables.
                var command = new SqlCommand($@"
Select Distinct {entries}.SkemaBegivenhed_ID, {entries}.SkemaBrikkerAdminServers_ID, {entries}.Subject, IsNull({entries}.Teacher, '') As Teacher,
    IsNull({entries}.Activity, '') As Activity, IsNull({entries}.ActivityDescription, '') As ActivityDescription, IsNull({entries}.LessonNumber, '') As LessonNumber,
    {entries}.RealStartDateTime, {entries}.RealEndDateTime, IsNull({entries}.Location, '') As Location, IsNull({entries}.AllDayEvent, 0) As AllDayEvent,
    IsNull(TimeTableBlocks_AddonInfo.HomeWork, '') As UmsHomework, IsNull(TimeTableBlocks_AddonInfo.Comments, '') As UmsComment,
    (Select Count(*) From SkemaBrikker_Students As Participants Where {string.Format(key, "Participants")}) As NumberOfParticipants,
    {(options.InternetBlock ? $"(Case When Exists (Select ID From InternetBlock Where {string.Format(key, "InternetBlock")}) Then 1 Else 0 End)" : "0")} As Blocked
From {entries}
Left Join SkemaBrikker_Students On ({string.Format(key, "SkemaBrikker_Students")})
Left Join SkemaBrikker_Teachers On ({string.Format(key, "SkemaBrikker_Teachers")})
Left Join SkemaBrikker_Rooms On ({string.Format(key, "SkemaBrikker_Rooms")})
Left Join SkemaBrikker_Activities On ({string.Format(key, "SkemaBrikker_Activities")})
Left Join TimeTableBlocks_AddonInfo On ({string.Format(key, "TimeTableBlocks_AddonInfo")})
Where
{(string.IsNullOrWhiteSpace(options.SQLCriteria) ? "1 = 1" : options.SQLCriteria)}
Order By {entries}.RealStartDateTime", connection);
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        string lesson = Convert.ToString(reader["LessonNumber"]), activity = Convert.ToString(reader["Activity"]);
                        DateTime start = Convert.ToDateTime(reader["RealStartDateTime"]), end = Convert.ToDateTime(reader["RealEndDateTime"]);
                        // A lesson ending on a later date than it starts is a multiple-day event.
                        // Location fills both Location and Room, and the short dates follow the
                        // current culture.
                        items.Add(new ELDANOR.Data.Models.TimetableItem
                        {
                            TimetableId = Convert.ToString(reader["SkemaBegivenhed_ID"]),
                            AdminServerId = Convert.ToInt32(reader["SkemaBrikkerAdminServers_ID"]),
                            Subject = Convert.ToString(reader["Subject"]),
                            Teacher = Convert.ToString(reader["Teacher"]),
                            Activity = activity,
                            ActivityDescription = Convert.ToString(reader["ActivityDescription"]),
                            LessonNumberStr = (options.Prefix && lesson != "" ? "<br>" : "") + lesson,
                            TimeTableRealStartDateTime = start,
                            TimeTableRealEndDateTime = end,
                            TimeTableRealDate = start.Date,
                            TimeTableRealEndDate = end.Date,
                            TimeTableDate = start.ToShortDateString(),
                            TimeTableEndDate = end.ToShortDateString(),
                            MultipleDayEvent = end.Date > start.Date,
                            AllDayEvent = Convert.ToBoolean(reader["AllDayEvent"]),
                            StartTime = start.ToString("HH:mm"),
                            EndTime = end.ToString("HH:mm"),
                            Location = Convert.ToString(reader["Location"]),
                            Room = Convert.ToString(reader["Location"]),
                            UmsHomework = Convert.ToString(reader["UmsHomework"]),
                            UmsComment = Convert.ToString(reader["UmsComment"]),
                            NumberOfParticipants = Convert.ToInt32(reader["NumberOfParticipants"]),
                            Body = Convert.ToString(reader["Subject"]) + (activity == "" ? "" : "<br>" + activity),
                            TimeTableBlocked = Convert.ToInt32(reader["Blocked"]) == 1
                        });
                    }
                }
            }
            return items;
        }
    }

    /// <summary>Which timetable records are read.</summary>
    public class ControlOptions
    {
        public bool Absence_Verified { get; set; }
        public bool UseAbsence_TimeTable { get; set; }
        /// <summary>
        /// Takes precedence over UseAbsence_TimeTable in TimeTable.
        /// </summary>
        public bool UseAbsence_Stat_TimeTable { get; set; }
        /// <summary>
        /// Used as the whole Where condition of the query; an empty or blank value selects every
        /// lesson.
        /// </summary>
        public string SQLCriteria { get; set; } = "";
        public ELDANOR.Common.ObjectTypes ObjectType { get; set; }
        public ELDANOR.Common.LanguageTypes Language { get; set; }
        /// <summary>
        /// Puts "&lt;br&gt;" before a non-empty lesson number.
        /// </summary>
        public bool Prefix { get; set; }
        public string CallerSystemName { get; set; } = "";
        /// <summary>
        /// Makes the queries check InternetBlock for each lesson; when it is off, no lesson is
        /// marked blocked.
        /// </summary>
        public bool InternetBlock { get; set; }
        public bool Absence_Status { get; set; }
    }
}
