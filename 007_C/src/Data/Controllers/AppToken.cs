/*
 * Reads and writes rows of the AppTokens table, where each row ties a user name and device id to a
 * token, its expiry and app version. SaveAccessToken upserts by first asking the private
 * CheckIfDeviceIdExist whether the device id and user name pair already has a row.
 * DeleteAppTokenById must pass VerifyOwnsToken, which throws on failure, before it deletes. Every
 * method builds its commands on the connection it is given and never opens or closes it, so the
 * caller must pass an open connection. GetAppTokens and ExtractAppTokens both map rows through
 * DeserializeRowToAppToken.
 */
using Microsoft.Data.SqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using ELDANOR.Data.Models.App;

namespace ELDANOR.Data.Controllers
{
    public static class AppToken
    {

        public static void SaveAccessToken(System.Data.Common.DbConnection localSqlConnection, string username, string token, string uniqueDeviceId, string deviceName, DateTime expiration, int deviceType, string appVersion=null)
        {
            // The four strings go through SqlHandler.InjectProtect by reference before the
            // existence check, so the check and the write both use the values as that call leaves
            // them.
            SqlHandler.InjectProtect(ref username);
            SqlHandler.InjectProtect(ref token);
            SqlHandler.InjectProtect(ref uniqueDeviceId);
            SqlHandler.InjectProtect(ref deviceName);

            var command = localSqlConnection.CreateCommand();
            
            // The check closes its own reader before this method's command runs, so the two
            // commands never hold an open reader on the connection at the same time.
            if (CheckIfDeviceIdExist(localSqlConnection, uniqueDeviceId, username))
            {
                // LastUpdated comes from the database server's clock via GETDATE(), while
                // ExpirationDate is whatever the caller computed.
                command.CommandText = @"
UPDATE AppTokens 
SET 
    Token = @token,
    ExpirationDate = @expiration,
	LastUpdated = GETDATE(),
    AppVersion = @appVersion,
    DeviceName = @deviceName
    WHERE
    DeviceId = @deviceId
    AND UserName = @username
";
            }
            else
            {
                command.CommandText = @"
INSERT INTO AppTokens(UserName, Token, DeviceId, DeviceName, ExpirationDate, LastUpdated, DeviceType, AppVersion)
VALUES(@username, @token, @deviceId, @deviceName, @expiration, GETDATE(), @deviceType, @appVersion)
";
            }
            command.Parameters.Add(new SqlParameter()
            {
                ParameterName = "@username",
                Value = username,
                SqlDbType = System.Data.SqlDbType.NVarChar,
            });
            command.Parameters.Add(new SqlParameter()
            {
                ParameterName = "@token",
                Value = token,
                SqlDbType = System.Data.SqlDbType.NVarChar,

            });
            command.Parameters.Add(new SqlParameter()
            {
                ParameterName = "@deviceId",
                Value = uniqueDeviceId,
                SqlDbType = System.Data.SqlDbType.NVarChar,

            });
            command.Parameters.Add(new SqlParameter()
            {
                ParameterName = "@deviceName",
                Value = deviceName,
                SqlDbType = System.Data.SqlDbType.NVarChar,
            });
            command.Parameters.Add(new SqlParameter()
            {
                ParameterName = "@expiration",
                Value = expiration,
                SqlDbType = System.Data.SqlDbType.DateTime2,
            });
            command.Parameters.Add(new SqlParameter()
            {
                ParameterName = "@deviceType",
                Value = deviceType,
                SqlDbType = System.Data.SqlDbType.Int,
            });
            // SqlClient treats a parameter whose Value is null as not supplied and the command
            // fails, so a missing version is sent as DBNull to store SQL NULL.
            command.Parameters.Add(new SqlParameter()
            {
                ParameterName = "@appVersion",
                Value = appVersion == null ? (object)DBNull.Value : appVersion,
                SqlDbType = System.Data.SqlDbType.NVarChar,
            });
            command.ExecuteNonQuery();
        }

