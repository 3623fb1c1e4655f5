using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using ELDANOR;
using FenvoRo;
using FenvoRo.Services;

public static partial class SMSActions
{
    /// <summary>
    /// Runs the absence action of an SMS's keyword ("keyword reason") for the sender, or for the app's user: a sick call
    /// is the student's absence from now to the end of the day with the reason (Absence_FutureStudentAbsence), an
    /// available call ends today's absences not yet turned into registrations. The answer to the sender comes back as
    /// a UMSException with the code SmsFailure, as an unknown keyword does.
    /// </summary>
    public static async Task What2Do(string hostHeaderName, string absolutePath, string from, string message, DateTime received, AppOptions appOptions)
    {
        var words = (message ?? "").Trim().Split(new[] { ' ' }, 2);
        var setting = Global_asax.AbsenceSMSSettingsArr.FirstOrDefault(s => string.Equals(s.Keyword, words[0], StringComparison.OrdinalIgnoreCase) && s.Employee != (appOptions?.School ?? true));
        if (setting == null)
        {
            throw new UMSException("Unknown keyword: " + words[0], UMSExceptionCode.SmsFailure);
        }

        var username = appOptions?.Username ?? (await Global_asax.userManagement.GetUsernameAndDomainFromMobilePhoneNumber(from)).Item1;
        var sliId = await SliService.GetSliId(username);
        var now = DateTime.Now;
        using (SqlConnection connection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
        {
            SqlCommand command;
            if (setting.AbsenceType == 1)
            {
                command = new SqlCommand("Delete From Absence_FutureStudentAbsence Where SLI_ID = @SLI_ID And WhenCalculated Is Null And EndDateTime >= @Now And StartDateTime < @Tomorrow", connection);
            }
            else
            {
                command = new SqlCommand("Insert Into Absence_FutureStudentAbsence (SLI_ID, StartDateTime, EndDateTime, Reason) Values (@SLI_ID, @Now, @EndOfDay, @Reason)", connection);
                command.Parameters.AddWithValue("@EndOfDay", received.Date.AddDays(1).AddSeconds(-1));
                command.Parameters.AddWithValue("@Reason", words.Length > 1 ? words[1] : (object)DBNull.Value);
            }
            command.Parameters.AddWithValue("@SLI_ID", sliId);
            command.Parameters.AddWithValue("@Now", now);
            command.Parameters.AddWithValue("@Tomorrow", received.Date.AddDays(1));
            await command.ExecuteNonQueryAsync();
        }

        throw new UMSException(setting.AbsenceType == 1 ? "Registered as available" : "Absence registered", UMSExceptionCode.SmsFailure);
    }
}
