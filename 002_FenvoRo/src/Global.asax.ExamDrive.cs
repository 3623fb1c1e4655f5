using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ELDANOR.Data.Models;
using Microsoft.Data.SqlClient;

namespace FenvoRo
{
    // The student's exam drive (byodBox): the site's global settings it reads and whether the user sits an exam now.
    public partial class Global_asax
    {
        /// <summary>The settings shared by the site's web sites (the largest file a participant may upload, in MB; empty: the default).</summary>
        public static GlobalSettings GlobalSettings = new GlobalSettings();

        /// <summary>
        /// Whether the user takes part in a monitored exam that has begun and not yet ended (its end moved by its extension):
        /// added by hand, through an activity the user is on and not excluded from, or by the administrative system (by CPR).
        /// The exam is kept in the user's ExamsID.
        /// </summary>
        public static async Task<bool> IsEndUserAtExam(UserVariables userVariables)
        {
            using (SqlConnection connection = await userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
            {
                var command = new SqlCommand(@"
Select Exams_Monitored.ID, Exams_Monitored.ExamDate, Exams_Monitored.StartTime, Exams_Monitored.EndTime, IsNull(Exams_Monitored.ExtendEndTime, 0) As ExtendEndTime
From Exams_Monitored
Where
(DateDiff(day, Exams_Monitored.ExamDate, GetDate()) = 0)
And (
    Exams_Monitored.ID In (Select Exams_Monitored_ID From Exams_Monitored_ManualParticipants Where UserName = @UserName)
    Or Exams_Monitored.ID In (
        Select Exams_Monitored_ManualActivities.Exams_Monitored_ID
        From Exams_Monitored_ManualActivities
        Join Students On (Students.Aktivitet = Exams_Monitored_ManualActivities.Activity)
        Where (Students.StudieNr = @UserName)
        And (@UserName Not In (Select UserName From Exams_ManualActivities_ExcludedParticipants Where Exams_Monitored_ManualActivities_ID = Exams_Monitored_ManualActivities.ID)))
    Or Exams_Monitored.ID In (
        Select Exams_Monitored.ID
        From Exams_Participants
        Join Students On (Students.CPR = Exams_Participants.SSN)
        Join Exams_Monitored On (Exams_Monitored.Exam_ID = Exams_Participants.Exam_ID) And (Exams_Monitored.ExamsAdminServers_ID = Exams_Participants.ExamsAdminServers_ID)
        Where (Students.StudieNr = @UserName))
)
Order By Exams_Monitored.StartTime
", connection);
                command.Parameters.AddWithValue("@UserName", userVariables.UserName);
                using (SqlDataReader reader = await command.ExecuteReaderAsync())
                {
                    while (reader.Read())
                    {
                        if (reader["StartTime"] == DBNull.Value || reader["EndTime"] == DBNull.Value)
                        {
                            continue;
                        }
                        DateTime day = ((DateTime)reader["ExamDate"]).Date;
                        DateTime start = day + (TimeSpan)reader["StartTime"];
                        DateTime end = day + (TimeSpan)reader["EndTime"] + TimeSpan.FromMinutes(Convert.ToInt32(reader["ExtendEndTime"]));
                        if (DateTime.Now >= start && DateTime.Now <= end)
                        {
                            userVariables.ExamsID = (int)reader["ID"];
                            return true;
                        }
                    }
                }
            }
            return false;
        }
    }
}
