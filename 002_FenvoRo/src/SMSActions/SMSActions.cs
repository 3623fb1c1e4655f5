using System;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using FenvoRo;

/// <summary>What the site does with the SMS it receives from the modem.</summary>
public static partial class SMSActions
{
    /// <summary>Which users' records an action (such as a password reset by SMS) covers.</summary>
    public enum RecordType
    {
        Students,
        Employees,
        All
    }

    /// <summary>
    /// An SMS received by the modem: written to the log of received SMS (SMSReceiveLog) with the user the sender's number
    /// is registered to (none when the number is unknown).
    /// </summary>
    public static async Task CheckSMS(string hostHeaderName, string absolutePath, string from, string message, DateTime received, string orgMessageXML)
    {
        (string userName, string domain) = await Global_asax.userManagement.GetUsernameAndDomainFromMobilePhoneNumber(from);
        using (SqlConnection connection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
        {
            var command = new SqlCommand(@"
Insert Into SMSReceiveLog (ReceivedFrom, UserName, Domain, Message, ReceivedFromGateway, WhenWritten2DB, OrgMessage)
Values (@ReceivedFrom, @UserName, @Domain, @Message, @ReceivedFromGateway, GETDATE(), @OrgMessage)", connection);
            command.Parameters.AddWithValue("@ReceivedFrom", from);
            command.Parameters.AddWithValue("@UserName", userName);
            command.Parameters.AddWithValue("@Domain", domain);
            command.Parameters.AddWithValue("@Message", message);
            command.Parameters.AddWithValue("@ReceivedFromGateway", received);
            command.Parameters.AddWithValue("@OrgMessage", orgMessageXML ?? "");
            await command.ExecuteNonQueryAsync();
        }
    }
}
