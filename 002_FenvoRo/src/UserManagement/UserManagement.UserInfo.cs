/*
 * Reads the distinct, non-null AdminSystems_ID values of a user's Students rows and casts each to
 * AdminSystems, on a connection of its own.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ELDANOR.Common;
using Microsoft.Data.SqlClient;

namespace UserManagement
{
    public partial class UserManagement
    {
        /// <summary>The administrative systems the user's records come from.</summary>
        public async Task<List<AdminSystems>> GetAdminSystems(string userName)
        {
            var systems = new List<AdminSystems>();
            // An empty name leaves Application Name out of the connection string, and failures to
            // connect reach the caller.
            using (var connection = await Connect2SQLServerNoErrorHandlingAsync(""))
            {
                var command = new SqlCommand("Select Distinct AdminSystems_ID From Students Where (Studienr = @UserName) And (AdminSystems_ID Is Not Null)", connection);
                // A null user name is sent as an empty text.
                command.Parameters.AddWithValue("UserName", userName ?? "");
                using (var reader = await command.ExecuteReaderAsync())
                    while (await reader.ReadAsync())
                        systems.Add((AdminSystems)Convert.ToInt32(reader["AdminSystems_ID"]));
            }
            // Empty when the user has no rows.
            return systems;
        }
    }
}
