/*
 * Reads, from AbsenceSMSSettings, the SMS keywords that students use to call in one kind of
 * absence, sorted by keyword. The connection is supplied by the caller and must be open before
 * GetKeywords runs.
 */
using System.Collections.Generic;
using System.Data.Common;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using ELDANOR.Data.Models.Absence.CallInAbsence;

namespace ELDANOR.Data.Controllers.Absence.CallInAbsence
{
    /// <summary>The students' SMS keywords (AbsenceSMSSettings) for a kind of call-in.</summary>
    public class CallInAbsenceService
    {
        private readonly DbConnection connection;

        public CallInAbsenceService(DbConnection connection)
        {
            this.connection = connection;
        }

        public async Task<string[]> GetKeywords(string username, CallInAbsenceType absenceType)
        {
            var command = connection.CreateCommand();
            // Employee = 0 limits the rows to student keywords. When none are set up, the result
            // is an empty array, never null.
            command.CommandText = "Select Keyword From AbsenceSMSSettings Where AbsenceType = @AbsenceType And Employee = 0 Order By Keyword";
            command.Parameters.Add(new SqlParameter("@AbsenceType", (int)absenceType));
            var keywords = new List<string>();
            using (var reader = await command.ExecuteReaderAsync())
            {
                while (reader.Read()) keywords.Add(reader["Keyword"].ToString());
            }
            return keywords.ToArray();
        }
    }
}
