/*
 * Supplies absence follow-up data. GenerateFollowup builds one SQL query from
 * StudentAbsenceGenerator's lesson filter and minute expressions, limits it to the members of one
 * activity and optionally to some activity types, and maps each student's row to FollowupData.
 * CreateAbsenceFollowUpLog writes one row to Absence_FollowUpLog. GenerateFollowup reports the
 * latest SentDate from that table as LastFollowUp.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using ELDANOR.Data.Models.Absence;
using Microsoft.Data.SqlClient;

namespace ELDANOR.Data.Controllers.Absence.Generators
{
    /// <summary>The follow-up of the students' absence: who to follow up on, and the log of what was sent.</summary>
    public static class FollowupGenerator
    {
        /// <summary>
        /// The students of the activity (class) with their offered and absent minutes in the period, of the lessons of the
        /// activity types given (all when none), with the day they were last followed up on.
        /// </summary>
        public static IEnumerable<FollowupData> GenerateFollowup(DbConnection conn, string activity, DateTime fromDate, DateTime toDate, List<string> activityTypes)
        {
            // A null type list counts as empty, which adds no type filter.
            var types = activityTypes ?? new List<string>();
            // Login and name come from correlated Max subqueries, so they need not appear in the
            // Group By, and a student with several Students rows still gives one row. Each
            // activity type gets its own bound placeholder, so two types give "In (@type0,
            // @type1)" rather than pasted values.
            var sql = @"
Select Absence_Stat_TimeTable_Students.SLI_ID
, (Select Max(Students.Studienr) From Students Where Students.SLI_ID = Absence_Stat_TimeTable_Students.SLI_ID) As login
, (Select Max(Students.Fullname) From Students Where Students.SLI_ID = Absence_Stat_TimeTable_Students.SLI_ID) As name
, Sum(" + StudentAbsenceGenerator.LessonMinutes + @") As AvailableMinutes
, Sum(" + StudentAbsenceGenerator.AbsenceMinutes + @") As AbsenceMinutes
, (Select Max(SentDate) From Absence_FollowUpLog Where Absence_FollowUpLog.SLI_ID = Absence_Stat_TimeTable_Students.SLI_ID) As LastFollowUp
" + StudentAbsenceGenerator.LessonsFrom + @"
And Absence_Stat_TimeTable_Students.SLI_ID In (Select Members.SLI_ID From Absence_Stat_TimeTable_Students As Members Where Members.Activity = @activity)
" + (types.Count == 0 ? "" : "And Absence_Stat_TimeTableNewEntries.ActivityType In (" + string.Join(", ", types.Select((t, i) => "@type" + i)) + ")") + @"
Group By Absence_Stat_TimeTable_Students.SLI_ID
";
            // Members are read first because StudentAbsenceGenerator.Parameters takes their ids
            // along with the dates. A null activity is matched as "" both here and in the main
            // query.
            var members = conn.ReadToModelList("Select Distinct SLI_ID From Absence_Stat_TimeTable_Students Where Activity = @activity",
                new List<SqlParameter> { new SqlParameter("activity", activity ?? "") }, row => Convert.ToInt32(row["SLI_ID"]));
            // The list must bind every placeholder used by LessonsFrom and the minute expressions;
            // activity and the types are added afterwards.
            var parameters = StudentAbsenceGenerator.Parameters(members, fromDate, toDate);
            parameters.Add(new SqlParameter("activity", activity ?? ""));
            parameters.AddRange(types.Select((t, i) => new SqlParameter("type" + i, t)));
            // Minutes are read as doubles. LastFollowUp stays null for a student with no logged
            // follow-up.
            return conn.ReadToModelList(sql, parameters, row => new FollowupData
            {
                SLI_ID = Convert.ToInt32(row["SLI_ID"]),
                login = row.SafeGetString("login"),
                name = row.SafeGetString("name"),
                AvailableMinutes = Convert.ToDouble(row["AvailableMinutes"]),
                AbsenceMinutes = Convert.ToDouble(row["AbsenceMinutes"]),
                LastFollowUp = row["LastFollowUp"] == DBNull.Value ? (DateTime?)null : Convert.ToDateTime(row["LastFollowUp"]),
            });
        }

        /// <summary>Logs a follow-up on the student: the message (an SMS, an e-mail or a CSV file), when, from and to whom, and by whom.</summary>
        public static void CreateAbsenceFollowUpLog(DbConnection conn, string sliId, string message, string subject, bool isEmail, bool isCsv, DateTime sentDate, string messageFrom, string messageTo, string senderSliId)
        {
            var cmd = conn.CreateCommand();
            cmd.CommandText = @"
Insert Into Absence_FollowUpLog (SLI_ID, Message, Subject, IsEmail, IsCSV, SentDate, MessageFrom, MessageTo, Sender_SLI_ID)
Values (@SLI_ID, @Message, @Subject, @IsEmail, @IsCSV, @SentDate, @MessageFrom, @MessageTo, @Sender_SLI_ID)";
            // sliId must be numeric text: a null value becomes 0, and non-numeric text throws a
            // FormatException.
            cmd.Parameters.Add(new SqlParameter("SLI_ID", Convert.ToInt32(sliId)));
            cmd.Parameters.Add(new SqlParameter("Message", message ?? ""));
            cmd.Parameters.Add(new SqlParameter("Subject", subject ?? ""));
            cmd.Parameters.Add(new SqlParameter("IsEmail", isEmail));
            cmd.Parameters.Add(new SqlParameter("IsCSV", isCsv));
            cmd.Parameters.Add(new SqlParameter("SentDate", sentDate));
            cmd.Parameters.Add(new SqlParameter("MessageFrom", messageFrom ?? ""));
            cmd.Parameters.Add(new SqlParameter("MessageTo", messageTo ?? ""));
            // An empty or null sender is stored as NULL rather than 0.
            cmd.Parameters.Add(new SqlParameter("Sender_SLI_ID", string.IsNullOrEmpty(senderSliId) ? (object)DBNull.Value : Convert.ToInt32(senderSliId)));
            cmd.ExecuteNonQuery();
        }
    }
}
