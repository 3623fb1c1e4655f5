/*
 * Keeps a local ParkZone_Users table in step with a remote parking-permit SOAP service, which is
 * reached through ParkZone_SR. Each public permit method first loads the user's parking settings
 * and decrypted client key from the database. It then calls the service and, depending on the
 * returned ParkZone_ErrorCodes value, finishes through InsertUserInDB, FinalInsertUserInDB,
 * UpdateUserInDB, DeleteUserFromDB or UpdateUserInDBNeedsToUpdate. FinalInsertUserInDB,
 * UpdateUserInDB and DeleteUserFromDB also append a ParkZone_Log row. All database work runs on
 * the one DbConnection passed to the constructor. When a permit update fails for a reason other
 * than SqlException, the error does not escape; the local row is flagged NeedToBeUpdated instead.
 */
using Microsoft.Data.SqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.ServiceModel;
using System.Threading.Tasks;
using ELDANOR.Common;
using ELDANOR.Data.Controllers.ParkZone_ServiceReference;
using ELDANOR.Data.Models.Helpers;
using ELDANOR.Data.Utilities;

namespace ELDANOR.Data.Controllers.Parking.ParkZone
{
    public class ParkZoneComs
    {
        /// <summary>
        /// Shared by every command built here; this class never opens, closes or disposes it, so
        /// the caller owns its state.
        /// </summary>
        private readonly DbConnection DBconnection;

        public ParkZoneComs(DbConnection connection)
        {
            DBconnection = connection;
        }

        /// <summary>
        /// Registers a plate for a parking place: it writes a local row first, then creates the
        /// remote permit, and falls back to updating the permit when the service reports that the
        /// user ID already exists.
        /// </summary>
        public async Task CreateParkingPermit(bool Encryption, byte[] SaltBytes, int sliId, int placeId, string licensePlate, ELDANORPrograms program)
        {
            // A zero SLI id is rejected before any database or service call.
            if (sliId == 0)
                throw new ELDANORException(ELDANORExceptionCode.INVALID_PARAMETERS);

            var parkZoneSettingsList = GetAllParkZoneSettings(Encryption, SaltBytes, sliId);
            // placeId is matched against the settings ID (ParkZoneSettings.ID), not against a
            // ParkZone_Users row ID.
            var setting = parkZoneSettingsList.FirstOrDefault(s => s.parkZoneSettingsID == placeId)
                          ?? throw new ELDANORException("Parking place was not found", ELDANORExceptionCode.NOT_FOUND);

            // PermissionGroup is stored as a string; Convert.ToInt32 turns null into 0 and throws
            // FormatException on non-numeric text.
            CreateParkingPermit permission = new CreateParkingPermit
            {
                EndDate = DateTime.MaxValue,
                PermissionGroup = Convert.ToInt32(setting.PermissionGroup),
                RegNo = licensePlate,
                UserID = sliId.ToString()
            };

            // The local row is inserted before the service call so its ID is available to every
            // later branch. If the service call throws, or returns an error code that is not
            // handled, this row stays with UserIDFromParkZone unset.
            int id = await InsertUserInDB(setting.parkZoneSettingsID, sliId, licensePlate);

            var createResult = (await ParkZone_SR.CreatePermitAsync(setting.clientKey, permission)).Body.CreatePermitResult;

            switch ((ParkZone_ErrorCodes)createResult.ErrorCode)
            {
                case ParkZone_ErrorCodes.OK:
                    // On success, the new remote permit ID is written onto the local row and a
                    // creation log entry is added.
                    await FinalInsertUserInDB(createResult.ParkingPermit.ID, id, setting.parkZoneSettingsID, setting.ParkZoneClientKeys_ID, sliId, licensePlate, setting.PermissionGroup, program);
                    break;

                // The service already holds a permit for this user, so the permit whose ID came
                // back with the create result is rewritten with the new plate and an open-ended
                // end date.
                case ParkZone_ErrorCodes.USERID_already_exists:
                    UpdateParkingPermit updatePermission = new UpdateParkingPermit
                    {
                        NewEndDate = DateTime.MaxValue,
                        ID = createResult.ParkingPermit.ID,
                        NewRegNo = licensePlate,
                        NewUserID = sliId.ToString()
                    };

                    try
                    {
                        var updateResult = (await ParkZone_SR.UpdatePermitAsync(setting.clientKey, updatePermission)).Body.UpdatePermitResult;

                        switch ((ParkZone_ErrorCodes)updateResult.ErrorCode)
                        {
                            case ParkZone_ErrorCodes.OK:
                            case ParkZone_ErrorCodes.USERID_already_exists:
                            {
                                // The ID returned by the update replaces whatever the setting held
                                // before it is written to the local row.
                                setting.UserIDFromParkZone = updateResult.ParkingPermit.ID;
                                await UpdateUserInDB(setting.UserIDFromParkZone, id, setting.parkZoneSettingsID, setting.ParkZoneClientKeys_ID, sliId, updatePermission.NewRegNo, setting.PermissionGroup, program);
                                break;
                            }
                            case ParkZone_ErrorCodes.Invalid_UserID:
                                // The service no longer knows the permit, so the local row is
                                // removed. GetAllParkZoneSettings leaves UserIDFromParkZone at 0,
                                // so the log entry records 0 here.
                                await DeleteUserFromDB(setting.UserIDFromParkZone, id, setting.parkZoneSettingsID, setting.ParkZoneClientKeys_ID, sliId, updatePermission.NewRegNo, setting.PermissionGroup, program);
                                break;

                            default:
                                // This exception is caught by the catch (Exception) below, so its
                                // only effect is to flag the row for a retry.
                                throw new Exception($"Could not create user with sli id = {sliId} service: {updateResult.ErrorText}");
                        }
                    }
                    catch (SqlException)
                    {
                        // Database errors are passed up unchanged rather than turned into a retry
                        // flag.
                        throw;
                    }
                    catch (Exception)
                    {
                        // Service failures and any unhandled code leave the row marked
                        // NeedToBeUpdated, with the requested plate stored.
                        await UpdateUserInDBNeedsToUpdate(id, licensePlate);
                    }

                    break;

                default:
                    throw new Exception($"Could not create user with sli id = {sliId} service: {createResult.ErrorText}");
            }
        }

