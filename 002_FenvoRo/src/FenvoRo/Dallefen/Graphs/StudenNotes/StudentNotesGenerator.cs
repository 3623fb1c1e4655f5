/*
 * Loads notes about a student from SQL for a date range and turns each result row into a NewNote.
 * GenerateStudentNotes runs the query in Resources.StudentNotes, looks up the caller's user types,
 * and passes each row through the filtering RowToStudent overload, which drops rows the caller may
 * not see and sets the edit flags. GenerateStudentNotesForStudents runs a separate query and maps
 * every row with the non-filtering overload, which marks each note read-only. Both methods widen
 * endDate to the last millisecond of its day.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Telerik.Web.UI;
using ELDANOR.Common;
using ELDANOR.Common.Absence;
using ELDANOR.Data.Models.Absence;
using FenvoRo.My.Resources;

namespace FenvoRo.Dallefen.Graphs.StudenNotes
{
    public class StudentNotesGenerator
    {
        /// <summary>
        /// Returns only the rows that RowToStudent accepts, in the order the query returns them. An
        /// empty result table gives an empty list.
        /// </summary>
        public static async Task<List<NewNote>> GenerateStudentNotes(string login, DateTime startDate, DateTime endDate, bool counselorAccess, string userName)
        {
            List<UserTypes> UserTypes = await Global_asax.LoadUserTypes(userName);
            string trendRequest = Resources.StudentNotes;
            // endDate is sent as DateTime2 set to one millisecond before the following midnight.
            // For example, 2 March 15:00 becomes 2 March 23:59:59.999, so notes from any time on
            // the last day match. DateTime2 keeps that .999, where SQL datetime would round it up
            // to the next day.
            var parameters = new List<SqlParameter>()
            {
                new SqlParameter("login", login),
                new SqlParameter("counselorAccess", counselorAccess),
                new SqlParameter("startDate", startDate),
                new SqlParameter
                {
                    DbType = DbType.DateTime2,
                    ParameterName = "endDate",
                    Value = endDate.Date.AddDays(1).AddMilliseconds(-1)
                }
            };
            var dataset = SqlUtils.ReadSqlDataset(trendRequest, parameters);
            var rows = dataset.Tables[0].Rows;
            // Worked out once per call and reused for every row.
            var isStudentUser = UserTypes.Contains(ELDANOR.Common.UserTypes.Student);
            var result = new List<NewNote>();
            foreach (var row in rows)
            {
                var note = RowToStudent((DataRow)row, counselorAccess, userName, isStudentUser, UserTypes);
                if (note != null)
                {
                    result.Add(note);
                }
            }
            return result;
        }

        /// <summary>
        /// Decides per row whether the caller may see the note, and returns null to drop it.
        /// </summary>
        private static NewNote RowToStudent(DataRow row, bool counselorAccess, string userName, bool isStudentUser, List<UserTypes> UserTypes)
        {
            var login = Convert.ToString(row["owner"]);
            var currentOwner = userName == login;
            // A note is editable by its owner, or by anyone when counselorAccess is true.
            var editable = currentOwner || counselorAccess;
            NoteType type = (ELDANOR.Common.Absence.NoteType)Convert.ToInt32(row["notetype"]);
            bool isVisibleForStudent = type == NoteType.VISIBLE_FOR_STUDENT;
            var isForUserGroup = type == NoteType.USER_GROUP;
            var isCurrentOwner = type == NoteType.CURRENT_OWNER;
            // Matches the caller's user types by enum name against the row's userGroup, ignoring
            // case, so Student matches "student".
            var isUserGroup = UserTypes.Any(x => x.ToString().ToLower() == row["userGroup"].ToString().ToLower());

            // && binds tighter than ||, so a row is kept when the caller owns it, or it is
            // VISIBLE_FOR_STUDENT and the caller is not a student user, or its type is
            // CURRENT_OWNER, or it is USER_GROUP and the caller has counselor access or belongs to
            // that group.
            if (currentOwner || isVisibleForStudent && !isStudentUser || isCurrentOwner || isForUserGroup && (counselorAccess || isUserGroup))
            {
                return new NewNote
                {
                    ID = Convert.ToInt32(row["id"]),
                    text = Convert.ToString(row["notetext"]),
                    notedate = Convert.ToDateTime(row["notedate"]),
                    owner = login,
                    type = (NoteType)Convert.ToInt32(row["notetype"]),
                    editable = editable,
                    currentOwner = currentOwner,
                    isUMSNote = Convert.ToBoolean(row["UMSNote"]),
                    fullname = Convert.ToString(row["fullname"]),
                    UserGroup = Convert.ToString(row["userGroup"]),
                    isVisibleForStudent = Convert.ToBoolean(row["VisibleForStudent"]),
                    SLI_ID = Convert.ToInt32(row["SLI_ID"])
                };
            }
            // A null result tells GenerateStudentNotes to skip the row.
            return null;
        }

        /// <summary>
        /// Takes no user name, so rows are not filtered here; counselorAccess is only passed on to
        /// the query.
        /// </summary>
        public static IEnumerable<NewNote> GenerateStudentNotesForStudents(string login, DateTime startDate, DateTime endDate, bool counselorAccess)
        {
            string trendRequest = Resources.StudentNotesForStudent;
            var parameters = new List<SqlParameter>()
            {
                new SqlParameter("login", login),
                new SqlParameter("counselorAccess", counselorAccess),
                new SqlParameter("startDate", startDate),
                new SqlParameter
                {
                    DbType = DbType.DateTime2,
                    ParameterName = "endDate",
                    Value = endDate.Date.AddDays(1).AddMilliseconds(-1)
                }
            };
            var dataset = SqlUtils.ReadSqlDataset(trendRequest, parameters);
            var rows = dataset.Tables[0].Rows;
            var result = new List<NewNote>();
            foreach (var row in rows)
            {
                // This overload never returns null, so every row is added.
                var note = RowToStudent((DataRow)row);
                if (note != null)
                {
                    result.Add(note);
                }
            }
            return result;
        }

        /// <summary>
        /// Maps every column unchanged, with editable and currentOwner always false.
        /// </summary>
        private static NewNote RowToStudent(DataRow row)
        {
            return new NewNote
            {
                ID = Convert.ToInt32(row["id"]),
                text = Convert.ToString(row["notetext"]),
                notedate = Convert.ToDateTime(row["notedate"]),
                owner = Convert.ToString(row["owner"]),
                type = (NoteType)Convert.ToInt32(row["notetype"]),
                editable = false,
                currentOwner = false,
                isUMSNote = Convert.ToBoolean(row["UMSNote"]),
                fullname = Convert.ToString(row["fullname"]),
                UserGroup = Convert.ToString(row["userGroup"]),
                isVisibleForStudent = Convert.ToBoolean(row["VisibleForStudent"]),
                SLI_ID = Convert.ToInt32(row["SLI_ID"])
            };
        }
    }
}
