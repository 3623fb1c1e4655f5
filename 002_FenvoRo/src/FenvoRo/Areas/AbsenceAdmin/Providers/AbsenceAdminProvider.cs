/*
 * Backs an absence-administration screen over a SQL Server database. It finds students who have
 * absence SMS messages or admin absence notices in a date window, loads one student's SMS
 * messages, reasons or notices, and lists departments and referral categories for filters. It also
 * deletes SMS messages, notices and reasons, creates or updates notices, and maps screen labels to
 * text in the user's language. Every method reads the current UserVariables from the HTTP session.
 * Most methods fetch the person IDs the user may see through GetAllPersonsAbsence and pass them as
 * the @SLI_IDs table parameter, which the SQL joins on unless the user's
 * AbsenceIgnoreSearchRestrictionsGroup flag is set. CreateModifyAbsenctNotice calls LoadPerson
 * first and writes only when the new range does not clash with another notice.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using Microsoft.Data.SqlClient;
using ELDANOR.Data.Models;
using ELDANOR.Data.Models.Absence;
using FenvoRo.Searches;
using static FenvoRo.Global_asax;

namespace FenvoRo.Areas.AbsenceAdmin.Providers
{
    /// <summary>
    /// Stateless static helpers; each call opens and disposes its own connection, and nothing is
    /// kept between calls apart from what lives in the session.
    /// </summary>
    public class AbsenceAdminProvider
    {
        /// <summary>
        /// Picks which query LoadPerson runs, and is written as an integer into the InfoType column
        /// of the tables that LoadPersons reads. With default enum numbering, SMS is 0, Reason is 1
        /// and AbsentNotices is 2.
        /// </summary>
        public enum InfoType
        {
            SMS,
            Reason,
            AbsentNotices
        }
        /// <summary>
        /// Returns the students who have a non-deleted SMS or an admin notice in the window. The
        /// list can be narrowed by a free-text search, a department code and a referral category
        /// code, where an empty string turns the filter off. It works in two round trips: a batch
        /// that gathers matching person IDs, then one query that loads names and codes for those
        /// IDs.
        /// </summary>
        public static async Task<List<Student>> LoadPersons(DateTime StartDate, DateTime EndDate, string departmentCode, string searchString, string referralCategoryCode = "")
        {

            List<Student> LocalUserAccounts = new();
            // Collects person IDs from every result table of the first batch; duplicates are
            // removed after all tables are read.
            List<int> SLI_IDs = new();

            // The session must hold a UserVariables object under this key; the later casts to
            // UserVariablesCore read its restriction flag and SLI_ID.
            UserVariables UserVariablesObject = (UserVariables)HttpContext.Current.Session["UserVariables"];
            // IDs the current user may see; sent below as the @SLI_IDs table parameter and joined
            // on in the SQL only when the restriction flag is off.
            List<int> AllPersons = await GetAllPersonsAbsence(UserVariablesObject, true);

            IEnumerable<Student> StudentsSearch;

            // With search text, only the students returned by the search component are considered.
            // If the search returns none, the method returns the empty list at once, because
            // joining no IDs would produce "In ()", which is a T-SQL syntax error.
            if (!string.IsNullOrWhiteSpace(searchString))
            {
                StudentsSearch = await Global_asax.Search.GetStudents(UserVariablesObject, searchString);
                if (StudentsSearch.Count() == 0)
                {
                    return LocalUserAccounts;
                }
            }
            else
            {
                // Without search text, StudentsSearch is never read, because searchStrSql stays
                // empty in that case.
                StudentsSearch = LocalUserAccounts;
            }

            // Both the DataSet and the connection are disposed when this block ends, after the
            // second query has filled the result list.
            using (DataSet TempDataset = new())
            using (SqlConnection SQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
            {
                // Extra WHERE fragment shared by both SELECTs of the batch; it stays empty when no
                // search text is given.
                string searchStrSql = "";
                if (!string.IsNullOrWhiteSpace(searchString))
                {
                    // The IDs are integers, so the text holds only digits and commas; for example,
                    // search hits with SLI_ID 12 and 40 give "And SLI.ID In (12, 40)".
                    searchStrSql = "And SLI.ID In (" + string.Join(", ", StudentsSearch.Select(x => x.SLI_ID)) + ")";
                }

                // The batch holds two SELECTs, so Fill makes one DataTable per SELECT. The first
                // returns students with a non-deleted SMS (IsDeleted null or 0) whose valid date
                // falls in the inclusive range. The second returns students with a notice that
                // overlaps the range, tested four ways: notice start in range, notice end in
                // range, range start inside the notice, or range end inside the notice. For a
                // range of days 10 to 12 and a notice of days 5 to 20, only the last two tests
                // hold, and the notice still counts. When AbsenceIgnoreSearchRestrictionsGroup is
                // true, the @SLI_IDs join is left out and every person is considered.
                string sqlStr = $@"
--Declare @StartDate Datetime = '2022-04-04'
--Declare @EndDate Datetime = '2022-04-05'

SELECT DISTINCT Absence_SMS.SLI_ID, {(int)InfoType.SMS} As InfoType
From SLI
JOIN Absence_SMS ON Absence_SMS.SLI_ID = SLI.ID
{(((UserVariablesCore)UserVariablesObject).AbsenceIgnoreSearchRestrictionsGroup ? "" : "Join @SLI_IDs As SLI_IDs On SLI_IDs.ID = SLI.ID")}
WHERE
Convert(Date, Absence_SMS.validtimestamp) Between @StartDate And @EndDate
And IsNull(Absence_SMS.IsDeleted, 0) = 0
{searchStrSql}

SELECT DISTINCT Absence_AdminAbsentNotices.SLI_ID, {(int)InfoType.AbsentNotices} As InfoType
From SLI
JOIN Absence_AdminAbsentNotices ON Absence_AdminAbsentNotices.SLI_ID = SLI.ID
{(((UserVariablesCore)UserVariablesObject).AbsenceIgnoreSearchRestrictionsGroup ? "" : "Join @SLI_IDs As SLI_IDs On SLI_IDs.ID = SLI.ID")}
WHERE
(
Absence_AdminAbsentNotices.StartDate Between @StartDate And @EndDate
Or Absence_AdminAbsentNotices.EndDate Between @StartDate And @EndDate
Or @StartDate between Absence_AdminAbsentNotices.StartDate and Absence_AdminAbsentNotices.EndDate
Or @EndDate Between Absence_AdminAbsentNotices.StartDate And Absence_AdminAbsentNotices.EndDate
)
{searchStrSql}


--SELECT DISTINCT Absence_Students_Reason.SLI_ID, {(int)InfoType.Reason} As InfoType
--From SLI
--{(((UserVariablesCore)UserVariablesObject).AbsenceIgnoreSearchRestrictionsGroup ? "" : "Join @SLI_IDs As SLI_IDs On SLI_IDs.ID = SLI.ID")}
--JOIN Absence_Students_Reason ON Absence_Students_Reason.SLI_ID = SLI.ID
--JOIN Absence_TimeTable_Students ON Absence_TimeTable_Students.SkemaBegivenhed_ID = Absence_Students_Reason.SkemaBegivenhed_ID AND Absence_TimeTable_Students.SkemaBrikkerAdminServers_ID = Absence_Students_Reason.SkemaBrikkerAdminServers_ID
--JOIN Absence_TimeTableNewEntries ON Absence_TimeTableNewEntries.SkemaBegivenhed_ID = Absence_TimeTable_Students.SkemaBegivenhed_ID AND Absence_TimeTableNewEntries.SkemaBrikkerAdminServers_ID = Absence_TimeTable_Students.SkemaBrikkerAdminServers_ID
--And (IsNull(Absence_TimeTableNewEntries.Activity,'') = IsNull(Absence_TimeTable_Students.Activity,''))
--WHERE
--Absence_TimeTableNewEntries.RealStartDate Between @StartDate And @EndDate
--{searchStrSql}
";

                using (SqlCommand cmd = new(sqlStr, SQLDBConnection))
                {
                    // ToLocalTime converts a UTC or unspecified-kind value to local time, and
                    // .Date then drops the time. Between therefore compares whole local days, so a
                    // late-evening UTC value can land on the next local day.
                    cmd.Parameters.AddWithValue("StartDate", StartDate.ToLocalTime().Date);
                    cmd.Parameters.AddWithValue("EndDate", EndDate.ToLocalTime().Date);
                    // The table parameter is added even when the SQL leaves out the join; an
                    // unreferenced parameter is simply ignored by the server.
                    cmd.Parameters.Add(ELDANOR.Data.Controllers.SQL.ConvertToSQLParameter(AllPersons, "SLI_IDs"));

                    using (SqlDataAdapter sqlDataAdapter = new(cmd))
                    {
                        sqlDataAdapter.Fill(TempDataset);
                    }
                }

                // Each table contributes its SLI_ID column; the InfoType column is not read here
                // and only tells the two result sets apart.
                foreach (DataTable table in TempDataset.Tables)
                {
                    SLI_IDs.AddRange(table.AsEnumerable().Select(x => Convert.ToInt32(x["SLI_ID"])).ToList());
                }

                // A student with both an SMS and a notice appears in both tables, so duplicates
                // are removed before the ID list is built into SQL.
                SLI_IDs = SLI_IDs.Distinct().ToList();

                // Skipping the second query when no IDs were found avoids both a needless round
                // trip and an empty "In ()" list.
                if (SLI_IDs.Count > 0)
                {
                    // Loads name, username and codes for the collected IDs. ISNULL turns missing
                    // internship and school codes into empty strings. The department and referral
                    // filters are added only when their argument is not the empty string, and the
                    // visibility join is applied again.
                    sqlStr = $@"
Select Distinct SLI.ID, SLI.GivenName, SLI.SurName, SLI_ID_Student,
    ISNULL(Students.Internship_CategoryCode, '') AS Internship_CategoryCode,
    ISNULL(Students.Skolekode, '') AS Skolekode
From SLI
Join Students On SLI.ID = Students.SLI_ID
{(((UserVariablesCore)UserVariablesObject).AbsenceIgnoreSearchRestrictionsGroup ? "" : "Join @SLI_IDs As SLI_IDs On SLI_IDs.ID = SLI.ID")}
Where
SLI.ID In ({string.Join(", ", SLI_IDs)})
{(departmentCode != "" ? "And DepartmentCode Is Not Null And DepartmentCode = @DepartmentCode" : "")}
{(referralCategoryCode != "" ? "And Students.Internship_CategoryCode Is Not Null And Students.Internship_CategoryCode = @ReferralCategoryCode" : "")}
";

                    using (DataSet ds = new())
                    using (SqlCommand cmd = new(sqlStr, SQLDBConnection))
                    {
                        // Both filter parameters are always added; when their clause is left out
                        // of the SQL they are sent but never referenced.
                        cmd.Parameters.AddWithValue("DepartmentCode", departmentCode);
                        cmd.Parameters.AddWithValue("ReferralCategoryCode", referralCategoryCode);
                        cmd.Parameters.Add(ELDANOR.Data.Controllers.SQL.ConvertToSQLParameter(AllPersons, "SLI_IDs"));

                        using (SqlDataAdapter sqlDataAdapter = new(cmd))
                        {
                            sqlDataAdapter.Fill(ds);

                            // The second query is a single SELECT, so its rows are in the first
                            // table.
                            foreach (DataRow row in ds.Tables[0].Rows)
                            {
                                // Username comes from SLI_ID_Student, and Fullname joins the given
                                // name and surname with one space, so "Ann" and "Lee" give "Ann
                                // Lee". A NULL name column becomes an empty string through both
                                // Convert.ToString and DBNull.ToString.
                                LocalUserAccounts.Add(new Student()
                                {
                                    GivenName = Convert.ToString(row["GivenName"]),
                                    Surname = Convert.ToString(row["SurName"]),
                                    Username = Convert.ToString(row["SLI_ID_Student"]),
                                    SLI_ID = Convert.ToInt32(row["ID"]),
                                    Fullname = row["GivenName"].ToString() + " " + row["SurName"].ToString(),
                                    Internship_CategoryCode = Convert.ToString(row["Internship_CategoryCode"]),
                                    Skolekode = Convert.ToString(row["Skolekode"])
                                });
                            }
                        }
                    }
                }
            }

            // The second query has DISTINCT but no ORDER BY, so the order of the students is not
            // defined.
            return LocalUserAccounts;
        }

        /// <summary>
        /// Loads one student's records of one kind (SMS messages, reasons or admin notices) for the
        /// date range into an AbsenceItem, together with the student's name and username. It throws
        /// NotAllowedToPerfom when SLI_ID is 0 or the user may not alter that person's absence. If
        /// no records match, it returns a new AbsenceItem with no name fields set.
        /// </summary>
        public static async Task<AbsenceItem> LoadPerson(DateTime StartDate, DateTime EndDate, int SLI_ID, InfoType InfoType)
        {
            UserVariables UserVariablesObject = (UserVariables)HttpContext.Current.Session["UserVariables"];

            // Because SLI_ID 0 is rejected here, every "SLI_ID != 0" test in the SQL below holds,
            // and the per-person filter is always added.
            if (SLI_ID == 0 || !await Global_asax.AllowedAlterPersonAbsence(UserVariablesObject, SLI_ID))
            {
                throw new ELDANOR.UMSException(ELDANOR.UMSExceptionCode.NotAllowedToPerfom);
            }

            // Replaced later by an item carrying the person's name when rows exist; otherwise it
            // is returned as is and the record lists stay unfilled.
            AbsenceItem absenceItem = new AbsenceItem();
            using (DataSet TempDataset = new())
            {
                using (SqlConnection SQLDBConnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
                {
                    // Only the block that matches InfoType is put into the batch, so the result
                    // has a single table. In the SMS block, the subquery groups non-deleted
                    // messages in range by student and valid timestamp and keeps the highest ID in
                    // each group. For example, messages 7 and 9 with the same valid timestamp
                    // yield only message 9, and the results are sorted newest-received first. The
                    // notice block uses the same four-way overlap test as LoadPersons. The reason
                    // block keeps the highest reason ID for each SkemaBegivenhed_ID and
                    // SkemaBrikkerAdminServers_ID pair per student. It then keeps only reasons
                    // whose timetable entry, matched on Activity with NULL treated as an empty
                    // string, starts within the range.
                    string sqlStr = $@"
--Declare @StartDate Datetime = '2022-04-04'
--Declare @EndDate Datetime = '2022-04-05'
--Declare @SLI_ID int = 100

{(InfoType == InfoType.SMS ? $@"
SELECT DISTINCT Absence_SMS.SLI_ID, Absence_SMS.ID As Absence_SMS_ID, Absence_SMS.message, Absence_SMS.receivetimestamp, Absence_SMS.keyword, Absence_SMS.validtimestamp
From SLI
JOIN Absence_SMS ON Absence_SMS.SLI_ID = SLI.ID
Join (Select Absence_SMS.SLI_ID, max(Absence_SMS.ID) as last_id
    From Absence_SMS
	Where
	Convert(Date, Absence_SMS.validtimestamp) Between @StartDate And @EndDate
	And IsNull(Absence_SMS.IsDeleted, 0) = 0
    {(SLI_ID != 0 ? "And (Absence_SMS.SLI_ID = @SLI_ID)" : "")}
    Group by Absence_SMS.SLI_ID, Absence_SMS.validtimestamp
    ) as MaxReasonID On (Absence_SMS.id = MaxReasonID.last_id) And (Absence_SMS.SLI_ID = MaxReasonID.SLI_ID)
WHERE
Convert(Date, Absence_SMS.validtimestamp) Between @StartDate And @EndDate
{(SLI_ID != 0 ? "And (SLI.ID = @SLI_ID)" : "")}
ORDER BY Absence_SMS.SLI_ID, Absence_SMS.receivetimestamp DESC
" : "")}

{(InfoType == InfoType.AbsentNotices ? $@"
SELECT DISTINCT Absence_AdminAbsentNotices.*
From SLI
JOIN Absence_AdminAbsentNotices ON Absence_AdminAbsentNotices.SLI_ID = SLI.ID
WHERE
(
Absence_AdminAbsentNotices.StartDate Between @StartDate And @EndDate
Or Absence_AdminAbsentNotices.EndDate Between @StartDate And @EndDate
Or @StartDate between Absence_AdminAbsentNotices.StartDate and Absence_AdminAbsentNotices.EndDate
Or @EndDate Between Absence_AdminAbsentNotices.StartDate And Absence_AdminAbsentNotices.EndDate
)
{(SLI_ID != 0 ? "And (SLI.ID = @SLI_ID)" : "")}
ORDER BY Absence_AdminAbsentNotices.SLI_ID, Absence_AdminAbsentNotices.StartDate, Absence_AdminAbsentNotices.EndDate
" : "")}

{(InfoType == InfoType.Reason ? $@"
SELECT DISTINCT Absence_Students_Reason.SLI_ID, Absence_Students_Reason.ID As Absence_Students_Reason_ID, Absence_Students_Reason.Reason, Absence_Students_Reason.WhenCreated
, Absence_Students_Reason.SkemaBrikkerAdminServers_ID, Absence_Students_Reason.SkemaBegivenhed_ID
, Absence_TimeTableNewEntries.RealStartDateTime, Absence_TimeTableNewEntries.RealEndDateTime
From SLI
JOIN Absence_Students_Reason ON Absence_Students_Reason.SLI_ID = SLI.ID
Join (
    Select Absence_Students_Reason.SLI_ID, Max(Absence_Students_Reason.ID) as last_id
    From Absence_Students_Reason
    {(SLI_ID != 0 ? "Where (Absence_Students_Reason.SLI_ID = @SLI_ID)" : "")}
    Group by Absence_Students_Reason.SkemaBegivenhed_ID, Absence_Students_Reason.SkemaBrikkerAdminServers_ID, Absence_Students_Reason.SLI_ID
    ) as MaxReasonID On (MaxReasonID.last_id = Absence_Students_Reason.id) And (Absence_Students_Reason.SLI_ID = MaxReasonID.SLI_ID)

JOIN Absence_TimeTable_Students ON Absence_TimeTable_Students.SkemaBegivenhed_ID = Absence_Students_Reason.SkemaBegivenhed_ID AND Absence_TimeTable_Students.SkemaBrikkerAdminServers_ID = Absence_Students_Reason.SkemaBrikkerAdminServers_ID
JOIN Absence_TimeTableNewEntries ON Absence_TimeTableNewEntries.SkemaBegivenhed_ID = Absence_TimeTable_Students.SkemaBegivenhed_ID AND Absence_TimeTableNewEntries.SkemaBrikkerAdminServers_ID = Absence_TimeTable_Students.SkemaBrikkerAdminServers_ID
	And (IsNull(Absence_TimeTableNewEntries.Activity,'') = IsNull(Absence_TimeTable_Students.Activity,''))
WHERE
Absence_TimeTableNewEntries.RealStartDate Between @StartDate And @EndDate
{(SLI_ID != 0 ? "And (SLI.ID = @SLI_ID)" : "")}
ORDER BY Absence_Students_Reason.SLI_ID, Absence_Students_Reason.ID DESC
" : "")}
";

                    // No @SLI_IDs parameter is used here; visibility has already been checked per
                    // person by AllowedAlterPersonAbsence.
                    using (SqlCommand cmd = new(sqlStr, SQLDBConnection))
                    {
                        cmd.Parameters.AddWithValue("StartDate", StartDate.ToLocalTime().Date);
                        cmd.Parameters.AddWithValue("EndDate", EndDate.ToLocalTime().Date);
                        // Same date handling as LoadPersons: local dates, compared as whole days.
                        cmd.Parameters.AddWithValue("SLI_ID", SLI_ID);

                        using (SqlDataAdapter sqlDataAdapter = new(cmd))
                        {
                            sqlDataAdapter.Fill(TempDataset);
                        }
                    }

                    // Every row carries the same SLI_ID because of the per-person filter, so the
                    // first row is enough to find the person.
                    if (TempDataset.Tables[0].Rows.Count > 0)
                    {
                        // The value placed in the SQL is the integer SLI_ID read back from the
                        // database, so the IN list holds exactly one number.
                        sqlStr = $@"
Select Top 1 ID, GivenName, SurName, SLI_ID_Student
From SLI
Where ID In ({TempDataset.Tables[0].Rows[0]["SLI_ID"]})
";

                        // The DataSet, command and adapter are disposed together as soon as the
                        // single name row has been read.
                        using (DataSet ds = new())
                        using (SqlCommand cmd = new(sqlStr, SQLDBConnection))
                        using (SqlDataAdapter sqlDataAdapter = new(cmd))
                        {
                            sqlDataAdapter.Fill(ds);

                            foreach (DataRow row in ds.Tables[0].Rows)
                            {
                                // AbsenceItem stores SLI_ID as a string; the loop stops after the
                                // first row, which matches Top 1.
                                absenceItem = new AbsenceItem() { FirstName = Convert.ToString(row["GivenName"]), LastName = Convert.ToString(row["SurName"]), UserName = Convert.ToString(row["SLI_ID_Student"]), SLI_ID = Convert.ToString(row["ID"]) };
                                break;

                            }
                        }
                    }
                }

                // This switch runs after the connection has been disposed; it reads only the
                // disconnected DataSet, which stays usable until its own using block ends.
                switch (InfoType)
                {
                    case InfoType.SMS:
                        // Rows arrive sorted by receive time, newest first, and keep that order in
                        // TextMessages.
                        foreach (DataRow row in TempDataset.Tables[0].Rows)
                        {
                            absenceItem.TextMessages.Add(new AbsenceSms()
                            {
                                ID = Convert.ToInt64(row["Absence_SMS_ID"]),
                                SmsKeyword = Convert.ToString(row["keyword"]),
                                SmsMessage = Convert.ToString(row["message"]),
                                SmsReceiveTimestamp = Convert.ToDateTime(row["receivetimestamp"]),
                                SmsValidTimestamp = Convert.ToDateTime(row["validtimestamp"])
                            });
                        }
                        break;
                    case InfoType.Reason:
                        // Rows arrive sorted by reason ID, highest first; the two ID parts are
                        // stored as strings.
                        foreach (DataRow row in TempDataset.Tables[0].Rows)
                        {
                            absenceItem.Reasons.Add(new StudentReason()
                            {
                                ID = Convert.ToInt64(row["Absence_Students_Reason_ID"]),
                                Reason = Convert.ToString(row["Reason"]),
                                SkemaBegivenhed_ID = Convert.ToString(row["SkemaBegivenhed_ID"]),
                                SkemaBrikkerAdminServers_ID = Convert.ToString(row["SkemaBrikkerAdminServers_ID"]),
                                WhenCreated = Convert.ToDateTime(row["WhenCreated"])
                            });
                        }
                        break;

                    case InfoType.AbsentNotices:

                        // Rows are sorted by start date and then end date; each row's status code
                        // is turned into a display name through GetAbsenceStatusName.
                        foreach (DataRow row in TempDataset.Tables[0].Rows)
                        {
                            string AbsenceStatusName = Convert.ToString(Global_asax.GetAbsenceStatusName((ELDANOR.Common.Absence.AbsenceCodes)Convert.ToInt32(row["AbsenceStatus"])));

                            // LastUpdated and WhenCreated are cast directly, so those columns must
                            // hold datetimeoffset values; a NULL would make the cast throw
                            // InvalidCastException.
                            absenceItem.AdminAbsentNotices.Add(new AdminAbsentNotice()
                            {
                                ID = Convert.ToInt64(row["ID"]),
                                SLI_ID = Convert.ToInt32(row["SLI_ID"]),
                                Message = Convert.ToString(row["Message"]),
                                AbsenceStatus = (ELDANOR.Common.Absence.AbsenceCodes)Convert.ToInt32(row["AbsenceStatus"]),
                                AbsenceStatusName = AbsenceStatusName,
                                StartDate = Convert.ToDateTime(row["StartDate"].ToString()),
                                EndDate = Convert.ToDateTime(row["EndDate"]),
                                LastUpdated = (DateTimeOffset)row["LastUpdated"],
                                UpdatedBy = Convert.ToString(row["UpdatedBy"]),
                                createdBy = Convert.ToString(row["createdBy"]),
                                WhenCreated = (DateTimeOffset)row["WhenCreated"],

                            });
                        }

                        break;
                }
            }

            return absenceItem;
        }

        /// <summary>
        /// Lists each distinct DepartmentCode and Department pair among the students the user may
        /// see, leaving out rows without a code and sorting by department name. The result feeds
        /// the department filter of LoadPersons.
        /// </summary>
        public static async Task<List<DepartmentInfo>> GetDepartments()
        {
            UserVariables UserVariablesObject = (UserVariables)HttpContext.Current.Session["UserVariables"];

            // The visible-person IDs, used as @SLI_IDs unless the restriction flag removes the
            // join.
            List<int> AllPersons = await Global_asax.GetAllPersonsAbsence(UserVariablesObject, true);

            string sqlStr = $@"
Select Distinct DepartmentCode, Department
From Students
{(((UserVariablesCore)UserVariablesObject).AbsenceIgnoreSearchRestrictionsGroup ? "" : "Join @SLI_IDs As SLI_IDs On SLI_IDs.ID = Students.SLI_ID")}
Where 
DepartmentCode Is Not Null
Order by Department Asc
";

            // Created before the try so the finally block can dispose it whether the query
            // succeeds or throws.
            DataSet TempDataset = new();
            try
            {
                using (SqlConnection SQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
                {
                    // The adapter keeps a reference to this command, so the parameter added after
                    // the adapter is created is still present when Fill runs.
                    SqlCommand cmd = new SqlCommand(sqlStr, SQLDBConnection);
                    using SqlDataAdapter sqlDataAdapter = new(cmd);

                    cmd.Parameters.Add(ELDANOR.Data.Controllers.SQL.ConvertToSQLParameter(AllPersons, "SLI_IDs"));
                    sqlDataAdapter.Fill(TempDataset);

                    List<DepartmentInfo> listDepartments = new List<DepartmentInfo>();
                    // Every row becomes one DepartmentInfo, in the server's sort order; DISTINCT
                    // applies to the code and name pair, so one code listed under two names
                    // appears twice.
                    foreach (DataRow row in TempDataset.Tables[0].Rows)
                    {
                        DepartmentInfo departmentInfo = new DepartmentInfo()
                        {
                            DepartmentCode = Convert.ToString(row["DepartmentCode"]),
                            Department = Convert.ToString(row["Department"])
                        };
                        listDepartments.Add(departmentInfo);
                    }

                    // Returning inside the using disposes the connection first, and then the
                    // finally block disposes the DataSet.
                    return listDepartments;
                }
            }
            finally
            {
                if (TempDataset != null)
                {
                    TempDataset.Dispose();
                }
            }
        }

        /// <summary>
        /// Lists each distinct non-empty Internship_CategoryCode among the visible students, in
        /// ascending order, for the referral filter of LoadPersons.
        /// </summary>
        public static async Task<List<ReferralCategoryInfo>> GetReferringCategories()
        {
            UserVariables UserVariablesObject = (UserVariables)HttpContext.Current.Session["UserVariables"];

            List<int> AllPersons = await Global_asax.GetAllPersonsAbsence(UserVariablesObject, true);

            // Both NULL and empty codes are left out, so every entry returned is a real code that
            // LoadPersons can filter on.
            string sqlStr = $@"
Select Distinct Internship_CategoryCode
From Students
{(((UserVariablesCore)UserVariablesObject).AbsenceIgnoreSearchRestrictionsGroup ? "" : "Join @SLI_IDs As SLI_IDs On SLI_IDs.ID = Students.SLI_ID")}
Where
Internship_CategoryCode Is Not Null And Internship_CategoryCode <> ''
Order By Internship_CategoryCode Asc
";

            // Disposed in the finally block, as in GetDepartments.
            DataSet TempDataset = new();
            try
            {
                using (SqlConnection SQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
                {
                    SqlCommand cmd = new SqlCommand(sqlStr, SQLDBConnection);

                    // Same visibility parameter as the other list queries; it is unused when the
                    // flag leaves the join out.
                    cmd.Parameters.Add(ELDANOR.Data.Controllers.SQL.ConvertToSQLParameter(AllPersons, "SLI_IDs"));

                    using SqlDataAdapter sqlDataAdapter = new(cmd);
                    sqlDataAdapter.Fill(TempDataset);

                    List<ReferralCategoryInfo> listReferralCategories = new List<ReferralCategoryInfo>();
                    foreach (DataRow row in TempDataset.Tables[0].Rows)
                    {
                        // No category name column is queried, so the code is used for both the
                        // value and the display text.
                        listReferralCategories.Add(new ReferralCategoryInfo()
                        {
                            CategoryCode = Convert.ToString(row["Internship_CategoryCode"]),
                            CategoryName = Convert.ToString(row["Internship_CategoryCode"]),
                        });
                    }

                    return listReferralCategories;
                }
            }
            finally
            {
                if (TempDataset != null)
                {
                    TempDataset.Dispose();
                }
            }
        }

        /// <summary>
        /// Soft-deletes one SMS by setting IsDeleted. The read queries here skip rows where
        /// IsNull(IsDeleted, 0) is not 0, so the message disappears from both LoadPersons and
        /// LoadPerson.
        /// </summary>
        public static async Task DeleteSMS(int ID)
        {
            UserVariables UserVariablesObject = (UserVariables)HttpContext.Current.Session["UserVariables"];

            // The visible-person IDs; the join on them limits the update to messages owned by
            // someone the user may see.
            List<int> AllPersons = await Global_asax.GetAllPersonsAbsence(UserVariablesObject, true);

            using (SqlConnection LocalSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
            {
                // The string 'True' is converted to 1 when stored in a bit column. With the
                // restriction flag set, the join is left out and any existing ID can be updated.
                SqlCommand cmd = new SqlCommand($@"
Update Absence_SMS
Set IsDeleted = 'True'
From Absence_SMS
{(((UserVariablesCore)UserVariablesObject).AbsenceIgnoreSearchRestrictionsGroup ? "" : "Join @SLI_IDs As SLI_IDs On SLI_IDs.ID = Absence_SMS.SLI_ID")}
Where 
Absence_SMS.ID = @ID
", LocalSQLDBConnection);

                cmd.Parameters.AddWithValue("ID", ID);
                cmd.Parameters.Add(ELDANOR.Data.Controllers.SQL.ConvertToSQLParameter(AllPersons, "SLI_IDs"));

                // Zero affected rows means either that the ID does not exist or that the join
                // filtered it out. Both cases surface as the same "Unauthorized" exception.
                if (await cmd.ExecuteNonQueryAsync() == 0)
                {
                    throw new Exception("Unauthorized");
                }
            }
        }

        public static async Task Delete(int ID)
        {
            UserVariables UserVariablesObject = (UserVariables)HttpContext.Current.Session["UserVariables"];

            List<int> AllPersons = await Global_asax.GetAllPersonsAbsence(UserVariablesObject, true);

            using (SqlConnection LocalSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
            {
                // Delete with a FROM and JOIN removes only rows of Absence_AdminAbsentNotices that
                // survive the join, so a notice for a person outside @SLI_IDs is left untouched.
                SqlCommand cmd = new SqlCommand($@"
Delete Absence_AdminAbsentNotices
From Absence_AdminAbsentNotices
{(((UserVariablesCore)UserVariablesObject).AbsenceIgnoreSearchRestrictionsGroup ? "" : "Join @SLI_IDs As SLI_IDs On SLI_IDs.ID = Absence_AdminAbsentNotices.SLI_ID")}
Where
(Absence_AdminAbsentNotices.ID = @ID)
", LocalSQLDBConnection);

                cmd.Parameters.AddWithValue("ID", ID);
                cmd.Parameters.Add(ELDANOR.Data.Controllers.SQL.ConvertToSQLParameter(AllPersons, "SLI_IDs"));

                // As in DeleteSMS, a missing ID and a hidden ID both raise "Unauthorized".
                if (await cmd.ExecuteNonQueryAsync() == 0)
                {
                    throw new Exception("Unauthorized");
                }
            }
        }

        public static async Task DeleteReason(DateTime StartDate, DateTime EndDate, int SLI_ID, int ID)
        {
            // The check runs before any connection is opened, so a refused call touches nothing in
            // the database.
            if (!await Global_asax.AllowedAlterPersonAbsence((UserVariables)HttpContext.Current.Session["UserVariables"], SLI_ID))
            {
                throw new Exception("Unauthorized");
            }

            using (SqlConnection LocalSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
            {
                // Two deletes run in order. The first removes reasons linked to
                // Absence_TimeTableNewEntries rows whose RealStartDate is in range. The second
                // removes reasons linked to Absence_Stat_TimeTable rows whose StartDate is in
                // range. A reason matched by both tables is already gone by the time the second
                // delete runs, so the result is the union of both matches.
                string sqlStr = $@"
--Declare @StartDate Datetime = '2022-04-04'
--Declare @EndDate Datetime = '2022-04-05'
--Declare @SLI_ID int = 100
--Declare @ID int = 0

Delete Absence_Students_Reason
From Absence_Students_Reason
JOIN Absence_TimeTableNewEntries ON Absence_Students_Reason.SkemaBegivenhed_ID = Absence_TimeTableNewEntries.SkemaBegivenhed_ID AND Absence_Students_Reason.SkemaBrikkerAdminServers_ID = Absence_TimeTableNewEntries.SkemaBrikkerAdminServers_ID
WHERE
Absence_TimeTableNewEntries.RealStartDate Between @StartDate And @EndDate
And Absence_Students_Reason.SLI_ID = @SLI_ID

Delete Absence_Students_Reason
From Absence_Students_Reason
JOIN Absence_Stat_TimeTable ON Absence_Students_Reason.SkemaBegivenhed_ID = Absence_Stat_TimeTable.SkemaBegivenhed_ID AND Absence_Students_Reason.SkemaBrikkerAdminServers_ID = Absence_Stat_TimeTable.SkemaBrikkerAdminServers_ID
WHERE
Absence_Stat_TimeTable.StartDate Between @StartDate And @EndDate
And Absence_Students_Reason.SLI_ID = @SLI_ID
";

                if (sqlStr.Length > 0)
                {
                    SqlCommand cmd = new SqlCommand(sqlStr, LocalSQLDBConnection);

                    // Dates are passed as local whole days, as in LoadPerson, so a range read
                    // through LoadPerson and deleted here covers the same days.
                    cmd.Parameters.AddWithValue("StartDate", StartDate.ToLocalTime().Date);
                    cmd.Parameters.AddWithValue("EndDate", EndDate.ToLocalTime().Date);

                    cmd.Parameters.AddWithValue("SLI_ID", SLI_ID);

                    cmd.Parameters.AddWithValue("ID", ID);

                    // The affected row count is not checked, so deleting nothing is not an error
                    // here.
                    await cmd.ExecuteNonQueryAsync();


                }
            }
        }

        /// <summary>
        /// Creates a new admin notice, or updates an existing one when a notice with the request's
        /// ID and SLI_ID exists. It also flags the student's register rows covered by the notice
        /// for re-export. The start date may equal the end date, giving a one-day notice, but may
        /// not come after it.
        /// </summary>
        public static async Task CreateModifyAbsenctNotice(AdminAbsentNotice AddRequest)
        {
            UserVariables UserVariablesObject = (UserVariables)HttpContext.Current.Session["UserVariables"];

            // Only a start after the end is rejected; equal dates pass.
            if (AddRequest.StartDate > AddRequest.EndDate)
            {
                throw new ELDANOR.UMSException("Start date must be before enddate", ELDANOR.UMSExceptionCode.CantBeZeroOrLower);
            }

            // LoadPerson also enforces the permission check and rejects SLI_ID 0, so an
            // unauthorised request throws before any write happens.
            AbsenceItem absenceItem = await LoadPerson(AddRequest.StartDate.ToLocalTime().Date, AddRequest.EndDate.ToLocalTime().Date, AddRequest.SLI_ID, AbsenceAdminProvider.InfoType.AbsentNotices);

            // Writing is allowed when no notice overlaps the new range, or when the only
            // overlapping notice is the one being edited. For example, moving notice 15 so that it
            // overlaps only itself proceeds, while an overlap with notices 15 and 22 throws.
            if ((absenceItem.AdminAbsentNotices.Count == 1 && AddRequest.ID == absenceItem.AdminAbsentNotices[0].ID) || absenceItem.AdminAbsentNotices.Count == 0)
            {
                using (SqlConnection LocalSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
                {
                    // The batch runs in a fixed order. First it flags register rows inside the
                    // notice's current range for re-export by clearing WhenWritten2AdminSystem and
                    // setting export2adminsys; rows already flagged are skipped by the WHERE. Next
                    // it updates the notice. If the update touched no row, it inserts a new notice
                    // and stores its identity in @InserterID. Finally it repeats the flagging for
                    // @InserterID with the new range. Running the first flag before the update
                    // makes days the notice no longer covers re-exported too: moving days 1 to 5
                    // onto days 3 to 8 flags days 1 to 8. @@ROWCOUNT must directly follow the
                    // update, because any statement between them would reset it.
                    SqlCommand cmd = new SqlCommand($@"
Declare @InserterID As Int = @ID

Update Absence_Stat_Register Set WhenWritten2AdminSystem = Null, export2adminsys = 'True'
From Absence_Stat_Register
JOIN Absence_Stat_TimeTable ON Absence_Stat_Register.SkemaBegivenhed_ID = Absence_Stat_TimeTable.SkemaBegivenhed_ID AND Absence_Stat_Register.SkemaBrikkerAdminServers_ID = Absence_Stat_TimeTable.SkemaBrikkerAdminServers_ID
Join Absence_AdminAbsentNotices ON (Absence_Stat_Register.SLI_ID = Absence_AdminAbsentNotices.SLI_ID) 
    And (Absence_Stat_TimeTable.StartDate Between Absence_AdminAbsentNotices.StartDate And Absence_AdminAbsentNotices.EndDate)

WHERE
(Absence_Stat_Register.WhenWritten2AdminSystem Is Not Null
Or Absence_Stat_Register.export2adminsys = 'False')
And Absence_Stat_Register.SLI_ID = @SLI_ID
And Absence_AdminAbsentNotices.ID = @ID


Update Absence_AdminAbsentNotices Set
Message = @Message
, UpdatedBy = @DoneBy
, LastUpdated = @TimeStamp
, AbsenceStatus = @AbsenceStatus
, StartDate = @StartDate
, EndDate = @EndDate
, OverwriteManual = @OverwriteManual
, OverwriteAutomatic = @OverwriteAutomatic
, OverwriteStudentReason = @OverwriteStudentReason
, WhenWritten2AdminSystem = Null
Where
ID = @ID
And SLI_ID = @SLI_ID

If @@ROWCOUNT = 0
Begin
    Insert Into Absence_AdminAbsentNotices (SLI_ID, Message, StartDate, EndDate, AbsenceStatus, createdBy, WhenCreated, UpdatedBy, LastUpdated, OverwriteManual, OverwriteAutomatic, OverwriteStudentReason)
    Values (@SLI_ID, @Message, @StartDate, @EndDate, @AbsenceStatus, @DoneBy, @TimeStamp, @DoneBy, @TimeStamp, @OverwriteManual, @OverwriteAutomatic, @OverwriteStudentReason)

    Set @InserterID = (Select Convert(int, SCOPE_IDENTITY()) As ID)
End


Update Absence_Stat_Register Set WhenWritten2AdminSystem = Null, export2adminsys = 'True'
From Absence_Stat_Register
JOIN Absence_Stat_TimeTable ON Absence_Stat_Register.SkemaBegivenhed_ID = Absence_Stat_TimeTable.SkemaBegivenhed_ID AND Absence_Stat_Register.SkemaBrikkerAdminServers_ID = Absence_Stat_TimeTable.SkemaBrikkerAdminServers_ID
Join Absence_AdminAbsentNotices ON (Absence_Stat_Register.SLI_ID = Absence_AdminAbsentNotices.SLI_ID) 
    And (Absence_Stat_TimeTable.StartDate Between Absence_AdminAbsentNotices.StartDate And Absence_AdminAbsentNotices.EndDate)

WHERE
(Absence_Stat_Register.WhenWritten2AdminSystem Is Not Null
Or Absence_Stat_Register.export2adminsys = 'False')
And Absence_Stat_Register.SLI_ID = @SLI_ID
And Absence_AdminAbsentNotices.ID = @InserterID
", LocalSQLDBConnection);

                    // Stored as local whole days, the same form that LoadPerson used for the
                    // overlap test just above.
                    cmd.Parameters.AddWithValue("StartDate", AddRequest.StartDate.ToLocalTime().Date);
                    cmd.Parameters.AddWithValue("EndDate", AddRequest.EndDate.ToLocalTime().Date);
                    cmd.Parameters.AddWithValue("Message", AddRequest.Message);

                    cmd.Parameters.AddWithValue("SLI_ID", AddRequest.SLI_ID);

                    // Used both to find the row to update and as the starting value of
                    // @InserterID. Because the update also matches on SLI_ID, an ID belonging to
                    // another student's notice leads to an insert instead.
                    cmd.Parameters.AddWithValue("ID", AddRequest.ID);
                    // The acting user's own SLI_ID is recorded as the creator and updater.
                    cmd.Parameters.AddWithValue("DoneBy", ((UserVariablesCore)UserVariablesObject).SLI_ID);
                    cmd.Parameters.AddWithValue("OverwriteManual", AddRequest.OverwriteManual);
                    cmd.Parameters.AddWithValue("OverwriteAutomatic", AddRequest.OverwriteAutomatic);
                    cmd.Parameters.AddWithValue("OverwriteStudentReason", AddRequest.OverwriteStudentReason);
                    cmd.Parameters.AddWithValue("AbsenceStatus", (int)AddRequest.AbsenceStatus);
                    // One timestamp feeds both WhenCreated and LastUpdated on insert, so a new
                    // notice shows identical values.
                    cmd.Parameters.AddWithValue("TimeStamp", DateTimeOffset.Now);

                    // The affected row count is not checked; success means only that the batch ran
                    // without a SQL error.
                    await cmd.ExecuteNonQueryAsync();


                }
            }
            else
            {
                // Reached when more than one notice overlaps the range, or when a single
                // overlapping notice has a different ID from the request.
                throw new ELDANOR.UMSException("Cant create absence notice. The request is overlapping another absence notice!", ELDANOR.UMSExceptionCode.TaskAlreadyExists);
            }
        }

        public static async Task<AdminAbsentNotice> Edit(int id)
        {
            UserVariables UserVariablesObject = (UserVariables)HttpContext.Current.Session["UserVariables"];

            // The visible-person IDs; a notice owned by someone outside this list yields no row.
            List<int> AllPersons = await Global_asax.GetAllPersonsAbsence(UserVariablesObject, true);

            // The join on SLI adds SLI_ID_Student, which becomes UserName below.
            string sqlStr = $@"
SELECT DISTINCT Absence_AdminAbsentNotices.*, SLI.SLI_ID_Student
From SLI
JOIN Absence_AdminAbsentNotices ON Absence_AdminAbsentNotices.SLI_ID = SLI.ID
{(((UserVariablesCore)UserVariablesObject).AbsenceIgnoreSearchRestrictionsGroup ? "" : "Join @SLI_IDs As SLI_IDs On SLI_IDs.ID = Absence_AdminAbsentNotices.SLI_ID")}
WHERE
Absence_AdminAbsentNotices.ID = @id
";

            using (DataSet ds = new())
            using (SqlConnection SQLDBConnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
            using (SqlCommand cmd = new(sqlStr, SQLDBConnection))
            {
                // Fill reads the single-row table produced by this ID lookup.
                cmd.Parameters.AddWithValue("ID", id);
                cmd.Parameters.Add(ELDANOR.Data.Controllers.SQL.ConvertToSQLParameter(AllPersons, "SLI_IDs"));

                using (SqlDataAdapter sqlDataAdapter = new(cmd))
                {
                    sqlDataAdapter.Fill(ds);

                    // Reading Rows[0] assumes a row was found; an ID that does not exist or is not
                    // visible leaves the table empty, and the indexer then throws
                    // IndexOutOfRangeException. The three Overwrite flags are read with
                    // Convert.ToBoolean, so the columns must be non-NULL.
                    return new AdminAbsentNotice
                    {
                        ID = Convert.ToInt64(ds.Tables[0].Rows[0]["ID"]),
                        SLI_ID = Convert.ToInt32(ds.Tables[0].Rows[0]["SLI_ID"]),
                        Message = Convert.ToString(ds.Tables[0].Rows[0]["Message"]),
                        AbsenceStatus = (ELDANOR.Common.Absence.AbsenceCodes)Convert.ToInt32(ds.Tables[0].Rows[0]["AbsenceStatus"]),
                        StartDate = Convert.ToDateTime(ds.Tables[0].Rows[0]["StartDate"]),
                        EndDate = Convert.ToDateTime(ds.Tables[0].Rows[0]["EndDate"]),
                        LastUpdated = (DateTimeOffset)ds.Tables[0].Rows[0]["LastUpdated"],
                        UpdatedBy = Convert.ToString(ds.Tables[0].Rows[0]["UpdatedBy"]),
                        createdBy = Convert.ToString(ds.Tables[0].Rows[0]["createdBy"]),
                        WhenCreated = (DateTimeOffset)ds.Tables[0].Rows[0]["WhenCreated"],
                        OverwriteAutomatic = Convert.ToBoolean(ds.Tables[0].Rows[0]["OverwriteAutomatic"]),
                        OverwriteStudentReason = Convert.ToBoolean(ds.Tables[0].Rows[0]["OverwriteStudentReason"]),
                        OverwriteManual = Convert.ToBoolean(ds.Tables[0].Rows[0]["OverwriteManual"]),
                        UserName = Convert.ToString(ds.Tables[0].Rows[0]["SLI_ID_Student"])
                    };
                }
            }
        }

        /// <summary>
        /// Maps a screen label key to display text for the current user's LanguageID. Danish and
        /// English have fixed strings, with en_US and en_GB sharing one. Finnish, German, Norwegian
        /// and any other language return an empty string. A few keys are resolved by
        /// GetTranslationText, which is reached through the static import of Global_asax.
        /// </summary>
        public static string SetLanguage(ObjectController ObjectController)
        {
            // Only LanguageID is read from the session object here.
            UserVariables UserVariablesObject = (UserVariables)HttpContext.Current.Session["UserVariables"];

            // Any key not listed falls to the outer default and returns an empty string, so a
            // missing label shows as blank rather than failing.
            switch (ObjectController)
            {
                case ObjectController.AbsentNoticesTitle:
                    switch (UserVariablesObject.LanguageID)
                    {
                        case ELDANOR.Common.LanguageTypes.da_DK: return "Fraværsmeldinger";
                        // en_US has no body of its own and falls through to en_GB, so both English
                        // variants get the same text.
                        case ELDANOR.Common.LanguageTypes.en_US:
                        case ELDANOR.Common.LanguageTypes.en_GB: return "Absence notices";
                        // Languages without a translation return an empty string, the same as the
                        // inner default.
                        case ELDANOR.Common.LanguageTypes.fi_FI: return "";
                        case ELDANOR.Common.LanguageTypes.de_DE: return "";
                        case ELDANOR.Common.LanguageTypes.no_NO: return "";
                        default: return "";
                    }

                case ObjectController.AbsentNoticesCreate:
                    switch (UserVariablesObject.LanguageID)
                    {
                        case ELDANOR.Common.LanguageTypes.da_DK: return "Opret";
                        case ELDANOR.Common.LanguageTypes.en_US:
                        case ELDANOR.Common.LanguageTypes.en_GB: return "Create";
                        case ELDANOR.Common.LanguageTypes.fi_FI: return "";
                        case ELDANOR.Common.LanguageTypes.de_DE: return "";
                        case ELDANOR.Common.LanguageTypes.no_NO: return "";
                        default: return "";
                    }

                case ObjectController.AbsentNoticesGridAbsenceNoticesTitle:
                    switch (UserVariablesObject.LanguageID)
                    {
                        case ELDANOR.Common.LanguageTypes.da_DK: return "Fraværsmeldinger";
                        case ELDANOR.Common.LanguageTypes.en_US:
                        case ELDANOR.Common.LanguageTypes.en_GB: return "Absence notices";
                        case ELDANOR.Common.LanguageTypes.fi_FI: return "";
                        case ELDANOR.Common.LanguageTypes.de_DE: return "";
                        case ELDANOR.Common.LanguageTypes.no_NO: return "";
                        default: return "";
                    }

                case ObjectController.AbsentNoticesGridAbsenceSMSTitle:
                    switch (UserVariablesObject.LanguageID)
                    {
                        case ELDANOR.Common.LanguageTypes.da_DK: return "Fraværs beskeder fra person";
                        case ELDANOR.Common.LanguageTypes.en_US:
                        case ELDANOR.Common.LanguageTypes.en_GB: return "Absence messages from person";
                        case ELDANOR.Common.LanguageTypes.fi_FI: return "";
                        case ELDANOR.Common.LanguageTypes.de_DE: return "";
                        case ELDANOR.Common.LanguageTypes.no_NO: return "";
                        default: return "";
                    }

                case ObjectController.AbsentNoticesGridAbsenceReasonsTitle:
                    switch (UserVariablesObject.LanguageID)
                    {
                        case ELDANOR.Common.LanguageTypes.da_DK: return "Fraværsårsager fra person";
                        case ELDANOR.Common.LanguageTypes.en_US:
                        case ELDANOR.Common.LanguageTypes.en_GB: return "Absence reasons from person";
                        case ELDANOR.Common.LanguageTypes.fi_FI: return "";
                        case ELDANOR.Common.LanguageTypes.de_DE: return "";
                        case ELDANOR.Common.LanguageTypes.no_NO: return "";
                        default: return "";
                    }

                case ObjectController.AbsentNoticesGridSLI_ID:
                    switch (UserVariablesObject.LanguageID)
                    {
                        case ELDANOR.Common.LanguageTypes.da_DK: return "SLI_ID";
                        case ELDANOR.Common.LanguageTypes.en_US:
                        case ELDANOR.Common.LanguageTypes.en_GB: return "SLI_ID";
                        case ELDANOR.Common.LanguageTypes.fi_FI: return "";
                        case ELDANOR.Common.LanguageTypes.de_DE: return "";
                        case ELDANOR.Common.LanguageTypes.no_NO: return "";
                        default: return "";
                    }

                // These keys skip the per-language switch, and the translation lookup decides the
                // text for every language.
                case ObjectController.AbsentNoticesGridUserName: return GetTranslationText("username");
                case ObjectController.AbsentNoticesGridFullName: return GetTranslationText("name");

                case ObjectController.AbsentNoticesOverwriteAbsenceReason:
                    switch (UserVariablesObject.LanguageID)
                    {
                        case ELDANOR.Common.LanguageTypes.da_DK: return "Overskriv fraværsårsag";
                        case ELDANOR.Common.LanguageTypes.en_US:
                        case ELDANOR.Common.LanguageTypes.en_GB: return "Overwrite absence reason";
                        case ELDANOR.Common.LanguageTypes.fi_FI: return "";
                        case ELDANOR.Common.LanguageTypes.de_DE: return "";
                        case ELDANOR.Common.LanguageTypes.no_NO: return "";
                        default: return "";
                    }

                case ObjectController.AbsentNoticesOverwriteAbsenceRegistration:
                    switch (UserVariablesObject.LanguageID)
                    {
                        case ELDANOR.Common.LanguageTypes.da_DK: return "Overskriv automatiske registreringer";
                        case ELDANOR.Common.LanguageTypes.en_US:
                        case ELDANOR.Common.LanguageTypes.en_GB: return "Overwrite automatic registrations";
                        case ELDANOR.Common.LanguageTypes.fi_FI: return "";
                        case ELDANOR.Common.LanguageTypes.de_DE: return "";
                        case ELDANOR.Common.LanguageTypes.no_NO: return "";
                        default: return "";
                    }

                case ObjectController.AbsentNoticesOverwriteManualAbsence:
                    switch (UserVariablesObject.LanguageID)
                    {
                        case ELDANOR.Common.LanguageTypes.da_DK: return "Overskriv manuelle registreringer";
                        case ELDANOR.Common.LanguageTypes.en_US:
                        case ELDANOR.Common.LanguageTypes.en_GB: return "Overwrite manuel registrations";
                        case ELDANOR.Common.LanguageTypes.fi_FI: return "";
                        case ELDANOR.Common.LanguageTypes.de_DE: return "";
                        case ELDANOR.Common.LanguageTypes.no_NO: return "";
                        default: return "";
                    }

                case ObjectController.AbsentNoticesSaveButton:
                    switch (UserVariablesObject.LanguageID)
                    {
                        case ELDANOR.Common.LanguageTypes.da_DK: return "Gem";
                        case ELDANOR.Common.LanguageTypes.en_US:
                        case ELDANOR.Common.LanguageTypes.en_GB: return "Save";
                        case ELDANOR.Common.LanguageTypes.fi_FI: return "";
                        case ELDANOR.Common.LanguageTypes.de_DE: return "";
                        case ELDANOR.Common.LanguageTypes.no_NO: return "";
                        default: return "";
                    }

                case ObjectController.AbsentNoticesStatus:
                    switch (UserVariablesObject.LanguageID)
                    {
                        case ELDANOR.Common.LanguageTypes.da_DK: return "Status";
                        case ELDANOR.Common.LanguageTypes.en_US:
                        case ELDANOR.Common.LanguageTypes.en_GB: return "Status";
                        case ELDANOR.Common.LanguageTypes.fi_FI: return "";
                        case ELDANOR.Common.LanguageTypes.de_DE: return "";
                        case ELDANOR.Common.LanguageTypes.no_NO: return "";
                        default: return "";
                    }

                // Resolved through the shared translation lookup instead of fixed strings.
                case ObjectController.AbsentNoticesMessage:
                    return GetTranslationText("message");

                case ObjectController.AbsentNoticesMessagePlaceHolder:
                    switch (UserVariablesObject.LanguageID)
                    {
                        case ELDANOR.Common.LanguageTypes.da_DK: return "Indtast besked her...";
                        case ELDANOR.Common.LanguageTypes.en_US:
                        case ELDANOR.Common.LanguageTypes.en_GB: return "Enter message here...";
                        case ELDANOR.Common.LanguageTypes.fi_FI: return "";
                        case ELDANOR.Common.LanguageTypes.de_DE: return "";
                        case ELDANOR.Common.LanguageTypes.no_NO: return "";
                        default: return "";
                    }

                case ObjectController.AbsentNoticesDateStart:
                    switch (UserVariablesObject.LanguageID)
                    {
                        case ELDANOR.Common.LanguageTypes.da_DK: return "Fra";
                        case ELDANOR.Common.LanguageTypes.en_US:
                        case ELDANOR.Common.LanguageTypes.en_GB: return "From";
                        case ELDANOR.Common.LanguageTypes.fi_FI: return "";
                        case ELDANOR.Common.LanguageTypes.de_DE: return "";
                        case ELDANOR.Common.LanguageTypes.no_NO: return "";
                        default: return "";
                    }

                case ObjectController.AbsentNoticesDateEnd:
                    switch (UserVariablesObject.LanguageID)
                    {
                        case ELDANOR.Common.LanguageTypes.da_DK: return "Til";
                        case ELDANOR.Common.LanguageTypes.en_US:
                        case ELDANOR.Common.LanguageTypes.en_GB: return "To";
                        case ELDANOR.Common.LanguageTypes.fi_FI: return "";
                        case ELDANOR.Common.LanguageTypes.de_DE: return "";
                        case ELDANOR.Common.LanguageTypes.no_NO: return "";
                        default: return "";
                    }

                case ObjectController.AbsentNoticesSearch:
                    switch (UserVariablesObject.LanguageID)
                    {
                        case ELDANOR.Common.LanguageTypes.da_DK: return "Søgning";
                        case ELDANOR.Common.LanguageTypes.en_US:
                        case ELDANOR.Common.LanguageTypes.en_GB: return "Search";
                        case ELDANOR.Common.LanguageTypes.fi_FI: return "";
                        case ELDANOR.Common.LanguageTypes.de_DE: return "";
                        case ELDANOR.Common.LanguageTypes.no_NO: return "";
                        default: return "";
                    }

                case ObjectController.AbsentNoticesSearchPlaceHolder:
                    switch (UserVariablesObject.LanguageID)
                    {
                        case ELDANOR.Common.LanguageTypes.da_DK: return "Søg...";
                        case ELDANOR.Common.LanguageTypes.en_US:
                        case ELDANOR.Common.LanguageTypes.en_GB: return "Search...";
                        case ELDANOR.Common.LanguageTypes.fi_FI: return "";
                        case ELDANOR.Common.LanguageTypes.de_DE: return "";
                        case ELDANOR.Common.LanguageTypes.no_NO: return "";
                        default: return "";
                    }

                // The filter labels also come from the shared translation lookup, keyed by plain
                // strings.
                case ObjectController.AbsentNoticesFrom: return GetTranslationText("filter_from");
                case ObjectController.AbsentNoticesTo: return GetTranslationText("filter_to");
                case ObjectController.ReferralCategoryFilter: return GetTranslationText("filter_referral_category");

                case ObjectController.AbsentNoticesConfirmDelete:
                    switch (UserVariablesObject.LanguageID)
                    {
                        case ELDANOR.Common.LanguageTypes.da_DK: return "Er du sikker på at du vil slette fraværsmeldning på";
                        case ELDANOR.Common.LanguageTypes.en_US:
                        case ELDANOR.Common.LanguageTypes.en_GB: return "Are you sure you want to delete absence notice on";
                        case ELDANOR.Common.LanguageTypes.fi_FI: return "";
                        case ELDANOR.Common.LanguageTypes.de_DE: return "";
                        case ELDANOR.Common.LanguageTypes.no_NO: return "";
                        default: return "";
                    }

                case ObjectController.AbsentNoticesGridAdminAbsentNoticeCreate:
                    switch (UserVariablesObject.LanguageID)
                    {
                        case ELDANOR.Common.LanguageTypes.da_DK: return "Opret";
                        case ELDANOR.Common.LanguageTypes.en_US:
                        case ELDANOR.Common.LanguageTypes.en_GB: return "Create";
                        case ELDANOR.Common.LanguageTypes.fi_FI: return "";
                        case ELDANOR.Common.LanguageTypes.de_DE: return "";
                        case ELDANOR.Common.LanguageTypes.no_NO: return "";
                        default: return "";
                    }

                case ObjectController.AbsentNoticesGridAdminAbsentNoticeDelete:
                    switch (UserVariablesObject.LanguageID)
                    {
                        case ELDANOR.Common.LanguageTypes.da_DK: return "Slet";
                        case ELDANOR.Common.LanguageTypes.en_US:
                        case ELDANOR.Common.LanguageTypes.en_GB: return "Delete";
                        case ELDANOR.Common.LanguageTypes.fi_FI: return "";
                        case ELDANOR.Common.LanguageTypes.de_DE: return "";
                        case ELDANOR.Common.LanguageTypes.no_NO: return "";
                        default: return "";
                    }

                case ObjectController.AbsentNoticesGridAdminAbsentNoticeEdit:
                    switch (UserVariablesObject.LanguageID)
                    {
                        case ELDANOR.Common.LanguageTypes.da_DK: return "Ret";
                        case ELDANOR.Common.LanguageTypes.en_US:
                        case ELDANOR.Common.LanguageTypes.en_GB: return "Edit";
                        case ELDANOR.Common.LanguageTypes.fi_FI: return "";
                        case ELDANOR.Common.LanguageTypes.de_DE: return "";
                        case ELDANOR.Common.LanguageTypes.no_NO: return "";
                        default: return "";
                    }

                case ObjectController.AbsentNoticesGridAdminAbsentNoticeMessage:
                    switch (UserVariablesObject.LanguageID)
                    {
                        case ELDANOR.Common.LanguageTypes.da_DK: return "Note";
                        case ELDANOR.Common.LanguageTypes.en_US:
                        case ELDANOR.Common.LanguageTypes.en_GB: return "Note";
                        case ELDANOR.Common.LanguageTypes.fi_FI: return "";
                        case ELDANOR.Common.LanguageTypes.de_DE: return "";
                        case ELDANOR.Common.LanguageTypes.no_NO: return "";
                        default: return "";
                    }

                case ObjectController.AbsentNoticesGridAdminAbsentNoticeStartDate:
                    switch (UserVariablesObject.LanguageID)
                    {
                        case ELDANOR.Common.LanguageTypes.da_DK: return "Start dato";
                        case ELDANOR.Common.LanguageTypes.en_US:
                        case ELDANOR.Common.LanguageTypes.en_GB: return "Start date";
                        case ELDANOR.Common.LanguageTypes.fi_FI: return "";
                        case ELDANOR.Common.LanguageTypes.de_DE: return "";
                        case ELDANOR.Common.LanguageTypes.no_NO: return "";
                        default: return "";
                    }

                case ObjectController.AbsentNoticesGridAdminAbsentNoticeEndDate:
                    switch (UserVariablesObject.LanguageID)
                    {
                        case ELDANOR.Common.LanguageTypes.da_DK: return "Slut dato";
                        case ELDANOR.Common.LanguageTypes.en_US:
                        case ELDANOR.Common.LanguageTypes.en_GB: return "End date";
                        case ELDANOR.Common.LanguageTypes.fi_FI: return "";
                        case ELDANOR.Common.LanguageTypes.de_DE: return "";
                        case ELDANOR.Common.LanguageTypes.no_NO: return "";
                        default: return "";
                    }

                case ObjectController.AbsentNoticesGridAdminAbsentNoticeAbsenceStatusName:
                    switch (UserVariablesObject.LanguageID)
                    {
                        case ELDANOR.Common.LanguageTypes.da_DK: return "Fraværstype";
                        case ELDANOR.Common.LanguageTypes.en_US:
                        case ELDANOR.Common.LanguageTypes.en_GB: return "Absence type";
                        case ELDANOR.Common.LanguageTypes.fi_FI: return "";
                        case ELDANOR.Common.LanguageTypes.de_DE: return "";
                        case ELDANOR.Common.LanguageTypes.no_NO: return "";
                        default: return "";
                    }

                case ObjectController.AbsentNoticesGridSMSMessage:
                    switch (UserVariablesObject.LanguageID)
                    {
                        case ELDANOR.Common.LanguageTypes.da_DK: return "Besked";
                        case ELDANOR.Common.LanguageTypes.en_US:
                        case ELDANOR.Common.LanguageTypes.en_GB: return "Message";
                        case ELDANOR.Common.LanguageTypes.fi_FI: return "";
                        case ELDANOR.Common.LanguageTypes.de_DE: return "";
                        case ELDANOR.Common.LanguageTypes.no_NO: return "";
                        default: return "";
                    }

                case ObjectController.AbsentNoticesGridSMSReceivetimestamp:
                    switch (UserVariablesObject.LanguageID)
                    {
                        case ELDANOR.Common.LanguageTypes.da_DK: return "Modtaget";
                        case ELDANOR.Common.LanguageTypes.en_US:
                        case ELDANOR.Common.LanguageTypes.en_GB: return "Received";
                        case ELDANOR.Common.LanguageTypes.fi_FI: return "";
                        case ELDANOR.Common.LanguageTypes.de_DE: return "";
                        case ELDANOR.Common.LanguageTypes.no_NO: return "";
                        default: return "";
                    }

                case ObjectController.AbsentNoticesGridSMSValidtimestamp:
                    switch (UserVariablesObject.LanguageID)
                    {
                        case ELDANOR.Common.LanguageTypes.da_DK: return "Gyldigheds dato";
                        case ELDANOR.Common.LanguageTypes.en_US:
                        case ELDANOR.Common.LanguageTypes.en_GB: return "Valid date";
                        case ELDANOR.Common.LanguageTypes.fi_FI: return "";
                        case ELDANOR.Common.LanguageTypes.de_DE: return "";
                        case ELDANOR.Common.LanguageTypes.no_NO: return "";
                        default: return "";
                    }

                case ObjectController.AbsentNoticesGridReasonReason:
                    switch (UserVariablesObject.LanguageID)
                    {
                        case ELDANOR.Common.LanguageTypes.da_DK: return "Årsag";
                        case ELDANOR.Common.LanguageTypes.en_US:
                        case ELDANOR.Common.LanguageTypes.en_GB: return "Reason";
                        case ELDANOR.Common.LanguageTypes.fi_FI: return "";
                        case ELDANOR.Common.LanguageTypes.de_DE: return "";
                        case ELDANOR.Common.LanguageTypes.no_NO: return "";
                        default: return "";
                    }

                case ObjectController.AbsentNoticesGridReasonWhenCreated:
                    switch (UserVariablesObject.LanguageID)
                    {
                        case ELDANOR.Common.LanguageTypes.da_DK: return "Oprettet";
                        case ELDANOR.Common.LanguageTypes.en_US:
                        case ELDANOR.Common.LanguageTypes.en_GB: return "Created";
                        case ELDANOR.Common.LanguageTypes.fi_FI: return "";
                        case ELDANOR.Common.LanguageTypes.de_DE: return "";
                        case ELDANOR.Common.LanguageTypes.no_NO: return "";
                        default: return "";
                    }

                case ObjectController.AbsentNoticesNoStudentSelectedError:
                    switch (UserVariablesObject.LanguageID)
                    {
                        case ELDANOR.Common.LanguageTypes.da_DK: return "Ingen bruger valgt";
                        case ELDANOR.Common.LanguageTypes.en_US:
                        case ELDANOR.Common.LanguageTypes.en_GB: return "No user selected";
                        case ELDANOR.Common.LanguageTypes.fi_FI: return "";
                        case ELDANOR.Common.LanguageTypes.de_DE: return "";
                        case ELDANOR.Common.LanguageTypes.no_NO: return "";
                        default: return "";
                    }

                // The text shown here describes the same condition as the TaskAlreadyExists
                // exception in CreateModifyAbsenctNotice, though that exception carries its own
                // fixed English message.
                case ObjectController.AbsentNoticesOverLapping:
                    switch (UserVariablesObject.LanguageID)
                    {
                        case ELDANOR.Common.LanguageTypes.da_DK: return "Kan ikke lave fraværsmeldning, da den overlapper en eksisterende fraværsmeldning.";
                        case ELDANOR.Common.LanguageTypes.en_US:
                        case ELDANOR.Common.LanguageTypes.en_GB: return "Cant create absenct notice. The request is overlapping another absenct notice.";
                        case ELDANOR.Common.LanguageTypes.fi_FI: return "";
                        case ELDANOR.Common.LanguageTypes.de_DE: return "";
                        case ELDANOR.Common.LanguageTypes.no_NO: return "";
                        default: return "";
                    }

                // Matches the start-after-end check in CreateModifyAbsenctNotice; that check
                // allows equal dates.
                case ObjectController.AbsentNoticesInvalidDates:
                    switch (UserVariablesObject.LanguageID)
                    {
                        case ELDANOR.Common.LanguageTypes.da_DK: return "Start dato skal være før slut dato.";
                        case ELDANOR.Common.LanguageTypes.en_US:
                        case ELDANOR.Common.LanguageTypes.en_GB: return "Start date must be before enddate.";
                        case ELDANOR.Common.LanguageTypes.fi_FI: return "";
                        case ELDANOR.Common.LanguageTypes.de_DE: return "";
                        case ELDANOR.Common.LanguageTypes.no_NO: return "";
                        default: return "";
                    }

                case ObjectController.AbsentNoticesNoAbsenceStatus:
                    switch (UserVariablesObject.LanguageID)
                    {
                        case ELDANOR.Common.LanguageTypes.da_DK: return "Ingen fraværs status valgt.";
                        case ELDANOR.Common.LanguageTypes.en_US:
                        case ELDANOR.Common.LanguageTypes.en_GB: return "No absence status selected.";
                        case ELDANOR.Common.LanguageTypes.fi_FI: return "";
                        case ELDANOR.Common.LanguageTypes.de_DE: return "";
                        case ELDANOR.Common.LanguageTypes.no_NO: return "";
                        default: return "";
                    }

                // Reached for any ObjectController value with no case above, and returns an empty
                // string.
                default:
                    return "";
            }
        }
    }
}
