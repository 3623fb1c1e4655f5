/*
 * Reads the site's absence SMS keywords from the AbsenceSMSSettings table into a list, each with
 * its keyword, kind of call-in and employee flag.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;

namespace FenvoRo
{
    /// <summary>An absence SMS keyword (AbsenceSMSSettings): the word, the kind of call-in (0 sick, 1 available) and whose it is.</summary>
    public class AbsenceSMSSetting
    {
        public string Keyword { get; set; }
        public int AbsenceType { get; set; }
        public bool Employee { get; set; }
    }

    public partial class Global_asax
    {
        /// <summary>The absence SMS keywords of the site.</summary>
        public static List<AbsenceSMSSetting> AbsenceSMSSettingsArr => Task.Run(LoadAbsenceSMSSettings).GetAwaiter().GetResult();

        /// <summary>
        /// Each read of AbsenceSMSSettingsArr runs this query anew, with no caching, and blocks the
        /// calling thread on it through Task.Run.
        /// </summary>
        private static async Task<List<AbsenceSMSSetting>> LoadAbsenceSMSSettings()
        {
            var settings = new List<AbsenceSMSSetting>();
            using (SqlConnection connection = await userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
            using (SqlDataReader reader = await new SqlCommand("Select Keyword, AbsenceType, Employee From AbsenceSMSSettings", connection).ExecuteReaderAsync())
            {
                while (reader.Read())
                {
                    // The direct casts need AbsenceType and Employee to be non-NULL int and bit
                    // columns; a NULL stops the load with an InvalidCastException.
                    settings.Add(new AbsenceSMSSetting { Keyword = reader["Keyword"].ToString(), AbsenceType = (int)reader["AbsenceType"], Employee = (bool)reader["Employee"] });
                }
            }
            return settings;
        }
    }
}
