/*
 * Serves daily time series for dashboard charts as JSON, written straight into the HTTP response.
 * Each web method repeats the same session-based access check, then hands a SQL batch to MakeJSON.
 * The batch fills a temp table with one row per day going back DaysBack days and left-joins a
 * per-day aggregate onto it. MakeJSON runs the batch, maps the first result set to Counters
 * objects, serializes the list and ends the request.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.Script.Serialization;
using System.Web.Script.Services;
using System.Web.Services;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Microsoft.Data.SqlClient;
using System.Text.Json;

namespace FenvoRo
{
    [WebService(Namespace = "http://www.vendor.example/webservices/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    [System.Web.Script.Services.ScriptService]
    public class MicroCharts : System.Web.Services.WebService
    {
        [WebMethod(EnableSession = true)]
        [ScriptMethod(ResponseFormat = ResponseFormat.Json)]
        public void CountInCommingSMSForChart(int DaysBack)
        {
            // Access is allowed when the session user is a global admin or when a non-blank
            // UMSDashboardApiKey is stored in the session. Otherwise the method writes "No
            // access", flushes, suppresses any further output and ends the request, so no query
            // runs.
            if (((ELDANOR.Data.Models.UserVariables)Session["UserVariables"]).GlobalAdmin == false && string.IsNullOrWhiteSpace(Convert.ToString(Session["UMSDashboardApiKey"])))
            {
                Context.Response.Write("No access");
                Context.Response.Flush();
                Context.Response.SuppressContent = true;
                HttpContext.Current.ApplicationInstance.CompleteRequest();
                return;
            }

            // The loop inserts the current time minus N days for N = 0 to DaysBack-1, so DaysBack
            // = 7 gives today plus the six days before it. DaysBack of 0 or less inserts nothing
            // and yields an empty JSON array. The left join plus isnull turns days without
            // received messages into a count of 0 instead of dropping them.
            String strSQL = @"
        Declare @N AS INTEGER = 0

        If (EXISTS(select name from tempdb.sys.tables where object_id = object_id('tempdb..#TempDate')))
        Drop Table #TempDate

        CREATE TABLE #TempDate
        (
	        STAT_DATE DATETIME2
        )

        While @N <= (@DAYSBACK-1)
        BEGIN
	        INSERT INTO #TempDate
	        Select GETDATE() -@N AS STAT_DATE
	        Set @N = @N + 1
        End

        Select alldates.stat_date, isnull(Received.sendcount, 0) As count from
        (
			Select Convert(Date, stat_date) As stat_date from #TempDate
        ) as alldates
        left join
        (
			Select count(ID) As sendcount, convert(Date, WhenWritten2DB) As stat_date From SMSReceiveLog
			Where WhenWritten2DB is not null
			group by Convert(Date, WhenWritten2DB)
		) as Received On alldates.stat_date = Received.stat_date
        Order By alldates.stat_date

        Drop Table #TempDate
        ";
            // The caller's DaysBack sets the window length. RunLog stays false, so rows map to
            // stat_date/count.
            MakeJSON(strSQL, DaysBack);
        }

        [WebMethod(EnableSession = true)]
        [ScriptMethod(ResponseFormat = ResponseFormat.Json)]
        public void CountLoginsForChart(int DaysBack)
        {
            // Same session gate as the other chart methods: global admin, or a non-blank dashboard
            // API key.
            if (((ELDANOR.Data.Models.UserVariables)Session["UserVariables"]).GlobalAdmin == false && string.IsNullOrWhiteSpace(Convert.ToString(Session["UMSDashboardApiKey"])))
            {
                Context.Response.Write("No access");
                Context.Response.Flush();
                Context.Response.SuppressContent = true;
                HttpContext.Current.ApplicationInstance.CompleteRequest();
                return;
            }

            // Counts rows in User_Login_Log per calendar day of TimeStamp. Every row counts, so
            // repeated logins by one user add up. Missing days come back as 0.
            String strSQL = @"
        Declare @N AS INTEGER = 0

        If (EXISTS(select name from tempdb.sys.tables where object_id = object_id('tempdb..#TempDate')))
        Drop Table #TempDate

        CREATE TABLE #TempDate
        (
	        STAT_DATE DATETIME2
        )

        While @N <= (@DAYSBACK-1)
        BEGIN
	        INSERT INTO #TempDate
	        Select GETDATE() -@N AS STAT_DATE
	        Set @N = @N + 1
        End

        Select alldates.stat_date, isnull(logins.logincount, 0) As count From
        (
			Select convert(Date, STAT_DATE) As stat_date from #TempDate
        ) as alldates
        Left Join
        (
        Select count(ID) As logincount, convert(Date, TimeStamp) As stat_date From User_Login_Log
        Group By Convert(Date,timestamp)
        ) as logins On alldates.stat_date=logins.stat_date
        Order By alldates.stat_date

        Drop Table #TempDate
        ";
            MakeJSON(strSQL, DaysBack);
        }

        [WebMethod(EnableSession = true)]
        [ScriptMethod(ResponseFormat = ResponseFormat.Json)]
        public void CountOutGoingSMSForChart(int DaysBack)
        {
            if (((ELDANOR.Data.Models.UserVariables)Session["UserVariables"]).GlobalAdmin == false && string.IsNullOrWhiteSpace(Convert.ToString(Session["UMSDashboardApiKey"])))
            {
                Context.Response.Write("No access");
                Context.Response.Flush();
                Context.Response.SuppressContent = true;
                HttpContext.Current.ApplicationInstance.CompleteRequest();
                return;
            }

            // Only rows with a WhenSentFromGateway value count, grouped by the calendar day of
            // that timestamp.
            String strSQL = @"
        Declare @N AS INTEGER = 0

        If (EXISTS(select name from tempdb.sys.tables where object_id = object_id('tempdb..#TempDate')))
        Drop Table #TempDate

        CREATE TABLE #TempDate
        (
	        STAT_DATE DATETIME2
        )

        While @N <= (@DAYSBACK-1)
        BEGIN
	        INSERT INTO #TempDate
	        Select GETDATE() -@N AS STAT_DATE
	        Set @N = @N + 1
        End

        Select alldates.stat_date, isnull(sent.sendcount, 0) As count From
        (
			Select convert(Date, STAT_DATE) As stat_date from #TempDate
        ) as alldates
        Left Join
        (
			Select count(ID) As sendcount, convert(Date, WhenSentFromGateway) As stat_date From SMSLog
			Where WhenSentFromGateway is not null
			Group By Convert(Date, WhenSentFromGateway)
        ) as sent On alldates.stat_date = sent.stat_date
        Order By alldates.stat_date

        Drop Table #TempDate
        ";
            MakeJSON(strSQL, DaysBack);
        }

        [WebMethod(EnableSession = true)]
        [ScriptMethod(ResponseFormat = ResponseFormat.Json)]
        public void GetJobRuntimeForChart(String JobName)
        {
            // Same session gate as the other chart methods.
            if (((ELDANOR.Data.Models.UserVariables)Session["UserVariables"]).GlobalAdmin == false && string.IsNullOrWhiteSpace(Convert.ToString(Session["UMSDashboardApiKey"])))
            {
                Context.Response.Write("No access");
                Context.Response.Flush();
                Context.Response.SuppressContent = true;
                HttpContext.Current.ApplicationInstance.CompleteRequest();
                return;
            }

            // A day may yield several rows, one per run, or one filler row at the day's midnight
            // with 0 seconds when no run matched. The RunStart filter subtracts DaysBack-1 days
            // from the current time, not from midnight, so on the oldest day only runs at or after
            // the current time of day are joined.
            String strSQL = @"
Declare @N AS INTEGER = 0

If (EXISTS(select name from tempdb.sys.tables where object_id = object_id('tempdb..#TempDate')))
Drop Table #TempDate

CREATE TABLE #TempDate
(
	STAT_DATE DATETIME2
)

While @N <= (@DAYSBACK-1)
BEGIN
	INSERT INTO #TempDate
	Select GETDATE() -@N AS STAT_DATE
	Set @N = @N + 1
End

Select ISNULL(Received.RunStart, alldates.stat_date) as runstart, isnull(Received.ElapsedSeconds, 0) As ElapsedSeconds From
(
	Select convert(Date, STAT_DATE) As stat_date from #TempDate
) as alldates
Left Join
(
	select ElapsedSeconds, RunStart, Convert(date, RunStart) As stat_date From JobLogs Where ProgramName = @JobName
	And RunStart >= getdate() - (@DAYSBACK - 1)
) as Received On alldates.stat_date = Received.stat_date
Order By runstart

Drop Table #TempDate
        ";
            // The window is fixed at 30 days. RunLog = true makes MakeJSON read
            // runstart/ElapsedSeconds instead of stat_date/count.
            MakeJSON(strSQL, 30, JobName, true);
        }

        public void MakeJSON(String strSQL, int DaysBack = 30, String JobName = "", Boolean RunLog = false)
        {
            List<MicroChartWebservices.Counters> Result = new List<MicroChartWebservices.Counters>();

            DataSet ds = new DataSet();

            // The connection is disposed when the using block ends. The DataSet already holds
            // every row in memory, so the mapping below runs disconnected.
            using (SqlConnection conn = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMSDashboard MicroChart"))
            {
                SqlCommand cmd = new SqlCommand(strSQL.ToString(), conn);
                cmd.CommandTimeout = 120;
                cmd.Parameters.AddWithValue("DaysBack", DaysBack);
                if (!string.IsNullOrWhiteSpace(JobName))
                {
                    cmd.Parameters.AddWithValue("JobName", JobName);
                }
                SqlDataAdapter da = new SqlDataAdapter(cmd);
                // The IF, WHILE, INSERT and DROP statements produce no result sets. The final
                // SELECT therefore lands in Tables[0].
                da.Fill(ds);
            }

            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                if (RunLog)
                {
                    // The SQL aliases the column as runstart. The lookup by "RunStart" relies on
                    // DataTable column names being matched case-insensitively by default.
                    Result.Add(new MicroChartWebservices.Counters
                    {
                        RunStart = Convert.ToDateTime(dr["RunStart"]),
                        ElapsedSeconds = Convert.ToInt32(dr["ElapsedSeconds"])
                    });
                } else
                {
                    Result.Add(new MicroChartWebservices.Counters
                    {
                        stat_date = Convert.ToString(dr["stat_date"]),
                        count = Convert.ToInt32(dr["count"])
                    });
                }
            }
            HttpContext.Current.Response.ContentType = "application/json";

            Context.Response.Write(System.Text.Json.JsonSerializer.Serialize(Result));

            // Ends the ASP.NET pipeline after the JSON is written, so nothing else is appended to
            // the response body.
            HttpContext.Current.ApplicationInstance.CompleteRequest();
        }
    }
}