        /// <summary>
        /// Removes a plate registration. Here parkZoneId is the ParkZone_Users row ID, and the
        /// caller's sliId must own that row.
        /// </summary>
        public async Task DeleteParkingPermit(bool Encryption, byte[] SaltBytes, int sliId, int parkZoneId, ELDANORPrograms program)
        {
            string sql = @"
Select
	ParkZone_Users.ID,
	ParkZone_Users.ParkZoneSettings_ID,
	ParkZone_Users.UserIDFromParkZone,
	ParkZone_Users.SLI_ID,
	ParkZone_Users.RegNo,
	ParkZoneSettings.PermissionGroup,
	ParkZoneClientKeys.ID As ParkZoneClientKeys_ID,
	ParkZoneClientKeys.ClientKey
from ParkZoneSettings
Join ParkZone_Users On ParkZone_Users.ParkZoneSettings_ID = ParkZoneSettings.ID
Join ParkZoneClientKeys On (ParkZoneSettings.ParkZoneClientKeys_ID = ParkZoneClientKeys.ID) 
where 
(ParkZone_Users.ID = @parkZoneId)
";

            var command = DBconnection.CreateCommand();
            command.CommandText = sql;
            command.Parameters.Add(new SqlParameter("parkZoneId", parkZoneId));
            var dataSet = SqlHandler.FillDataSet(command);

            // An unknown row ID throws before any remote call is made.
            if (dataSet.Tables[0].Rows.Count == 0)
                throw new InvalidOperationException($"Parking registration with ID {parkZoneId} does not exist");

            var row = dataSet.Tables[0].Rows[0];
            var parkingUserSliId = (int)row["SLI_ID"];
            // This check stops a caller from deleting a registration that belongs to another SLI
            // id.
            if (parkingUserSliId != sliId)
                throw new InvalidOperationException($"Registration was found, but SLI_ID's does not match! Parking SLI_ID: {parkingUserSliId}, caller SLI_ID: {sliId}");

            object parkZoneUserId = row["UserIDFromParkZone"];
            string clientKey = EncryptDecrypt.GetDecryptedValue(Encryption, SaltBytes, row["ClientKey"].ToString());
            int parkZoneSettingsId = (int)row["ParkZoneSettings_ID"];
            int parkZoneClientKeyId = (int)row["ParkZoneClientKeys_ID"];
            string regNo = (string)row["RegNo"];
            string permissionGroup = (string)row["PermissionGroup"];

            // The remote permit was never created, so only the local row is deleted; the log entry
            // records 0 as the remote ID.
            if (parkZoneUserId == DBNull.Value)
            {
                await DeleteUserFromDB(0, parkZoneId, parkZoneSettingsId, parkZoneClientKeyId, parkingUserSliId, regNo, permissionGroup, program);
                return;
            }

            // Another user may hold the same remote permit for the same plate under the same
            // settings; in that case the remote permit is left alone.
            bool foundLicenseOnOtherUser = await CheckForLicenseExistsOnOtherUser(sliId, regNo, (int)parkZoneUserId, parkZoneSettingsId);

            if (!foundLicenseOnOtherUser)
            {
                // The permit is not removed remotely; its end date is moved to two minutes from
                // now, so it lapses shortly after.
                UpdateParkingPermit updatePermission = new UpdateParkingPermit
                {
                    NewEndDate = DateTime.Now.AddMinutes(2),
                    NewRegNo = regNo,
                    NewUserID = sliId.ToString(),
                    ID = (int)parkZoneUserId
                };

                var updateResult = (await ParkZone_SR.UpdatePermitAsync(clientKey, updatePermission)).Body.UpdatePermitResult;
                var errorCode = (ParkZone_ErrorCodes)updateResult.ErrorCode;

                // Invalid_UserID means the service no longer knows the permit, which still counts
                // as done, so the local row is deleted as well.
                if (errorCode == ParkZone_ErrorCodes.OK || errorCode == ParkZone_ErrorCodes.Invalid_UserID)
                {
                    await DeleteUserFromDB((int)parkZoneUserId, parkZoneId, parkZoneSettingsId, parkZoneClientKeyId, sliId, regNo, permissionGroup, program);
                }
                else
                {
                    // Any other error code leaves the local row untouched.
                    throw new Exception($"Could not delete(update) user with SLI ID = " + sliId.ToString() + " Full error:" + updateResult.ErrorText);
                }
            }
            else
            {
                // The shared remote permit stays active, and only this user's local row and log
                // entry change.
                await DeleteUserFromDB((int)parkZoneUserId, parkZoneId, parkZoneSettingsId, parkZoneClientKeyId, sliId, regNo, permissionGroup, program);
            }
        }

