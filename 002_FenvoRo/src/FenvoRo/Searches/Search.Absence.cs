/*
 * Looks up, for the absence statistics, the ids of the students who share lessons with a teacher,
 * and one student's names by SLI id. Each method opens and disposes its own "UMS Web" connection
 * and command, keeping nothing between calls.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ELDANOR.Data.Models;
using Microsoft.Data.SqlClient;
using static FenvoRo.Global_asax;

namespace FenvoRo.Searches
{
    // The search's look-ups of the absence statistics.
    public static class Search
    {
        /// <summary>The students a user of the absence statistics' teacher group may see.</summary>
        public class AllowedAbsenceEntities
        {
            /// <summary>
            /// The query's Union drops duplicates, so a student found in both today's and the
            /// statistics' lessons, say id 17, appears once.
            /// </summary>
            public List<int> SLI_IDs { get; } = new List<int>();
        }

        /// <summary>The students of the user's lessons (today's timetable and the statistics' lessons).</summary>
        public static async Task<AllowedAbsenceEntities> LoadAllowedAbsenceEntities(UserVariables UserVariablesObject)
        {
            var result = new AllowedAbsenceEntities();
            // Students and teachers are paired only when both the event id and the admin server id
            // match.
            using (var connection = await userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
            using (var cmd = new SqlCommand(@"
Select Distinct Absence_TimeTable_Students.SLI_ID
From Absence_TimeTable_Students
Join Absence_TimeTable_Teachers On (Absence_TimeTable_Teachers.SkemaBegivenhed_ID = Absence_TimeTable_Students.SkemaBegivenhed_ID)
    And (Absence_TimeTable_Teachers.SkemaBrikkerAdminServers_ID = Absence_TimeTable_Students.SkemaBrikkerAdminServers_ID)
Where (Absence_TimeTable_Teachers.SLI_ID = @SLI_ID)

Union

Select Distinct Absence_Stat_TimeTable_Students.SLI_ID
From Absence_Stat_TimeTable_Students
Join Absence_Stat_TimeTable_Teachers On (Absence_Stat_TimeTable_Teachers.SkemaBegivenhed_ID = Absence_Stat_TimeTable_Students.SkemaBegivenhed_ID)
    And (Absence_Stat_TimeTable_Teachers.SkemaBrikkerAdminServers_ID = Absence_Stat_TimeTable_Students.SkemaBrikkerAdminServers_ID)
Where (Absence_Stat_TimeTable_Teachers.SLI_ID = @SLI_ID)
", connection))
            {
                // A missing SLI id is sent as NULL, which "= @SLI_ID" matches for no row under SQL
                // Server's default null handling, giving an empty list.
                cmd.Parameters.AddWithValue("SLI_ID", (object)UserVariablesObject.SLI_ID ?? DBNull.Value);
                using (var reader = await cmd.ExecuteReaderAsync())
                {
                    while (reader.Read())
                    {
                        // A NULL student id reaching Convert.ToInt32 as DBNull throws
                        // InvalidCastException.
                        result.SLI_IDs.Add(Convert.ToInt32(reader["SLI_ID"]));
                    }
                }
            }
            return result;
        }

        /// <summary>The student with the SLI id, or null.</summary>
        public static async Task<Student> GetStudentFromSLI(int SLI_ID)
        {
            // Top 1 returns a single student even if several rows match.
            using (var connection = await userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
            using (var cmd = new SqlCommand("Select Top 1 SLI_ID, Studienr, UserDomain, GivenName, SurName, Fullname From Students Left Join SLI On SLI.ID = Students.SLI_ID Where (SLI_ID = @SLI_ID) And (Studienr Is Not Null)", connection))
            {
                cmd.Parameters.AddWithValue("SLI_ID", SLI_ID);
                using (var reader = await cmd.ExecuteReaderAsync())
                {
                    // There is no row when no student has this SLI id or his Studienr is NULL.
                    if (!reader.Read())
                    {
                        return null;
                    }
                    // The Left Join keeps a student who has no SLI row, and his DBNull name
                    // columns become null through "as string". SLI_ID comes from the argument.
                    return new Student
                    {
                        SLI_ID = SLI_ID,
                        Username = Convert.ToString(reader["Studienr"]),
                        UserDomain = reader["UserDomain"] as string,
                        GivenName = reader["GivenName"] as string,
                        Surname = reader["SurName"] as string,
                        Fullname = reader["Fullname"] as string,
                        UserType = ELDANOR.Common.UserTypes.Student
                    };
                }
            }
        }
    }
}
