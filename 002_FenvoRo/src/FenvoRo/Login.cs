using Microsoft.Data.SqlClient;
using ELDANOR.Common;
using ELDANOR.Data.Models;

namespace FenvoRo
{
    /// <summary>
    /// Fills the logged-in user's UserVariables the way the site's programs need them (names, whether the user is known in the
    /// UMS database, parking) and keeps them in the session when the request has one.
    /// </summary>
    public partial class Login
    {
        /// <summary>The user's variables; without variables given, the user of the request (LOGON_USER) is looked up.</summary>
        public async Task<UserVariables> Generate_UserVariables(HttpContext context, UMSPrograms program, UserVariables userVariables)
        {
            if (userVariables == null)
            {
                userVariables = await Global_asax.GetRealLoginInformation(program, context.Request.ServerVariables["LOGON_USER"]);
            }

            using (SqlConnection connection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
            {
                var command = new SqlCommand(@"
Select Top 1 GivenName, SurName, FullName, UserDomain
, (Select Count(*) From ParkingSettings Join ParkingSettings_Xref_ParkingPlaces On ParkingSettings_Xref_ParkingPlaces.ParkingSettings_ID = ParkingSettings.ID
   Where ParkingSettings.Template = Students.Template) As Places
From Students
Left Join SLI On SLI.ID = Students.SLI_ID
Where Studienr = @UserName", connection);
                command.Parameters.AddWithValue("@UserName", userVariables.UserName);
                using (SqlDataReader reader = await command.ExecuteReaderAsync())
                {
                    userVariables.FoundInUMSDB = reader.Read();
                    if (userVariables.FoundInUMSDB)
                    {
                        userVariables.FirstName = Convert.ToString(reader["GivenName"]);
                        userVariables.LastName = Convert.ToString(reader["SurName"]);
                        userVariables.FullNameDisplay = Convert.ToString(reader["FullName"]);
                        userVariables.DomainFromLogin = Convert.ToString(reader["UserDomain"]);
                        userVariables.HasParking = Convert.ToInt32(reader["Places"]) > 0;
                    }
                }
            }

            if (context?.Session != null)
            {
                Global_asax.KeepLoggedInUser(context.Session, userVariables);
            }
            return userVariables;
        }
    }
}
