/*
 * Builds the app's call-in-sick settings from the reasons stored for one language, ordered by
 * SortOrder and then by reason text.
 */
using System.Collections.Generic;
using System.Data.Common;
using Microsoft.Data.SqlClient;
using ELDANOR.Data.Models.Absence;

namespace ELDANOR.Data.Controllers.Absence
{
    /// <summary>What the app offers a student for calling in sick: the reasons (Absence_CallInSickReasons) in the user's language.</summary>
    public static partial class CallInSick
    {
        public static AbsenceCallInSickSettings GetAbsenceCallInSickSettings(DbConnection connection, string username, int languageId)
        {
            var command = connection.CreateCommand();
            command.CommandText = "Select Reason From Absence_CallInSickReasons Where LanguageID = @LanguageID Order By SortOrder, Reason";
            command.Parameters.Add(new SqlParameter("@LanguageID", languageId));
            // Each row's reason is appended in query order; a language with no rows yields
            // settings with nothing added.
            var settings = new AbsenceCallInSickSettings();
            using (var reader = command.ExecuteReader())
            {
                while (reader.Read()) settings.Reasons.Add(reader["Reason"].ToString());
            }
            return settings;
        }
    }
}