        /// <summary>
        /// Sets the version on every row whose token matches, with no user name filter, so a token
        /// stored under several users is updated for each. An unknown token updates nothing and
        /// raises no error.
        /// </summary>
        public static void UpdateAppVersion(System.Data.Common.DbConnection localSqlConnection, string token, string appVersion)
        {
            var command = localSqlConnection.CreateCommand();
            command.CommandText = @"
UPDATE AppTokens 
SET 
    AppVersion = @appVersion
    WHERE Token = @token
";
            command.Parameters.Add(new SqlParameter()
            {
                ParameterName = "@token",
                Value = token,
                SqlDbType = System.Data.SqlDbType.NVarChar,
            });
            command.Parameters.Add(new SqlParameter()
            {
                ParameterName = "@appVersion",
                Value = appVersion,
                SqlDbType = System.Data.SqlDbType.NVarChar,
            });
            command.ExecuteNonQuery();
        }

        /// <summary>
        /// Returns true only when a row exists for the device id and user name and its DeviceId
        /// reads back as a non-empty string. SaveAccessToken calls it to choose between UPDATE and
        /// INSERT.
        /// </summary>
        private static bool CheckIfDeviceIdExist(System.Data.Common.DbConnection localSqlConnection, string deviceId, string username)
        {
            var cmd = localSqlConnection.CreateCommand();
            cmd.CommandText = @"
SELECT TOP 1 DeviceId FROM AppTokens
WHERE AppTokens.DeviceId = @myDeviceId
AND AppTokens.UserName = @username
";
            cmd.Parameters.Add(new SqlParameter()
            {
                ParameterName = "@myDeviceId",
                Value = deviceId,
                SqlDbType = System.Data.SqlDbType.NVarChar,
            });
            cmd.Parameters.Add(new SqlParameter()
            {
                ParameterName = "@username",
                Value = username,
                SqlDbType = System.Data.SqlDbType.NVarChar,
            });
            var reader = cmd.ExecuteReader();
            // With no matching row, the reader is closed before returning so the caller can run
            // its next command on the same connection.
            if (!reader.HasRows)
            {
                reader.Close();
                return false;
            }
            reader.Read();
            // DBNull.ToString() yields an empty string, so a NULL DeviceId makes this true and the
            // method report false.
            bool isDeviceIdEmpty = string.IsNullOrEmpty(reader["DeviceId"].ToString());
            reader.Close();
            return !isDeviceIdEmpty;
        }

        /// <summary>
        /// Reports whether the user has a row holding exactly this token, after both values go
        /// through SqlHandler.InjectProtect. As in CheckIfDeviceIdExist, no row gives false, and a
        /// row whose Token is NULL or empty also gives false.
        /// </summary>
        public static bool CheckIfTokenExist(System.Data.Common.DbConnection localSqlConnection, string tokenWithSigning, string username)
        {
            SqlHandler.InjectProtect(ref username);
            SqlHandler.InjectProtect(ref tokenWithSigning);
            var sqlCmd = localSqlConnection.CreateCommand();
            sqlCmd.CommandText = @"
SELECT TOP 1 Token FROM AppTokens 
WHERE Token = @token 
AND UserName = @username
";
            sqlCmd.Parameters.Add(new SqlParameter()
            {
                ParameterName = "@token",
                Value = tokenWithSigning,
                SqlDbType = System.Data.SqlDbType.NVarChar,

            });
            sqlCmd.Parameters.Add(new SqlParameter()
            {


                ParameterName = "@username",
                Value = username,
                SqlDbType = System.Data.SqlDbType.NVarChar,

            });

            var reader = sqlCmd.ExecuteReader();
            if (!reader.HasRows)
            {
                reader.Close();
                return false;
            }
            reader.Read();
            bool isTokenEmpty = string.IsNullOrEmpty(reader["Token"].ToString());
            reader.Close();
            return !isTokenEmpty;
        }

