/*
 * Keeps a student's parking permits in step between a local SQL Server database and a remote
 * permit-parking HTTP API. Each public method (create, update or delete a registration) first
 * reads settings, client credentials and the current MIRETIA_Users row over the injected
 * connection. It then calls RefreshAuth, which stores a token in the authKey field, and only after
 * that sends API calls through SendRequest, which attaches the token and turns HTTP failures into
 * ELDANORException codes. On success the MIRETIA_Users row is written and a MIRETIA_Log row is
 * added in the same SQL batch. When the API is unreachable, the row is stored without a remote
 * user id or flagged NeedToBeUpdated, leaving it pending.
 */
using System;
using System.Collections.Generic;
using Microsoft.Data.SqlClient;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using ELDANOR.Common;
using ELDANOR.Data.Models.MIRETIA;
using ELDANOR.Data.Utilities;

namespace ELDANOR.Data.Controllers.Parking.Miretia
{
    public class MiretiaComs
    {
        /// <summary>
        /// Builds the API addresses from the static IsTest flag, read at call time, so changing it
        /// switches later requests of every instance between the two base addresses. EditUser
        /// addresses one remote user by id and is used for GET, PUT and DELETE alike.
        /// </summary>
        public class MiretiaUrls
        {
            public static bool IsTest { get; set; }

            public static string BaseUrl =>
                IsTest ? "http://api.mobilparkering.on-limited.dk/V2/" : "https://api.mobile-parking.eu/V2/";

            public static string FetchAuthKey => BaseUrl + "Auth/PermitParking";

            /// <param name="groupId">The parking permission group id</param>
            public static string GetGroupUsers(string groupId) => BaseUrl + "Permit/Groups/" + groupId + "/Users";

            public static string GetGroups => BaseUrl + "Permit/Groups";

            public static string User => BaseUrl + "Permit/User";
            public static string EditUser(string userId) => BaseUrl + "Permit/User/" + userId;
        }

        /// <summary>
        /// One HttpClient shared by all instances and created once in the static constructor. The
        /// token is set on each HttpRequestMessage rather than on this client, so instances using
        /// different credentials do not overwrite each other's headers.
        /// </summary>
        private static readonly HttpClient Client;

        /// <summary>
        /// Caller-owned connection that this class creates commands on but never opens, closes or
        /// disposes. The ExecuteNonQueryAsync and ExecuteReaderAsync calls need it to be open while
        /// the instance is in use.
        /// </summary>
        private readonly System.Data.Common.DbConnection DBconnection;

        /// <summary>
        /// Base64 form of the token from the last RefreshAuth call, kept per instance. It is empty
        /// until then, and in that state SendRequest adds no Authorization header. Each public flow
        /// refreshes it before its first API call.
        /// </summary>
        private string authKey;

        /// <summary>
        /// Runs once before first use, so the JSON Accept header set here goes on every request
        /// sent through the shared client.
        /// </summary>
        static MiretiaComs()
        {
            Client = new HttpClient();
            Client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
        }

        public MiretiaComs(System.Data.Common.DbConnection connection)
        {
            this.DBconnection = connection;
        }

