using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Threading.Tasks;
using ELDANOR.Data.Models;
using Microsoft.Data.SqlClient;

namespace ELDANOR.Data.Controllers.Absence
{
    /// <summary>The students' own reasons for their absence.</summary>
    public static class Reason
    {
        /// <summary>
        /// The student's reason for his absence in each of the lessons (Absence_Students_Reason), also shown on his
        /// registration of the lesson (StudentReason of today's and of the statistics' registrations).
        /// </summary>
        public static async Task CreateAbsenceReason(DbConnection conn, string username, List<TimetableItem> items)
        {
            foreach (var item in items)
            {
                var cmd = conn.CreateCommand();
                cmd.CommandText = @"
Declare @SLI_ID Int = IsNull((Select Top 1 SLI_ID From Students Where (Studienr = @username) And (SLI_ID Is Not Null)),
    (Select Top 1 ID From SLI Where SLI_ID_Student = @username))

Insert Into Absence_Students_Reason (SkemaBegivenhed_ID, SkemaBrikkerAdminServers_ID, SLI_ID, reason, WhenCreated)
Values (@timetableId, @adminId, @SLI_ID, @reason, GetDate())

Update Absence_Register Set StudentReason = @reason
Where (SkemaBegivenhed_ID = @timetableId) And (SkemaBrikkerAdminServers_ID = @adminId) And (SLI_ID = @SLI_ID)

Update Absence_Stat_Register Set StudentReason = @reason
Where (SkemaBegivenhed_ID = @timetableId) And (SkemaBrikkerAdminServers_ID = @adminId) And (SLI_ID = @SLI_ID)
";
                cmd.Parameters.Add(new SqlParameter("username", username));
                cmd.Parameters.Add(new SqlParameter("timetableId", item.TimetableId));
                cmd.Parameters.Add(new SqlParameter("adminId", item.AdminServerId));
                cmd.Parameters.Add(new SqlParameter("reason", (object)item.AbsenceReason ?? DBNull.Value));
                await cmd.ExecuteNonQueryAsync();
            }
        }
    }
}
