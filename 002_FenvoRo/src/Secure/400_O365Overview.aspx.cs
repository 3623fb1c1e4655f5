/*
 * Lists the SharePoint sites linked to the signed-in user. On the first request Page_Load sends
 * users with no session user name to the login page and sends websites that hold neither Office
 * 365 SharePoint license to the error page. It then sets the header texts and shows the master
 * page's home and back buttons. On every request, postbacks included, PopulateDrives queries the
 * sites where the user is a learner or a teacher and binds them to GridListView, with single
 * sign-on links when the user has a upn.
 */
using System;
using System.Linq;
using System.Web;
using Telerik.Web.UI;
using static FenvoRo.Global_asax;
using ELDANOR.Data.Models;
using Microsoft.Data.SqlClient;

namespace FenvoRo
{
    public class O365Overview : UMSPage
    {
        protected System.Web.UI.WebControls.Label lblModuleHeader;
        protected System.Web.UI.WebControls.Label lblWelcomeText;
        protected Telerik.Web.UI.RadScriptManager ScriptManager1;
        protected Telerik.Web.UI.RadAjaxManager RadAjaxManager1;
        protected Telerik.Web.UI.RadAjaxLoadingPanel RadAjaxLoadingPanel1;
        protected System.Web.UI.WebControls.Image imgLoading;
        protected Telerik.Web.UI.RadListView GridListView;

        public O365Overview() : base(true)
        {
            Load += Page_Load;
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!this.Page.IsPostBack)
            {
                LicensCheck();

                changeLanguage();

                Master.FindControl("home_button").Visible = true;
                Master.FindControl("back_button").Visible = true;
            }

            // The list is rebuilt on every request, so postbacks show the current database rows
            // too.
            PopulateDrives();
        }

        private void changeLanguage()
        {
            lblModuleHeader.Text = "Sharepoint sites";
            lblWelcomeText.Text = "<p>Her kan du se alle dine ums-tilknyttede Sharepoint sites</p>";
        }


        private void LicensCheck()
        {
            if (!IsPostBack)
            {
                if (Session["UserName"] == null)
                {
                    // Saves the requested path so the login page can send the user back; the else
                    // branch clears it for a known user.
                    Session["FromHTTP"] = HttpContext.Current.Request.Url.AbsolutePath;
                    Server.Transfer("/Login/Default.aspx");
                    return;
                }
                else
                {
                    Session["FromHTTP"] = "";
                }
            }

            // Settings are indexed by the session's WebSiteID, and a missing value converts to 0.
            // The single & evaluates both flags, and the page is refused only when both licenses
            // are off.
            if (
                !Global_asax.WebSiteSettings[Convert.ToInt32(Session["WebSiteID"])].Office365UMSSharePointPortalLicense &
                !Global_asax.WebSiteSettings[Convert.ToInt32(Session["WebSiteID"])].Office365SharePointSyncLicense
            )
            {
                Session["ErrorMessage"] = Global_asax.SetErrorMessage(6);
                // Passing false does not stop this call; CompleteRequest skips the later pipeline
                // events, but the rest of Page_Load still runs for this request.
                Response.Redirect("/ErrorMessage.aspx", false);
                Context.ApplicationInstance.CompleteRequest();
                return;
            }
        }