        /// <param name="sliId">The student sliId (When used from student portal, this is the future sensitive StudentId.)</param>
        /// <param name="placeId">The institution and Miretia identifier</param>
        /// <param name="licensePlate">The drivers license plate</param>
        /// <param name="program">The program that initiated the request</param>
        public async Task CreateParkingRegistration(bool Encryption, byte[] SaltBytes, int sliId, int placeId, string licensePlate, ELDANORPrograms program)
        {
            // Finds the settings row (placeId is used as MIRETIASettings_ID), its client
            // credentials and the student's name, and picks an e-mail. It takes the student's
            // PrivateMail if non-empty, otherwise STUDIENR followed by MailDomain when a domain is
            // configured, otherwise an empty string. The outer filter drops rows whose result is
            // empty, so a student with neither a private mail nor a configured domain yields no
            // row.
            System.Data.Common.DbCommand DBCommand = this.DBconnection.CreateCommand();
            DBCommand.CommandText = @"
--declare @sliId as int = 142
--declare @miretiaSettingsId as int = 1

Select * From (
	select Distinct Top 1
		MIRETIASettings.*,
		Students.Fullname,
		Case When IsNull(Students.PrivateMail, '') <> '' Then
			Students.PrivateMail
		Else
			Case When MIRETIASettings.MailDomain <> '' Then
				Students.STUDIENR + MIRETIASettings.MailDomain
			Else
				''
			End
		End As PrivateMail,
		MIRETIAClientKeys.CompanyKey,
		MIRETIAClientKeys.Password,
		@sliId as SLI_ID
	from MIRETIASettings
	Join MIRETIAClientKeys On MIRETIAClientKeys.ID = MIRETIASettings.MIRETIAClientKeys_ID
	Join ConfigurationTable On ConfigurationTable.MIRETIASettings_ID = MIRETIASettings.ID
	Join Students On Students.TemplateNumber = ConfigurationTable.Number
	Where (SLI_ID = @sliId) AND MIRETIASettings_ID = @miretiaSettingsId
) As TempTable
Where (IsNull(PrivateMail, '') <> '')
";
            DBCommand.Parameters.Add(new SqlParameter("sliId", sliId));
            DBCommand.Parameters.Add(new SqlParameter("miretiaSettingsId", placeId));
            System.Data.DataSet Settings = SqlHandler.FillDataSet(DBCommand);

            // Zero rows covers a wrong sliId, a settings id not linked to the student through
            // ConfigurationTable, or a student without a usable e-mail.
            if (Settings.Tables[0].Rows.Count == 0)
            {
                throw new ELDANORException(ELDANORExceptionCode.DataNotFoundInTable);
            }

            if (Settings.Tables[0].Rows.Count > 1)
            {
                throw new ELDANORException(ELDANORExceptionCode.UndefinedParkingMarking);
            }

            System.Data.DataRow Setting = Settings.Tables[0].Rows[0];
            // The unboxing cast needs PermissionGroup to be a non-null int column; DBNull here
            // throws InvalidCastException. The group read here also scopes the duplicate check
            // that follows, which runs before any API call.
            int PermissionGroup = (int)Setting["PermissionGroup"];

            // Check if registration already exists
            if (await HasRegistration(sliId, PermissionGroup, licensePlate))
            {
                throw new ELDANORException(ELDANORExceptionCode.UserConflict);
            }

            // The remote user is keyed by the sliId as text in ident, starts now, runs to a fixed
            // far-future end date and carries exactly one plate. Later steps read plates[0] and
            // parse ident back to an int.
            User User = new User
            {
                ident = sliId.ToString(),
                name = (string)Setting["Fullname"],
                email = (string)Setting["PrivateMail"],
                validFrom = DateTime.Now,
                validTo = new DateTime(2099, 12, 31),
                groupId = PermissionGroup,
                plates = new List<string>() { licensePlate }
            };

            string CompanyKey = (string)Setting["CompanyKey"];
            // The stored password goes through EncryptDecrypt.GetDecryptedValue with the caller's
            // Encryption flag and salt. The result is only sent to the auth endpoint and is never
            // kept on the instance.
            string Password = EncryptDecrypt.GetDecryptedValue(Encryption, SaltBytes, (string)Setting["Password"]);

            int miretiaClientKeyId = (int)Setting["MIRETIAClientKeys_ID"];

            // RefreshAuth must run before CreateUser so that the POST carries a token. CreateUser
            // already stores a pending row itself for most failures of the POST. This catch also
            // covers RefreshAuth failing with NoAvailableConnectionToThirdParty, which would
            // otherwise propagate; any other refresh error still reaches the caller.
            try
            {
                await RefreshAuth(CompanyKey, Password);
                await CreateUser(User, placeId, miretiaClientKeyId, true, program);
            }
            catch (ELDANORException ex) when (ex.ExceptionCode == ELDANORExceptionCode.NoAvailableConnectionToThirdParty)
            {
                await InsertUserInDB_NotCreated(User, placeId); // to be created later in a scheduled job when connection is restored
            }
        }

