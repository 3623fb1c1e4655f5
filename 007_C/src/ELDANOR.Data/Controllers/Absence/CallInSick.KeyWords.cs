/*
 * Lists the call-in-sick SMS keywords for either employees or students, chosen by the employee
 * flag and sorted by keyword.
 */
using System.Collections.Generic;
using System.Data.Common;
using Microsoft.Data.SqlClient;
using ELDANOR.Data.Models.Absence.CallInAbsence;

namespace ELDANOR.Data.Controllers.Absence
{
    public static partial class CallInSick
    {
        /// <summary>The SMS keywords for calling in sick (AbsenceSMSSettings), a student's or an employee's.</summary>
        public static List<string> GetKeyWords(DbConnection connection, string username, string domain, bool school, bool employee)
        {
            var command = connection.CreateCommand();
            // The query matches CallInAbsenceService.GetKeywords, but here it runs synchronously,
            // is fixed to type Sick, and takes the Employee filter from the argument. It returns
            // an empty list when nothing matches.
            command.CommandText = "Select Keyword From AbsenceSMSSettings Where AbsenceType = @AbsenceType And Employee = @Employee Order By Keyword";
            command.Parameters.Add(new SqlParameter("@AbsenceType", (int)CallInAbsenceType.Sick));
            command.Parameters.Add(new SqlParameter("@Employee", employee));
            var keywords = new List<string>();
            using (var reader = command.ExecuteReader())
            {
                while (reader.Read()) keywords.Add(reader["Keyword"].ToString());
            }
            return keywords;
        }
    }
}
