using System;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;

namespace FenvoRo
{
    // Guest users: the checks of what is typed for them, and their place in the search.
    public partial class Global_asax
    {
        /// <summary>The text without each occurrence of the string removed, trimmed.</summary>
        public static string RemoveStringAndTrim(string text, string remove) => (text ?? "").Replace(remove ?? "", "").Trim();

        public static partial class Search
        {
            /// <summary>The search reads the guest users from GuestUsers on each search, so a change is found at once: nothing is held to reload.</summary>
            public static Task LoadGuestUsers() => Task.CompletedTask;

            /// <summary>Takes a deleted guest user out of what the search finds.</summary>
            public static async Task DeleteGuestUser(string userName)
            {
                using (var connection = await userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
                {
                    var command = new SqlCommand("Delete From GuestUsers Where UserName = @UserName; Delete From Students Where Studienr = @UserName", connection);
                    command.Parameters.AddWithValue("@UserName", userName ?? "");
                    await command.ExecuteNonQueryAsync();
                }
            }
        }
    }
}
