/*
 * Inserts one absence note row from a CreateNoteCommand, filling defaults for a missing owner
 * domain, text, note date and creation time.
 */
using System;
using System.Data.Common;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using ELDANOR.Data.Models.Absence;

namespace ELDANOR.Data.Controllers.Absence
{
    /// <summary>The absence notes (Absence_Notes) written from the app.</summary>
    public static class Notes
    {
        public static async Task Create(DbConnection conn, CreateNoteCommand command)
        {
            var note = command.Note;
            var sql = conn.CreateCommand();
            sql.CommandText = @"
Insert Into Absence_Notes (SkemaBegivenhed_ID, SkemaBrikkerAdminServers_ID, owner, ownerdomain, SLI_ID, note, notedate, notetype, createtime, isDeleted)
Values (0, 0, @owner, @ownerdomain, @SLI_ID, @note, @notedate, @notetype, @createtime, 0)";
            sql.Parameters.Add(new SqlParameter("@owner", note.NoteOwner));
            sql.Parameters.Add(new SqlParameter("@ownerdomain", note.NoteOwnerDomain ?? ""));
            sql.Parameters.Add(new SqlParameter("@SLI_ID", note.SLI_ID));
            sql.Parameters.Add(new SqlParameter("@note", note.NoteText ?? ""));
            // An unset NoteDate takes the date part of NoteCreateTime as given in the command.
            sql.Parameters.Add(new SqlParameter("@notedate", note.NoteDate == default ? note.NoteCreateTime.Date : note.NoteDate));
            sql.Parameters.Add(new SqlParameter("@notetype", note.NoteType));
            // An unset creation time becomes the local current time.
            sql.Parameters.Add(new SqlParameter("@createtime", note.NoteCreateTime == default ? DateTime.Now : note.NoteCreateTime));
            await sql.ExecuteNonQueryAsync();
        }
    }
}