        /// <summary>
        /// Returns true when another SLI id has a ParkZone_Users row with the same remote permit
        /// ID, settings ID and plate.
        /// </summary>
        private async Task<bool> CheckForLicenseExistsOnOtherUser(int SLI_ID, string RegNo, int UserIDFromParkingSystem, int parkZoneSettingsId)
        {
            // Spaces are stripped from the stored plate only, so a stored "AB 12 345" matches a
            // RegNo of "AB12345", but a RegNo that itself contains spaces never matches.
            var sql = $@"
Select Top 1 1
From ParkZone_Users
Where
(ParkZone_Users.UserIDFromParkZone Is Not Null)
And (ParkZone_Users.ParkZoneSettings_ID = {parkZoneSettingsId})
And (ParkZone_Users.UserIDFromParkZone = '{UserIDFromParkingSystem}')
And (Replace(ParkZone_Users.RegNo, ' ', '') = @RegNo)
And (ParkZone_Users.SLI_ID <> {SLI_ID})
";

            var command = DBconnection.CreateCommand();
            command.CommandText = sql;
            command.Parameters.Add(new SqlParameter("RegNo", RegNo ?? string.Empty));
            var result = await command.ExecuteScalarAsync();
            // ExecuteScalarAsync yields null when no row matches, which gives false.
            return result != null;
        }

