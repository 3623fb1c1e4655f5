/*
 * Handles creating, updating and deleting a user's licence plates in the modern parking systems.
 * Each operation first reads the data it needs from the local database over one shared
 * SqlConnection. It then resolves the parking server's connection settings for the parking place,
 * builds a Registration and hands it to the parking API with the SelfService program tag.
 * ModernParking is the class callers use: it supplies the SQL resources for listing places and
 * plates, and its Do* overrides pass every plate change to a ModernParkingComs instance built on
 * the same connection.
 */
using Microsoft.Data.SqlClient;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ELDANOR.API;
using ELDANOR.API.ParkingBase;
using ELDANOR.Common;
using ELDANOR.Data.Models.Parking;
using ELDANOR.Data.Models.Parking.Commands;

namespace ELDANOR.Data.Controllers.Parking.ModernParking
{
    /// <summary>
    /// Does the database lookups and the parking API calls for plate changes; it keeps no state
    /// between calls other than the connection and the API object.
    /// </summary>
    public class ModernParkingComs
    {
        /// <summary>
        /// Used for every lookup query and also passed to each parking API call, so the API works
        /// on the caller's connection.
        /// </summary>
        private readonly SqlConnection connection;
        private readonly API.Parking parkingApi;
        public ModernParkingComs(SqlConnection connection)
        {
            this.connection = connection;
            parkingApi = new API.Parking();
        }

        /// <summary>
        /// Resolves the user's name from the SLI row, then registers the plate as a new user at the
        /// place's parking server, valid from the current local time.
        /// </summary>
        public async Task CreateLicensePlate(bool Encryption, byte[] SaltBytes, int sliId, CreateLicensePlateCommand command)
        {

            // ISNULL prefers the student id and falls back to the employee id, so a row with a
            // NULL student id and employee id 'E7' yields 'E7'.
            string queryGetSLI = @"
--declare @sliId as integer = 10004

select ISNULL(SLI_ID_Student, SLI_ID_Employee) As Username from SLI where ID = @sliId
";

            var cmdGetSLI = connection.CreateCommand();
            cmdGetSLI.CommandText = queryGetSLI;
            cmdGetSLI.Parameters.Add(new SqlParameter("sliId", sliId));

            // The reader is closed on both paths before GetConnectionSettings runs more commands,
            // because SqlClient refuses a new command on a connection that still has an open
            // reader unless multiple active result sets are enabled.
            var reader = cmdGetSLI.ExecuteReader();
            if (!reader.HasRows)
            {
                reader.Close();
                throw new ELDANORException(ELDANORExceptionCode.NotFound);
            }
            reader.Read();

            // Only the first row is read; 'as string' turns a database NULL into a null name
            // instead of throwing.
            var username = reader["Username"] as string;
            reader.Close();

            // Connection settings come from the place in the command, and their ID and SystemType
            // are copied into the registration.
            ParkingConnectionSettings connectionSettings = await GetConnectionSettings(Encryption, SaltBytes, command.PlaceId);

            Registration registration = new Registration
            {
                SLI_ID = sliId,
                Plates = new List<string> { command.LicensePlate },
                SystemType = connectionSettings.SystemType,
                Name = username,
                ParkingAdminServers_ID = connectionSettings.ID,
                ParkingPlaces_ID = command.PlaceId,
                ExternalParkingPlaceID = command.ExternalParkingPlaceID,
                ValidFrom = DateTime.Now,
                Email =  command.Mail
            };

            await parkingApi.CreateUser(registration, connectionSettings, connection, ELDANORPrograms.SelfService);
        }