        /// <param name="sliId">The student sliId (When used from student portal, this is the future sensitive StudentId.)</param>
        /// <param name="miretiaId">The MIRETIA userId</param>
        /// <param name="program"></param>
        /// <exception cref="ELDANORException"><see cref="ELDANORExceptionCode.ThisItemDoesntExist"/>Unable to find registration to be deleted</exception>
        public async Task DeleteParkingRegistration(bool Encryption, byte[] SaltBytes, int sliId, int miretiaId, ELDANORPrograms program)
        {
            // The lookup is by the local MIRETIA_Users.ID, not by the remote id. It returns the
            // stored plate and the credentials needed both for the remote delete and for the log
            // row.
            string SQLGetUserDetails = @"
Select
	MIRETIA_Users.ID,
	MIRETIA_Users.MIRETIASettings_ID,
	MIRETIA_Users.UserIDFromMIRETIA,
	MIRETIA_Users.SLI_ID,
	MIRETIA_Users.RegNo,
	MIRETIASettings.PermissionGroup,
	MIRETIAClientKeys.ID As MIRETIAClientKeys_ID,
	MIRETIAClientKeys.CompanyKey,
	MIRETIAClientKeys.Password
from MIRETIASettings
Join MIRETIA_Users On MIRETIA_Users.MIRETIASettings_ID = MIRETIASettings.ID
Join MIRETIAClientKeys On (MIRETIASettings.MIRETIAClientKeys_ID = MIRETIAClientKeys.ID) 
where 
(MIRETIA_Users.ID = @miretiaId)
";

            System.Data.Common.DbCommand GetUserCommand = this.DBconnection.CreateCommand();
            GetUserCommand.CommandText = SQLGetUserDetails;
            GetUserCommand.Parameters.Add(new SqlParameter("miretiaId", miretiaId));

            System.Data.DataSet UserData = SqlHandler.FillDataSet(GetUserCommand);

            if (UserData.Tables[0].Rows.Count == 0)
            {
                throw new ELDANORException($"Parking registration with ID {miretiaId} does not exist", ELDANORExceptionCode.ThisItemDoesntExist);
            }

            System.Data.DataRow UserDataRow = UserData.Tables[0].Rows[0];

            // Check if current caller is allowed to delete specified park
            int parkSliId = (int)UserDataRow["SLI_ID"];

            // A registration owned by another student raises the same ThisItemDoesntExist code as
            // a missing one, so callers cannot tell the two apart from the code alone.
            if (parkSliId != sliId)
            {
                throw new ELDANORException($"Registration was found, but SLI_ID's does not match! Parking SLI_ID: {parkSliId}, caller SLI_ID: {sliId}", ELDANORExceptionCode.ThisItemDoesntExist);
            }

            // A NULL UserIDFromMIRETIA marks a row written by InsertUserInDB_NotCreated that never
            // reached the API. In that case only the local row is removed, and no log row is
            // written.
            object miretiaUserId = UserDataRow["UserIDFromMIRETIA"];

            // INSERTED BUT NOT CREATED IN MIRETIA
            if (miretiaUserId == DBNull.Value)
            {
                await DeleteUserFromDB(miretiaId);
                return;
            }

            // User already inserted in MIRETIA
            string CompanyKey = (string)UserDataRow["CompanyKey"];
            string Password = EncryptDecrypt.GetDecryptedValue(Encryption, SaltBytes, (string)UserDataRow["Password"]);
            int miretiaSettingsId = (int)UserDataRow["MIRETIASettings_ID"];
            int miretiaClientKeyId = (int)UserDataRow["MIRETIAClientKeys_ID"];
            string regNo = (string)UserDataRow["RegNo"];
            int permissionGroup = (int)UserDataRow["PermissionGroup"];

            // SendRequest maps a NotFound answer to ThisItemDoesntExist. Here that is taken to
            // mean the remote user is already gone, so the local row is still deleted and the
            // deletion logged. Other errors, including an unreachable API, propagate and leave the
            // row in place.
            try
            {
                await RefreshAuth(CompanyKey, Password);
                await DeleteUser((int)miretiaUserId, miretiaSettingsId, miretiaClientKeyId, miretiaId, parkSliId, regNo, permissionGroup, program);
            }
            catch (ELDANORException ex) when (ex.ExceptionCode == ELDANORExceptionCode.ThisItemDoesntExist)
            {
                await DeleteUserFromDB((int)miretiaUserId, miretiaId, miretiaSettingsId, miretiaClientKeyId, sliId, regNo, permissionGroup, program);
            }
        }