        /// <summary>
        /// Updates every remote permit linked to the plate of the ParkZone_Users row parkZoneId for
        /// this user, then writes the result back to that same local row.
        /// </summary>
        public async Task UpdateParkingPermit(bool Encryption, byte[] SaltBytes, int sliId, int parkZoneId, string licensePlate, ELDANORPrograms program)
        {
            if (sliId == 0)
                throw new ELDANORException(ELDANORExceptionCode.INVALID_PARAMETERS);

            // This returns one entry per settings row the user reaches through a template and
            // whose ParkZone_Users plate equals the plate of row parkZoneId. A missing row yields
            // an empty list.
            var parkZoneSettings = GetParkZoneSettings(Encryption, SaltBytes, parkZoneId, sliId);

            if (!parkZoneSettings.Any())
                throw new ELDANORException("Parking place was not found", ELDANORExceptionCode.NOT_FOUND);

            // Each iteration updates and logs against the same local row parkZoneId. The remote
            // permit ID comes from the setting and is 0 when the stored value is NULL.
            foreach (var parkZoneSetting in parkZoneSettings)
            {
                UpdateParkingPermit updatePermission = new UpdateParkingPermit
                {
                    NewEndDate = DateTime.MaxValue,
                    ID = parkZoneSetting.UserIDFromParkZone,
                    NewRegNo = licensePlate,
                    NewUserID = sliId.ToString()
                };

                try
                {
                    var updateResult = (await ParkZone_SR.UpdatePermitAsync(parkZoneSetting.clientKey, updatePermission)).Body.UpdatePermitResult;

                    switch ((ParkZone_ErrorCodes)updateResult.ErrorCode)
                    {
                        case ParkZone_ErrorCodes.OK:
                        case ParkZone_ErrorCodes.USERID_already_exists:
                        {
                            // The local row gets the new plate, has its retry flag cleared and
                            // receives an update log entry.
                            await UpdateUserInDB(parkZoneSetting.UserIDFromParkZone, parkZoneId, parkZoneSetting.parkZoneSettingsID, parkZoneSetting.ParkZoneClientKeys_ID, sliId, licensePlate, parkZoneSetting.PermissionGroup, program);
                            break;
                        }
                        case ParkZone_ErrorCodes.Invalid_UserID:
                            // The service rejected the permit ID, so the local row parkZoneId is
                            // deleted and the deletion is logged.
                            await DeleteUserFromDB(parkZoneSetting.UserIDFromParkZone, parkZoneId, parkZoneSetting.parkZoneSettingsID, parkZoneSetting.ParkZoneClientKeys_ID, sliId, licensePlate, parkZoneSetting.PermissionGroup, program);
                            break;

                        default:
                            throw new Exception(updateResult.ErrorText);
                    }
                }
                catch (SqlException)
                {
                    throw;
                }
                catch (Exception)
                {
                    // Non-SQL failures, including the throw in the default case, flag row
                    // parkZoneId for a retry and keep the loop going.
                    await UpdateUserInDBNeedsToUpdate(parkZoneId, licensePlate);
                }
            }
        }

        /// <summary>
        /// Inserts a ParkZone_Users row that has no remote permit ID yet and returns its new
        /// identity, or 0 when the batch returns no row.
        /// </summary>
        public async Task<int> InsertUserInDB(long ParkZoneSettings_ID, long SLI_ID, string RegNo)
        {
            var sql = $@"
Insert Into ParkZone_Users (SLI_ID, RegNo, ParkZoneSettings_ID)
Values({SLI_ID}, @RegNo, {ParkZoneSettings_ID})
Select SCOPE_IDENTITY() as id
";

            var command = DBconnection.CreateCommand();
            command.CommandText = sql;
            command.Parameters.Add(new SqlParameter("RegNo", RegNo ?? string.Empty));
            var reader = await command.ExecuteReaderAsync();
            if (reader.HasRows)
            {
                reader.Read();

                // SCOPE_IDENTITY returns numeric(38,0), which arrives as a decimal before it is
                // narrowed to int.
                decimal id = (decimal)reader["id"];
                // The reader is closed before returning because the same connection is reused by
                // the next command. Without multiple active result sets, an open reader blocks
                // that command.
                reader.Close();
                return (int)id;
            }
            else
            {
                reader.Close();
                return 0;
            }
        }

