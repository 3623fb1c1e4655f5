using System;
using System.Threading.Tasks;
using ELDANOR.Data.Models;
using Microsoft.Data.SqlClient;

namespace FenvoRo
{
    public partial class Login
    {
        /// <summary>Counts the license plates the user has registered for parking into his variables.</summary>
        public async Task CalculateNumberParkingPlates(SqlConnection connection, UserVariables userVariables)
        {
            var command = new SqlCommand("Select Count(*) From Parking_Users Where SLI_ID = @SLI_ID", connection);
            command.Parameters.AddWithValue("SLI_ID", userVariables.SLI_ID ?? 0);
            userVariables.NumberOfParkingLicenses = Convert.ToInt32(await command.ExecuteScalarAsync());
        }
    }
}
