using System;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;

namespace FenvoRo
{
    // Resetting other users' passwords: who reset whose password, why a user is disabled, a template's number by its name.
    public partial class Global_asax
    {
        /// <summary>Logs that a user reset another user's password (ResetPasswordLog).</summary>
        public static async Task Write2ResetPasswordLog(string byUserName, string userName)
        {
            using (SqlConnection connection = await userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
            {
                var command = new SqlCommand("Insert Into ResetPasswordLog (ByUserName, UserName, TimeStamp) Values (@ByUserName, @UserName, GETDATE())", connection);
                command.Parameters.AddWithValue("@ByUserName", byUserName ?? "");
                command.Parameters.AddWithValue("@UserName", userName ?? "");
                await command.ExecuteNonQueryAsync();
            }
        }

        /// <summary>The latest time the user was disabled: who disabled him, when, and the reason given; empty texts when never.</summary>
        public static async Task<string[]> GetDisabledReason(string userName)
        {
            using (SqlConnection connection = await userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
            {
                var command = new SqlCommand("Select Top 1 ByUserName, TimeStamp, Reason From DisableEnableLog Where UserName = @UserName And Action = 'disable' Order By TimeStamp Desc, ID Desc", connection);
                command.Parameters.AddWithValue("@UserName", userName ?? "");
                using (SqlDataReader reader = await command.ExecuteReaderAsync())
                {
                    if (!reader.Read())
                        return new[] { "", "", "" };
                    return new[] { Convert.ToString(reader["ByUserName"]), Convert.ToString(reader["TimeStamp"]), Convert.ToString(reader["Reason"]) };
                }
            }
        }

        /// <summary>The number (ConfigurationTable.Number) of the template of that name; 0 when there is none.</summary>
        public static async Task<int> HentConfigurationTable_ID_Via_TemplateName(string templateName)
        {
            using (SqlConnection connection = await userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
            {
                var command = new SqlCommand("Select Top 1 Number From ConfigurationTable Where Template = @Template", connection);
                command.Parameters.AddWithValue("@Template", templateName ?? "");
                object number = await command.ExecuteScalarAsync();
                return number == null || number == DBNull.Value ? 0 : Convert.ToInt32(number);
            }
        }
    }
}

namespace Utilities
{
    public static class ADPasswordExtensions
    {
        /// <summary>Sets a user's password in his domain with the domain's service account (Global_asax.AD_WEB.ResetPassword4User).</summary>
        public static void ResetPassword4User(this AD ad, string loginName, string password, bool changeAtNextLogon, string domain, string serviceUser, string servicePassword) =>
            FenvoRo.Global_asax.AD_WEB.ResetPassword4User(loginName, password, changeAtNextLogon, domain, serviceUser, servicePassword);
    }
}
