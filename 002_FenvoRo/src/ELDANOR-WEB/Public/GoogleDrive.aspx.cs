/*
 * Shows the signed-in user's linked Google Drive folders, whether the user is linked to them as a
 * teacher or as a learner. On a first GET, Page_Load checks the login and the website license,
 * sets the heading text and shows the master page's navigation buttons. On every request,
 * including postbacks, PopulateDrives queries the user's drive links, copies them into a DataTable
 * of URL, InternalUMSID, Description and Active, and binds that table to GridListView. The
 * username used by the query comes from the UserVariables object stored in Session.
 */
using System;
using System.Data;
using System.Data.Common;
using Microsoft.Data.SqlClient;
using Telerik.Web.UI;
using Utilities.CommonTasks.Shared.Functions;
using UserManagement.ELDANOR_SmartElements;
using ELDANOR.Data.Block;

namespace FenvoRo
{
    public partial class GoogleDrive : ELDANORPage
    {
        public GoogleDrive() : base(true)
        {
            // Page_Load is attached to the Load event here, so it runs once per request during the
            // page's load stage.
            this.Load += Page_Load;
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // The login and license checks, the text setup and the button visibility run only on
            // the first GET; postbacks skip them.
            if (!this.Page.IsPostBack)
            {
                LicensCheck();
                changeLanguage();

                // The master page must contain controls with these IDs, because FindControl
                // returns null otherwise and setting Visible would then throw.
                Master.FindControl("home_button").Visible = true;
                Master.FindControl("back_button").Visible = true;
            }
            
            // This call sits outside the IsPostBack check, so the drive list is queried again and
            // rebound on every request.
            PopulateDrives();

        }

        /// <summary>
        /// Changes language dependent variables
        /// </summary>
        private void changeLanguage()
        {
            // Both values are fixed literals, so this text does not change with the user's
            // language.
            this.lblModuleHeader.Text = "Google Drive";
            this.lblWelcomeText.Text = "<p>Her kan du se alle dine eldanor-tilknyttet google drev</p>";
        }

        private void LicensCheck()
        {
            // Page_Load calls this method only inside its own !IsPostBack branch, so this
            // condition holds whenever the method is reached from there.
            if (!IsPostBack)
            {
                if (Session["UserName"] == null)
                {
                    // The requested path is stored in Session["FromHTTP"] before the login page is
                    // run through Server.Transfer in the same request.
                    Session["FromHTTP"] = Request.Url.AbsolutePath;
                    Server.Transfer("/Login/Default.aspx");
                    return;
                }
                else
                {
                    Session["FromHTTP"] = "";
                }
            }
            // The license flag is looked up per website, keyed by Session["WebSiteID"];
            // Convert.ToInt32 turns a missing (null) value into 0.
            if (!Global_asax.WebSiteSettings[Convert.ToInt32(Session["WebSiteID"])].GoogleAppsDriveSyncLicense)
            {
                Session["ErrorMessage"] = Global_asax.SetErrorMessage(6);
                // Passing false plus CompleteRequest ends the pipeline without a thread abort, but
                // control still returns to Page_Load afterwards.
                Response.Redirect("/ErrorMessage.aspx", false);
                this.Context.ApplicationInstance.CompleteRequest();            
            }
        }


