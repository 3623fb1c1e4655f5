/*
 * Writes and reads absence notes and per-student access dates in SQL Server through parameterized
 * SQL batches. ExtendedMunicipalityAccess and CreateBeAwareNote upsert by running an UPDATE and
 * then, when @@ROWCOUNT is 0, an INSERT in the same batch, keyed on SLI_ID. CreateNote, UpdateNote
 * and DeleteNote handle general notes, and DeleteNote only marks a row as deleted, which
 * GetStudentNotesForTooltip then skips. UpdateNote and DeleteNote also set export2adminsys on the
 * matching Absence_Stat_Register rows when the note carries both timetable IDs. Most calls run
 * through SqlUtils, but CreateNote opens its own connection so it can read back the new identity.
 */
using Microsoft.Data.SqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using ELDANOR.Common.Absence;
using ELDANOR.Data.Models.Absence;
using ELDANOR.Data.Models.Absence.Ambiguous;
using FenvoRo.Dallefen.Absence;

namespace FenvoRo.Dallefen.Absence
{
    /// <summary>
    /// Holds one static upsert for the ExtendedMunicipalityAccess table, with rows keyed by SLI_ID.
    /// </summary>
    public class ExtendedMunicipalityAccess
    {
        /// <summary>
        /// Both dates and both ModifiedBy/LastModified pairs are written on every call. A caller
        /// changing one date must pass the current value of the other, or that value is
        /// overwritten. A null date stores NULL.
        /// </summary>
        public static void SaveExtendedMunicipalityAccessDates(int SLI_ID, int OWNER_SLI_ID, DateTime? SearchableCvDate, DateTime? IndependentUseOfJobLogDate)
        {
            // With an OWNER_SLI_ID of 0 the method returns without writing, so no row ever records
            // 0 as its ModifiedBy.
            if (OWNER_SLI_ID == 0) return;

            // @GetDate is the current UTC time shifted by the offset string from userManagement,
            // so LastModified holds that offset's local time. The INSERT runs only when the UPDATE
            // matched no row for this SLI_ID.
            var sql = @"
Declare @GetDate As DateTime = SWITCHOFFSET(Convert(DatetimeOffset, GetUTCDate()), @TimeZoneOffset)

Update ExtendedMunicipalityAccess Set 
        SearchableCV = @SearchableCV,
        SearchableCV_ModifiedBy = @OWNER_SLI_ID,
        SearchableCV_LastModified = @GetDate,
        IndependentUseOfJobLog = @IndependentUseOfJobLog,
        IndependentUseOfJobLog_ModifiedBy = @OWNER_SLI_ID,
        IndependentUseOfJobLog_LastModified = @GetDate
WHERE SLI_ID = @SLI_ID

IF @@ROWCOUNT = 0
    INSERT INTO ExtendedMunicipalityAccess (SLI_ID, SearchableCV, SearchableCV_ModifiedBy, SearchableCV_LastModified, 
            IndependentUseOfJobLog, IndependentUseOfJobLog_ModifiedBy, IndependentUseOfJobLog_LastModified)
    VALUES (@SLI_ID, @SearchableCV, @OWNER_SLI_ID, @GetDate,
            @IndependentUseOfJobLog, @OWNER_SLI_ID, @GetDate);
";
            // .Date drops the time of day, so only the calendar day is stored. DBNull.Value is
            // passed explicitly because a SqlParameter whose value is null is not sent as SQL
            // NULL.
            var lstParam = new List<SqlParameter>
            {
                new SqlParameter("SearchableCV", SearchableCvDate == null ? (object)DBNull.Value : SearchableCvDate?.Date),
                new SqlParameter("IndependentUseOfJobLog", IndependentUseOfJobLogDate == null ? (object)DBNull.Value : IndependentUseOfJobLogDate?.Date),
                new SqlParameter("SLI_ID", SLI_ID),
                new SqlParameter("OWNER_SLI_ID", OWNER_SLI_ID),
                new SqlParameter("TimeZoneOffset", Global_asax.userManagement.TimeZoneOffsetString)
            };

            SqlUtils.ExecuteSql(sql, lstParam);
        }
    }
    public class Notes
    {
        /// <summary>
        /// Treats a student's BeAware note as a single value. Empty or whitespace text deletes it;
        /// any other text updates the existing note or inserts one when none exists.
        /// </summary>
        public static void CreateBeAwareNote(string note, int SLI_ID, int OWNER_SLI_ID)
        {
            string sql;
            if (string.IsNullOrWhiteSpace(note))
            {
                // The note type is an enum constant formatted into the SQL as its integer value,
                // while the ids go through parameters.
                sql = $@"
Delete from Absence_Notes
where
SLI_ID = @SLI_ID
And notetype = {(int)Common.NotesType.BeAware}
";
            }
            else
            {
                // owner is the SLI_ID_Employee of the SLI row whose ID is OWNER_SLI_ID, and
                // ownerdomain is left empty. The timetable IDs are inserted as 0, which UpdateNote
                // and DeleteNote treat as no timetable link.
                sql = $@"
UPDATE Absence_Notes set note = @note, notedate = GETDATE()
, owner = (select SLI_ID_Employee from SLI Where ID = @OWNER_SLI_ID), ownerdomain = ''
where
SLI_ID = @SLI_ID
And notetype = {(int)Common.NotesType.BeAware}

IF @@ROWCOUNT = 0
	INSERT INTO Absence_Notes
	(owner, ownerdomain, SLI_ID, note, notetype, notedate, SkemaBegivenhed_ID, SkemaBrikkerAdminServers_ID)
	VALUES
	((select SLI_ID_Employee from SLI Where ID = @OWNER_SLI_ID), '', @SLI_ID, @note, {(int)Common.NotesType.BeAware}, GETDATE(), 0, 0)

";
            }

            var lstParam = new List<SqlParameter>
            {
                new SqlParameter("note", note),
                new SqlParameter("SLI_ID", SLI_ID),
                new SqlParameter("OWNER_SLI_ID", OWNER_SLI_ID)
            };

            SqlUtils.ExecuteSql(sql, lstParam);
        }

