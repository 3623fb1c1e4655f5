/*
 * Keeps parking registrations in the local tables and, when the settings name a parking system, in
 * that system's web service. GetParkingConnectionSetting reads a server's URL, login and decrypted
 * password. CreateUser, UpdateUser and DeleteUser each call the service first through Send and
 * then write Parking_Users, and every change also adds a Parking_Log row naming the calling
 * program. A failing service call throws before the database is touched, so no local row is
 * written for it.
 */
using System;
using System.Data.Common;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using ELDANOR.API.ParkingBase;
using ELDANOR.Common;
using ELDANOR.Data.Utilities;

namespace ELDANOR.API
{
    /// <summary>
    /// Registrations with a parking system: kept in Parking_Users and, for systems other than None,
    /// sent to the system's service (ParkingAdminServers.Url) as JSON.
    /// </summary>
    public class Parking
    {
        /// <summary>
        /// One client serves all instances and requests. Each request carries its own authorization
        /// header, so nothing server-specific is set on the client.
        /// </summary>
        private static readonly HttpClient Client = new HttpClient();

        public ParkingConnectionSettings GetParkingConnectionSetting(bool Encryption, byte[] SaltBytes, int parkingServerId, DbConnection connection)
        {
            var cmd = connection.CreateCommand();
            cmd.CommandText = "Select ID, SystemType, Url, UserName, Password From ParkingAdminServers Where ID = @id";
            cmd.Parameters.Add(new SqlParameter("id", parkingServerId));
            using (var reader = cmd.ExecuteReader())
            {
                // An unknown server id yields settings with system None, so the other methods skip
                // the service and work on the database only.
                if (!reader.Read())
                {
                    return new ParkingConnectionSettings { ID = parkingServerId, SystemType = ELDANOR.Common.Parking.None };
                }
                return new ParkingConnectionSettings
                {
                    ID = (int)reader["ID"],
                    SystemType = (ELDANOR.Common.Parking)(int)reader["SystemType"],
                    Url = reader["Url"] as string,
                    UserName = reader["UserName"] as string,
                    Password = EncryptDecrypt.GetDecryptedValue(Encryption, SaltBytes, reader["Password"] as string)
                };
            }
        }

        public async Task CreateUser(Registration registration, ParkingConnectionSettings settings, DbConnection connection, ELDANORPrograms program)
        {
            if (settings.SystemType != ELDANOR.Common.Parking.None)
            {
                // The service's response body is taken as the system's user id and stored with the
                // rows below, which is why this call comes before the insert.
                registration.UserIDFromParkingSystem = await Send(HttpMethod.Post, settings, "users", registration);
            }
            var cmd = connection.CreateCommand();
            cmd.CommandText = @"
Insert Into Parking_Users (SLI_ID, RegNo, ParkingPlaces_ID, UserIDFromParkingSystem, WhenCreated)
Values (@sliId, @regNo, @placeId, @userId, GetDate())
Insert Into Parking_Log (SLI_ID, RegNo, ParkingPlaces_ID, UserIDFromParkingSystem, WhenCreated, ELDANORProgram)
Values (@sliId, @regNo, @placeId, @userId, GetDate(), @program)";
            // Both inserts in the batch share one set of parameters.
            AddParameters(cmd, registration, program);
            await cmd.ExecuteNonQueryAsync();
        }