        /// <param name="sliId">The student sliId (When used from student portal, this is the future sensitive StudentId.)</param>
        /// <param name="miretiaId">The MIRETIA userId</param>
        /// <param name="licensePlate">The drivers license plate</param>
        /// <param name="program">The program that initiated the request</param>
        public async Task UpdateParkingRegistration(bool Encryption, byte[] SaltBytes, int sliId, int miretiaId, string licensePlate, ELDANORPrograms program)
        {
            // Uses the same e-mail fallback as the create query. The Students join also requires
            // Students.SLI_ID to equal the row's SLI_ID, so a row is found only while its student
            // is linked through ConfigurationTable and has a usable e-mail.
            string SQLGetUserDetails = @"
Select * From (
	Select Distinct Top 1
		MIRETIA_Users.ID,
		MIRETIA_Users.SLI_ID,
		MIRETIA_Users.MIRETIASettings_ID,
		MIRETIA_Users.UserIDFromMIRETIA,
		Students.Fullname,
		Case When IsNull(Students.PrivateMail, '') <> '' Then
			Students.PrivateMail
		Else
			Case When MIRETIASettings.MailDomain <> '' Then
				Students.STUDIENR + MIRETIASettings.MailDomain
			Else
				''
			End
		End As PrivateMail,
		MIRETIASettings.PermissionGroup,
		MIRETIAClientKeys.ID As MIRETIAClientKeys_ID,
		MIRETIAClientKeys.CompanyKey,
		MIRETIAClientKeys.Password
	from MIRETIASettings
	Join MIRETIA_Users On MIRETIA_Users.MIRETIASettings_ID = MIRETIASettings.ID
	Join MIRETIAClientKeys On (MIRETIASettings.MIRETIAClientKeys_ID = MIRETIAClientKeys.ID) 
	Join ConfigurationTable On ConfigurationTable.MIRETIASettings_ID = MIRETIASettings.ID
	Join Students On Students.TemplateNumber = ConfigurationTable.Number And Students.SLI_ID = MIRETIA_Users.SLI_ID
	Where (MIRETIA_Users.ID = @miretiaId)
) As TempTable
where (IsNull(PrivateMail, '') <> '')
";

            System.Data.Common.DbCommand GetUserCommand = this.DBconnection.CreateCommand();
            GetUserCommand.CommandText = SQLGetUserDetails;
            GetUserCommand.Parameters.Add(new SqlParameter("miretiaId", miretiaId));

            System.Data.DataSet UserData = SqlHandler.FillDataSet(GetUserCommand);

            if (UserData.Tables[0].Rows.Count == 0)
            {
                throw new ELDANORException(ELDANORExceptionCode.ThisItemDoesntExist);
            }

            System.Data.DataRow UserDataRow = UserData.Tables[0].Rows[0];

            // Check if current caller is allowed to update specified park
            int parkSliId = (int)UserDataRow["SLI_ID"];

            if (parkSliId != sliId)
            {
                throw new ELDANORException($"Registration was found, but SLI_ID's does not match! Parking SLI_ID: {parkSliId}, caller SLI_ID: {sliId}", ELDANORExceptionCode.ThisItemDoesntExist);
            }

            // The duplicate check uses the new plate. If the student already has that plate in
            // this group, including on the row being updated when the plate is unchanged,
            // UserConflict is thrown before anything changes.
            int permissionGroup = (int)UserDataRow["PermissionGroup"];

            // Check if registration already exists
            if (await HasRegistration(sliId, permissionGroup, licensePlate))
            {
                throw new ELDANORException(ELDANORExceptionCode.UserConflict);
            }

            // The as cast yields null for DBNull and the value for a boxed int, so one null check
            // covers a pending row.
            int? miretiaUserId = UserDataRow["UserIDFromMIRETIA"] as int?;

            // User has not been created in MIRETIA
            if (miretiaUserId == null)
            {
                // For a row that never reached the API, the new plate is saved locally and flagged
                // NeedToBeUpdated. ProcessWasAborted is then thrown, so the caller learns that the
                // remote side was not changed even though the local row was.
                await UpdateUserInDB_NotUpdated(miretiaId, licensePlate);
                throw new ELDANORException(ELDANORExceptionCode.ProcessWasAborted);
            }

            string CompanyKey = (string)UserDataRow["CompanyKey"];
            string Password = EncryptDecrypt.GetDecryptedValue(Encryption, SaltBytes, (string)UserDataRow["Password"]);
            int miretiaSettingsId = (int)UserDataRow["MIRETIASettings_ID"];
            int miretiaClientKeyId = (int)UserDataRow["MIRETIAClientKeys_ID"];

            // As on create, only NoAvailableConnectionToThirdParty from the refresh, the fetch or
            // the PUT leads to the pending flag. A NotFound, a BadRequest or an invalid plate
            // propagates to the caller.
            try
            {
                await RefreshAuth(CompanyKey, Password);

                // The current remote user is fetched and modified rather than rebuilt, so fields
                // this code does not set keep their remote values in the PUT. Its plates list is
                // replaced by one holding only the new plate.
                HttpRequestMessage fetchUserRequest = new HttpRequestMessage(HttpMethod.Get, MiretiaUrls.EditUser(miretiaUserId.Value.ToString()));
                User user = JsonSerializer.Deserialize<User>(await SendRequest(fetchUserRequest));

                // DataRow column lookup ignores case, so "FullName" reads the query's Fullname
                // column.
                user.name = (string)UserDataRow["FullName"];
                user.email = (string)UserDataRow["PrivateMail"];
                user.validFrom = DateTime.Now;
                user.validTo = new DateTime(2099, 12, 31);
                user.groupId = permissionGroup;
                user.plates = new List<string>() { licensePlate };

                await UpdateUser(user, miretiaSettingsId, miretiaClientKeyId, miretiaId, program);
            }
            catch (ELDANORException ex) when (ex.ExceptionCode == ELDANORExceptionCode.NoAvailableConnectionToThirdParty)
            {
                await UpdateUserInDB_NotUpdated(miretiaId, licensePlate); // to be updated later in a scheduled job when connection is restored
            }
        }

        /// <summary>
        /// Will generate the request for updating a parking.
        /// </summary>
        /// <param name="user">The user to be updated. Should consist of current registration, with a single rego to be changed.</param>
        /// <param name="miretiaSettingsId">The current MIRETIASettings.Id</param>
        /// <param name="miretiaClientKeyId">The current MIRETIAClientKeys.Id</param>
        /// <param name="miretiaId">The current MIRETIA_Users.Id</param>
        /// <param name="program">The program that initiated the request</param>
        private async Task UpdateUser(User user, int miretiaSettingsId, int miretiaClientKeyId, int miretiaId, ELDANORPrograms program)
        {
            string jsonBody = JsonSerializer.Serialize(user);

            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Put, MiretiaUrls.EditUser(user.id.ToString()))
            {
                Content = new StringContent(jsonBody, Encoding.UTF8, "application/json")
            };

            // The local row and the log are written only after the PUT returns success; if
            // SendRequest throws, the database is not touched here. The ident of the fetched
            // remote user is parsed back with Convert.ToInt32 as the SLI_ID for the log.
            await SendRequest(request);

            await UpdateUserInDB(user.id, miretiaId, miretiaSettingsId, miretiaClientKeyId, Convert.ToInt32(user.ident), user.plates[0], user.groupId, program);
        }

