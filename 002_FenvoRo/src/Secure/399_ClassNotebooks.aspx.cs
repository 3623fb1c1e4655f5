/*
 * Lists the OneNote class notebooks the signed-in user is linked to, as learner or teacher, in a
 * Telerik list view. On a first load, Page_Load checks the session login and the website's
 * class-notebook license, then sets fixed header texts and shows the master page's home and back
 * buttons. PopulateDrives runs on every request, postbacks included. It queries the notebooks for
 * the session user, turns each URL into a single-sign-on URL when the user has a UPN, and binds
 * the rows to GridListView.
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
    public class ClassNoteBooks : UMSPage
    {
        protected System.Web.UI.WebControls.Label lblModuleHeader;
        protected System.Web.UI.WebControls.Label lblWelcomeText;
        protected Telerik.Web.UI.RadScriptManager ScriptManager1;
        protected Telerik.Web.UI.RadAjaxManager RadAjaxManager1;
        protected Telerik.Web.UI.RadAjaxLoadingPanel RadAjaxLoadingPanel1;
        protected System.Web.UI.WebControls.Image imgLoading;
        protected Telerik.Web.UI.RadListView GridListView;

        public ClassNoteBooks() : base(true)
        {
            Load += Page_Load;
        }

        protected void Page_Load(object sender, EventArgs e)
        {

            if (!this.Page.IsPostBack)
            {
                // Runs before the texts are set, so a user without a login or license is sent away
                // first.
                LicensCheck();

                changeLanguage();

                Master.FindControl("home_button").Visible = true;
                Master.FindControl("back_button").Visible = true;
            }

            // Sits outside the postback check, so the list is queried and rebound on every
            // request.
            PopulateDrives();
        }

        private void changeLanguage()
        {
            lblModuleHeader.Text = "OneNote ClassNotebooks";
            lblWelcomeText.Text = "<p>Her kan du se alle dine ums-tilknyttede OneNote classnotebooks</p>";
        }

        private void LicensCheck()
        {
            if (!IsPostBack)
            {
                if (Session["UserName"] == null)
                {
                    Session["FromHTTP"] = HttpContext.Current.Request.Url.AbsolutePath;
                    // Server.Transfer ends the current response, so nothing after it runs in this
                    // request.
                    Server.Transfer("/Login/Default.aspx");
                    return;
                }
                else
                {
                    Session["FromHTTP"] = "";
                }
            }

            // The website index comes from session key "WebSiteID"; Convert.ToInt32 turns a
            // missing (null) value into 0.
            if (!Global_asax.WebSiteSettings[Convert.ToInt32(Session["WebSiteID"])].OneNoteClassNotebookLicense)
            {
                Session["ErrorMessage"] = Global_asax.SetErrorMessage(6);
                // Redirect with false lets the request go on. CompleteRequest skips the remaining
                // pipeline stages, while return leaves only this method, not Page_Load.
                Response.Redirect("/ErrorMessage.aspx", false);
                Context.ApplicationInstance.CompleteRequest();
                return;
            }
        }

        private void PopulateDrives()
        {
            UserVariables uv = (UserVariables)Session["UserVariables"];

            System.Data.DataTable dtDrives = new System.Data.DataTable();
            dtDrives.Columns.Add("URL", typeof(string));
            dtDrives.Columns.Add("Title", typeof(string));
            dtDrives.Columns.Add("Active", typeof(bool));

            // The using block closes the connection once all rows have been read.
            using (SqlConnection conn = Global_asax.userManagement.Connect2SQLServerNoErrorHandling())
            {
                // The query looks up the user's first non-null UPN once and attaches it to every
                // row. UNION merges the learner and teacher lists and drops identical rows, so a
                // notebook where the user is both appears once. Only created notebooks with a URL
                // are returned. Active is 1 when NotActive is null, and active notebooks sort
                // first, then by title.
                SqlCommand SQLDrivesCmd = new SqlCommand(@"
Declare @username as nvarchar(100) = @userNameParam
Declare @upn as nvarchar(100) = (select top 1 upn from LiveAtEdu_Users where UserName = @username and upn is not null)

Select Office365OneNoteClassNotebooks.oneNoteWebUrl, Office365OneNoteClassNotebooks.Title, @upn as upn
, Convert(bit, (Case When Office365OneNoteClassNotebooks.NotActive Is Null Then 1 Else 0 End)) As Active
From Office365OneNoteClassNotebooks
Join Office365OneNoteClassNotebookXRef_Learners_OneNoteClassNotebook On Office365OneNoteClassNotebooks.ID = Office365OneNoteClassNotebookXRef_Learners_OneNoteClassNotebook.Office365OneNoteClassNotebook_ID
Join Office365OneNoteClassNotebook_Learners On Office365OneNoteClassNotebookXRef_Learners_OneNoteClassNotebook.Office365OneNoteClassNotebook_Learners_ID = Office365OneNoteClassNotebook_Learners.ID
Where
Office365OneNoteClassNotebooks.oneNoteWebUrl is not null
And Office365OneNoteClassNotebooks.IsCreated = 'True'
And Office365OneNoteClassNotebook_Learners.UserName = @username

UNION

Select Office365OneNoteClassNotebooks.oneNoteWebUrl, Office365OneNoteClassNotebooks.Title, @upn as upn
, Convert(bit, (Case When Office365OneNoteClassNotebooks.NotActive Is Null Then 1 Else 0 End)) As Active
From Office365OneNoteClassNotebooks
Join Office365OneNoteClassNotebookXRef_Teachers_OneNoteClassNotebook On Office365OneNoteClassNotebooks.ID = Office365OneNoteClassNotebookXRef_Teachers_OneNoteClassNotebook.Office365OneNoteClassNotebook_ID
Join Office365OneNoteClassNotebook_Teachers On Office365OneNoteClassNotebookXRef_Teachers_OneNoteClassNotebook.Office365OneNoteClassNotebook_Teachers_ID = Office365OneNoteClassNotebook_Teachers.ID
Where
Office365OneNoteClassNotebooks.oneNoteWebUrl is not null
And Office365OneNoteClassNotebooks.IsCreated = 'True'
And Office365OneNoteClassNotebook_Teachers.UserName = @username

Order By active desc, Title
", conn);
                // A null user name is sent as an empty string, so the parameter always carries a
                // value.
                SQLDrivesCmd.Parameters.AddWithValue("@userNameParam", uv.UserName ?? "");
                SqlDataReader SQLDrivesDR = SQLDrivesCmd.ExecuteReader();


                while (SQLDrivesDR.Read())
                {
                    string oneNoteWebUrl;
                    // upn is the same for every row, so either every URL is converted or none is.
                    if (SQLDrivesDR["upn"] != DBNull.Value)
                    {
                        oneNoteWebUrl = Global_asax.ConvertURLToMSSSOUrl(Convert.ToString(SQLDrivesDR["oneNoteWebUrl"]), uv.WebSiteID, Convert.ToString(SQLDrivesDR["upn"]));
                    }
                    else
                    {
                        oneNoteWebUrl = Convert.ToString(SQLDrivesDR["oneNoteWebUrl"]);
                    }
                    // Values follow the table's column order: URL, Title, Active.
                    dtDrives.Rows.Add(oneNoteWebUrl, SQLDrivesDR["Title"], SQLDrivesDR["Active"]);
                }

            }

            GridListView.DataSource = dtDrives;
            GridListView.DataBind();
        }
    }
}