        public async Task UpdateUser(Registration registration, ParkingConnectionSettings settings, DbConnection connection, ELDANORPrograms program)
        {
            // A registration that was never sent to the system has no id there, so the update
            // stays local.
            if (settings.SystemType != ELDANOR.Common.Parking.None && !string.IsNullOrEmpty(registration.UserIDFromParkingSystem))
            {
                await Send(HttpMethod.Put, settings, "users/" + registration.UserIDFromParkingSystem, registration);
            }
            var cmd = connection.CreateCommand();
            // Only RegNo is changed, and only on the row whose ID and SLI_ID both match; the log
            // row is added even when no row matches.
            cmd.CommandText = @"
Update Parking_Users Set RegNo = @regNo, WhenUpdated = GetDate() Where ID = @id And SLI_ID = @sliId
Insert Into Parking_Log (SLI_ID, RegNo, ParkingPlaces_ID, UserIDFromParkingSystem, WhenUpdated, ELDANORProgram)
Values (@sliId, @regNo, @placeId, @userId, GetDate(), @program)";
            AddParameters(cmd, registration, program);
            cmd.Parameters.Add(new SqlParameter("id", registration.Parking_Users_ID));
            await cmd.ExecuteNonQueryAsync();
        }

        public async Task DeleteUser(Registration registration, ParkingConnectionSettings settings, DbConnection connection, ELDANORPrograms program)
        {
            if (settings.SystemType != ELDANOR.Common.Parking.None && !string.IsNullOrEmpty(registration.UserIDFromParkingSystem))
            {
                // A delete carries no body, so Send sets no content.
                await Send(HttpMethod.Delete, settings, "users/" + registration.UserIDFromParkingSystem, null);
            }
            // The local row is removed even when the registration has no id in the system.
            await DeleteUserFromDB(registration.Parking_Users_ID, connection, program);
        }

        public async Task DeleteUserFromDB(int parkingUserId, DbConnection connection, ELDANORPrograms program)
        {
            var cmd = connection.CreateCommand();
            // The log row is copied from Parking_Users before the delete in the same batch. An
            // unknown id deletes nothing and logs nothing.
            cmd.CommandText = @"
Insert Into Parking_Log (SLI_ID, RegNo, ParkingPlaces_ID, UserIDFromParkingSystem, WhenDeleted, ELDANORProgram)
Select SLI_ID, RegNo, ParkingPlaces_ID, UserIDFromParkingSystem, GetDate(), @program From Parking_Users Where ID = @id
Delete From Parking_Users Where ID = @id";
            cmd.Parameters.Add(new SqlParameter("id", parkingUserId));
            cmd.Parameters.Add(new SqlParameter("program", (int)program));
            await cmd.ExecuteNonQueryAsync();
        }

        private static void AddParameters(DbCommand cmd, Registration registration, ELDANORPrograms program)
        {
            cmd.Parameters.Add(new SqlParameter("sliId", registration.SLI_ID));
            // Only the first plate is stored, so a registration needs at least one plate.
            cmd.Parameters.Add(new SqlParameter("regNo", registration.Plates[0]));
            cmd.Parameters.Add(new SqlParameter("placeId", registration.ParkingPlaces_ID));
            // A missing system id is written as SQL NULL.
            cmd.Parameters.Add(new SqlParameter("userId", (object)registration.UserIDFromParkingSystem ?? DBNull.Value));
            cmd.Parameters.Add(new SqlParameter("program", (int)program));
        }

        private static async Task<string> Send(HttpMethod method, ParkingConnectionSettings settings, string path, Registration registration)
        {
            var request = new HttpRequestMessage(method, settings.Url.TrimEnd('/') + "/" + path);
            if (!string.IsNullOrEmpty(settings.UserName))
            {
                // Basic authentication is built from the user name and password in UTF-8, and is
                // sent only when a user name is set.
                request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes(settings.UserName + ":" + settings.Password)));
            }
            if (registration != null)
            {
                request.Content = new StringContent(JsonSerializer.Serialize(registration), Encoding.UTF8, "application/json");
            }
            var response = await Client.SendAsync(request);
            var content = await response.Content.ReadAsStringAsync();
            // A non-success status throws with the response body as its message. The body is read
            // first so it can serve in either case.
            if (!response.IsSuccessStatusCode)
            {
                throw new ELDANORException(content, ELDANORExceptionCode.NoAvailableConnectionToThirdParty);
            }
            return content;
        }
    }
}
