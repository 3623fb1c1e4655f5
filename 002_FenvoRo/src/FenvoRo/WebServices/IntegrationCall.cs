using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Web;
using Microsoft.Data.SqlClient;

namespace FenvoRo
{
    /// <summary>
    /// What the web services for other systems (Boss, edCom, Intranote) share: the calling system let in as a web service
    /// user of the service's module (the site's licence checked first), and their queries run with the departments asked for.
    /// </summary>
    internal static class IntegrationCall
    {
        /// <summary>The users whose activity or employment has not ended (the date as the users' tables keep it, dd-MM-yyyy).</summary>
        public const string ActiveUsersOnly = " And (Aktiviteter_SlutDato Is Null Or Convert(datetime, Aktiviteter_SlutDato, 105) >= GetDate())";

        /// <summary>
        /// Lets the caller in for the module: true with an open connection, else false with the error code and message of
        /// the refusal (written to the event log).
        /// </summary>
        public static bool LetIn(string webServiceUser, string webServicePassword, int moduleType, string method,
            out SqlConnection connection, out int errCode, out string errorMessage)
        {
            Global_asax.CheckUserAndPassword(webServiceUser, webServicePassword, null, null, moduleType, out errorMessage, out errCode, out connection, out _);
            if (errCode == 0)
            {
                return true;
            }
            Global_asax.objEventLog.WriteEntry("(" + HttpContext.Current.Request.Url.AbsolutePath + ")(" + method + ") Error.\r\nUsername = " + webServiceUser + "\r\n" + errorMessage,
                EventLogEntryType.Error);
            connection?.Close();
            connection = null;
            return false;
        }

        /// <summary>
        /// Runs the query, its {departments} replaced by the filter on the column for the departments asked for (none when all
        /// are asked for), and hands each row on. Returns null, or the error message when the query failed.
        /// </summary>
        public static string Read(SqlConnection connection, string sql, string departmentColumn, bool allDepartments, IEnumerable<string> departments,
            Action<SqlDataReader> row, string method)
        {
            var command = new SqlCommand(sql, connection) { CommandTimeout = Global_asax.userManagement.CommandTimeOut };
            var asked = (departments ?? Enumerable.Empty<string>()).ToList();
            if (allDepartments)
            {
                command.CommandText = command.CommandText.Replace("{departments}", "");
            }
            else if (asked.Count == 0)
            {
                command.CommandText = command.CommandText.Replace("{departments}", " And (1 = 0)");
            }
            else
            {
                command.CommandText = command.CommandText.Replace("{departments}", " And (" + departmentColumn + " In ({department}))");
                command.AddArrayParameters("department", asked);
            }

            try
            {
                using (SqlDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        row(reader);
                    }
                }
                return null;
            }
            catch (Exception ex)
            {
                Global_asax.objEventLog.WriteEntry("(" + method + ") SQL Error.\r\n" + ex.Message + "\r\n" + command.CommandText, EventLogEntryType.Error);
                return ex.Message;
            }
        }
    }
}
