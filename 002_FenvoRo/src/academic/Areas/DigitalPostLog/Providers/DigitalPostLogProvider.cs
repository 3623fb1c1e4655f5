/*
 * Reads digital post log rows from SQL Server for the user held in the current session. It returns
 * either a searchable list of entries or the stored message of one entry. Both methods load a set
 * of persons from Global_asax.GetAllPersonsAbsence. Unless the user's
 * AbsenceIgnoreSearchRestrictionsGroup flag is set, they join the log to that set, passed as the
 * SLI_IDs table parameter, so only rows whose recipient is in it come back. A scopedSliId of 0
 * turns off the sender filter; any other value keeps only rows sent by that ID.
 */
using Microsoft.Data.SqlClient;
using Newtonsoft.Json;
using ELDANOR.Common.DigitalPost;
using ELDANOR.Data.Controllers;
using ELDANOR.Data.Models.DigitalPost;

namespace FenvoRo.Areas.DigitalPostLog.Providers;

public class DigitalPostLogProvider
{
    /// <summary>
    /// Rows come back newest first by WhenSubmitted. An empty or null searchString matches every
    /// visible row; otherwise it is a substring match on recipient full name, Label, SendToMail, or
    /// the recipient's employee or student ID.
    /// </summary>
    public static async Task<List<DigitalPostLogEntry>> GetLog(string searchString, long scopedSliId)
    {
        var entries = new List<DigitalPostLogEntry>();

        // The cast expects a UserVariables object stored under this session key, and both the
        // person set and the join choice below depend on it.
        var UserVariablesObject = (ELDANOR.Data.Models.UserVariables)HttpContext.Current.Session["UserVariables"];
        var AllPersons = await Global_asax.GetAllPersonsAbsence(UserVariablesObject, true, false);

        using var TempDataset = new DataSet();
        using (var sqlConn = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
        using (var sqlCmdTemp = new SqlCommand(@"
--Declare @searchString as nvarchar(200) = 'demo-user'
--Declare @scopedSliId as int = 0

SELECT
    DigitalPostLog.ID,
    DigitalPostLog.SLI_ID,
    DigitalPostLog.SenderSLI_ID,
    DigitalPostLog.Confidential,
    DigitalPostLog.Status,
    DigitalPostLog.StatusMessage,
    DigitalPostLog.SendToMail,
    DigitalPostLog.WhenSubmitted,
    DigitalPostLog.WhenSent,
    DigitalPostLog.SendStartTime,
    DigitalPostLog.UUID,
    DigitalPostLog.Label,
    DigitalPostLog.DigitalPostStatusMessage,
    DigitalPostLog.SenderSystem,
    CASE
        WHEN COALESCE(SLI.SLI_ID_Employee, SLI.SLI_ID_Student) IS NOT NULL
        THEN ISNULL(SLI.GivenName + ' ' + SLI.SurName, '') + ' (' + COALESCE(SLI.SLI_ID_Employee, SLI.SLI_ID_Student) + ')'
        ELSE ISNULL(SLI.GivenName + ' ' + SLI.SurName, '')
    END AS RecipientName,
    Sender.SLI_ID_Employee

FROM DigitalPostLog
Join SLI On SLI.ID = DigitalPostLog.SLI_ID
Left Join SLI As Sender On Sender.ID = DigitalPostLog.SenderSLI_ID
" + (UserVariablesObject.AbsenceIgnoreSearchRestrictionsGroup ? "" : "Join @SLI_IDs As SLI_IDs On SLI_IDs.ID = DigitalPostLog.SLI_ID") + @"

Where
(@scopedSliId = 0 OR DigitalPostLog.SenderSLI_ID = @scopedSliId)
And (@searchString = ''
OR SLI.GivenName + ' ' + SLI.SurName LIKE '%' + @searchString + '%'
OR DigitalPostLog.Label LIKE '%' + @searchString + '%'
OR DigitalPostLog.SendToMail LIKE '%' + @searchString + '%'
OR SLI.SLI_ID_Employee LIKE '%' + @searchString + '%'
OR SLI.SLI_ID_Student LIKE '%' + @searchString + '%'
)
ORDER BY DigitalPostLog.WhenSubmitted DESC
", sqlConn))
        {
            sqlCmdTemp.Parameters.AddWithValue("searchString", searchString ?? "");
            sqlCmdTemp.Parameters.AddWithValue("scopedSliId", scopedSliId);
            // The table parameter is added in both cases, but the SQL only refers to it when the
            // restricting join is part of the text.
            sqlCmdTemp.Parameters.Add(AllPersons.ConvertToSQLParameter("SLI_IDs"));

            using (var da = new SqlDataAdapter(sqlCmdTemp))
                da.Fill(TempDataset);
        }

        // Nullable columns are checked against DBNull before conversion so they map to null rather
        // than throwing. Date columns are parsed back from their string form into DateTimeOffset.
        foreach (DataRow row in TempDataset.Tables[0].Rows)
        {
            entries.Add(new DigitalPostLogEntry
            {
                ID = Convert.ToInt32(row["ID"]),
                SLI_ID = Convert.ToInt32(row["SLI_ID"]),
                SenderSLI_ID = row["SenderSLI_ID"] == DBNull.Value
                    ? null
                    : Convert.ToInt32(row["SenderSLI_ID"]),
                Confidential = Convert.ToBoolean(row["Confidential"]),
                Status = (Status)Convert.ToInt32(row["Status"]),
                SenderSystem = (SenderSystem)Convert.ToInt32(row["SenderSystem"]),
                StatusMessage = row["StatusMessage"].ToString(),
                SendToMail = row["SendToMail"].ToString(),
                WhenSubmitted = DateTimeOffset.Parse(row["WhenSubmitted"].ToString()),
                WhenSent = row["WhenSent"] == DBNull.Value
                    ? null
                    : DateTimeOffset.Parse(row["WhenSent"].ToString()),
                SendStartTime = row["SendStartTime"] == DBNull.Value
                    ? null
                    : DateTimeOffset.Parse(row["SendStartTime"].ToString()),
                UUID = row["UUID"] == DBNull.Value
                    ? null
                    : (Guid?)Guid.Parse(row["UUID"].ToString()),
                Label = row["Label"].ToString(),
                DigitalPostStatusMessage = row["DigitalPostStatusMessage"].ToString(),
                RecipientName = row["RecipientName"].ToString(),
                SLI_ID_Employee = row["SLI_ID_Employee"] != DBNull.Value
                    ? row["SLI_ID_Employee"].ToString()
                    : null
            });
        }

        return entries;
    }

    /// <summary>
    /// Returns null when no row passes all filters: the ID does not exist, a non-zero scopedSliId
    /// does not match the sender, or the recipient is outside the visible person set.
    /// </summary>
    public static async Task<string> GetMessage(int id, long scopedSliId)
    {
        var UserVariablesObject = (ELDANOR.Data.Models.UserVariables)HttpContext.Current.Session["UserVariables"];
        var AllPersons = await Global_asax.GetAllPersonsAbsence(UserVariablesObject, true, false);

        using var TempDataset = new DataSet();
        using (var sqlConn = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
        using (var sqlCmdTemp = new SqlCommand(@"
SELECT DigitalPostLog.Message
FROM DigitalPostLog
" + (UserVariablesObject.AbsenceIgnoreSearchRestrictionsGroup ? "" : "Join @SLI_IDs As SLI_IDs On SLI_IDs.ID = DigitalPostLog.SLI_ID") + @"
WHERE
(DigitalPostLog.ID = @id)
AND (@scopedSliId = 0 OR DigitalPostLog.SenderSLI_ID = @scopedSliId)
", sqlConn))
        {
            sqlCmdTemp.Parameters.AddWithValue("id", id);
            sqlCmdTemp.Parameters.AddWithValue("scopedSliId", scopedSliId);
            sqlCmdTemp.Parameters.Add(AllPersons.ConvertToSQLParameter("SLI_IDs"));

            using (var da = new SqlDataAdapter(sqlCmdTemp))
                da.Fill(TempDataset);
        }

        if (TempDataset.Tables[0].Rows.Count == 0)
            return null;

        // A NULL Message comes back as an empty string, because DBNull.ToString yields "".
        return TempDataset.Tables[0].Rows[0]["Message"].ToString();
    }
}

/// <summary>
/// Adds two query-only columns and two JSON-visible DateTime views to the Memo properties that
/// GetLog fills.
/// </summary>
public class DigitalPostLogEntry : Memo
{
    /// <summary>
    /// DateTimeOffset.DateTime keeps the clock time and drops the offset, so 10:00 at +02:00
    /// becomes 10:00 with an unspecified Kind.
    /// </summary>
    [JsonProperty]
    public DateTime WhenSubmittedDate => WhenSubmitted.DateTime;

    [JsonProperty]
    public DateTime? WhenSentDate => WhenSent?.DateTime;

    /// <summary>
    /// Built in SQL as "given surname (ID)" using the employee ID, or the student ID if there is
    /// none. If either name part is NULL the name becomes empty, for example " (E123)".
    /// </summary>
    public string RecipientName { get; set; }

    /// <summary>
    /// Despite the name, this holds the sender's employee ID from the Sender join. It is null when
    /// there is no sender or the sender has no employee ID.
    /// </summary>
    public string SLI_ID_Employee { get; set; }
}