        /// <summary>
        /// Loads the stored parking user and the user's name in one two-statement batch, then sends
        /// the new plate to the parking API as an update of that user.
        /// </summary>
        public async Task UpdateLicensePlate(bool Encryption, byte[] SaltBytes, int sliId, UpdateLicensePlateCommand command)
        {
            string queryGetUpdateDetails = @"
--declare @parkingPlateId as integer = 125
--declare @sliId as integer = 10004

select UserIDFromParkingSystem, ParkingPlaces_ID from Parking_Users where ID = @parkingPlateId and SLI_ID = @sliId

select ISNULL(SLI_ID_Student, SLI_ID_Employee) As Username from SLI where ID = @sliId
";
            var cmdGetUpdateDetails = connection.CreateCommand();
            cmdGetUpdateDetails.CommandText = queryGetUpdateDetails;
            cmdGetUpdateDetails.Parameters.Add(new SqlParameter("sliId", sliId));
            cmdGetUpdateDetails.Parameters.Add(new SqlParameter("parkingPlateId", command.LicensePlateId));

            // FillDataSet returns one table per SELECT, so Tables[0] holds the plate row and
            // Tables[1] the name row.
            var dataSetUpdateDetails = SqlHandler.FillDataSet(cmdGetUpdateDetails);
            // The plate query filters on SLI_ID as well as the plate id, so a plate id that
            // belongs to another user gives no row and ends in NotFound.
            if (dataSetUpdateDetails.Tables.Count != 2
                || dataSetUpdateDetails.Tables[0].Rows.Count == 0
                || dataSetUpdateDetails.Tables[1].Rows.Count == 0)
            {
                throw new ELDANORException(ELDANORExceptionCode.NotFound);
            }

            var userIDFromParkingSystem = dataSetUpdateDetails.Tables[0].Rows[0]["UserIDFromParkingSystem"] as string;
            // The place id written into the registration is the stored one, while the server
            // settings below are looked up from command.PlaceId.
            var parkingPlaceId = (int)dataSetUpdateDetails.Tables[0].Rows[0]["ParkingPlaces_ID"];

            var username = dataSetUpdateDetails.Tables[1].Rows[0]["Username"] as string;

            ParkingConnectionSettings connectionSettings = await GetConnectionSettings(Encryption, SaltBytes, command.PlaceId);

            Registration registration = new Registration
            {
                SLI_ID = sliId,
                Plates = new List<string> { command.LicensePlate },
                SystemType = connectionSettings.SystemType,
                Parking_Users_ID = command.LicensePlateId,
                UserIDFromParkingSystem = userIDFromParkingSystem,
                Name = username,
                ParkingPlaces_ID = parkingPlaceId
            };

            await parkingApi.UpdateUser(registration, connectionSettings, connection, ELDANORPrograms.SelfService);
        }
 
        /// <summary>
        /// Removes one of the user's plates, either locally or through the parking system,
        /// depending on whether the plate was ever linked to an external user.
        /// </summary>
        public async Task DeleteLicensePlate(bool Encryption, byte[] SaltBytes, int sliId, DeleteLicensePlateCommand command)
        {
            string queryGetPlates = @"
--declare @sliId as integer = 10004
--declare @plateId as integer = 120

select ID, RegNo, ParkingPlaces_ID, UserIDFromParkingSystem
From Parking_Users
Where
SLI_ID = @sliId
And ID = @plateId
";

            var cmdGetFee = connection.CreateCommand();
            cmdGetFee.CommandText = queryGetPlates;
            cmdGetFee.Parameters.Add(new SqlParameter("sliId", sliId));
            cmdGetFee.Parameters.Add(new SqlParameter("plateId", command.LicensePlateId));

            var dsGetPlates = SqlHandler.FillDataSet(cmdGetFee);

            // The row must match both the user and the plate id; otherwise a NotFound exception
            // with a message is thrown.
            if (dsGetPlates.Tables[0].Rows.Count == 0)
            {
                throw new ELDANORException("Parking registration not found", ELDANORExceptionCode.NotFound);
            }

            var plateRow = dsGetPlates.Tables[0].Rows[0];
            
            // The settings are fetched before the branch, so the place lookup and any QPark zone
            // load run even when only the local row is deleted.
            ParkingConnectionSettings connectionSettings = await GetConnectionSettings(Encryption, SaltBytes, command.PlaceId);
            // A NULL external user id means the parking system never got this user, so only the
            // database row is removed.
            if(plateRow["UserIDFromParkingSystem"] == DBNull.Value)
            {
                await parkingApi.DeleteUserFromDB((int)plateRow["ID"], connection, ELDANORPrograms.SelfService);
            }
            else
            {
                Registration registration = new Registration
                {
                    SLI_ID = sliId,
                    Parking_Users_ID = (int)plateRow["ID"],
                    Plates = new List<string> { (string)plateRow["RegNo"] },
                    UserIDFromParkingSystem = plateRow["UserIDFromParkingSystem"].ToString(),
                    ParkingPlaces_ID = (int)plateRow["ParkingPlaces_ID"],
                    SystemType = connectionSettings.SystemType
                };

                await parkingApi.DeleteUser(registration, connectionSettings, connection, ELDANORPrograms.SelfService);
            }
        }
        /// <summary>
        /// Maps a parking place to its admin server through the settings cross-reference and
        /// returns that server's connection settings.
        /// </summary>
        private async Task<ParkingConnectionSettings> GetConnectionSettings(bool Encryption, byte[] SaltBytes, int placeId)
        {
            string queryGetFee = @"
select ParkingPlaces.ParkingAdminServers_ID
From ParkingSettings
JOIN ParkingSettings_Xref_ParkingPlaces on ParkingSettings_Xref_ParkingPlaces.ParkingSettings_ID = ParkingSettings.ID
JOIN ParkingPlaces on ParkingPlaces.ID = ParkingSettings_Xref_ParkingPlaces.ParkingPlaces_ID
WHERE
ParkingPlaces.ID = @placeId
";
            var cmdGetFee = connection.CreateCommand();
            cmdGetFee.CommandText = queryGetFee;
            cmdGetFee.Parameters.Add(new SqlParameter("placeId", placeId));

            var dsGetFee = SqlHandler.FillDataSet(cmdGetFee);

            // If the place has no linked settings row, the id stays 0 and is still passed on to
            // GetParkingConnectionSetting.
            int parkingServerId = 0;

            // Only the first row is used when a place is linked to more than one settings entry.
            if (dsGetFee.Tables[0].Rows.Count > 0)
            {
                parkingServerId = (int)dsGetFee.Tables[0].Rows[0]["ParkingAdminServers_ID"];
            }

            var connString = parkingApi.GetParkingConnectionSetting(Encryption, SaltBytes, parkingServerId, connection);

            // The zone list is loaded only while QPark.ParkingZones is still null; the returned
            // value is discarded, so the call is made for its side effect.
            if(connString.SystemType == ELDANOR.Common.Parking.QPark && QPark.ParkingZones == null)
            {
                _ = await QPark.GetParkingZones(connString);
            }

            return connString;
        }
    }