        /// <summary>
        /// Finishes a successful create: in one batch it stores the remote permit ID and creation
        /// time on row ID, then appends a log row. RegNo and PermissionGroup must not be null,
        /// because Replace is called on them.
        /// </summary>
        public async Task FinalInsertUserInDB(long UserIDFromParkZone, long ID, long ParkZoneSettings_ID, long ParkZoneClientKeys_ID, long SLI_ID, string RegNo, string PermissionGroup, ELDANORPrograms program)
        {
            var sql = $@" 
Update ParkZone_Users Set UserIDFromParkZone = {UserIDFromParkZone}, WhenCreated = GetDate() Where (ID = {ID})

Insert Into ParkZone_Log (UserIDFromParkZone, SLI_ID, RegNo, PermissionGroup, ParkZoneSettings_ID, ParkZoneClientKeys_ID, WhenCreated, ELDANORProgram) 
Values ({UserIDFromParkZone}, {SLI_ID}, '{RegNo.Replace("'", "''")}', '{PermissionGroup.Replace("'", "''")}', {ParkZoneSettings_ID}, {ParkZoneClientKeys_ID}, GetDate(), {(int)program})
";

            var command = DBconnection.CreateCommand();
            command.CommandText = sql;
            await command.ExecuteNonQueryAsync();
        }
        /// <summary>
        /// Writes a confirmed update to row ID and logs it. NeedToBeUpdated is cleared, so the row
        /// leaves the retry state.
        /// </summary>
        public async Task UpdateUserInDB(long UserIDFromParkZone, int ID, long ParkZoneSettings_ID, long ParkZoneClientKeys_ID, int SLI_ID, string RegNo, string PermissionGroup, ELDANORPrograms program)
        {
            // The CASE expressions in the UPDATE read UserIDFromParkZone as it was before this
            // statement. Example: if the row had NULL there, WhenCreated becomes @GetDate and
            // WhenUpdated becomes NULL; otherwise WhenUpdated becomes @GetDate. In the log row, a
            // passed UserIDFromParkZone of 0 fills WhenCreated, and any other value fills
            // WhenUpdated. @GetDate is UTC shifted by the offset string from DateTimeHelper.
            var sql = $@"
Declare @GetDate As DateTime = SWITCHOFFSET(Convert(DatetimeOffset, GetUTCDate()), '{DateTimeHelper.GetTimeZoneOffsetAsString()}')

Update ParkZone_Users Set RegNo = '{RegNo.Replace("'", "''")}', NeedToBeUpdated = 'False', UserIDFromParkZone = {UserIDFromParkZone}
, WhenUpdated = (Case When UserIDFromParkZone Is Null Then Null Else @GetDate End)
, WhenCreated = (Case When UserIDFromParkZone Is Null Then @GetDate Else WhenCreated End)
Where
(ID = {ID})

Insert Into ParkZone_Log (UserIDFromParkZone, SLI_ID, RegNo, PermissionGroup, ParkZoneSettings_ID, ParkZoneClientKeys_ID, WhenUpdated, WhenCreated, ELDANORProgram) 
Values ({UserIDFromParkZone}
, {SLI_ID}
, '{RegNo.Replace("'", "''")}'
, '{PermissionGroup.Replace("'", "''")}'
, {ParkZoneSettings_ID}
, {ParkZoneClientKeys_ID}
, (Case When {UserIDFromParkZone} = 0 Then Null Else @GetDate End)
, (Case When {UserIDFromParkZone} = 0 Then @GetDate Else Null End)
, {(int)program})
";

            var command = DBconnection.CreateCommand();
            command.CommandText = sql;
            await command.ExecuteNonQueryAsync();
        }

