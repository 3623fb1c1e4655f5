/*
 * Reads and changes Absence_FutureStudentAbsence rows for the absence administration, always
 * acting as the user held in the session's UserVariables. Reads pass through LimitToUsersPersons,
 * which adds a table-valued parameter of the persons the user may search and returns a join on it,
 * unless he ignores search restrictions. Writes go through Update, which checks that the user is
 * an absence administrator and that the student is in the same person list before running the
 * Update. Each method opens and disposes its own connection through Global_asax.userManagement.
 */
using Microsoft.Data.SqlClient;
using ELDANOR.Data.Controllers;
using ELDANOR.Data.Models;
using FenvoRo.Areas.AbsenceAdmin.Providers;

namespace FenvoRo.Areas.FutureAbsence.Providers
{
    /// <summary>The administration's handling of a future absence: waiting, being handled, approved, rejected.</summary>
    public enum FutureAbsenceAdminStatus
    {
        /// <summary>
        /// Stored in the AdminStatus column as these numbers; GetAll reads a null column as Pending
        /// (0).
        /// </summary>
        Pending = 0,
        InProgress = 1,
        Approved = 2,
        Rejected = 3
    }

    /// <summary>A future absence a student has registered (Absence_FutureStudentAbsence), with the administration's note and status.</summary>
    public class FutureAbsenceEntry
    {
        public int ID { get; set; }
        public int SLI_ID { get; set; }
        /// <summary>
        /// Given name and surname joined by a space and trimmed, so a missing part leaves no stray
        /// space.
        /// </summary>
        public string Name { get; set; }
        public string UserName { get; set; }
        public DateTime StartDateTime { get; set; }
        public DateTime EndDateTime { get; set; }
        public string Reason { get; set; }
        public string AdminNote { get; set; }
        /// <summary>
        /// AdminStatus holds the number and AdminStatusName the enum member's name, e.g. 2 gives
        /// Approved.
        /// </summary>
        public int AdminStatus { get; set; }
        public string AdminStatusName { get; set; }
        public bool Deleted { get; set; }
        public string Instnr { get; set; }
        public string Henvisningskode { get; set; }
    }

    /// <summary>
    /// The future absences of the students an absence administrator may see (all, or those his search access groups reach):
    /// listed by period, department and referral category; deleted softly, restored, given a note and a status.
    /// </summary>
    public static class FutureAbsenceProvider
    {
        /// <summary>
        /// Null when the session has no UserVariables entry; needs a current HttpContext with a
        /// session.
        /// </summary>
        private static UserVariables User() => (UserVariables)HttpContext.Current.Session["UserVariables"];

        // The rows the user may see: all when he ignores the search restrictions, else the persons of his search access groups.
        private static async Task<string> LimitToUsersPersons(SqlCommand command, UserVariables user, string column)
        {
            // An empty string adds no join, so the query sees every student.
            if (user.AbsenceIgnoreSearchRestrictionsGroup) return "";
            // The parameter goes onto the caller's command, so the returned join text must be put
            // into that same command's SQL.
            command.Parameters.Add((await Global_asax.GetAllPersonsAbsence(user, true, false)).ConvertToSQLParameter("SLI_IDs"));
            // The inner join drops every row whose person is not in @SLI_IDs; the column argument
            // names which table's SLI_ID is matched.
            return "Join @SLI_IDs As SLI_IDs On SLI_IDs.ID = " + column;
        }