        /// <summary>
        /// Inserts a note dated today (Convert(Date, ...) strips the time) with isDeleted 0 and no
        /// timetable link, and returns the identity SQL Server assigned to it.
        /// </summary>
        public static async Task<int> CreateNote(AbsenceNote note)
        {
            // SCOPE_IDENTITY is read in the same batch, so it returns the ID of this insert and
            // not one from another session or trigger.
            var SQLStr = @"
insert into Absence_Notes (SkemaBegivenhed_ID, SkemaBrikkerAdminServers_ID, owner, ownerdomain, SLI_ID, note, notedate, notetype, isDeleted, userGroup, VisibleForStudent)
values (0, 0, @owner, @ownerdomain, @sli_id, @notetext, Convert(Date, GetDate()), @notetype, 0, @userGroup, @VisibleForStudent)

SELECT Convert(int, SCOPE_IDENTITY()) As ID
";

            var parameters = new List<SqlParameter>
            {
                new SqlParameter("notetext", note.note),
                new SqlParameter("owner", note.owner),
                new SqlParameter("ownerdomain", note.ownerdomain),
                new SqlParameter("SLI_ID", note.SLI_ID),
                new SqlParameter("notetype", note.notetype),
                new SqlParameter("userGroup", note.userGroup),
                new SqlParameter("VisibleForStudent", note.IsVisibleForStudent)
            };

            // A dedicated connection is used because the scalar ID has to be read back. The using
            // block disposes the connection after the read.
            using (var localSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync(""))
            {
                var cmd = new Microsoft.Data.SqlClient.SqlCommand(SQLStr, localSQLDBConnection);
                cmd.Parameters.AddRange(parameters.ToArray());
                return Convert.ToInt32(await cmd.ExecuteScalarAsync());
            }
        }

