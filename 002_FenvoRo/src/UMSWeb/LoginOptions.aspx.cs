/*
 * Lets a global administrator view and change the site's login settings, the web-timetable
 * authentication switch and the dashboard API keys. Page_Load checks the session user and
 * redirects kiosk-mode and non-admin users; on first load it fills the controls from the cached
 * per-site settings in Global_asax.WebSiteSettings and from the database. Each button handler
 * checks admin rights again from the session before it writes to SQL Server. Creating or deleting
 * a key clears UMSDashboardKeyValidator.keys and then calls PopulateDashboardKeys, which rebinds
 * the repeater and reloads the validator's keys. The timetable handler also copies or deletes a
 * web.config file beside the application.
 */
using Microsoft.Data.SqlClient;
using System;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Collections.Generic;
using System.Threading.Tasks;

using UMS_Web.App_Stuff;

namespace FenvoRo
{
    /// <summary>
    /// Summary description for LoginOptions.
    /// </summary>
    public class LoginOptions : UMSPage
    {
        protected Label lblTitle;
        protected CheckBox chkShowLogoOnLogin;
        protected CheckBox chkSetRememberMe;
        protected CheckBoxList chkAuth;
        protected Label lblAuthResult;
        protected Button btbSetAuth;

        protected HtmlGenericControl AuthWebtimetablePanel;
        protected Label lblWebtimetableHeadline;
        protected CheckBox chkUseAuthForTimetable;
        protected Label lblTimetableResult;
        protected Button btnSetTimetableAuth;

        protected HtmlGenericControl AuthDashboardApiKey;
        protected Label lblUmsDashboardKeysHeader;
        protected TextBox txtUMSDashboardDescription;
        protected Button btnCreateKey;
        protected Repeater DashboardClientKeys;
        protected DropDownList ddlExpires;

        public LoginOptions():
                base(true)
        {
            Load += new EventHandler(Page_Load);
        }
        
        #region links
       
        protected async void Page_Load(object sender, EventArgs e)
        {  
            // The session's UserVariables object drives every check below. When it is null there
            // is no logged-in user, so the current path is saved in FromHTTP and the request is
            // handed to the login page.
            var UserVariablesObject = (ELDANOR.Data.Models.UserVariables)Session["UserVariables"];
            if (UserVariablesObject == null)
            {
                //Go to login page
                Session["FromHTTP"] = System.Web.HttpContext.Current.Request.Url.AbsolutePath;
                Server.Transfer("/Login/Default.aspx");
                return;
            }
            
            // The kiosk check comes before the admin check, so a kiosk-mode session goes to the
            // kiosk page even if it is a global admin. Passing false to Redirect keeps the
            // response from being ended, so the return is what stops the rest of Page_Load.
            if (UserVariablesObject.KioskMode)
            {
                Response.Redirect("/COP/kiosk.aspx", false);
                return;
            }
            
            if (!UserVariablesObject.GlobalAdmin)
            {
                Response.Redirect("/LoggedIn/Default.aspx", false);
                return;
            }


            // Controls are filled only on the first request. On a postback, refilling them from
            // stored values would overwrite the user's edits before the click handlers read them.
            if (!Page.IsPostBack)  // First time loaded
            {
                populateMainAuth();

               
                // Without the WebSchemaLicense the timetable panel is hidden and its checkbox is
                // never loaded from the database.
                if (Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].WebSchemaLicense)
                    await PopulateWebtimetableAuth();
                else
                    AuthWebtimetablePanel.Visible = false;


                await PopulateDashboardKeys();
            }
        }

        #endregion


        #region key mgmt

        protected async void btnDeleteKey_Command(object sender, CommandEventArgs e)
        { 
            if (!IsGlobalAdmin())
                return;
            // The row's CommandArgument is expected to be the numeric key ID; a non-numeric value
            // makes Convert.ToInt32 throw before any SQL runs.
            int Id = Convert.ToInt32(e.CommandArgument);

            string sqlStr = @"Delete From DashboardApiKeys Where ID = @ID";
            using (SqlConnection localSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync())
            {
                using (SqlCommand sqlComm = new SqlCommand(sqlStr, localSQLDBConnection))
                {
                    sqlComm.Parameters.AddWithValue("ID", Id);
                    await sqlComm.ExecuteNonQueryAsync();
                }
            }
            
            // The validator's cached key list is cleared first, and PopulateDashboardKeys then
            // reloads it, so the deleted key stops being accepted.
            UMSDashboardKeyValidator.keys = null;
            await PopulateDashboardKeys();
        }

        #endregion

