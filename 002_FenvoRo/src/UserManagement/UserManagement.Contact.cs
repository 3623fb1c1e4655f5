using System;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;

namespace UserManagement
{
    public partial class UserManagement
    {
        /// <summary>How a user is reached by SMS: his mobile number and whether he has declined SMS.</summary>
        public class ContactInfo
        {
            public string PhoneNumber { get; set; } = "";
            public bool DeniedSMS { get; set; }
        }

        /// <summary>The user's mobile number and SMS choice (ActivitiesSMSPhoneNumbers); no number and SMS allowed when he has no row.</summary>
        public async Task<ContactInfo> GetContactInfo(string userName)
        {
            using (SqlConnection connection = await Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
            {
                var command = new SqlCommand("Select Top 1 IsNull(PhoneNumber, '') As PhoneNumber, IsNull(NeverReceiveSMS, 0) As NeverReceiveSMS From ActivitiesSMSPhoneNumbers Where UserName = @UserName", connection);
                command.Parameters.AddWithValue("@UserName", userName ?? "");
                using (var reader = await command.ExecuteReaderAsync())
                    return reader.Read()
                        ? new ContactInfo { PhoneNumber = Convert.ToString(reader["PhoneNumber"]), DeniedSMS = Convert.ToBoolean(reader["NeverReceiveSMS"]) }
                        : new ContactInfo();
            }
        }
    }
}
