/*
 * Lists people from SLI_UsersWihtNoUniLogin who match Students_Before_Criteria by CPR number,
 * showing date, name and birthday, followed by a fixed notice. CheckUNILogins runs on every load
 * and writes straight into UNILoginlog. If the query fails, the panel is left empty and the error
 * is logged.
 */
using System;
using System.Data;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using Microsoft.Data.SqlClient;

namespace FenvoRo;

public class MissingUNILogin : UserControl
{
    protected HtmlGenericControl UNILoginlog;

    public MissingUNILogin()
    {
        Load += Page_Load;
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        CheckUNILogins();
    }

    public void CheckUNILogins()
    {
        var foutput = "";
        // Only records added before today count, since DateDiff must be at least one day. The SSN
        // itself is never part of the output; BirthDay followed by '-XXXX' is shown in its place.
        var SQLcmd = @"
        Select Convert(Date, WhenAdded) As WhenAdded, BirthDay + '-XXXX' as ssn
, IsNull(firstname, '') + ' ' + isnull(lastname, '') as fullname
From
(
Select Distinct SSN, BirthDay, Fornavne as firstname, Efternavn as lastname, WhenAdded from SLI_UsersWihtNoUniLogin,Students_Before_Criteria
Where DateDiff(day, WhenAdded, Getdate()) >= 1
And SLI_UsersWihtNoUniLogin.SSN = Students_Before_Criteria.CPR
) As results
Order By WhenAdded
        ";

        try
        {
            var ds = new DataSet();
            using (var myCon = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
            {
                var sqlcmd = new SqlCommand(SQLcmd, myCon);
                var sqldap = new SqlDataAdapter(sqlcmd);
                sqldap.Fill(ds);
            }

            foreach (DataRow dr in ds.Tables[0].Rows)
                foutput += string.Format("{0:dd-MM-yyyy} {1} {2}<br>", (DateTime) dr["whenadded"],
                    dr["FullName"], dr["ssn"]);

            // With no rows, the notice is still shown on its own.
            foutput +=
                "<br>UMS was unable to create these user because of a missing UNI login";
        }
        catch (Exception ex)
        {
            foutput = "";
            Global_asax.objEventLog.WriteEntry("Error in UMSDashBoard/MissingUnilogins " + string.Join(",", new object[] {ex}));
        }

        UNILoginlog.InnerHtml = foutput;
    }
}