        /// <summary>
        /// Deletes the row only when both token and user name match, so a valid token presented
        /// with another user's name removes nothing. Zero matches is not an error.
        /// </summary>
        public static void DeleteAccessToken(System.Data.Common.DbConnection localSqlConnection, string token, string username)
        {
            SqlHandler.InjectProtect(ref token);
            var cmd = localSqlConnection.CreateCommand();
            cmd.CommandText = @"
DELETE FROM AppTokens 
WHERE AppTokens.Token = @token 
AND AppTokens.UserName = @username
";
            cmd.Parameters.Add(new SqlParameter()
            {
                ParameterName = "@token",
                Value = token,
                SqlDbType = System.Data.SqlDbType.NVarChar,

            });
            cmd.Parameters.Add(new SqlParameter()
            {

                ParameterName = "@username",
                Value = username,
                SqlDbType = System.Data.SqlDbType.NVarChar,

            });
            cmd.ExecuteNonQuery();
        }
        /// <summary>
        /// Delete all tokens for user
        /// </summary>
        /// <param name="localSqlConnection"></param>
        /// <param name="username"></param>
        public static void DeleteAllTokensForUser(System.Data.Common.DbConnection localSqlConnection, string username)
        {
            // Removes every row for the user regardless of device or expiry; a user with no rows
            // is not an error.
            var cmd = localSqlConnection.CreateCommand();
            cmd.CommandText = @"
DELETE FROM AppTokens 
WHERE UserName = @username
";      
            cmd.Parameters.Add(new SqlParameter()
            {
                ParameterName = "@username",
                Value = username,
                SqlDbType = System.Data.SqlDbType.NVarChar,

            });
            cmd.ExecuteNonQuery();
        }
        /// <summary>
        /// VerifyOwnsToken throws instead of returning false, so a missing id or one owned by
        /// another user stops here and the DELETE never runs. The DELETE also repeats the user name
        /// condition.
        /// </summary>
        public static void DeleteAppTokenById(System.Data.Common.DbConnection sqlConn, string username, int tokenId)
        {
            SqlHandler.InjectProtect(ref username);
            VerifyOwnsToken(sqlConn, username, tokenId);
            var cmd = sqlConn.CreateCommand();
            cmd.CommandText = @"
DELETE FROM AppTokens 
WHERE AppTokens.ID = @tokenId 
AND AppTokens.UserName = @username
";
            cmd.Parameters.Add(new SqlParameter()
            {
                ParameterName = "@tokenId",
                Value = tokenId,
                SqlDbType = System.Data.SqlDbType.Int,
            });
            cmd.Parameters.Add(new SqlParameter()
            {

                ParameterName = "@username",
                Value = username,
                SqlDbType = System.Data.SqlDbType.NVarChar,

            });
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Verify user has permission to work on this tokenID(part of this token access)
        /// </summary>
        /// <param name="conn"></param>
        /// <param name="username"></param>
        /// <param name="id"></param>
        private static void VerifyOwnsToken(System.Data.Common.DbConnection conn, string username, int id)
        {
            var cmd = conn.CreateCommand();
            cmd.CommandText = @"
SELECT TOP 1 * FROM AppTokens WHERE Id = @id
";
            cmd.Parameters.Add(new SqlParameter()
            {
                ParameterName = "@id",
                Value = id,
                SqlDbType = System.Data.SqlDbType.Int,
            });
            // No row with this id raises AppTokenDoesNotExist, which DeleteAppTokenById lets
            // propagate to its caller.
            var reader = cmd.ExecuteReader();
            if (!reader.HasRows)
            {
                reader.Close();
                throw new ELDANORException("This app token does not exist!", ELDANORExceptionCode.AppTokenDoesNotExist);
            }
            reader.Read();
            string _username = reader["UserName"].ToString();
            reader.Close();
            // The owner comparison ignores case, so a stored 'user1' accepts 'USER1'. A NULL
            // UserName reads as an empty string here.
            if (_username.ToUpper() != username.ToUpper())
            {
                throw new ELDANORException("You are not the owner of this Token", ELDANORExceptionCode.AppTokenNotOwner);
            }
        }

        /// <summary>
        /// Gets all app tokens asociated with <paramref name="username"/>
        /// </summary>
        /// <param name="username">Username (webuser) to retreive app tokens for</param>
        /// <returns>list of tokens, never returns null</returns>
        public static List<AppTokenItem> GetAppTokens(System.Data.Common.DbConnection localSqlConnection, string username)
        {
            // SqlClient accepts the parameter name without the @ prefix and binds it to @username
            // in the text.
            var param = new List<SqlParameter>
            {
                new SqlParameter("username", username)
            };
            // The left join keeps tokens whose user has no SubScriptions row, filling the flags
            // with 'False' and the hours-before value with 1. If the user has several
            // SubScriptions rows, each token appears once per such row.
            string sql = @"
Select AppTokens.*
, IsNull(SubScriptions.AppSubGrades, 'False') As AppSubGrades
, IsNull(SubScriptions.AppSubNews, 'False') As AppSubNews
, IsNull(SubScriptions.AppSubTimeTable, 'False') As AppSubTimeTable
, IsNull(SubScriptions.AppSubTimeTableChanges, 'False') As AppSubTimeTableChanges
, IsNull(SubScriptions.AppSubTimeTableHoursBefore, 1) As AppSubTimeTableHoursBefore
From AppTokens
Left Join SubScriptions On SubScriptions.UserName = AppTokens.UserName
Where
AppTokens.username = @username
";
            return SqlHandler.ReadToModelList(localSqlConnection, sql, param, DeserializeRowToAppToken);
        }


        /// <summary>
        /// Maps a table filled elsewhere. The table must carry the AppTokens columns plus the five
        /// subscription aliases that GetAppTokens produces, or DeserializeRowToAppToken throws on
        /// the missing column. An empty table gives an empty list.
        /// </summary>
        public static List<AppTokenItem> ExtractAppTokens(System.Data.DataTable dataTable)
        {

            List<AppTokenItem> list = new List<AppTokenItem>();

            foreach (DataRow row in dataTable.Rows)
            {
                AppTokenItem appAccess = DeserializeRowToAppToken(row);
                list.Add(appAccess);
            }

            return list;
        }

        /// <summary>
        /// Text columns go through ToString, so NULL becomes an empty string. Id, the dates,
        /// DeviceType, the flags and hours-before are cast directly and throw InvalidCastException
        /// on NULL. PushToken has all spaces removed, so 'ab cd' becomes 'abcd'.
        /// </summary>
        private static AppTokenItem DeserializeRowToAppToken(DataRow row)
        {
            AppTokenItem appAccess = new AppTokenItem
            {
                Id = (int)row["Id"],
                Username = row["UserName"].ToString(),
                DeviceToken = row["Token"].ToString(),
                PushToken = row["PushToken"].ToString().Replace(" ", ""),
                DeviceId = row["DeviceId"].ToString(),
                DeviceName = row["DeviceName"].ToString(),
                ExpirationDate = (DateTime)row["ExpirationDate"],
                DeviceType = (int)row["DeviceType"],
                LastUpdated = (DateTime)row["LastUpdated"],
                SubNews = (bool)row["AppSubNews"],
                SubTimetable = (bool)row["AppSubTimeTable"],
                SubTimetableChanges = (bool)row["AppSubTimeTableChanges"],
                SubTimetableHoursBefore = (int)row["AppSubTimeTableHoursBefore"],
                SubGrades = (bool)row["AppSubGrades"]
            };
            return appAccess;
        }
    }
}