        /// <summary>
        /// Every filter is optional: null dates and null or empty codes add no condition, and the
        /// present ones are combined with And.
        /// </summary>
        public static async Task<List<FutureAbsenceEntry>> GetAll(bool showDeleted, DateTime? startDate, DateTime? endDate, string departmentCode, string referralCategoryCode)
        {
            var user = User();
            var entries = new List<FutureAbsenceEntry>();
            using (var connection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
            using (var command = new SqlCommand { Connection = connection })
            {
                string limit = await LimitToUsersPersons(command, user, "Absence_FutureStudentAbsence.SLI_ID");
                var where = new List<string>();
                // A null Deleted counts as not deleted.
                if (!showDeleted) where.Add("IsNull(Absence_FutureStudentAbsence.Deleted, 0) = 0");
                // Overlap test on whole days: an absence is kept if it ends at or after midnight
                // of the start day, e.g. a startDate at 14:00 becomes 00:00 of that day.
                if (startDate.HasValue)
                {
                    where.Add("Absence_FutureStudentAbsence.EndDateTime >= @StartDate");
                    command.Parameters.AddWithValue("@StartDate", startDate.Value.Date);
                }
                // The end bound is midnight after endDate, so an absence starting at any time on
                // endDate is included, e.g. an endDate at 09:00 gives 00:00 of the next day.
                if (endDate.HasValue)
                {
                    where.Add("Absence_FutureStudentAbsence.StartDateTime < @EndDate");
                    command.Parameters.AddWithValue("@EndDate", endDate.Value.Date.AddDays(1));
                }
                // Department and referral filters test Students, which is left-joined, so with
                // either set, absences of persons without a Students row drop out.
                if (!string.IsNullOrEmpty(departmentCode))
                {
                    where.Add("Students.DepartmentCode = @DepartmentCode");
                    command.Parameters.AddWithValue("@DepartmentCode", departmentCode);
                }
                if (!string.IsNullOrEmpty(referralCategoryCode))
                {
                    where.Add("Students.Internship_CategoryCode = @ReferralCategoryCode");
                    command.Parameters.AddWithValue("@ReferralCategoryCode", referralCategoryCode);
                }
                // The limit text is a Join, so it must sit between the From joins and the Where;
                // Distinct drops rows the joins repeat with identical columns.
                command.CommandText = @"
Select Distinct Absence_FutureStudentAbsence.ID, Absence_FutureStudentAbsence.SLI_ID, IsNull(SLI.GivenName, '') As GivenName, IsNull(SLI.SurName, '') As SurName
, SLI.SLI_ID_Student As UserName, Absence_FutureStudentAbsence.StartDateTime, Absence_FutureStudentAbsence.EndDateTime, Absence_FutureStudentAbsence.Reason
, Absence_FutureStudentAbsence.AdminNote, IsNull(Absence_FutureStudentAbsence.AdminStatus, 0) As AdminStatus, IsNull(Absence_FutureStudentAbsence.Deleted, 0) As Deleted
, IsNull(Students.Skolekode, '') As Instnr, IsNull(Students.Internship_CategoryCode, '') As Henvisningskode
From Absence_FutureStudentAbsence
Join SLI On SLI.ID = Absence_FutureStudentAbsence.SLI_ID
Left Join Students On Students.SLI_ID = SLI.ID
" + limit + @"
" + (where.Count > 0 ? "Where " + string.Join(" And ", where) : "") + @"
Order By Absence_FutureStudentAbsence.StartDateTime";
                using (var reader = await command.ExecuteReaderAsync())
                {
                    while (reader.Read())
                    {
                        // A number outside the enum still casts; its AdminStatusName is then the
                        // number as text, e.g. 7 gives "7".
                        var status = (FutureAbsenceAdminStatus)Convert.ToInt32(reader["AdminStatus"]);
                        // Reason and AdminNote stay null for database nulls, while most other
                        // nullable columns were already turned into defaults by IsNull in the SQL.
                        entries.Add(new FutureAbsenceEntry
                        {
                            ID = Convert.ToInt32(reader["ID"]),
                            SLI_ID = Convert.ToInt32(reader["SLI_ID"]),
                            Name = (reader["GivenName"] + " " + reader["SurName"]).Trim(),
                            UserName = Convert.ToString(reader["UserName"]),
                            StartDateTime = Convert.ToDateTime(reader["StartDateTime"]),
                            EndDateTime = Convert.ToDateTime(reader["EndDateTime"]),
                            Reason = reader["Reason"] == DBNull.Value ? null : Convert.ToString(reader["Reason"]),
                            AdminNote = reader["AdminNote"] == DBNull.Value ? null : Convert.ToString(reader["AdminNote"]),
                            AdminStatus = (int)status,
                            AdminStatusName = status.ToString(),
                            Deleted = Convert.ToBoolean(reader["Deleted"]),
                            Instnr = Convert.ToString(reader["Instnr"]),
                            Henvisningskode = Convert.ToString(reader["Henvisningskode"])
                        });
                    }
                }
            }
            return entries;
        }

        /// <summary>
        /// Departments of the students the user may see, sorted by name, leaving out rows with no
        /// department code.
        /// </summary>
        public static async Task<List<DepartmentInfo>> GetDepartments()
        {
            var result = new List<DepartmentInfo>();
            using (var connection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
            using (var command = new SqlCommand { Connection = connection })
            {
                // LimitToUsersPersons is awaited while the text is built, adding @SLI_IDs to this
                // command before it runs.
                command.CommandText = @"
Select Distinct Students.DepartmentCode, Students.Department
From Students
" + await LimitToUsersPersons(command, User(), "Students.SLI_ID") + @"
Where Students.DepartmentCode Is Not Null
Order By Students.Department";
                using (var reader = await command.ExecuteReaderAsync())
                {
                    while (reader.Read())
                    {
                        result.Add(new DepartmentInfo { DepartmentCode = Convert.ToString(reader["DepartmentCode"]), Department = Convert.ToString(reader["Department"]) });
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Blank and null codes are filtered out in the SQL; with no separate name at hand, the
        /// code also serves as the category's name.
        /// </summary>
        public static async Task<List<ReferralCategoryInfo>> GetReferringCategories()
        {
            var result = new List<ReferralCategoryInfo>();
            using (var connection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
            using (var command = new SqlCommand { Connection = connection })
            {
                command.CommandText = @"
Select Distinct Students.Internship_CategoryCode
From Students
" + await LimitToUsersPersons(command, User(), "Students.SLI_ID") + @"
Where Students.Internship_CategoryCode Is Not Null And Students.Internship_CategoryCode <> ''
Order By Students.Internship_CategoryCode";
                using (var reader = await command.ExecuteReaderAsync())
                {
                    while (reader.Read())
                    {
                        string code = Convert.ToString(reader["Internship_CategoryCode"]);
                        result.Add(new ReferralCategoryInfo { CategoryCode = code, CategoryName = code });
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Only flags the row; GetAll with showDeleted still returns it, and Restore clears the
        /// flag.
        /// </summary>
        public static Task SoftDelete(int id, int SLI_ID) => Update(id, SLI_ID, "Deleted = 1", null);

        public static Task Restore(int id, int SLI_ID) => Update(id, SLI_ID, "Deleted = 0", null);

        public static Task UpdateAdminFields(int id, int SLI_ID, string adminNote, int adminStatus)
        {
            // Checked before any database access, so e.g. 4 throws without an update; valid values
            // are 0 to 3.
            if (!Enum.IsDefined(typeof(FutureAbsenceAdminStatus), adminStatus))
            {
                throw new ArgumentOutOfRangeException(nameof(adminStatus), "Unknown status " + adminStatus);
            }
            return Update(id, SLI_ID, "AdminNote = @AdminNote, AdminStatus = @AdminStatus", command =>
            {
                // A blank or whitespace note is stored as null, clearing the note.
                command.Parameters.AddWithValue("@AdminNote", string.IsNullOrWhiteSpace(adminNote) ? (object)DBNull.Value : adminNote);
                command.Parameters.AddWithValue("@AdminStatus", adminStatus);
            });
        }

        // Changes the absence when the user is an absence administrator who may see its student; refuses (throws) otherwise.
        private static async Task Update(int id, int SLI_ID, string set, Action<SqlCommand> parameters)
        {
            var user = User();
            // A missing session user counts as not an administrator.
            if (user == null || !user.AbsenceAdminGroup)
            {
                throw new UnauthorizedAccessException("Not an absence administrator");
            }
            // The same person list the reads use, so a restricted administrator can change only
            // rows of students he could list.
            if (!user.AbsenceIgnoreSearchRestrictionsGroup && !(await Global_asax.GetAllPersonsAbsence(user, true, false)).Contains(SLI_ID))
            {
                throw new UnauthorizedAccessException("The student is outside the user's search access");
            }
            // Matching on both ID and SLI_ID means an id belonging to another student changes
            // nothing, even though the checked SLI_ID passed.
            using (var connection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
            using (var command = new SqlCommand("Update Absence_FutureStudentAbsence Set " + set + " Where ID = @ID And SLI_ID = @SLI_ID", connection))
            {
                command.Parameters.AddWithValue("@ID", id);
                command.Parameters.AddWithValue("@SLI_ID", SLI_ID);
                // The callback adds the parameters that the set text names; it is null when set
                // names none.
                parameters?.Invoke(command);
                // Zero rows changed, from an unknown id or an id and SLI_ID that don't belong
                // together, becomes KeyNotFoundException.
                if (await command.ExecuteNonQueryAsync() == 0)
                {
                    throw new KeyNotFoundException("No future absence " + id + " of " + SLI_ID);
                }
            }
        }
    }
}