    public partial class ModernParking : BaseParkingSystem
    {
        /// <summary>
        /// Built on the same connection given to the base class, so base queries and plate changes
        /// share it.
        /// </summary>
        private readonly ModernParkingComs coms;
        public ModernParking(SqlConnection connection) : base(connection) 
        {
            coms = new ModernParkingComs(connection);
        }

        /// <summary>
        /// Builds a new array on each read, listing None and QPark.
        /// </summary>
        public override ELDANOR.Common.Parking[] SupportedSystems => new[] { ELDANOR.Common.Parking.None, ELDANOR.Common.Parking.QPark };

        // The app's parking API reads lists and hands the plate as the app sends it.
        public new async Task<List<ParkingPlace>> GetParkingPlaces(int sliId) => new List<ParkingPlace>(await base.GetParkingPlaces(sliId));

        /// <summary>
        /// Copies the base result into a new List so callers get the concrete list type.
        /// </summary>
        public new async Task<List<ParkingPlate>> GetParkingPlates(int sliId, int placeId) => new List<ParkingPlate>(await base.GetParkingPlates(sliId, placeId));

        /// <summary>
        /// Maps an app plate to a create command, copying only System, PlaceID, LicensePlate and
        /// Mail, then forwards it to the CreateLicensePlate overload that takes a command.
        /// </summary>
        public Task CreateLicensePlate(bool Encryption, byte[] SaltBytes, int sliId, ParkingPlate plate) =>
            CreateLicensePlate(Encryption, SaltBytes, sliId, new CreateLicensePlateCommand { System = plate.System, PlaceId = plate.PlaceID, LicensePlate = plate.LicensePlate, Mail = plate.Mail });

        /// <summary>
        /// The plate's ID becomes LicensePlateId, which DeleteLicensePlate matches against
        /// Parking_Users.ID.
        /// </summary>
        public Task DeleteLicensePlate(bool Encryption, byte[] SaltBytes, int sliId, ParkingPlate plate) =>
            DeleteLicensePlate(Encryption, SaltBytes, sliId, new DeleteLicensePlateCommand { System = plate.System, PlaceId = plate.PlaceID, LicensePlateId = plate.ID });

        /// <summary>
        /// The base class runs this query text; it is loaded by resource name, so a renamed or
        /// missing resource changes what the base class runs.
        /// </summary>
        protected override string GetParkingPlacesSql()
        {
            return Helper.LoadResourceAsString("Resources.Sql.Parking.ModernParking.GetActiveModernParkingPlaces.sql");
        }

        protected override string GetParkingPlaceSql()
        {
            return Helper.LoadResourceAsString("Resources.Sql.Parking.ModernParking.GetSingleActiveModernParkingPlace.sql");
        }
        protected override string GetParkingPlatesSql()
        {
            return Helper.LoadResourceAsString("Resources.Sql.Parking.ModernParking.GetActiveModernParkingPlates.sql");
        }

        /// <summary>
        /// Each Do* override only awaits the matching ModernParkingComs method, so any exception
        /// from a lookup or API call reaches the caller unchanged.
        /// </summary>
        protected override async Task DoCreateLicensePlate(bool Encryption, byte[] SaltBytes, int sliId, CreateLicensePlateCommand command)
        {
            await coms.CreateLicensePlate(Encryption, SaltBytes, sliId, command);
        }

        protected override async Task DoUpdateLicensePlate(bool Encryption, byte[] SaltBytes, int sliId, UpdateLicensePlateCommand command)
        {
            await coms.UpdateLicensePlate(Encryption, SaltBytes, sliId, command);
        }

        protected override async Task DoDeleteLicensePlate(bool Encryption, byte[] SaltBytes, int sliId, DeleteLicensePlateCommand command)
        {
            await coms.DeleteLicensePlate(Encryption, SaltBytes, sliId, command);
        }
    }
}