        private void PopulateDrives()
        {
            UserVariables uv = (UserVariables)Session["UserVariables"];
            // Without UserVariables there is no usable session, so the user goes to login with the
            // current path saved.
            if (uv == null)
            {
                Session["FromHTTP"] = HttpContext.Current.Request.Url.AbsolutePath;
                Response.Redirect("/Login/Default.aspx", false);
                Context.ApplicationInstance.CompleteRequest();
                return;
            }

            System.Data.DataTable dtDrives = new System.Data.DataTable();
            dtDrives.Columns.Add("Description", typeof(string));
            dtDrives.Columns.Add("URL", typeof(string));
            dtDrives.Columns.Add("Title", typeof(string));
            dtDrives.Columns.Add("Active", typeof(bool));

            using (SqlConnection conn = Global_asax.userManagement.Connect2SQLServerNoErrorHandling())
            {
                // Takes the first non-null upn for the user from LiveAtEdu_Users and repeats it on
                // every row. Learner and teacher sites are merged with UNION, so a site reached
                // both ways appears once. Only sites with a Name and IsCreated set are kept, and
                // Active is 1 when NotActive is null. For example, active Beta and Alpha with
                // inactive Gamma come back as Alpha, Beta, Gamma.
                SqlCommand SQLDrivesCmd = new SqlCommand(@"
Declare @username as nvarchar(100) = @userNameParam

Declare @upn as nvarchar(100) = (select top 1 upn from LiveAtEdu_Users where UserName = @username and upn is not null)

Select *, @upn as upn
From (
Select Distinct Office365SharePoint_Sites.Description, Office365SharePoint_Sites.URL, Office365SharePoint_Sites.Title
, Convert(bit, (Case When Office365SharePoint_Sites.NotActive Is Null Then 1 Else 0 End)) As Active
From Office365SharePoint_Sites
Join Office365SharePointXRef_Learners_Sites On Office365SharePoint_Sites.ID = Office365SharePointXRef_Learners_Sites.Office365SharePoint_Sites_ID
Join Office365SharePoint_Learners On Office365SharePointXRef_Learners_Sites.Office365SharePoint_Learners_ID = Office365SharePoint_Learners.ID
Join Office365SharePointSettings On Office365SharePointSettings.ID = Office365SharePoint_Sites.Office365SharePointSettings_ID
Join Office365SharePointOrganizationSettings On Office365SharePoint_Sites.Office365SharePointSettings_ID = Office365SharePointSettings.ID
Where
Office365SharePoint_Sites.Name Is Not Null
And Office365SharePoint_Sites.IsCreated = 'True'
And Office365SharePoint_Learners.UserName = @username

Union

Select Distinct Office365SharePoint_Sites.Description, Office365SharePoint_Sites.URL, Office365SharePoint_Sites.Title
, Convert(bit, (Case When Office365SharePoint_Sites.NotActive Is Null Then 1 Else 0 End)) As Active
From Office365SharePoint_Sites
Join Office365SharePointXRef_Teachers_Sites On Office365SharePoint_Sites.ID = Office365SharePointXRef_Teachers_Sites.Office365SharePoint_Sites_ID
Join Office365SharePoint_Teachers On Office365SharePointXRef_Teachers_Sites.Office365SharePoint_Teachers_ID = Office365SharePoint_Teachers.ID
Join Office365SharePointSettings On Office365SharePoint_Sites.Office365SharePointSettings_ID = Office365SharePointSettings.ID
Join Office365SharePointOrganizationSettings On Office365SharePointSettings.Office365SharePointOrganizationSettings_ID = Office365SharePointOrganizationSettings.ID
Where
Office365SharePoint_Sites.Name Is Not Null
And Office365SharePoint_Sites.IsCreated = 'True'
And Office365SharePoint_Teachers.UserName = @username
) As TempTable
Order By active desc, Title
", conn);
                // A null user name is sent as an empty string rather than null.
                SQLDrivesCmd.Parameters.AddWithValue("@userNameParam", uv.UserName ?? "");
                SqlDataReader SQLDrivesDR = SQLDrivesCmd.ExecuteReader();


                while (SQLDrivesDR.Read())
                {
                    string siteAddress;
                    // Every row carries the same upn, so either every link goes through
                    // ConvertURLToMSSSOUrl with the website ID and upn or every link keeps its
                    // stored URL.
                    if (SQLDrivesDR["upn"] != DBNull.Value)
                    {
                        siteAddress = Global_asax.ConvertURLToMSSSOUrl(Convert.ToString(SQLDrivesDR["URL"]), uv.WebSiteID, Convert.ToString(SQLDrivesDR["upn"]));
                    }
                    else
                    {
                        siteAddress = Convert.ToString(SQLDrivesDR["URL"]);
                    }
                    dtDrives.Rows.Add(SQLDrivesDR["Description"], siteAddress, SQLDrivesDR["Title"], SQLDrivesDR["Active"]);
                }
            }

            GridListView.DataSource = dtDrives;
            GridListView.DataBind();
        }
    }
}