        #region authentication
        protected async void btbSetAuth_Click(object sender, EventArgs e)
        {
            var UserVariablesObject = (ELDANOR.Data.Models.UserVariables)Session["UserVariables"];
            if (!IsGlobalAdmin())
                return;
            lblAuthResult.Text = "";
            
            // Only the settings row whose ID matches the site's UMSWebGeneralSettings_ID is
            // updated.
            string SQLStr = "\nUpdate UMSWebGeneralSettings\nSet Auth_Forms = @Auth_Forms\n, Auth_WIA = @Auth_WIA\n, ShowRememberMe = @ShowRememberMe\n, ShowLogoOnLogin = @ShowLogoOnLogin\nwhere\nID = @WebsiteId\n";
            
            using (var localSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync())
            {
                using (var sqlComm = new SqlCommand(SQLStr, localSQLDBConnection))
                {
                    // FindByText returns null when no item has that exact text, so the list must
                    // contain items named "Forms" and "Windows" or this line throws.
                    sqlComm.Parameters.AddWithValue("Auth_Forms", chkAuth.Items.FindByText("Forms").Selected);
                    sqlComm.Parameters.AddWithValue("Auth_WIA", chkAuth.Items.FindByText("Windows").Selected);
                    sqlComm.Parameters.AddWithValue("ShowRememberMe", chkSetRememberMe.Checked);
                    sqlComm.Parameters.AddWithValue("ShowLogoOnLogin", chkShowLogoOnLogin.Checked);
                    sqlComm.Parameters.AddWithValue("WebsiteId", Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].UMSWebGeneralSettings_ID);


                    await sqlComm.ExecuteNonQueryAsync();
                }

                // Only the database row changes here. The cached WebSiteSettings entry, which
                // populateMainAuth reads, keeps its old values, hence the message asking for an
                // IIS reset.
                lblAuthResult.Text = Global_asax.GetTranslationText("login_options_saved_run_iisreset");
            }

        }


        protected async void btnCreateKey_Click(object sender, EventArgs e)
        {
            var UserVariablesObject = (ELDANOR.Data.Models.UserVariables)Session["UserVariables"];
            if (!IsGlobalAdmin())
                return;
            // The dropdown value is a number of days, and 0 means the key never expires.
            var numberOfDays = Convert.ToInt32(ddlExpires.SelectedValue);

            using (var localSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync())
            {
                using (SqlCommand sqlComm = 
                    new SqlCommand("Insert INTO DashboardApiKeys (Description, ApiKey, ExpirationDate, CreatedBy) VALUES (@Description, @ApiKey, @ExpirationDate, @CreatedBy)", localSQLDBConnection))
                {
                    sqlComm.Parameters.AddWithValue("Description", txtUMSDashboardDescription.Text);
                    // A GUID with its hyphens removed gives a 32-character hex key.
                    sqlComm.Parameters.AddWithValue("ApiKey", Guid.NewGuid().ToString().Replace("-", ""));
                    // For example, a value of 30 stores today plus 30 days with the time cut off.
                    // A value of 0 stores the latest date DateTime can represent.
                    if (numberOfDays == 0) 
                    {
                        sqlComm.Parameters.AddWithValue("ExpirationDate", DateTime.MaxValue.Date);
                    }
                    else
                    {
                        sqlComm.Parameters.AddWithValue("ExpirationDate", DateTime.Now.AddDays(numberOfDays).Date);
                    }
                    // UserVariablesObject cannot be null here, because IsGlobalAdmin returned
                    // false for a missing session and ended the handler.
                    sqlComm.Parameters.AddWithValue("CreatedBy", UserVariablesObject.UserName);

                    await sqlComm.ExecuteNonQueryAsync();

                }
            }

            UMSDashboardKeyValidator.keys = null;
            await PopulateDashboardKeys();
        }

        #endregion

        #region webtimetable
        protected async void btnSetTimetableAuth_Click(object sender, EventArgs e)
        {
            if (!IsGlobalAdmin())
                return;
            lblTimetableResult.Text = "";

            using (SqlConnection localSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync())
            {
                // There is no WHERE clause, so every row in UMSWebGlobalSettings gets the new
                // flag.
                using (SqlCommand sqlComm = new SqlCommand("Update UMSWebGlobalSettings Set UseAuthForWebTimeTable = @UseAuthForWebTimeTable", localSQLDBConnection))
                {
                    sqlComm.Parameters.AddWithValue("UseAuthForWebTimeTable", chkUseAuthForTimetable.Checked);
                    await sqlComm.ExecuteNonQueryAsync();
                }

                // The database flag is already saved before the file step. If the file step fails,
                // the error text is shown and the return skips the "saved" message.
                try
                {
                    if (chkUseAuthForTimetable.Checked)
                    {
                        // Paths are built from the parent of PrivateBinPath. Enabling copies
                        // sso\web.config into auth\webtimetable only when no file is already
                        // there, and disabling deletes it; File.Delete raises no error when the
                        // file is absent.
                        if (!System.IO.File.Exists(AppDomain.CurrentDomain.SetupInformation.PrivateBinPath + "\\..\\auth\\webtimetable\\web.config"))
                            System.IO.File.Copy(AppDomain.CurrentDomain.SetupInformation.PrivateBinPath + "\\..\\sso\\web.config", AppDomain.CurrentDomain.SetupInformation.PrivateBinPath + "\\..\\auth/webtimetable/web.config");
                    }
                    else
                    {
                        System.IO.File.Delete(AppDomain.CurrentDomain.SetupInformation.PrivateBinPath + "\\..\\auth\\webtimetable\\web.config");
                    }
                }
                catch (Exception ex)
                {
                    lblTimetableResult.Text = Global_asax.GetTranslationText("login_options_not_saved_try_again") + " " + ex.Message;
                    return;
                }
            }
            lblTimetableResult.Text = Global_asax.GetTranslationText("login_options_saved_run_iisreset");
        }
        #endregion


        /// <summary>
        /// Reads every row of DashboardApiKeys into DashboardKeys objects for the repeater, with no
        /// filter on expiry.
        /// </summary>
        private async Task PopulateDashboardKeys()
        {
            List<DashboardKeys> keys = new List<DashboardKeys>();

            using (SqlConnection localSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync())
            {
                string sqlQuery = "Select DashboardApiKeys.ID, Description, ApiKey, ExpirationDate, CreatedBy From DashboardApiKeys";
                using (SqlDataReader objSQLDR = await new SqlCommand(sqlQuery, localSQLDBConnection).ExecuteReaderAsync())
                {
                    while (objSQLDR.Read())
                    {
                        // The direct casts require ID to be an int and ExpirationDate to be a
                        // non-null datetime. A NULL ExpirationDate would throw
                        // InvalidCastException.
                        keys.Add(new DashboardKeys() 
                        { 
                            ID = (int)objSQLDR["ID"],
                            Description = objSQLDR["Description"].ToString(),
                            Key = objSQLDR["ApiKey"].ToString(),
                            ExpirationDate = (DateTime)objSQLDR["ExpirationDate"],
                            CreatedBy = objSQLDR["CreatedBy"].ToString()
                        });
                    }
                }
            }

            DashboardClientKeys.DataSource = keys;
            DashboardClientKeys.DataBind();

            // Runs after the rebind, so the validator's key set matches the list just shown after
            // any create or delete.
            await UMSDashboardKeyValidator.LoadKeys();
        }

        /// <summary>
        /// Reads the session again on each call and returns false when the session has expired, so
        /// the handlers can stop before touching the database.
        /// </summary>
        private bool IsGlobalAdmin()
        {
            var UserVariablesObject = (ELDANOR.Data.Models.UserVariables)Session["UserVariables"];
            return UserVariablesObject != null && UserVariablesObject.GlobalAdmin;
        }

        private void populateMainAuth()
        {
            var UserVariablesObject = (ELDANOR.Data.Models.UserVariables)Session["UserVariables"];
            // Values come from the cached site settings keyed by the session's WebSiteID, not from
            // the database. Both list items must exist, or setting Selected throws.
            ListItem s = chkAuth.Items.FindByText("Forms");
            ListItem c = chkAuth.Items.FindByText("Windows");
            s.Selected = Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].Auth_Forms;
            c.Selected = Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].Auth_WIA;
            chkSetRememberMe.Checked = Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].ShowRememberMe;
            chkShowLogoOnLogin.Checked = Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].ShowLogoOnLogin;
        }

        private async Task PopulateWebtimetableAuth()
        {
            using (SqlConnection localSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync())
            {
                using (SqlDataReader objSQLDR = await new SqlCommand("Select UseAuthForWebTimeTable From UMSWebGlobalSettings", localSQLDBConnection).ExecuteReaderAsync())
                {
                    // Only the first row is read. An empty table hides the panel, and a NULL flag
                    // makes Convert.ToBoolean throw.
                    if (objSQLDR.HasRows)
                    {
                        objSQLDR.Read();
                        chkUseAuthForTimetable.Checked = Convert.ToBoolean(objSQLDR["UseAuthForWebTimeTable"]);
                    }
                    else
                    {
                        AuthWebtimetablePanel.Visible = false;
                    }
                }
            }
        }
    }
}
