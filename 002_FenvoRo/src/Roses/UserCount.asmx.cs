/*
 * Returns the dashboard's headline totals (students, employees, activities, templates, logins) as
 * a JSON array written directly to the response. GetCounts applies the same session check used by
 * the chart services, then passes one UNION query to MakeJSON. MakeJSON maps each row to a
 * UserCounters object and ends the request.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Text.Json;
using System.Web;
using System.Web.Script.Serialization;
using System.Web.Script.Services;
using System.Web.Services;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Microsoft.Data.SqlClient;
using FenvoRo.UserCountWebServices;

namespace FenvoRo
{
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    [System.Web.Script.Services.ScriptService]
    public class UserCount : System.Web.Services.WebService
    {
        [WebMethod(EnableSession = true)]
        [ScriptMethod(ResponseFormat = ResponseFormat.Json)]
        public void GetCounts()
        {
            // Access requires a global-admin session or a non-blank UMSDashboardApiKey in the
            // session. Otherwise "No access" is written, further output is suppressed and the
            // request ends.
            if (((ELDANOR.Data.Models.UserVariables)Session["UserVariables"]).GlobalAdmin == false && string.IsNullOrWhiteSpace(Convert.ToString(Session["UMSDashboardApiKey"])))
            {
                Context.Response.Write("No access");
                Context.Response.Flush();
                Context.Response.SuppressContent = true;
                HttpContext.Current.ApplicationInstance.CompleteRequest();
                return;
            }

            // Each branch is one summary row counting distinct values. Students with UserTypes_ID
            // 1 are counted as students and those with 0 or 6 as employees. UNION removes
            // duplicate rows, but the differing sort values keep all six rows. The last row is an
            // empty placeholder with count 0. ORDER BY sort fixes the order in the output array.
            String strSQL = @"
Select 1 as sort, 'Number of activities/groups that UMS maintains' as tooltip, 'fa-group' as icon, 'Activities' as type, count(distinct Aktivitet) as count
From students

union

Select 0 as sort, 'Number of students that UMS maintains' as tooltip, 'fa-user' as icon, 'Students' as type, count(distinct StudieNr) as count
From Students
Where UserTypes_ID = 1

union

Select 2 as sort, 'Number of employees that UMS maintains' as tooltip, 'fa-institution' as icon, 'Employees' as type, count(distinct StudieNr) as count
From Students
Where UserTypes_ID in (0, 6)

union

Select 3 as sort, 'Number of number of templates defined' as tooltip, 'fa-tasks' as icon, 'Templates' as type, count(distinct Number) as count
From ConfigurationTable

union

Select 4 as sort, 'Number of unique logins on UMS website' as tooltip, 'fa-cloud' as icon, 'Logins' as type, count(distinct UserName) as count
From User_Login_Log

Union

Select 5 as sort, '' as tooltip, '' as icon,'' as type, 0  as count

Order By sort
";
            MakeJSON(strSQL);
        }

        /// <summary>
        /// Runs the query with no parameters and serializes the first result set. The sort column
        /// is not copied, so the client sees order only through array position.
        /// </summary>
        public void MakeJSON(String strSQL)
        {
            List<UserCounters> Result = new List<UserCounters>();

            DataSet ds = new DataSet();

            using (SqlConnection conn = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMSDashboard UserCount"))
            {
                SqlCommand cmd = new SqlCommand(strSQL.ToString(), conn);
                cmd.CommandTimeout = 120;
                SqlDataAdapter da = new SqlDataAdapter(cmd);
                // The connection closes at the end of the using block. The rows are already
                // buffered in the DataSet.
                da.Fill(ds);
            }

            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                Result.Add(new UserCounters
                {
                    Tooltip = Convert.ToString(dr["tooltip"]),
                    Icon = Convert.ToString(dr["icon"]),
                    Type = Convert.ToString(dr["type"]),
                    Count = Convert.ToInt32(dr["count"])
                });
            }
            HttpContext.Current.Response.ContentType = "application/json";

            Context.Response.Write(System.Text.Json.JsonSerializer.Serialize(Result));

            // Completes the request so nothing after the JSON is written to the response.
            HttpContext.Current.ApplicationInstance.CompleteRequest();
        }
    }
}
