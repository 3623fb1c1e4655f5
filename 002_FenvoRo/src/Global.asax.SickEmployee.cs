using System;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;

namespace FenvoRo
{
    // The employee sick leave members the sick registration pages use.
    public partial class Global_asax
    {
        /// <summary>Whether a value read from the database is a date: not empty and readable as one.</summary>
        public static bool CheckDate(object value) =>
            value != null && value != DBNull.Value && (value is DateTime || DateTime.TryParse(Convert.ToString(value), out _));

        /// <summary>
        /// Writes a change of an employee's sick registration to Sick_Employee_Log: the employee (SLI id), the system it came
        /// from (Sick_Employee_Systems' description), the period, the message, the status and who made it; a failure is
        /// written to the event log with the page's path.
        /// </summary>
        public static async Task WriteToSickEmployeeLog(string absolutePath, int sliID, string system, DateTime endDate, DateTime startDate, string message, int status, int editedBy)
        {
            try
            {
                using (SqlConnection connection = await userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
                {
                    var command = new SqlCommand(@"
INSERT INTO Sick_Employee_Log (Log_Time, SLI_ID, SystemID, EndDate, StartDate, Message, Status, EditedBy)
VALUES (GETDATE(), @SLI_ID, (SELECT TOP 1 ID FROM Sick_Employee_Systems WHERE Description = @System), @EndDate, @StartDate, @Message, @Status, @EditedBy)", connection);
                    command.Parameters.AddWithValue("@SLI_ID", sliID);
                    command.Parameters.AddWithValue("@System", system);
                    command.Parameters.AddWithValue("@EndDate", endDate == DateTime.MinValue ? (object)DBNull.Value : endDate);
                    command.Parameters.AddWithValue("@StartDate", startDate == DateTime.MinValue ? (object)DBNull.Value : startDate);
                    command.Parameters.AddWithValue("@Message", message ?? "");
                    command.Parameters.AddWithValue("@Status", status);
                    command.Parameters.AddWithValue("@EditedBy", editedBy);
                    await command.ExecuteNonQueryAsync();
                }
            }
            catch (SqlException ex)
            {
                objEventLog?.WriteEntry("(" + absolutePath + ")(WriteToSickEmployeeLog) " + ex.Message, System.Diagnostics.EventLogEntryType.Error);
            }
        }
    }
}
