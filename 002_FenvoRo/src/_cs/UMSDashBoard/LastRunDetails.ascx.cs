/*
 * Fills a list of today's Active Directory change counts from AddUserLog, with one row for users
 * and one for groups, each giving the distinct objects created and deleted. FillChangeLog runs on
 * every load and needs UserVariables in session. It sets the rows as RADUserChangeList's data
 * source, and it falls back to the nochangesfound element when there are no rows or the query
 * fails.
 */
using System;
using System.Data;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using Microsoft.Data.SqlClient;
using Telerik.Web.UI;
using ELDANOR.Data.Models;

namespace FenvoRo;

public class LastRunDetails : UserControl
{
    protected RadListView RADUserChangeList;
    protected HtmlGenericControl nochangesfound;
    protected RadToolTipManager AutoTooltipLastRun;

    public LastRunDetails()
    {
        Load += Page_Load;
    }

    public void FillChangeLog()
    {
        if ((UserVariables) Session["UserVariables"] == null) return;

        var ds = new DataSet();

        var loghere =
            @"<br>Click to view details on maintained objects...";

        // datediff(DAY, ..., getdate()) = 0 keeps only entries dated on the server's current
        // calendar day; the ObjectType enum values are written into the text as integers.
        var cmdStr2Exec = @"
        Select 'Active Directory users' as jobname, 'Users created/deleted in AD" + loghere + @"' as title, Count(distinct ObjectName) as created_count,
(Select Count(Distinct ObjectName) as deleted_count From AddUserLog
Where Deleted = 1 and ObjectType = " + (int) ObjectType.User + @"
And datediff(DAY, TimeStamp, getdate()) = 0) as deleted_count
From AddUserLog
Where Created = 1 and ObjectType = " + (int) ObjectType.User + @"
And datediff(DAY, timestamp, getdate()) = 0

UNION

Select 'Active Directory groups' as jobname, 'Groups created/deleted in AD" + loghere +
                          @"' as title, Count(distinct ObjectName) as created_count,
(Select Count(Distinct ObjectName) as deleted_count From AddUserLog
Where Deleted = 1 and ObjectType = " + (int) ObjectType.Group + @"
And datediff(DAY, TimeStamp, getdate()) = 0) as deleted_count
From AddUserLog
Where Created = 1 and ObjectType = " + (int) ObjectType.Group + @"
And datediff(DAY, TimeStamp, getdate()) = 0
";

        try
        {
            using (var myCon = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
            {
                var sqlcmd = new SqlCommand(cmdStr2Exec.ToString(), myCon);
                var sqldap = new SqlDataAdapter(sqlcmd);
                sqldap.Fill(ds);
            }

            // Each UNION half is an aggregate without GROUP BY, so it yields a row even when
            // nothing changed, with counts of zero.
            if (ds.Tables[0].Rows.Count > 0)
                RADUserChangeList.DataSource = ds.Tables[0];
            else
                nochangesfound.Visible = true;
        }
        catch (Exception ex)
        {
            // On error the same element shows a message, and the exception is written to the event
            // log.
            nochangesfound.InnerHtml = "Error counting changes on runs :-(";
            nochangesfound.Visible = true;
            Global_asax.objEventLog.WriteEntry("Error in UMSDashBoard/LastRunDetails " + string.Join(",", new object[] {ex}));
        }
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        FillChangeLog();
    }
}