        /// <summary>
        /// Soft-deletes the note by setting isDeleted, so the row stays in Absence_Notes, and
        /// returns whatever SqlUtils.ExecuteSql returns for the whole batch.
        /// </summary>
        public static int DeleteNote(int id, string Skemabegivenhed_ID, string SkemaBrikkerAdminServers_ID, int SLI_ID)
        {
            var sql = "";
            var lstParam = new List<SqlParameter>
            {
                new SqlParameter("id", id),
            };

            // We should ONLY update the status absence on timetable entry when there is connection to the absence.
            // Registereing an note on translation activity does not consitute a real change to the timetable entry,
            // but merely a support-note for the teacher to remember how tho register absence correctly.
            if (Skemabegivenhed_ID != null && SkemaBrikkerAdminServers_ID != null && Skemabegivenhed_ID != "0" && SkemaBrikkerAdminServers_ID != "0")
            {
                // Example: IDs "12" and "4" prepend this flag update. A null or "0" for either ID
                // leaves only the soft delete below.
                sql += @"
UPDATE Absence_Stat_Register SET export2adminsys = 'True'
WHERE
(SkemaBegivenhed_ID = @Skemabegivenhed_ID)
And (SkemaBrikkerAdminServers_ID = @SkemaBrikkerAdminServers_ID)
And (SLI_ID = @SLI_ID)";
                lstParam.Add(new SqlParameter("Skemabegivenhed_ID", Skemabegivenhed_ID));
                lstParam.Add(new SqlParameter("SkemaBrikkerAdminServers_ID", SkemaBrikkerAdminServers_ID));
                lstParam.Add(new SqlParameter("SLI_ID", SLI_ID));
            }

            // Appended after the optional update, so both statements run as one batch.
            sql += @"
            Update Absence_Notes
            Set isDeleted = 1
            where ID = @id
            ";

            return SqlUtils.ExecuteSql(sql, lstParam);
        }