        /// <summary>
        /// Marks row ID for a later retry and stores the requested plate. Unlike UpdateUserInDB,
        /// the timestamp comes from the server's plain GetDate() and no log row is written.
        /// </summary>
        public async Task UpdateUserInDBNeedsToUpdate(int ID, string RegNo)
        {
            var sql = $"Update ParkZone_Users Set WhenUpdated = GetDate(), RegNo = '{RegNo.Replace("'", "''")}', NeedToBeUpdated = 'True' Where (ID = {ID})";

            var command = DBconnection.CreateCommand();
            command.CommandText = sql;
            await command.ExecuteNonQueryAsync();
        }

        /// <summary>
        /// Deletes row ID and appends a deletion log entry in one batch.
        /// </summary>
        public async Task DeleteUserFromDB(long UserIDFromParkZone, int ID, long ParkZoneSettings_ID, long ParkZoneClientKeys_ID, int SLI_ID, string RegNo, string PermissionGroup, ELDANORPrograms program)
        {
            string sql = "";
            // When ID is 0 no row is deleted, and only the log entry is written.
            if (ID != 0)
            {
                sql = "Delete ParkZone_Users Where (ID = " + ID.ToString() + "); ";
            }

            sql += $@"
Insert Into ParkZone_Log (UserIDFromParkZone, SLI_ID, RegNo, PermissionGroup, ParkZoneSettings_ID, ParkZoneClientKeys_ID, WhenDeleted, ELDANORProgram) 
Values ({UserIDFromParkZone}, {SLI_ID}, '{RegNo.Replace("'", "''")}', '{PermissionGroup.Replace("'", "''")}', {ParkZoneSettings_ID}, {ParkZoneClientKeys_ID}, GetDate(), {(int)program})
";

            var command = DBconnection.CreateCommand();
            command.CommandText = sql;
            await command.ExecuteNonQueryAsync();
        }

        /// <summary>
        /// Returns the settings, decrypted client key and stored remote permit ID for every row of
        /// this user whose plate equals the plate of ParkZone_Users row ID.
        /// </summary>
        public List<ParkZoneSettings> GetParkZoneSettings(bool Encryption, byte[] SaltBytes, int ID, int sliId)
        {
            // The plate filter uses a subquery on row ID. When that row does not exist, the
            // comparison is with NULL and the query returns no rows.
            string sql = @"
        Select Distinct ParkZone_Users.SLI_ID, ParkZone_Users.RegNo, ParkZone_Users.UserIDFromParkZone, ConfigurationTable.ParkZoneSettings_ID, ParkZoneClientKeys.ClientKey, ParkZoneSettings.ID, ParkZoneSettings.ParkZoneClientKeys_ID, ParkzoneSettings.PermissionGroup, ParkzoneSettings.MaxLicensePlates
        From ParkZone_Users, Students, ConfigurationTable
        Join ParkZoneSettings
        On ConfigurationTable.ParkZoneSettings_ID = ParkZoneSettings.ID
        Join ParkZoneClientKeys
        On ParkZoneSettings.ParkZoneClientKeys_ID = ParkZoneClientKeys.ID
        Where(Students.Template = ConfigurationTable.Template) 
        And (Students.SLI_ID = ParkZone_Users.SLI_ID) 
        And (ParkZone_Users.SLI_ID In (Select SLI_ID From Students, ConfigurationTable Where 
        (Students.Template = ConfigurationTable.Template)))
        And (Students.SLI_ID = @SLI)
        And (ParkZone_Users.RegNo = (Select Top 1 RegNo From ParkZone_Users Where (Id = " + ID.ToString() + @")))
";
            var command = DBconnection.CreateCommand();
            command.CommandText = sql;
            command.Parameters.Add(new SqlParameter("SLI", sliId));
            var dataSet = SqlHandler.FillDataSet(command);
            var parkZoneSettings = new List<ParkZoneSettings>();
            foreach (DataRow row in dataSet.Tables[0].Rows)
            {
                // A NULL UserIDFromParkZone becomes 0, and a NULL PermissionGroup or RegNo becomes
                // null. MaxLicensePlates is cast directly, so a NULL there throws.
                var setting = new ParkZoneSettings
                {
                    clientKey = EncryptDecrypt.GetDecryptedValue(Encryption, SaltBytes, row["ClientKey"].ToString()),
                    parkZoneSettingsID = (int)row["parkZoneSettings_ID"],
                    ParkZoneClientKeys_ID = (int)row["ParkZoneClientKeys_ID"],
                    PermissionGroup = row["PermissionGroup"] as string,
                    RegNo = row["RegNo"] as string,
                    UserIDFromParkZone = (row["UserIDFromParkZone"] as int?) ?? 0,
                    MaxLicensePlates = (int)row["MaxLicensePlates"]
                };

                parkZoneSettings.Add(setting);
            }

            return parkZoneSettings;
        }