        /// <summary>
        /// Update an MIRETIA user based on the created User.
        /// </summary>
        /// <param name="miretiaUserId">The MIRETIA userId for the user to be updated</param>
        /// <param name="miretiaId">The Id from the MIRETIA_Users table</param>
        /// <param name="miretiaSettingsId">The MIRETIASettings table Id</param>
        /// <param name="miretiaClientKeyId">The MIRETIASettings table Id</param>
        /// <param name="sliId">The students SLI_ID</param>
        /// <param name="licensePlate">The users updated license plate</param>
        /// <param name="permissionGroup">The MIRETIA permission group to be updated</param>
        /// <param name="program">The program that initiated the request</param>
        /// <returns></returns>
        private async Task UpdateUserInDB(int miretiaUserId, int miretiaId, int miretiaSettingsId, int miretiaClientKeyId, int sliId, string licensePlate, int permissionGroup, ELDANORPrograms program)
        {
            // One batch updates the row's plate and WhenUpdated, clears NeedToBeUpdated, and then
            // appends a MIRETIA_Log row. That log row carries the remote id and the calling
            // program as its int value.
            string SQLLogInsert = @"
Update MIRETIA_Users Set WhenUpdated = GetDate(), RegNo = @licensePlate, NeedToBeUpdated = 'False' Where (ID = @miretiaId)
Insert Into MIRETIA_Log (UserIDFromMIRETIA, SLI_ID, RegNo, PermissionGroup, MIRETIASettings_ID, MIRETIAClientKeys_ID, WhenUpdated, ELDANORProgram)
Values (@miretiaUserId, @sliId, @licensePlate, @permissionGroup, @miretiaSettingsId, @miretiaClientKeyId, GetDate(), @program)
";

            System.Data.Common.DbCommand DBCommand = this.DBconnection.CreateCommand();
            DBCommand.CommandText = SQLLogInsert;
            DBCommand.Parameters.Add(new SqlParameter("licensePlate", licensePlate));
            DBCommand.Parameters.Add(new SqlParameter("miretiaId", miretiaId));
            DBCommand.Parameters.Add(new SqlParameter("miretiaUserId", miretiaUserId));
            DBCommand.Parameters.Add(new SqlParameter("sliId", sliId));
            DBCommand.Parameters.Add(new SqlParameter("permissionGroup", permissionGroup));
            DBCommand.Parameters.Add(new SqlParameter("miretiaSettingsId", miretiaSettingsId));
            DBCommand.Parameters.Add(new SqlParameter("miretiaClientKeyId", miretiaClientKeyId));
            DBCommand.Parameters.Add(new SqlParameter("program", (int)program));
            await DBCommand.ExecuteNonQueryAsync();
        }
        /// <summary>
        /// Stores the new plate locally and sets NeedToBeUpdated, without touching WhenUpdated or
        /// writing a log row. The remote side keeps the old plate while the flag stays set.
        /// </summary>
        private async Task UpdateUserInDB_NotUpdated(int miretiaId, string licensePlate)
        {
            string SQLLogInsert = @"Update MIRETIA_Users Set RegNo = @licensePlate, NeedToBeUpdated = 'True' Where (ID = @miretiaId)";

            System.Data.Common.DbCommand DBCommand = this.DBconnection.CreateCommand();
            DBCommand.CommandText = SQLLogInsert;
            DBCommand.Parameters.Add(new SqlParameter("licensePlate", licensePlate));
            DBCommand.Parameters.Add(new SqlParameter("miretiaId", miretiaId));
            await DBCommand.ExecuteNonQueryAsync();
        }

        /// <summary>
        /// The remote user is deleted only when no other student's row in the same settings shares
        /// this remote id and plate. Either way, this student's row is removed and a deletion log
        /// row is written. If the DELETE fails, SendRequest throws before the local delete runs.
        /// </summary>
        private async Task DeleteUser(int miretiaUserId, int miretiaSettingsId, int miretiaClientKeyId, int miretiaId, int sliId, string regNo, int permissionGroup, ELDANORPrograms program)
        {
            if (!await CheckForLicenseExistsOnOtherUser(sliId, regNo, miretiaUserId, miretiaSettingsId))
            {
                HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Delete, MiretiaUrls.EditUser(miretiaUserId.ToString()));
                await SendRequest(request);
            }

