/*
 * Reads and writes absence registrations for timetable blocks over a caller-supplied, already open
 * DbConnection. Parameters are Microsoft.Data.SqlClient types, so the connection is expected to be
 * a SqlConnection. GetAbsenceUsersForTimetableId reads from the live or the statistics tables,
 * depending on the block's real start date, and folds the joined rows into one AbsenceItem per
 * student. UpdateUsersAbsence upserts statuses, writes a log row and clears the block's verified
 * flag. SetVerified and the view-log methods record who viewed a block, and the QR methods append
 * card-log rows and then refresh presence through a stored procedure.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Threading.Tasks;
using TimeTableDLL;
using ELDANOR.Common;
using ELDANOR.Common.Absence;
using ELDANOR.Data.Models.Absence;
using ELDANOR.Data.Models.Helpers;

namespace ELDANOR.Data.Controllers.Absence
{
    /// <summary>
    /// Stateless helpers: each method builds its own commands on the passed connection and never
    /// opens or closes that connection.
    /// </summary>
    public static class Registration
    {
        /// <summary>
        /// Returns the students registered for one timetable block, each with their notes, text
        /// messages and admin notices. It first reads the block's real start date, then runs the
        /// resource query and turns the flat, joined rows into nested objects.
        /// </summary>
        public static async Task<List<AbsenceItem>> GetAbsenceUsersForTimetableId(DbConnection conn, string timeTableBlockId, int timeTableAdminServerId )
        {
            #region SQL Statment

            // The query text comes from an embedded resource and is changed in memory below, so
            // the resource itself stays untouched.
            var sql = Helper.LoadResourceAsString("Absence.GetAbsenceUsersForTimetableId.sql");

            #endregion

            //Build command with parameters
            var SQLCmd = conn.CreateCommand();

            SQLCmd.CommandText = sql;

            // Needs a row in Absence_TimeTableNewEntries for this block; GetRealStartDate reads
            // the column with no guard, so a block without that row fails here.
            var realTimetableDate = await GetRealStartDate(conn, timeTableBlockId, timeTableAdminServerId);

            // Blocks dated before today are read from the statistics tables. For example, a block
            // dated yesterday gets the statistics table, while a block dated today keeps the live
            // table.
            if (realTimetableDate.Date < DateTime.Now.Date)
            {
                // string.Replace is ordinal and case-sensitive, so only occurrences spelled
                // exactly "Absence_Register" in the resource are redirected.
                SQLCmd.CommandText = SQLCmd.CommandText.Replace("Absence_Register", "Absence_Stat_Register");
            }

            SQLCmd.Parameters.Add(new Microsoft.Data.SqlClient.SqlParameter { ParameterName = "@adminserverId", Value = timeTableAdminServerId, SqlDbType = SqlDbType.Int });
            SQLCmd.Parameters.Add(new Microsoft.Data.SqlClient.SqlParameter { ParameterName = "@timetableId", Value = timeTableBlockId, SqlDbType = SqlDbType.NVarChar });

            //Get users and their status
            var ds = SqlHandler.FillDataSet(SQLCmd);

            //Create a list containing the users with total absence settings.
            var users = new List<AbsenceItem>();

            // Grouping state for the loop. A new AbsenceItem starts whenever the student id
            // differs from the previous row, so the rows for one student must be consecutive.
            // Otherwise each run of rows produces its own item.
            var currentUserNumber = "";
            // The join repeats note, SMS and notice columns across rows. Each value is kept only
            // when it differs from the last one kept for this student, so a repeat is dropped only
            // when no other value came between.
            var prevNoteText = "";
            var prevSmsText = "";
            var prevAbsentNoteText = "";

            // Stays null until the first row, which always creates a user, so the null-conditional
            // adds below never find it null.
            AbsenceItem currentUser = null;

            foreach (DataRow row in ds.Tables[0].Rows)
            {
                if (row["SLI_ID_Student"].ToString() != currentUserNumber)
                {
                    // The casts need non-null status and AllowChange columns of matching types; a
                    // DBNull there throws InvalidCastException.
                    currentUser = new AbsenceItem(row["SLI_ID"].ToString(), row["toolate"].ToString(), (AbsenceCodes)row["status"], (bool)row["AllowChange"])
                    {
                        UserName = row["SLI_ID_Student"].ToString(),
                        FirstName = row["GivenName"].ToString(),
                        LastName = row["SurName"].ToString(),
                        TextMessages = new List<AbsenceSms>(),
                        Notes = new List<AbsenceNote>(),
                        AdminAbsentNotices = new List<AdminAbsentNotice>(),
                        AbsenceReason = row["StudentReason"].ToString()
                    };

                    users.Add(currentUser);

                    // The previous texts are reset so that a new student's first note or SMS is
                    // not dropped when it matches the last text of the student before.
                    currentUserNumber = row["SLI_ID_Student"].ToString();
                    prevNoteText = "";
                    prevSmsText = "";
                    prevAbsentNoteText = "";
                }

                // DBNull.ToString() returns an empty string, so rows with no note are skipped
                // here, the same way as empty notes.
                if (row["note"].ToString() != prevNoteText && row["note"].ToString() != "")
                {
                    // note_date, note_time and note_type are cast directly, so they must be
                    // non-null whenever note has text.
                    var note = new AbsenceNote()
                    {
                        NoteMessage = row["note"].ToString(),
                        NoteDate = (DateTime)row["note_date"],
                        NoteCreateTime = (DateTime)row["note_time"],
                        NoteType = (int)row["note_type"],
                        NoteOwner = row["owner"].ToString(),
                        NoteOwnerDomain = row["ownerdomain"].ToString(),
                    };


                    currentUser?.Notes.Add(note);

                    prevNoteText = row["note"].ToString();
                }

                // Same dedup rule as the notes; the SMS timestamps must be non-null when sms has
                // text.
                if (row["sms"].ToString() != prevSmsText && row["sms"].ToString() != "")
                {
                    var sms = new AbsenceSms()
                    {
                        SmsKeyword = row["sms_keyword"].ToString(),
                        SmsMessage = row["sms"].ToString(),
                        SmsReceiveTimestamp = (DateTime)row["sms_receivetimestamp"],
                        SmsValidTimestamp = (DateTime)row["sms_validtimestamp"]
                    };

                    currentUser?.TextMessages.Add(sms);

                    prevSmsText = row["sms"].ToString();
                }

                // Same rule again for admin notices; the ID column must hold an int whenever a
                // message is present.
                if (row["Absence_AdminAbsentNotices_Message"].ToString() != prevAbsentNoteText && row["Absence_AdminAbsentNotices_Message"].ToString() != "")
                {
                    var note = new AdminAbsentNotice
                    {
                        Message = row["Absence_AdminAbsentNotices_Message"].ToString(),
                        ID = (int)row["Absence_AdminAbsentNotices_ID"]
                    };

                    currentUser?.AdminAbsentNotices.Add(note);

                    prevAbsentNoteText = row["Absence_AdminAbsentNotices_Message"].ToString();
                }
            }

            return users;
        }

        /// <summary>
        /// Builds a date window from the registration settings and returns the real timetable for
        /// that window. Missing window values are filled in on the caller's controlOptions object,
        /// so they stay set after the call.
        /// </summary>
        public static async Task<List<Models.TimetableItem>> GetAbsenceTimetable(DbConnection conn, ControlOptions controlOptions, string username, List<UserTypes> UserTypes, TimeTableDLL.TimeTableDLL timeTableDll, LanguageTypes language)
        {
            // username is passed by ref, so any change made there is what the later lookups
            // receive.
            SqlHandler.InjectProtect(ref username);

            // A separate TimeTableDLL options object with absence flags set; the caller's
            // controlOptions only supplies the day counts.
            var _options = new TimeTableDLL.ControlOptions()
            {
                Absence_Verified = true,
                UseAbsence_TimeTable = true
            };
            // Only when no value was given does this query the database, which throws
            // UnauthorizedAccessException if the user has no settings row.
            if (controlOptions.DaysBackRegistration == null)
            {
                controlOptions.DaysBackRegistration =
                    await GetDaysBackRegistration(conn, username);
            }

            if (controlOptions.DaysForwardRegistration == null)
            {
                // With no forward setting the window ends today.
                controlOptions.DaysForwardRegistration = 0;
            }


            // Example: with DaysBack 7, DaysForward 0 and today the 10th, the window runs from
            // midnight on the 3rd to midnight on the 10th.
            var ControlOptionsWrapper = new Timetable.ControlOptionsWrapper
            {
                TimeTableDll = timeTableDll,
                ControlsOptions = _options,
                RecordTypes = UserTypes,
                StartDateTime = DateTime.Now.Date.AddDays(-1 * controlOptions.DaysBackRegistration.Value),
                EndDateTime = DateTime.Now.Date.AddDays(controlOptions.DaysForwardRegistration.Value),
                Language = language
            };

            return await Timetable.GetRealTimetable(conn, username, ControlOptionsWrapper, true);

        }

        /// <summary>
        /// Returns RealStartDate for one block. If no row matches, Read returns false and reading
        /// the column throws, because the reader has no current row.
        /// </summary>
        private static async Task<DateTime> GetRealStartDate(DbConnection conn, string timeTableBlockId, int timeTableAdminServerId)
        {
            var SQLcmd = conn.CreateCommand();

            SQLcmd.CommandText = @"
Select Top 1 RealStartDate 
From Absence_TimeTableNewEntries
Where
(SkemaBrikkerAdminServers_ID = @timeTableAdminServerId)
And (SkemaBegivenhed_ID = '' + @timeTableBlockId + '')
";
            SQLcmd.Parameters.Add(new Microsoft.Data.SqlClient.SqlParameter
            {
                ParameterName = "@timeTableAdminServerId",
                Value = timeTableAdminServerId,
                SqlDbType = SqlDbType.Int
            });
            SQLcmd.Parameters.Add(new Microsoft.Data.SqlClient.SqlParameter
            {
                ParameterName = "@timeTableBlockId",
                Value = timeTableBlockId,
                SqlDbType = SqlDbType.NVarChar
            });

            // The reader is closed before returning because, without MARS, a connection allows
            // only one open reader, and the caller runs another command on it next.
            var reader = await SQLcmd.ExecuteReaderAsync();

            reader.Read();
            var realStartDate = (DateTime)reader["RealStartDate"];

            reader.Close();

            return realStartDate;
        }

        /// <summary>
        /// For each block, runs one batch per participant and then clears the block's verified
        /// flag. A batch upserts the live register, updates TooLate, writes to the statistics
        /// tables for past blocks, and always appends a log row.
        /// </summary>
        public static async Task UpdateUsersAbsence(DbConnection conn,string username, List<Models.TimetableBlock> list)
        {
            // Declared outside the loop and never reset, so once a past block is seen, every later
            // block in the list also writes the statistics tables.
            var write2StatTables = false;

            foreach (var timetableBlock in list)
            {
                if (timetableBlock.TimeTableBlockRealDate.Date < DateTime.Now.Date)
                {
                    write2StatTables = true;
                }

                foreach (var participant in timetableBlock.AbsenceRegistrations)
                {
                    #region Update statment

                    // A new command is created for every participant, because each one needs its
                    // own parameter values and the SQL text can differ.
                    var SQLcmd = conn.CreateCommand();
                    // The UPDATE acts as an upsert: the INSERT runs only when no existing row
                    // matched. A new row gets send_sms 'True', while updates leave send_sms as it
                    // is. The owner's domain is looked up from Students by username.
                    SQLcmd.CommandText = @"
Declare @UserDomain NvarChar(100) = (Select Top 1 UserDomain From Students Where (Studienr = @username))

UPDATE absence_register 
SET owner = @username, 
    ownerdomain = @UserDomain,
    SLI_ID = @participantSliId, 
    SkemaBegivenhed_ID = @timeTableId, 
    SkemaBrikkerAdminServers_ID = @timeTableAdminServerId, 
    status = @participantAbsenceStatus, 
    export2adminsys = 1, 
    autoregister = 0, 
    timestamp = GetDate(), 
    TooLate = @tooLate
WHERE 
    SkemaBegivenhed_ID = @timeTableId
    And SkemaBrikkerAdminServers_ID = @timeTableAdminServerId 
    And SLI_ID = @participantSliId 

IF @@ROWCOUNT = 0
    INSERT INTO absence_register (owner, ownerdomain, SLI_ID, SkemaBegivenhed_ID, SkemaBrikkerAdminServers_ID, status, send_sms, TooLate) 
    VALUES (@username, @UserDomain, @participantSliId, @timeTableId, @timeTableAdminServerId, @participantAbsenceStatus, 'True', @tooLate)

UPDATE Absence_TimeTable_Students set TooLate = @tooLate
WHERE
    (SkemaBegivenhed_ID = @timeTableId)
    And (SkemaBrikkerAdminServers_ID = @timeTableAdminServerId)
    And (SLI_ID = @participantSliId)
";
                    // Past blocks are mirrored into absence_stat_register and
                    // Absence_Stat_TimeTable_Students, with the same upsert pattern.
                    if (write2StatTables == true)   //Historik updates !
                    {
                        SQLcmd.CommandText += @"
UPDATE absence_stat_register SET 
    owner = @username, 
    ownerdomain = @UserDomain,
    SLI_ID = @participantSliId, 
    SkemaBegivenhed_ID = @timeTableId, 
    SkemaBrikkerAdminServers_ID = @timeTableAdminServerId, 
    status = @participantAbsenceStatus, 
    export2adminsys = 1, 
    autoregister = 0, 
    timestamp = GetDate(), 
    TooLate = @tooLate
WHERE 
    SkemaBegivenhed_ID = @timeTableId
    And SkemaBrikkerAdminServers_ID = @timeTableAdminServerId 
    And SLI_ID = @participantSliId

IF @@ROWCOUNT=0 
    INSERT INTO absence_stat_register (owner, ownerdomain, SLI_ID, SkemaBegivenhed_ID, SkemaBrikkerAdminServers_ID, status, send_sms, TooLate) 
    VALUES (@username, @UserDomain, @participantSliId, @timeTableId, @timeTableAdminServerId , @participantAbsenceStatus, 'True', @tooLate)

UPDATE Absence_Stat_TimeTable_Students set TooLate = @tooLate
WHERE
    (SkemaBegivenhed_ID = @timeTableId)
    And (SkemaBrikkerAdminServers_ID = @timeTableAdminServerId)
    And (SLI_ID = @participantSliId)
";
                    }

                    // Every change appends a log row, with the new status stored in the action
                    // column.
                    SQLcmd.CommandText += @"   
INSERT INTO absence_log (owner, ownerdomain, SLI_ID, action, SkemaBegivenhed_ID, SkemaBrikkerAdminServers_ID)
VALUES (@username, @UserDomain, @participantSliId, @participantAbsenceStatus, @timeTableId, @timeTableAdminServerId)
";

                    #endregion



                    SQLcmd.Parameters.Add(new Microsoft.Data.SqlClient.SqlParameter
                    {
                        ParameterName = "@username", 
                        Value = username,
                        SqlDbType = SqlDbType.NVarChar
                    });
                    SQLcmd.Parameters.Add(new Microsoft.Data.SqlClient.SqlParameter
                    {
                        ParameterName = "@timeTableId", 
                        Value = timetableBlock.TimeTableID,
                        SqlDbType = SqlDbType.NVarChar
                    });
                    SQLcmd.Parameters.Add(new Microsoft.Data.SqlClient.SqlParameter
                    {
                        ParameterName = "@timeTableAdminServerId", 
                        Value = timetableBlock.AdminServerID,
                        SqlDbType = SqlDbType.Int
                    });
                    // SLI_ID, status and TooLate are all sent as Int.
                    SQLcmd.Parameters.Add(new Microsoft.Data.SqlClient.SqlParameter
                    {
                        ParameterName = "@participantSliId", 
                        Value = participant.SLI_ID,
                        SqlDbType = SqlDbType.Int
                    });
                    SQLcmd.Parameters.Add(new Microsoft.Data.SqlClient.SqlParameter
                    {
                        ParameterName = "@participantAbsenceStatus", 
                        Value = participant.Status,
                        SqlDbType = SqlDbType.Int
                    });
                    SQLcmd.Parameters.Add(new Microsoft.Data.SqlClient.SqlParameter
                    {
                        ParameterName = "@tooLate", 
                        Value = participant.TooLate,
                        SqlDbType = SqlDbType.Int
                    });

                    // Runs once per participant, so a block with three registrations makes three
                    // round trips before the verified reset.
                    await SQLcmd.ExecuteNonQueryAsync();
                }

                #region Set verified

                // Runs after all participants of the block and sets verified to False only on rows
                // where it is currently 1.
                var sqlCmd = conn.CreateCommand();
                sqlCmd.CommandText = @"
Update Absence_TimeTableNewEntries set verified = 'False'
Where 
    SkemaBegivenhed_ID = @timeTableId
    And SkemaBrikkerAdminServers_ID = @timeTableAdminServerId
    And verified = 1
";

                // Uses the same flag, so past blocks also reset the statistics copy.
                if (write2StatTables == true)
                {
                    sqlCmd.CommandText += @"
Update Absence_Stat_TimeTableNewEntries set verified = 'False'
Where
    SkemaBegivenhed_ID = @timeTableId
    And SkemaBrikkerAdminServers_ID = @timeTableAdminServerId
    And verified = 1
";
                }

                sqlCmd.Parameters.Add(new Microsoft.Data.SqlClient.SqlParameter
                {
                    ParameterName = "@timeTableId",
                    Value = timetableBlock.TimeTableID,
                    SqlDbType = SqlDbType.NVarChar
                });
                sqlCmd.Parameters.Add(new Microsoft.Data.SqlClient.SqlParameter
                {
                    ParameterName = "@timeTableAdminServerId", 
                    Value = timetableBlock.AdminServerID,
                    SqlDbType = SqlDbType.Int
                });

                await sqlCmd.ExecuteNonQueryAsync();

                #endregion
            }
        }
        
        /// <summary>
        /// Stores the user's verified choice for one timetable item. It upserts the viewer's
        /// Absence_Viewlog row, then sets the same flag on both new-entries tables, touching only
        /// rows whose value differs.
        /// </summary>
        public static async Task SetVerified(DbConnection conn,string username, Models.TimetableItem item)
        {
            var sqlCmd = conn.CreateCommand();
            // @GetDate is the current UTC time shifted by the helper's offset string, which is
            // written into the SQL text. It is used only when a new view-log row is inserted.
            sqlCmd.CommandText = @"
Declare @GetDate As DateTime = SWITCHOFFSET(Convert(DatetimeOffset, GetUTCDate()), '" + DateTimeHelper.GetTimeZoneOffsetAsString() + @"')

Declare @UserDomain NvarChar(100) = (Select Top 1 UserDomain From Students Where (Studienr = @username))

UPDATE Absence_Viewlog SET verified = @verified
Where
viewed_by = @username
And viewed_domain = @UserDomain
And SkemaBegivenhed_ID = @timetableId
AND SkemaBrikkerAdminServers_ID = @adminId

IF @@ROWCOUNT = 0
    INSERT INTO Absence_Viewlog(viewed_by, viewed_domain, SkemaBegivenhed_ID, SkemaBrikkerAdminServers_ID, verified, first_viewed, last_viewed)
    VALUES (@username, @UserDomain, @timetableId, @adminId, @verified, @GetDate, @GetDate)
                                
UPDATE Absence_TimeTableNewEntries SET verified = @verified
Where
verified <> @verified
And SkemaBegivenhed_ID = @timetableId
AND SkemaBrikkerAdminServers_ID = @adminId
                                
UPDATE Absence_Stat_TimeTableNewEntries SET verified = @verified
Where
verified <> @verified
And SkemaBegivenhed_ID = @timetableId
AND SkemaBrikkerAdminServers_ID = @adminId
";
            sqlCmd.Parameters.Add(new Microsoft.Data.SqlClient.SqlParameter
            {
                ParameterName = "@username", 
                Value = username,
                SqlDbType = SqlDbType.NVarChar
            });
            // Sent as Bit, so item.Verified is mapped to 0 or 1 for both the view log and the
            // new-entries tables.
            sqlCmd.Parameters.Add(new Microsoft.Data.SqlClient.SqlParameter
            {
                ParameterName = "@verified", 
                Value = item.Verified,
                SqlDbType = SqlDbType.Bit
            });
            sqlCmd.Parameters.Add(new Microsoft.Data.SqlClient.SqlParameter
            {
                ParameterName = "@timetableId", 
                Value = item.TimetableId,
                SqlDbType = SqlDbType.NVarChar
            });
            sqlCmd.Parameters.Add(new Microsoft.Data.SqlClient.SqlParameter
            {
                ParameterName = "@adminId", 
                Value = item.AdminServerId,
                SqlDbType = SqlDbType.Int
            });

            await sqlCmd.ExecuteNonQueryAsync();
        }

        public static string AbsenceViewLog(string UserName, string SkemaID, int SkemaAdminID)
        {
            // Single quotes are doubled before the values are placed inside quoted literals; for
            // example, O'Neil becomes 'O''Neil'. A null name gives null here, which string.Format
            // writes as an empty string.
            var safeUserName = UserName?.Replace("'", "''");
            var safeSkemaID = SkemaID?.Replace("'", "''");

            // It first updates last_viewed and, if no row matched, inserts a row with first_viewed
            // and last_viewed both set to @GetDate.
            return string.Format(@"
UPDATE absence_viewlog SET last_viewed = @GetDate
WHERE viewed_by = '{0}' AND viewed_domain = @UserDomain AND SkemaBegivenhed_ID = '{1}' and SkemaBrikkerAdminServers_ID = {2}
If @@ROWCOUNT = 0
    INSERT INTO absence_viewlog(viewed_by, viewed_domain, SkemaBegivenhed_ID, SkemaBrikkerAdminServers_ID, first_viewed, last_viewed)
    VALUES('{3}', @UserDomain, '{4}', {5}, @GetDate, @GetDate)",
                    safeUserName, safeSkemaID, SkemaAdminID, safeUserName, safeSkemaID, SkemaAdminID);
        }


        public static async Task AbsenceViewLogExecuteSql(DbConnection localSqlConnection, string UserName, string SkemaID, int SkemaAdminID)
        {
            var cmd = localSqlConnection.CreateCommand();
            cmd.CommandText = @"
Declare @GetDate As DateTime = SWITCHOFFSET(Convert(DatetimeOffset, GetUTCDate()), '" + DateTimeHelper.GetTimeZoneOffsetAsString() + @"')
Declare @UserDomain NvarChar(100) = (Select Top 1 UserDomain From Students Where (Studienr = @userName))
" + AbsenceViewLog(UserName, SkemaID, SkemaAdminID) + @"
";

            // The ?? "" keeps the parameter value non-null; a null Value would leave the parameter
            // unsent and the batch would fail.
            cmd.Parameters.Add(new Microsoft.Data.SqlClient.SqlParameter { ParameterName = "@userName", Value = UserName ?? "", SqlDbType = SqlDbType.NVarChar });

            await cmd.ExecuteNonQueryAsync();
        }

        /// <summary>
        /// Reads the user's DaysBack setting with the resource query.
        /// </summary>
        private static async Task<int> GetDaysBackRegistration(DbConnection conn, string username)
        {
            #region SQL Statment

            var sql = Helper.LoadResourceAsString("Absence.GetDaysBackRegistration.sql");

            #endregion

            //Build command with parameters
            var SQLCmd = conn.CreateCommand();

            SQLCmd.CommandText = sql;

            SQLCmd.Parameters.Add(new Microsoft.Data.SqlClient.SqlParameter { ParameterName = "@username", Value = username, SqlDbType = SqlDbType.NVarChar });

            var sqlReader = await SQLCmd.ExecuteReaderAsync();

            // No row means no settings for this user, which is reported as
            // UnauthorizedAccessException after the reader is closed.
            if (!sqlReader.HasRows)
            {
                sqlReader.Close();
                throw new UnauthorizedAccessException();
            }

            sqlReader.Read();

            // A NULL DaysBack becomes 0, so the window starts today. A non-null value must be an
            // int for the cast to succeed.
            var daysBack = sqlReader["DaysBack"] != DBNull.Value ? (int)sqlReader["DaysBack"] : 0;

            sqlReader.Close();

            return daysBack;
        }

        /// <summary>
        /// Runs the clear script for this SLI_ID first, then logs a check-in. registrationTime
        /// defaults to the database's current offset time when null.
        /// </summary>
        public async static Task QrCheckIn(DbConnection conn, int sliId, DateTime? registrationTime = null)
        {
            // start med at clear
            var clearSql = Helper.LoadResourceAsString("Resources.Sql.Absence.Qr.QrCheckInReasonClear.sql");

            var clearSqlCmd = conn.CreateCommand();
            clearSqlCmd.CommandText = clearSql;

            clearSqlCmd.Parameters.Add(new Microsoft.Data.SqlClient.SqlParameter("@sliId", sliId));

            await clearSqlCmd.ExecuteNonQueryAsync();

            await QrCheckInOut(conn, sliId, CardRegistrationStatus.CheckIn, registrationTime);
        }

        /// <summary>
        /// The reason is written only when it is non-empty; null or "" skips straight to logging
        /// the check-out.
        /// </summary>
        public async static Task QrCheckOut(DbConnection conn, int sliId, string absenceReason, DateTime? registrationTime = null)
        {
            // først sætter vi absence reason
            if (!String.IsNullOrEmpty(absenceReason))
            {
                var absenceSql = Helper.LoadResourceAsString("Resources.Sql.Absence.Qr.QrCheckOutAbsenceReason.sql");
                var absenceSqlCmd = conn.CreateCommand();
                absenceSqlCmd.CommandText = absenceSql;

                absenceSqlCmd.Parameters.Add(new Microsoft.Data.SqlClient.SqlParameter("@sliId", sliId));
                absenceSqlCmd.Parameters.Add(new Microsoft.Data.SqlClient.SqlParameter("@reason", absenceReason));

                await absenceSqlCmd.ExecuteNonQueryAsync();
            }

            await QrCheckInOut(conn, sliId, CardRegistrationStatus.CheckOut, registrationTime);
        }

        /// <summary>
        /// The numeric values are what gets stored in Absence_CardLog.action.
        /// </summary>
        public enum CardRegistrationStatus
        {
            CheckIn = 1,
            CheckOut = 2
        }

        /// <summary>
        /// Appends a card-log row, then runs the stored procedure for this SLI_ID. The order
        /// matters, because the procedure runs only after the new row exists.
        /// </summary>
        private async static Task QrCheckInOut(DbConnection conn, int sliId, CardRegistrationStatus status, DateTime? registrationTime = null)
        {
            // Vi registrerer
            var registerSql = @"
Declare @GetDate As DateTime = IsNull(@registrationTime, SWITCHOFFSET(Convert(DatetimeOffset, GetUTCDate()), '" + DateTimeHelper.GetTimeZoneOffsetAsString() + @"'))

INSERT INTO Absence_CardLog (SLI_ID, action, timestamp, create_timestamp)
VALUES (@sliId, @status, @GetDate, @GetDate)
";

            var registerSqlCmd = conn.CreateCommand();
            registerSqlCmd.CommandText = registerSql;

            registerSqlCmd.Parameters.Add(new Microsoft.Data.SqlClient.SqlParameter("@sliId", sliId));
            registerSqlCmd.Parameters.Add(new Microsoft.Data.SqlClient.SqlParameter("@status", (int)status));
            // The (object) cast is needed because DateTime? and DBNull have no common type for ??.
            // A null time sends DBNull, so IsNull falls back to now, and both timestamp columns
            // get the same value.
            registerSqlCmd.Parameters.Add(new Microsoft.Data.SqlClient.SqlParameter("@registrationTime", (object)registrationTime ?? DBNull.Value));

            await registerSqlCmd.ExecuteNonQueryAsync();


            // SP_Absence_UpdateCurrentPresenceCard opdatere status
            var spSql = @"SP_Absence_UpdateCurrentPresenceCard";
            var spSqlCmd = conn.CreateCommand();
            spSqlCmd.CommandText = spSql;
            // CommandType.StoredProcedure makes the text be treated as a procedure name, with
            // @SLI_ID as its only parameter.
            spSqlCmd.CommandType = CommandType.StoredProcedure;

            spSqlCmd.Parameters.Add(new Microsoft.Data.SqlClient.SqlParameter("@SLI_ID", sliId));

            await spSqlCmd.ExecuteNonQueryAsync();

        }

        
    }
}
