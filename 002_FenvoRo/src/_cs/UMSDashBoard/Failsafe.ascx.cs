/*
 * Shows the failsafe error messages logged for the GetStudents program since its latest run
 * started, and lets the user clear the failsafe. FillFailsafeLog runs on every load, postbacks
 * included, so the log is rebuilt before the button's click handler runs. The click handler
 * updates the Failsafe table and then redirects back to the dashboard.
 */
using System;
using System.Data;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Microsoft.Data.SqlClient;

namespace FenvoRo;

public class Failsafe : UserControl
{
    protected HtmlGenericControl Failsafelog;

    protected Button DeactivateFailsafe;

    public Failsafe()
    {
        Load += Page_Load;
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        FillFailsafeLog();
    }

    public void FillFailsafeLog()
    {
        string foutput = "";

        // Only messages created at or after the newest RunStart for GetStudents in JobLogs count;
        // if JobLogs has no such row the subquery yields NULL and no message matches.
        var cmdStr2Exec = @"
        Select ErrorText
        From Failsafe_Log
        Where
        UMSProgram = 'GetStudents'
        And WhenCreated >= (
	        Select Top 1 RunStart
	        From JobLogs
	        Where
	        ProgramName = 'GetStudents'
	        Order By RunStart Desc
        )
        ";


        var ds = new DataSet();
        using (var myCon = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
        {
            var sqlcmd = new SqlCommand(cmdStr2Exec.ToString(), myCon);
            var sqldap = new SqlDataAdapter(sqlcmd);
            sqldap.Fill(ds);
        }

        foreach (DataRow dr in ds.Tables[0].Rows) foutput += string.Format("{0}<br>", dr["errortext"]);

        foutput +=
            "<br>The system is in Failsafe state where maintenance of all systems is put on hold.";

        Failsafelog.InnerHtml = foutput;
    }

    protected void DeactivateFailsafe_Click(object sender, EventArgs e)
    {
        // There is no WHERE clause, so every row of Failsafe gets the value 2.
        var cmdStr2Exec = "UPDATE Failsafe SET GetStudentsAllow2Run = 2";
        using (var myCon = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
        {
            var sqlcmd = new SqlCommand(cmdStr2Exec.ToString(), myCon);
            sqlcmd.ExecuteNonQuery();
        }

        // Passing false together with CompleteRequest ends the request without the thread abort a
        // plain Redirect raises.
        Response.Redirect("/umsdashboard/default.aspx", false);
        Context.ApplicationInstance.CompleteRequest();
    }
}