            await DeleteUserFromDB(miretiaUserId, miretiaId, miretiaSettingsId, miretiaClientKeyId, sliId, regNo, permissionGroup, program);
        }

        /// <summary>
        /// If a userId and license plate combination exists in system for other users incl. current users. 
        /// Has to delete user to make room for switching license plate. User can have several license plates 
        /// in APCOAs system, and its not possible to delete a single license plate.
        /// </summary>
        /// <returns></returns>
        private async Task<bool> CheckForLicenseExistsOnOtherUser(int SLI_ID, string RegNo, int UserIDFromParkingSystem, int miretiaSettingsId)
        {
            // Stored plates have spaces removed before comparing, but the parameter is compared as
            // given. For example, a stored "AB 12 345" matches a parameter "AB12345", while a
            // parameter "AB 12 345" matches no row. Rows with a NULL remote id or the caller's own
            // SLI_ID are excluded.
            string SQLUserExists = @"
Select Top 1 1
From MIRETIA_Users
Where
(MIRETIA_Users.UserIDFromMIRETIA Is Not Null)
And (MIRETIA_Users.MIRETIASettings_ID = @miretiaSettingsId)
And (MIRETIA_Users.UserIDFromMIRETIA = @userId)
And (Replace(MIRETIA_Users.RegNo, ' ', '') = @regNo)
And (MIRETIA_Users.SLI_ID <> @sliId)
";

            System.Data.Common.DbCommand DBCommand = this.DBconnection.CreateCommand();
            DBCommand.CommandText = SQLUserExists;
            DBCommand.Parameters.Add(new SqlParameter("miretiaSettingsId", miretiaSettingsId));
            DBCommand.Parameters.Add(new SqlParameter("userId", UserIDFromParkingSystem));
            // A null plate becomes DBNull, and under the default ANSI_NULLS setting "= NULL" is
            // never true. The check then returns false, and the remote delete goes ahead.
            DBCommand.Parameters.Add(new SqlParameter("regNo", (object)RegNo ?? DBNull.Value));
            DBCommand.Parameters.Add(new SqlParameter("sliId", SLI_ID));

            // ExecuteScalarAsync returns null when the query yields no row, so any non-null result
            // (the constant 1) means another student uses this remote user and plate.
            return await DBCommand.ExecuteScalarAsync() != null;
        }

        /// <summary>
        /// When miretiaId is 0 the Delete statement is left out and only the log row is written.
        /// Otherwise the row deletion and the log insert run together as one command text.
        /// </summary>
        private async Task DeleteUserFromDB(int miretiaUserId, int miretiaId, int miretiaSettingsId, int miretiaClientKeyId, int sliId, string regNo, int permissionGroup, ELDANORPrograms program)
        {
            string UserLogDelete = "";

            if (miretiaId != 0)
            {
                UserLogDelete = @"Delete MIRETIA_Users Where (ID = @miretiaId)";
            }

            string SQLLogInsert = $@"{UserLogDelete}
Insert Into MIRETIA_Log (UserIDFromMIRETIA, SLI_ID, RegNo, PermissionGroup, MIRETIASettings_ID, MIRETIAClientKeys_ID, WhenDeleted, ELDANORProgram)
Values (@miretiaUserId, @sliId, @regNo, @permissionGroup, @miretiaSettingsId, @miretiaClientKeyId, GetDate(), @program)
";

            System.Data.Common.DbCommand DBCommand = this.DBconnection.CreateCommand();
            DBCommand.CommandText = SQLLogInsert;
            DBCommand.Parameters.Add(new SqlParameter("miretiaId", miretiaId));
            DBCommand.Parameters.Add(new SqlParameter("miretiaUserId", miretiaUserId));
            DBCommand.Parameters.Add(new SqlParameter("sliId", sliId));
            DBCommand.Parameters.Add(new SqlParameter("regNo", regNo));
            DBCommand.Parameters.Add(new SqlParameter("permissionGroup", permissionGroup));
            DBCommand.Parameters.Add(new SqlParameter("miretiaSettingsId", miretiaSettingsId));
            DBCommand.Parameters.Add(new SqlParameter("miretiaClientKeyId", miretiaClientKeyId));
            DBCommand.Parameters.Add(new SqlParameter("program", (int)program));
            await DBCommand.ExecuteNonQueryAsync();
        }
        /// <summary>
        /// Removes only the local row and writes no log entry; it is used for rows that never
        /// received a remote id.
        /// </summary>
        private async Task DeleteUserFromDB(int miretiaId)
        {
            System.Data.Common.DbCommand DBCommand = this.DBconnection.CreateCommand();
            DBCommand.CommandText = $@"Delete MIRETIA_Users Where (ID = @miretiaId)";
            DBCommand.Parameters.Add(new SqlParameter("miretiaId", miretiaId));
            await DBCommand.ExecuteNonQueryAsync();
        }

        /// <summary>
        /// Creates an MIRETIA registration. Since MIRETIA V2 wont delete license plates not present in an object, there shouldn't be a need to set userId.
        /// </summary>
        /// <param name="user">The user to be created</param>
        /// <param name="miretiaClientKeyId">The MIRETIAClientKeys Id</param>
        /// <param name="program">The program that initiated the request</param>
        /// <param name="miretiaSettingsId">The table MIRETIASettings Id</param>
        /// <param name="insertNotCreate">Specifies if the user creation process should insert to the MIRETIA_Users table if it fails to be created in MIRETIA themselves</param>
        /// <param name="miretiaUserId">The MIRETIA_Users Id that relates to the current user</param>
        private async Task CreateUser(User user, int miretiaSettingsId, int miretiaClientKeyId, bool insertNotCreate, ELDANORPrograms program, int miretiaUserId = 0)
        {
            // The specific catches must stay ahead of the general one. SQL errors, an invalid
            // plate (InvalidInput) and a BadRequest (HttpRequestException with StatusCode in Data)
            // all propagate. Any other exception, such as NoAvailableConnectionToThirdParty, a
            // NotFound or a JSON parse failure, becomes a pending row when insertNotCreate is true
            // and is rethrown otherwise. A SqlException after a successful POST leaves a remote
            // user whose id no local row records.
            try
            {
                string jsonBody = JsonSerializer.Serialize(user);

                HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, MiretiaUrls.User)
                {
                    Content = new StringContent(jsonBody, Encoding.UTF8, "application/json")
                };

                // The response body is read as the created user, and its id is the remote id later
                // stored in UserIDFromMIRETIA.
                User createdUser = JsonSerializer.Deserialize<User>(await SendRequest(request));

                await InsertUserInDB(createdUser, miretiaUserId, miretiaSettingsId, miretiaClientKeyId, program);
            }
            catch (SqlException)
            {
                // Unable to insert to SQL. Should not do _NotCreated up here, cause SQL exceptions are thrown by us, and therefore not because
                // of a connection issue.
                throw;
            }
            catch (ELDANORException ex) when (ex.ExceptionCode == ELDANORExceptionCode.InvalidInput)
            {
                throw;
            }
            catch (HttpRequestException ex) when (ex.Data.Contains("StatusCode"))
            {
                throw;
            }
            catch (Exception)
            {
                if (insertNotCreate)
                {
                    await InsertUserInDB_NotCreated(user, miretiaSettingsId); // to be created later in a scheduled job when connection is restored
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Writes a row with no UserIDFromMIRETIA and no WhenCreated. That NULL remote id is how
        /// the delete and update flows recognise a registration that never reached the API. No log
        /// row is written for it.
        /// </summary>
        private async Task InsertUserInDB_NotCreated(User User, int miretiaSettingsId)
        {
            string SQLLogInsert = @"
Insert Into MIRETIA_Users (SLI_ID, RegNo, MIRETIASettings_ID) Values (@sliId, @regNo, @miretiaSettingsId)
";
            System.Data.Common.DbCommand DBCommand = this.DBconnection.CreateCommand();
            DBCommand.CommandText = SQLLogInsert;
            DBCommand.Parameters.Add(new SqlParameter("sliId", (object)User.ident ?? DBNull.Value));
            DBCommand.Parameters.Add(new SqlParameter("regNo", User.plates[0]));
            DBCommand.Parameters.Add(new SqlParameter("miretiaSettingsId", miretiaSettingsId));
            await DBCommand.ExecuteNonQueryAsync();
        }

        /// <summary>
        /// Inserts a users information from MIRETIA in the MSSQL database.
        /// </summary>
        /// <param name="user">The user to be inserted</param>
        /// <param name="miretiaUserId">If the inserted user is already present in MIRETIA_Users, you can specify the MIRETIA_Users.Id to update. Set to 0 or leave blank to skip this check.</param>
        /// <param name="miretiaSettingsId">The current MIRETIASettings.ID</param>
        /// <param name="miretiaClientKeysId">The current MIRETIAClientKeys.ID</param>
        /// <param name="program">The integration that inserted the user</param>
        private async Task InsertUserInDB(User user, int miretiaUserId, int miretiaSettingsId, int miretiaClientKeysId, ELDANORPrograms program)
        {
            string UserLogInsert;
            // With 0, a fresh row is inserted with the remote id. Any other value updates that
            // existing local row's UserIDFromMIRETIA and WhenCreated and leaves its plate
            // untouched. Either way a creation log row follows in the same command. The one call,
            // through CreateUser from CreateParkingRegistration, passes no value, so it takes the
            // insert branch.
            if (miretiaUserId == 0)
            {
                UserLogInsert = @"
Insert Into MIRETIA_Users (SLI_ID, RegNo, MIRETIASettings_ID, UserIDFromMIRETIA, WhenCreated) Values (@sliId, @regNo, @miretiaSettingsId, @userId, GETDATE())
";
            }
            else
            {
                UserLogInsert = @"
Update MIRETIA_Users Set UserIDFromMIRETIA = @userId, WhenCreated = GetDate() Where (ID = @miretiaUserId)
";
            }

            string SQLLogInsert = UserLogInsert + @"
Insert Into MIRETIA_Log (UserIDFromMIRETIA, SLI_ID, RegNo, PermissionGroup, MIRETIASettings_ID, MIRETIAClientKeys_ID, WhenCreated, ELDANORProgram)
Values (@userId, @sliId, @regNo, @permissionGroup, @miretiaSettingsId, @miretiaClientKeysId, GetDate(), @program)
";

            System.Data.Common.DbCommand DBCommand = this.DBconnection.CreateCommand();
            DBCommand.CommandText = SQLLogInsert;
            DBCommand.Parameters.Add(new SqlParameter("sliId", (object)user.ident ?? DBNull.Value));
            DBCommand.Parameters.Add(new SqlParameter("regNo", user.plates[0]));
            DBCommand.Parameters.Add(new SqlParameter("miretiaSettingsId", miretiaSettingsId));
            DBCommand.Parameters.Add(new SqlParameter("userId", user.id));
            DBCommand.Parameters.Add(new SqlParameter("miretiaUserId", miretiaUserId));
            DBCommand.Parameters.Add(new SqlParameter("permissionGroup", user.groupId));
            DBCommand.Parameters.Add(new SqlParameter("miretiaClientKeysId", miretiaClientKeysId));
            DBCommand.Parameters.Add(new SqlParameter("program", (int)program));
            await DBCommand.ExecuteNonQueryAsync();
        }

        /// <summary>
        /// Matches the plate exactly, with no space removal, across every settings row that has the
        /// given PermissionGroup. Pending rows without a remote id are included. Any matching row
        /// makes the result true.
        /// </summary>
        private async Task<bool> HasRegistration(int sliId, int permissionGroup, string registration)
        {
            string SQLLicensePlateExistsCheck = @"
Select 1
From MIRETIA_Users
Join MIRETIASettings On MIRETIASettings.ID = MIRETIA_Users.MIRETIASettings_ID
Where 
(SLI_ID = @sliId)
And(RegNo = @regNo)
And(MIRETIASettings.PermissionGroup = @permission)
";
            System.Data.Common.DbCommand DBCommand = this.DBconnection.CreateCommand();
            DBCommand.CommandText = SQLLicensePlateExistsCheck;
            DBCommand.Parameters.Add(new SqlParameter("sliId", sliId));
            DBCommand.Parameters.Add(new SqlParameter("regNo", registration));
            DBCommand.Parameters.Add(new SqlParameter("permission", permissionGroup));
            System.Data.Common.DbDataReader Reader = await DBCommand.ExecuteReaderAsync();

            // If any user has this registration already, get out.
            bool Result = Reader.HasRows;
            // The reader is closed before returning so that the next command on the same
            // connection can run.
            Reader.Close();

            return Result;
        }

        /// <summary>
        /// Sends companyKey and password as JSON to the auth endpoint and takes the whole response
        /// body as the token. The token is stored Base64-encoded from its UTF-8 bytes; for example,
        /// a body "abc" is stored as "YWJj". If authKey was already set, the earlier token is
        /// attached to this request too, and a failed call leaves authKey unchanged.
        /// </summary>
        private async Task RefreshAuth(string companyKey, string password)
        {
            var credentials = new { companyKey = companyKey, password = password };

            var request = new HttpRequestMessage(HttpMethod.Post, MiretiaUrls.FetchAuthKey)
            {
                Content = new StringContent(JsonSerializer.Serialize(credentials), Encoding.UTF8, "application/json")
            };

            string token = await SendRequest(request);

            authKey = Convert.ToBase64String(Encoding.UTF8.GetBytes(token));
        }

        private async Task<string> SendRequest(HttpRequestMessage request)
        {
            // The MP-Token scheme is used with the stored Base64 value; with no refresh yet, the
            // request goes out unauthenticated.
            if (!string.IsNullOrEmpty(authKey))
            {
                request.Headers.Authorization = new AuthenticationHeaderValue("MP-Token", authKey);
            }

            HttpResponseMessage response = Client.SendAsync(request).Result;
            // The body is read before the status check so that error responses can be classified
            // by their content.
            string content = await response.Content?.ReadAsStringAsync();

            if (!response.IsSuccessStatusCode)
            {
                // A 400 becomes an HttpRequestException with the body as message and StatusCode in
                // Data, which CreateUser uses to rethrow instead of queueing. A 404 becomes
                // ThisItemDoesntExist, which the delete flow treats as already deleted.
                switch (response.StatusCode)
                {
                    case HttpStatusCode.BadRequest:
                        {
                            HttpRequestException httpException = new HttpRequestException(content)
                            {
                                Data =
                                    {
                                        { "StatusCode", response.StatusCode }
                                    }
                            };
                            throw httpException;
                        }
                    case HttpStatusCode.NotFound:
                        throw new ELDANORException(ELDANORExceptionCode.ThisItemDoesntExist);
                }

                // Any other failing status with an empty body is treated as the API being
                // unreachable; the create and update flows turn this code into a pending row.
                if (string.IsNullOrEmpty(content))
                {
                    throw new ELDANORException(ELDANORExceptionCode.NoAvailableConnectionToThirdParty);
                }

                // A non-empty error body must be JSON shaped like Errors; otherwise JsonSerializer
                // throws JsonException and none of the codes below apply. Only NoLicensePlateFound
                // becomes InvalidInput. Every other error code is reported as
                // NoAvailableConnectionToThirdParty with the raw body as message, so the create
                // and update flows queue it.
                Errors errors = JsonSerializer.Deserialize<Errors>(content);

                // Invalid licenseplate
                if (errors.ErrorCode == ELDANOR.Common.MIRETIA.ErrorCodes.NoLicensePlateFound)
                {
                    throw new ELDANORException(errors.ErrorMessage, ELDANORExceptionCode.InvalidInput);
                }

                throw new ELDANORException(content, ELDANORExceptionCode.NoAvailableConnectionToThirdParty);
            }

            // A successful response returns the raw body, which callers deserialize as a User or
            // use as the token.
            return content;
        }
    }
}