        private void PopulateDrives()
        {
            ELDANOR.Data.Models.UserVariables usrVars = (ELDANOR.Data.Models.UserVariables)Session["UserVariables"];

            System.Data.DataTable dt = new System.Data.DataTable();
            dt.Columns.Add("URL", typeof(string));
            dt.Columns.Add("InternalUMSID", typeof(string));
            dt.Columns.Add("Description", typeof(string));
            dt.Columns.Add("Active", typeof(bool));
            // The using block disposes the connection when binding is done, whether or not the
            // query succeeds.
            using (SqlConnection MyConn = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("ELDANOR Web"))
            {
                // The two branches find drives linked through the teacher cross-reference and
                // through the learner cross-reference for the same username, and UNION removes
                // duplicate rows. Only drives with a GoogleID that are marked IsCreated are
                // included. Active is 1 when NotActive is NULL. The URL is built from the
                // organization's Domain and the drive's GoogleID, so a NULL in either gives a NULL
                // URL. Sorting by Active DESC puts active drives first, then orders them by
                // InternalUMSID.
                SqlCommand sqlAdapter = new SqlCommand("SELECT ('https://drive.google.com/a/' + TempTable.Domain + '/?tab=wo#folders/' + TempTable.GoogleID) AS URL" +
" , InternalUMSID, Description, Active" +
" FROM (" +
" SELECT DISTINCT GoogleApps_Drives.InternalUMSID, GoogleApps_Drives.Description, GoogleApps_Drives.GoogleID, GoogleAppsOrganizationSettings.Domain, " +
"  CONVERT(bit, (CASE WHEN GoogleApps_Drives.NotActive IS NULL THEN 1 ELSE 0 END)) AS Active " +
" FROM GoogleApps_Drives " +
" INNER JOIN GoogleAppsXRef_Teachers_Drives ON GoogleApps_Drives.ID = GoogleAppsXRef_Teachers_Drives.GoogleApps_Drives_ID " +
" INNER JOIN GoogleApps_Teachers ON GoogleAppsXRef_Teachers_Drives.GoogleApps_Teachers_ID = GoogleApps_Teachers.ID " +
" INNER JOIN GoogleAppsSettings ON GoogleApps_Drives.GoogleAppsSettings_ID = GoogleAppsSettings.ID " +
" INNER JOIN GoogleAppsOrganizationSettings ON GoogleAppsSettings.OrganizationSettings_ID = GoogleAppsOrganizationSettings.ID " +
" WHERE GoogleApps_Drives.GoogleID IS NOT NULL AND GoogleApps_Drives.IsCreated = 'True' " +
" AND GoogleApps_Teachers.UserName = @username " +
" UNION " +
" SELECT DISTINCT GoogleApps_Drives.InternalUMSID " +
"  , GoogleApps_Drives.Description, GoogleApps_Drives.GoogleID, GoogleAppsOrganizationSettings.Domain, " +
" CONVERT(bit, (CASE WHEN GoogleApps_Drives.NotActive IS NULL THEN 1 ELSE 0 END)) AS Active " +
" FROM GoogleApps_Drives " +
" INNER JOIN GoogleAppsXRef_Learners_Drives ON GoogleApps_Drives.ID = GoogleAppsXRef_Learners_Drives.GoogleApps_Drives_ID " +
" INNER JOIN GoogleApps_Learners ON GoogleAppsXRef_Learners_Drives.GoogleApps_Learners_ID = GoogleApps_Learners.ID " +
" INNER JOIN GoogleAppsSettings ON GoogleApps_Drives.GoogleAppsSettings_ID = GoogleAppsSettings.ID " +
" INNER JOIN GoogleAppsOrganizationSettings ON GoogleAppsSettings.OrganizationSettings_ID = GoogleAppsOrganizationSettings.ID " +
" WHERE GoogleApps_Drives.GoogleID IS NOT NULL AND GoogleApps_Drives.IsCreated = 'True' " +
" AND GoogleApps_Learners.UserName = @username" +
" ) AS TempTable" +
" ORDER BY active DESC, InternalUMSID", MyConn);
                // The username is sent as a parameter, so it is never spliced into the SQL text.
                sqlAdapter.Parameters.AddWithValue("@username", usrVars.UserName);

                DbDataReader sqlDataReader = sqlAdapter.ExecuteReader();

                while (sqlDataReader.Read())
                {
                    // Values are added in the same order as the DataTable columns were declared
                    // above, so the two lists must stay aligned.
                    dt.Rows.Add(
                        sqlDataReader["URL"]
                        ,sqlDataReader["InternalUMSID"]
                        , sqlDataReader["Description"]
                        , sqlDataReader["Active"]
                        );
                }
                this.GridListView.DataSource = dt;
                this.GridListView.DataBind();
            }

        }
    }

}
