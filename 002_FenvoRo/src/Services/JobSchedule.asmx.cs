/*
 * Serves data from the JobLogs table as JSON to script callers. GetJobSchedule and GetJobLog first
 * check the session: a caller who is not a global admin and has no dashboard API key in session
 * gets "No access", and the request ends. Otherwise they pass a query or a program name to
 * MakeJSON or MakeLogJSON. These open their own connection, map rows into job data or log lines,
 * serialize the list with System.Text.Json and write it straight to the response before completing
 * the request.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using Microsoft.Data.SqlClient;
using System.Web.Services;
using System.Text.Json;
using ELDANOR.Data.Models;

namespace FenvoRo
{
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
     [System.Web.Script.Services.ScriptService]
    public class JobSchedule : System.Web.Services.WebService
    {
        [WebMethod(EnableSession = true)]
        [System.Web.Script.Services.ScriptMethod(ResponseFormat = System.Web.Script.Services.ResponseFormat.Json)]
        public void GetJobLog(string ProgramName)
        {
            
            // Access is allowed when the admin flag is true or the session key is non-blank; both
            // session entries are read on every call.
            if (!((UserVariables)Session["UserVariables"]).GlobalAdmin && string.IsNullOrWhiteSpace(Convert.ToString(Session["UMSDashboardApiKey"])))
            {
                Context.Response.Write("No access");
                Context.Response.Flush();
                // SuppressContent and CompleteRequest stop further output from the pipeline after
                // the message has been flushed.
                Context.Response.SuppressContent = true;
                HttpContext.Current.ApplicationInstance.CompleteRequest();
                return;
            }

            MakeLogJSON(ProgramName);
        }

        [WebMethod(EnableSession = true)]
        [System.Web.Script.Services.ScriptMethod(ResponseFormat = System.Web.Script.Services.ResponseFormat.Json)]
        public void GetJobSchedule()
        {
            
            if (!((UserVariables)Session["UserVariables"]).GlobalAdmin && string.IsNullOrWhiteSpace(Convert.ToString(Session["UMSDashboardApiKey"])))
            {
                Context.Response.Write("No access");
                Context.Response.Flush();
                Context.Response.SuppressContent = true;
                HttpContext.Current.ApplicationInstance.CompleteRequest();
                return;
            }

            // DATEDIFF counts day boundaries crossed, so a run started on any date up to seven
            // calendar days before today is included, whatever its time of day; results come
            // oldest first.
            string SqlSentence = @"
Select ID, ProgramName, RunStart, RunEnd, HasErrors
From JobLogs
Where
DATEDIFF(day, RunStart, getdate()) <= 7
And ProgramName in ('GetSkemaBrikker', 'getgrades', 'getstudents', 'runtemplates', 'UNI-Login Upload')
Order By RunStart
";

            MakeJSON(SqlSentence);
        }

        /// <summary>
        /// Accepts any query whose columns include ID, ProgramName, RunStart, RunEnd and HasErrors;
        /// DataRow column lookups ignore case, so the lower-case names below still match.
        /// </summary>
        public void MakeJSON(string strSQL)
        {
            List<JobScheduleWebservices.JobData> joblist = new List<JobScheduleWebservices.JobData>();

            using (SqlConnection localSQLDBConnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMSDashboard JobSchedule"))
            {
                SqlCommand command = new SqlCommand(strSQL, localSQLDBConnection);
                // Allows up to 120 seconds instead of the default 30.
                command.CommandTimeout = 120;
                DataSet dsJob = new DataSet();
                new SqlDataAdapter(command).Fill(dsJob);

                foreach (DataRow row in dsJob.Tables[0].Rows)
                {
                    joblist.Add(new JobScheduleWebservices.JobData()
                    {
                        ID = Convert.ToInt32(row["id"]),
                        ProgramName = Convert.ToString(row["programname"]),
                        RunStart = Convert.ToDateTime(row["RunStart"]),
                        RunEnd = Convert.ToDateTime(row["runend"]),
                        HasErrors = Convert.ToBoolean(row["haserrors"])
                    });
                }
            }

            var output = JsonSerializer.Serialize(joblist);
            HttpContext.Current.Response.ContentType = "application/json";
            Context.Response.Write(output);
            // The JSON is written to the response directly rather than returned, so the method's
            // return type is void.
            HttpContext.Current.ApplicationInstance.CompleteRequest();
        }
        /// <summary>
        /// Returns the latest log for a program split into lines, one JobLog per line.
        /// </summary>
        public void MakeLogJSON(string ProgramName)
        {
            SqlDataReader sqlReader;
            string strOutText = "";

            string SqlSentence = @"
Select Top 1 Log
From JobLogs
Where
(ProgramName = @ProgramName)
Order By id Desc
";

            // A program name of runtemplates, in any letter case, switches to a combined query: a
            // header line, one RunTemplates log, a second header, then every Adduser log whose
            // start falls between the start and end of the latest runtemplates run.
            if ((ProgramName.ToLower() ?? "") == "runtemplates") // Template runs
            {
                SqlSentence = @"
Select (Char(13) + Char(10) + 'RunTemplates' + Char(13) + Char(10)) As Log

Union All

Select Top 1 log
From JobLogs
Where
(ProgramName = 'RunTemplates')

Union All

Select (Char(13) + Char(10) + 'AddUser' + Char(13) + Char(10)) As Log

Union All

Select log
From JobLogs
Where
(ProgramName = 'Adduser')
And (RunStart Between (Select Top 1 RunStart From JobLogs Where ProgramName = 'runtemplates' Order By ID Desc) And (Select Top 1 RunEnd from JobLogs Where ProgramName = 'runtemplates' Order By ID Desc))
";
            }

            List<JobScheduleWebservices.JobLog> joblist = new List<JobScheduleWebservices.JobLog>();
            using (SqlConnection localSQLDBConnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMSDashboard JobSchedule"))
            {
                SqlCommand command = new SqlCommand(SqlSentence, localSQLDBConnection);
                command.Parameters.AddWithValue("@ProgramName", ProgramName.Replace("'", "''"));
                command.CommandTimeout = 120;
                sqlReader = command.ExecuteReader();
                // With no rows the list stays empty and the response is [].
                if (sqlReader.HasRows)
                {
                    // Each row replaces strOutText, so only the last row read ends up in the
                    // output.
                    while (sqlReader.Read())
                    {
                        strOutText = Convert.ToString(sqlReader["log"]);
                    }

                    // Splitting on CRLF with None keeps empty entries, so a log of "a\r\n\r\nb"
                    // gives three lines: "a", "" and "b".
                    foreach (string str in strOutText.Split(new string[] { "\r\n" }, StringSplitOptions.None))
                    {
                        joblist.Add(new JobScheduleWebservices.JobLog()
                        {
                            LogText = str
                        });
                    }
                }
                sqlReader.Close();
            }

            var output = JsonSerializer.Serialize(joblist);
            HttpContext.Current.Response.ContentType = "application/json";
            Context.Response.Write(output);
            HttpContext.Current.ApplicationInstance.CompleteRequest();
        }
    }
}