        /// <summary>
        /// Returns every settings row, with its decrypted client key, that the user's template
        /// links to through ConfigurationTable. UserIDFromParkZone and RegNo keep their defaults.
        /// </summary>
        public List<ParkZoneSettings> GetAllParkZoneSettings(bool Encryption, byte[] SaltBytes, int sliId)
        {
            string sql = @"
        Select Distinct ConfigurationTable.ParkZoneSettings_ID, ParkZoneClientKeys.ClientKey, ParkZoneSettings.ID, ParkZoneSettings.ParkZoneClientKeys_ID, ParkzoneSettings.PermissionGroup, ParkZoneSettings.MaxLicensePlates
        From Students, ConfigurationTable
        Join ParkZoneSettings
        ON ConfigurationTable.ParkZoneSettings_ID = ParkZoneSettings.ID
        Join ParkZoneClientKeys
        ON ParkZoneSettings.ParkZoneClientKeys_ID = ParkZoneClientKeys.ID
        Where(Students.Template = ConfigurationTable.Template) 
        And (Students.SLI_ID = @SLI) 
        And (@SLI In (Select SLI_ID From Students, ConfigurationTable Where 
        (Students.Template = ConfigurationTable.Template)))";
            var command = DBconnection.CreateCommand();
            command.CommandText = sql;
            command.Parameters.Add(new SqlParameter("SLI", sliId));
            var dataSet = SqlHandler.FillDataSet(command);
            var parkZoneSettings = new List<ParkZoneSettings>();
            foreach (DataRow row in dataSet.Tables[0].Rows)
            {
                // The column name "parkZoneSettings_ID" differs in case from the selected
                // ParkZoneSettings_ID. The lookup still works because DataRow name lookup falls
                // back to a case-insensitive match.
                var setting = new ParkZoneSettings
                {
                    clientKey = EncryptDecrypt.GetDecryptedValue(Encryption, SaltBytes, row["ClientKey"].ToString()),
                    parkZoneSettingsID = (int)row["parkZoneSettings_ID"],
                    ParkZoneClientKeys_ID = (int)row["ParkZoneClientKeys_ID"],
                    PermissionGroup = row["PermissionGroup"] as string,
                    MaxLicensePlates = (int)row["MaxLicensePlates"]
                };

                parkZoneSettings.Add(setting);
            }

            return parkZoneSettings;
        }

        /// <summary>
        /// Holds one settings row from the queries above; which fields are filled depends on the
        /// query that built it.
        /// </summary>
        public class ParkZoneSettings
        {
            public string clientKey = "";
            public int parkZoneSettingsID;
            public int ParkZoneClientKeys_ID;
            public string PermissionGroup = "";
            /// <summary>
            /// Holds the remote permit ID; 0 means none is known.
            /// </summary>
            public int UserIDFromParkZone;
            public string RegNo = "";
            public int MaxLicensePlates;
        }
        /// <summary>
        /// SOAP client over HTTPS with transport security and no client credential; each call names
        /// its account by passing a decrypted client key. One client is created per ParkZoneComs
        /// instance.
        /// </summary>
        private WebServiceSoapClient ParkZone_SR = new WebServiceSoapClient(
            new BasicHttpsBinding
            {
                Security =
                {
                    Mode = BasicHttpsSecurityMode.Transport,
                    Transport =
                    {
                        ClientCredentialType = HttpClientCredentialType.None
                    }
                }
            },
            new EndpointAddress("https://parkcareservices01.parkzone.dk/ServiceV01.asmx"));
    }
}
