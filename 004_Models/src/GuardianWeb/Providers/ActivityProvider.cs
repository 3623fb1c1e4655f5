/*
 * Lists the distinct non-null activity types of the timetable entries of every student connected
 * to a guardian user.
 */
using System.Collections.Generic;
using GuardianMVC.Models;
using GuardianMVC.Utils;

namespace GuardianWeb.Providers
{
    public static class ActivityProvider
    {
        /// <summary>The activity types of the lessons of the students connected to the guardian user.</summary>
        public static List<ActivityTypeModel> GetActivityTypes(string username)
        {
            // An entry matches a student only when both SkemaBegivenhed_ID and
            // SkemaBrikkerAdminServers_ID agree; Distinct keeps each type once even when many
            // students share it.
            const string sql = @"
Select Distinct Absence_Stat_TimeTableNewEntries.ActivityType
From PAP_Users
Join PAP_Connections On PAP_Connections.PAP_Users_ID = PAP_Users.ID
Join Absence_Stat_TimeTable_Students On Absence_Stat_TimeTable_Students.SLI_ID = PAP_Connections.SLI_ID
Join Absence_Stat_TimeTableNewEntries On Absence_Stat_TimeTableNewEntries.SkemaBegivenhed_ID = Absence_Stat_TimeTable_Students.SkemaBegivenhed_ID
    And Absence_Stat_TimeTableNewEntries.SkemaBrikkerAdminServers_ID = Absence_Stat_TimeTable_Students.SkemaBrikkerAdminServers_ID
Where
PAP_Users.UserName = @UserName
And Absence_Stat_TimeTableNewEntries.ActivityType Is Not Null
";
            var activityTypes = new List<ActivityTypeModel>();
            // The callback fills the outer list while the reader is open; an unknown user name
            // yields an empty list.
            SqlUtil.ReadSql(sql, new { UserName = username }, reader =>
            {
                while (reader.Read())
                {
                    activityTypes.Add(new ActivityTypeModel { ActivityType = reader["ActivityType"].ToString() });
                }
            });
            return activityTypes;
        }
    }
}
