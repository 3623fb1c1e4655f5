/*
 * Reads the absence warning log and the filter lists for its grid from the "UMS Web" database.
 * Each query method reads UserVariables from the current HTTP session and asks
 * Global_asax.GetAllPersonsAbsence for the persons in scope. Unless the user is in the group that
 * ignores search restrictions, the query joins on that set as the @SLI_IDs table parameter. GetAll
 * streams rows into entries, and the two lookup methods fill a DataSet and copy its first table.
 * SetLanguage maps an ObjectController key to translated page text.
 */
using Microsoft.Data.SqlClient;
using ELDANOR.Common.SMS;
using ELDANOR.Data.Controllers;
using FenvoRo.Areas.AbsenceWarningLog.Models;

namespace FenvoRo.Areas.AbsenceWarningLog.Providers;

public class AbsenceWarningLogProvider
{
    /// <summary>
    /// Optional filters combine with AND. An empty department or category code, or a null date,
    /// leaves that condition out of both the SQL and the parameters.
    /// </summary>
    public static async Task<List<AbsenceWarningLogEntry>> GetAll(DateTime? startDate = null,
        DateTime? endDate = null,
        string departmentCode = "",
        string referralCategoryCode = "")
    {
        var entries = new List<AbsenceWarningLogEntry>();

        var UserVariablesObject = (ELDANOR.Data.Models.UserVariables)HttpContext.Current.Session["UserVariables"];
            
        // The person set is fetched even when the join on it is left out, because the @SLI_IDs
        // parameter is added to the command either way.
        var AllPersons = await Global_asax.GetAllPersonsAbsence(UserVariablesObject, true, false);
        
        
        using (var conn = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
        {
            // Each optional line chooses WHERE or AND from the filters placed before it, so the
            // clauses chain in a fixed order: start, end, department, category. Example: with no
            // dates, department "A" and category "B", the department line opens with WHERE and the
            // category line with AND. With nothing set, no WHERE appears at all.
            var sql =
                $@"
Select Distinct IsNull(SLI.GivenName, '') As GivenName, IsNull(SLI.SurName, '') As SurName, SLI.SLI_ID_Student As UserName
, Absence_Reports_WarningsLog.SentDate, Absence_Reports_WarningsLog.EntryID
, ISNULL(Students.Skolekode, '') AS Instnr
, ISNULL(Students.Internship_CategoryCode, '') AS Henvisningskode
From Absence_Reports_WarningsLog
Join SLI On SLI.ID = Absence_Reports_WarningsLog.SLI_ID
LEFT JOIN Students On Students.SLI_ID = SLI.ID
{(UserVariablesObject.AbsenceIgnoreSearchRestrictionsGroup ? "" : "Join @SLI_IDs As SLI_IDs On SLI_IDs.ID = SLI.ID")}
{(startDate.HasValue ? "WHERE Absence_Reports_WarningsLog.SentDate >= @StartDate" : "")}
{(endDate.HasValue ? (startDate.HasValue ? "AND" : "WHERE") + " Absence_Reports_WarningsLog.SentDate <= @EndDate" : "")}
{(departmentCode != "" ? ((startDate.HasValue || endDate.HasValue ? "AND" : "WHERE") + " Students.DepartmentCode IS NOT NULL AND Students.DepartmentCode = @DepartmentCode") : "")}
{(referralCategoryCode != "" ? ((startDate.HasValue || endDate.HasValue || departmentCode != "" ? "AND" : "WHERE") + " Students.Internship_CategoryCode IS NOT NULL AND Students.Internship_CategoryCode = @ReferralCategoryCode") : "")}
Order By SentDate Desc
";

            // The parameters are added under the same conditions that put their placeholders into
            // the SQL, so each placeholder in the text has a value.
            using (var cmd = new SqlCommand(sql, conn))
            {
                if (startDate.HasValue)
                    cmd.Parameters.AddWithValue("StartDate", startDate.Value);
                if (endDate.HasValue)
                    cmd.Parameters.AddWithValue("EndDate", endDate.Value);
                if (departmentCode != "")
                    cmd.Parameters.AddWithValue("DepartmentCode", departmentCode);
                if (referralCategoryCode != "")
                    cmd.Parameters.AddWithValue("ReferralCategoryCode", referralCategoryCode);
                
                // The table parameter is attached unconditionally; when the join is omitted,
                // nothing in the SQL refers to it.
                cmd.Parameters.Add(AllPersons.ConvertToSQLParameter("SLI_IDs"));

                using var reader = await cmd.ExecuteReaderAsync();
                while (reader.Read())
                {
                    entries.Add(new AbsenceWarningLogEntry
                    {
                        Name = (reader["GivenName"] + " " + reader["SurName"]).Trim(),
                        UserName = reader["UserName"].ToString(),
                        Date = (DateTimeOffset)reader["SentDate"],
                        ReportType = ((AbsenceWarningReportEntryID)reader["EntryID"]).GetEnumDescription(),
                        Instnr = reader["Instnr"].ToString(),
                        Henvisningskode = reader["Henvisningskode"].ToString()
                    });
                }
            }
        }

        return entries;
    }

    /// <summary>
    /// Lists distinct department code and name pairs among students with a non-null department,
    /// sorted by name. When the search restrictions apply, only students in the person set are
    /// included.
    /// </summary>
    public static async Task<List<WarnLogDepartmentInfo>> GetDepartments()
    {
        var UserVariablesObject = (ELDANOR.Data.Models.UserVariables)HttpContext.Current.Session["UserVariables"];
        var AllPersons = await Global_asax.GetAllPersonsAbsence(UserVariablesObject, true, false);

        var sqlStr = $@"
Select Distinct DepartmentCode, Department
From Students
{(UserVariablesObject.AbsenceIgnoreSearchRestrictionsGroup ? "" : "Join @SLI_IDs As SLI_IDs On SLI_IDs.ID = Students.SLI_ID")}
Where DepartmentCode Is Not Null
Order By Department Asc
";

        // Fill loads the whole result before any row is read, and the single SELECT fills
        // Tables[0].
        using var TempDataset = new DataSet();
        using (var sqlConn = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
        using (var sqlCmdTemp = new SqlCommand(sqlStr, sqlConn))
        {
            sqlCmdTemp.Parameters.Add(AllPersons.ConvertToSQLParameter("SLI_IDs"));
            using (var da = new SqlDataAdapter(sqlCmdTemp))
                da.Fill(TempDataset);

            var result = new List<WarnLogDepartmentInfo>();
            foreach (DataRow row in TempDataset.Tables[0].Rows)
                result.Add(new WarnLogDepartmentInfo
                {
                    DepartmentCode = Convert.ToString(row["DepartmentCode"]),
                    Department = Convert.ToString(row["Department"])
                });

            return result;
        }
    }

    /// <summary>
    /// Lists distinct non-empty referral category codes among students in scope, sorted by code.
    /// </summary>
    public static async Task<List<WarnLogReferralCategoryInfo>> GetReferringCategories()
    {
        var UserVariablesObject = (ELDANOR.Data.Models.UserVariables)HttpContext.Current.Session["UserVariables"];
        var AllPersons = await Global_asax.GetAllPersonsAbsence(UserVariablesObject, true, false);

        var sqlStr = $@"
Select Distinct Students.Internship_CategoryCode
From Students
{(UserVariablesObject.AbsenceIgnoreSearchRestrictionsGroup ? "" : "Join @SLI_IDs As SLI_IDs On SLI_IDs.ID = Students.SLI_ID")}
Where Students.Internship_CategoryCode Is Not Null And Students.Internship_CategoryCode <> ''
Order By Students.Internship_CategoryCode Asc
";

        using var TempDataset = new DataSet();
        using (var sqlConn = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
        using (var sqlCmdTemp = new SqlCommand(sqlStr, sqlConn))
        {
            sqlCmdTemp.Parameters.Add(AllPersons.ConvertToSQLParameter("SLI_IDs"));
            using (var da = new SqlDataAdapter(sqlCmdTemp))
                da.Fill(TempDataset);

            var result = new List<WarnLogReferralCategoryInfo>();
            foreach (DataRow row in TempDataset.Tables[0].Rows)
                result.Add(new WarnLogReferralCategoryInfo
                {
                    CategoryCode = Convert.ToString(row["Internship_CategoryCode"]),
                    CategoryName = Convert.ToString(row["Internship_CategoryCode"])
                });

            return result;
        }
    }

    /// <summary>
    /// Keys without a matching case return an empty string rather than a translation.
    /// </summary>
    public static string SetLanguage(ObjectController key)
    {
        switch (key)
        {
            case ObjectController.PageTitle:
                return Global_asax.GetTranslationText("sms_warning_overview");
            case ObjectController.ColStudent:
                return Global_asax.GetTranslationText("name");
            case ObjectController.ColUserName:
                return Global_asax.GetTranslationText("username");
            case ObjectController.ColSentDate:
                return Global_asax.GetTranslationText("absence_warning_sent_date");
            case ObjectController.ColWarningType:
                return Global_asax.GetTranslationText("absence_warning_type");
            case ObjectController.FilterFrom:
                return Global_asax.GetTranslationText("filter_from");
            case ObjectController.FilterTo:
                return Global_asax.GetTranslationText("filter_to");
            case ObjectController.FilterInstitution:
                return Global_asax.GetTranslationText("filter_institution");
            case ObjectController.FilterReferralCategory:
                return Global_asax.GetTranslationText("filter_referral_category");
            case ObjectController.FilterButton:
                return Global_asax.GetTranslationText("filter_button");
            case ObjectController.FilterNoneSelected:
                return Global_asax.GetTranslationText("filter_none_selected");
            default:
                return string.Empty;
        }
    }
}

/// <summary>
/// One item of the department filter list returned by GetDepartments.
/// </summary>
public class WarnLogDepartmentInfo
{
    public string DepartmentCode { get; set; }
    public string Department { get; set; }
}

/// <summary>
/// One item of the referral category filter list returned by GetReferringCategories.
/// </summary>
public class WarnLogReferralCategoryInfo
{
    public string CategoryCode { get; set; }
    public string CategoryName { get; set; }
}