        /// <summary>
        /// Returns the undeleted notes on one student that the current user may see, or null
        /// instead of an empty list when none match, so callers must check for null.
        /// </summary>
        public static List<NewNote> GetStudentNotesForTooltip(int sli_ID, string fromDate, string toDate, ELDANOR.Data.Models.UserVariables UserVariablesObject)
        {
            // The counselor flag is turned into 1 or 0 for the @counselorAccess test in the WHERE
            // clause.
            var AbsenceStatCounselorGroupParam = UserVariablesObject.AbsenceStatCounselorGroup ? 1 : 0;

            // string.Format inserts only constant notetype numbers, while user values go through
            // parameters. A note passes if the user owns it or its type meets one of the listed
            // conditions. The date window runs from the day before fromDate to the day after
            // toDate, and BETWEEN includes both ends.
            var sql = string.Format(@"
             Select ID,
                 owner, ownerdomain, UserGroup, notetype,
                 noteDate as notedate, note as text, VisibleForStudent, SLI_ID
                 from Absence_Notes
                Where
                (owner = @owner Or notetype = {0}
		            Or ( (notetype = {1} And @counselorAccess = 1)
		            Or (notetype = {2}) )
		            Or (notetype in ({3}, {4}))
	            )
	            And SLI_ID = @sli_id And isDeleted = 'False'
                AND notedate between DATEADD(day, -1, @fromDate) And DATEADD(day, 1, @toDate)
            ", 1, 2, 2, 0, 3);

            // fromDate and toDate are sent as strings, so SQL Server converts them in DATEADD and
            // they must be in a date format it accepts.
            var lstParam = new List<SqlParameter>
            {
                new SqlParameter("owner", UserVariablesObject.UserName),
                new SqlParameter("sli_ID", sli_ID),
                new SqlParameter("counselorAccess", AbsenceStatCounselorGroupParam),
                new SqlParameter("fromDate", fromDate),
                new SqlParameter("toDate", toDate)
            };
            var items = SqlUtils.ReadToModel(sql, lstParam, ReaderToNote2);

            if (items.Count > 0) return items;

            return null;
        }

        /// <summary>
        /// Maps the aliased columns notedate and text. Only UserGroup may be NULL, because the
        /// direct casts on ID, notetype, notedate, VisibleForStudent and SLI_ID throw on DBNull.
        /// </summary>
        private static NewNote ReaderToNote2(DataRow row)
        {
            return new NewNote()
            {
                ID = (int)row["ID"],
                owner = row["owner"].ToString(),
                ownerdomain = row["ownerdomain"].ToString(),
                UserGroup = row["UserGroup"] == DBNull.Value ? null : row["UserGroup"].ToString(),
                notetype = (NoteType)row["notetype"],
                notedate = (DateTime)row["notedate"],
                text = row["text"].ToString(),
                VisibleForStudent = (bool)row["VisibleForStudent"],
                SLI_ID = (int)row["SLI_ID"],
            };
        }

        /// <summary>
        /// Overwrites every editable column of the note whose ID is note.id and resets notedate to
        /// today, so an edit also moves the note's date.
        /// </summary>
        public static void UpdateNote(AbsenceNote note)
        {
            var sql = "";
            // SLI_ID is added up front, so the optional flag update below can use it without
            // adding it a second time.
            var lstParam = new List<SqlParameter>
            {
                new SqlParameter("notetext", note.note),
                new SqlParameter("owner", note.owner),
                new SqlParameter("ownerdomain", note.ownerdomain),
                new SqlParameter("SLI_ID", note.SLI_ID),
                new SqlParameter("notetype", note.notetype),
                new SqlParameter("id", note.id),
                new SqlParameter("userGroup", note.userGroup),
                new SqlParameter("VisibleForStudent", note.IsVisibleForStudent)
            };

            // We should ONLY update the status absence on timetable entry when there is connection to the absence.
            // Registereing an note on translation activity does not consitute a real change to the timetable entry,
            // but merely a support-note for the teacher to remember how tho register absence correctly.
            if (note.Skemabegivenhed_ID != null && note.SkemaBrikkerAdminServers_ID != null && note.Skemabegivenhed_ID != "0" && note.SkemaBrikkerAdminServers_ID != "0")
            {
                // Same rule as in DeleteNote: the Absence_Stat_Register row is flagged only when
                // both timetable IDs are set and neither is "0".
                sql += @"
UPDATE Absence_Stat_Register SET export2adminsys = 'True'
WHERE
(SkemaBegivenhed_ID = @Skemabegivenhed_ID)
And (SkemaBrikkerAdminServers_ID = @SkemaBrikkerAdminServers_ID)
And (SLI_ID = @SLI_ID)";
                lstParam.Add(new SqlParameter("Skemabegivenhed_ID", note.Skemabegivenhed_ID));
                lstParam.Add(new SqlParameter("SkemaBrikkerAdminServers_ID", note.SkemaBrikkerAdminServers_ID));
            }

            sql += @"
Update Absence_Notes
Set owner = @owner,
ownerdomain = @ownerdomain, SLI_ID = @sli_id, note = @notetext
, notedate = Convert(Date, GetDate()), notetype = @notetype, UserGroup = @userGroup,
VisibleForStudent = @VisibleForStudent
where ID = @id
";
            SqlUtils.ExecuteSql(sql, lstParam);
        }

        /// <summary>
        /// Reads only the two timetable ID columns of one note, as strings, in the form that
        /// UpdateNote and DeleteNote test against null and "0". Returns null when no row has that
        /// ID.
        /// </summary>
        public static AbsenceNote GetTimetableInformationOnNote(int id)
        {
            var sql = @"
Select TOP 1 SkemaBegivenhed_ID, SkemaBrikkerAdminServers_ID From Absence_Notes
Where ID = @id
            ";
            var lstParam = new List<SqlParameter>
            {
                new SqlParameter("id", id),
            };

            var items = SqlUtils.ReadToModel(sql, lstParam, ReaderToNote);
            return items.FirstOrDefault();
        }

        private static AbsenceNote ReaderToNote(DataRow row)
        {
            return new AbsenceNote
            {
                Skemabegivenhed_ID = Convert.ToString(row["SkemaBegivenhed_ID"] == DBNull.Value ? null : row["SkemaBegivenhed_ID"]),
                SkemaBrikkerAdminServers_ID = Convert.ToString(row["SkemaBrikkerAdminServers_ID"] == DBNull.Value ? null : row["SkemaBrikkerAdminServers_ID"]),
            };
        }
    }
}
