/*
 * Serves a global-administrator page for managing single sign-on configuration in three layers:
 * named groups (SSOSettings rows) chosen in ddlSSOSettings, identity-provider entries (SSOSetting
 * rows) tied to a group through link rows in SSOSettings_SSOSetting, and websites
 * (UMSWebGeneralSettings rows) that point at one group. Page_Load checks access and fills the
 * dropdowns on the first request. The group buttons create, delete or open a group, after which
 * PopulateSPmenu binds that group's entries to the listOfSSO repeater. Entries are edited in the
 * sso_idp panel, filled either from a stored row by listOfSSO_ItemCommand or from type presets by
 * setSSOSettingsToType, and written back by btnSaveSP_Click, where the hidden hfvID field chooses
 * between update and insert. Each database call site opens its own connection through
 * Global_asax.userManagement and runs parameterized SQL.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Microsoft.Data.SqlClient;
using ELDANOR.Data.Models;

namespace FenvoRo
{
    public class SSOSettingsPage : ELDANORPage
    {
        /// <summary>
        /// Wrapper around the whole configuration UI; Page_Load hides it when the current website's
        /// settings lack the SSO license flag.
        /// </summary>
        protected HtmlGenericControl mainSSOConfig;
        protected DropDownList ddlSSOSettings;
        protected Button btnAddSSO;
        protected Button btnEditSSO;
        protected Button btnDeleteSSO;
        protected Button btnAddToWebsite;
        /// <summary>
        /// Panel that lists the selected group's entries; btnEditSSO_Click shows it and
        /// btnSaveSSO_Click hides it again.
        /// </summary>
        protected HtmlGenericControl sso_idp_settings;
        protected Label lblNewSSOTitle;
        /// <summary>
        /// Shows the selected group's description. ClearTextFields skips this box by ID, so it
        /// keeps its text while the entry form is cleared.
        /// </summary>
        protected TextBox txtSSODescription;
        protected Repeater listOfSSO;
        protected Button btnAddSP;
        protected Button btnSaveSSO;
        /// <summary>
        /// Entry editor panel, shown for adding or editing one SSOSetting row and hidden after a
        /// save, a cancel or a delete.
        /// </summary>
        protected HtmlGenericControl sso_idp;
        protected Label lblSSOinstanceHeader;
        /// <summary>
        /// ID of the SSOSetting row being edited. An empty or null value makes the next
        /// btnSaveSP_Click insert a new row instead of updating one.
        /// </summary>
        protected HiddenField hfvID;
        protected TextBox txtSPdescription;
        protected TextBox txtName;
        protected DropDownList ddlSSOType;
        protected CheckBox chkSignAuthnRequest;
        protected CheckBox chkWantSAMLResponseSigned;
        protected CheckBox chkWantAssertionSigned;
        protected CheckBox chkWantAssertionEncrypted;
        protected TextBox txtSingleSignOnServiceUrl;
        protected TextBox txtSingleLogoutServiceUrl;
        protected TextBox txtPartnerCertificateFile;
        protected TextBox txtLocalCertificateFile;
        protected TextBox txtLocalCertificatePassword;
        protected TextBox txtSingleLogoutServiceBinding;
        protected CheckBox chkSignLogoutRequest;
        protected CheckBox chkSignLogoutResponse;
        protected CheckBox chkWantLogoutRequestSigned;
        protected CheckBox chkWantLogoutResponseSigned;
        protected Button btnSaveSP;
        protected Button btnCancelSP;
        /// <summary>
        /// Client-side popup windows, opened by startup scripts registered in btnAddSSO_Click and
        /// btnAddToWebsite_Click.
        /// </summary>
        protected Telerik.Web.UI.RadWindow CreateNewSettingsWindow;
        protected TextBox txtSettingsName;
        protected Button btnCreateSetting;
        protected Button btnCancelSetting;
        protected Telerik.Web.UI.RadWindow AddToWebsite;
        protected Label lblAddToWebsiteHeader;
        /// <summary>
        /// Lists the websites already using the selected group; its delete command is handled in
        /// radWebsites_ItemCommand.
        /// </summary>
        protected Telerik.Web.UI.RadListView radWebsites;
        protected DropDownList ddlWebsites;
        protected Button btnAddWebsite;
        protected Button btnCancelWebsite;

        /// <summary>
        /// Attaches Page_Load to the Load event here, so the access check runs on every request,
        /// postbacks included.
        /// </summary>
        public SSOSettingsPage()
            : base(true)
        {
            Load += new EventHandler(Page_Load);
        }
        protected void Page_Load(object sender, EventArgs e)
        {
            // UserVariables is only in the session after login. Without it, the requested path is
            // stored in FromHTTP and the request is handed to the login page.
            var uservars = (UserVariables)Session["UserVariables"];
            if (uservars == null)
            {
                Session["FromHTTP"] = HttpContext.Current.Request.Url.AbsolutePath;
                Server.Transfer("/Login/Default.aspx");
                return;
            }
            // Users who are not global administrators are transferred to the logged-in start page;
            // Server.Transfer ends execution of this page.
            if (uservars.GlobalAdmin == false)
            {
                Server.Transfer("/LoggedIn/Default.aspx");
            }
            // Dropdowns are filled only on the first request. On postbacks their items come back
            // from view state, and refilling them here would reset the user's selection.
            if (!Page.IsPostBack)
            {
                // The license flag comes from the per-website settings cached in Global_asax,
                // keyed by the user's WebSiteID.
                if (Global_asax.WebSiteSettings[uservars.WebSiteID].ssoLicense)
                {
                    PopulateSingleSignOnOptions();
                    PopulateSSOTypes();
                }
                else
                {
                    mainSSOConfig.Visible = false;
                }
            }
        }
        /// <summary>
        /// Starts a new entry. Clearing hfvID sends the next save down the insert branch, and
        /// setSSOSettingsToType clears the form and fills in presets for the currently selected
        /// type.
        /// </summary>
        protected void btnAddSP_Click(object sender, EventArgs e)
        {
            hfvID.Value = null;
            sso_idp.Visible = true;
            setSSOSettingsToType();
        }
        protected void btnAddSSO_Click(object sender, EventArgs e)
        {
            // Opens the create-group window once the ASP.NET AJAX client application has loaded.
            // The function removes itself from the load event, so later partial postbacks do not
            // reopen the window.
            string script = "function f(){$find(\"" + CreateNewSettingsWindow.ClientID + "\").show(); Sys.Application.remove_load(f);}Sys.Application.add_load(f);";
            ScriptManager.RegisterStartupScript(Page, Page.GetType(), "key", script, true);
        }
        protected void btnAddToWebsite_Click(object sender, EventArgs e)
        {
            // Value 0 is the fixed "None" item added by PopulateSingleSignOnOptions, which means
            // no group is selected.
            if (ddlSSOSettings.SelectedValue == "0")
            {
                return;
            }

            lblAddToWebsiteHeader.Text = $"Select a website to add \"{ddlSSOSettings.SelectedItem.Text}\".";

            // Websites currently pointing at the selected group, or null when there are none.
            var radWebsiteDatasource = getWebsiteInfoFromSSOSettingsID();

            radWebsites.DataSource = radWebsiteDatasource;
            radWebsites.DataBind();

            // The dropdown lists every website, including ones already assigned to this or another
            // group.
            PopulateWebsiteDropdown();
            // Uses the same self-removing load handler as btnAddSSO_Click, registered under its
            // own key so both scripts can coexist.
            string activateWindowScript = "function f(){$find(\"" + AddToWebsite.ClientID + "\").show(); Sys.Application.remove_load(f);}Sys.Application.add_load(f);";
            ScriptManager.RegisterStartupScript(Page, Page.GetType(), "AddToWebsite", activateWindowScript, true);

        }
        /// <summary>
        /// Points the website chosen in ddlWebsites at the selected group by setting its single
        /// SSOSettings_ID column. A website therefore holds at most one group, and this replaces
        /// any earlier assignment.
        /// </summary>
        protected void btnAddWebsite_Click(object sender, EventArgs e)
        {
            using (SqlConnection conn = Global_asax.userManagement.Connect2SQLServerNoErrorHandling(""))
            {
                SqlCommand command = new SqlCommand("UPDATE UMSWebGeneralSettings SET SSOSettings_ID = @SSOSettingsID where ID = @WebsiteID", conn);

                command.Parameters.AddWithValue("SSOSettingsID", ddlSSOSettings.SelectedItem.Value);
                command.Parameters.AddWithValue("WebsiteID", ddlWebsites.SelectedItem.Value);

                command.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// Discards the entry form. Every text box on the page except txtSSODescription is emptied
        /// and every check box is unchecked, then the editor is hidden.
        /// </summary>
        protected void btnCancelSP_Click(object sender, EventArgs e)
        {
            Control ctrl = Page;
            ClearTextFields(ctrl);
            Page = (Page)ctrl;
            sso_idp.Visible = false;
        }
        protected void btnCreateSetting_Click(object sender, EventArgs e)
        {
            // An empty name is ignored. Otherwise a new SSOSettings row is inserted with the name
            // as its Description, and the group dropdown is rebuilt so the new group appears.
            if (!String.IsNullOrEmpty(txtSettingsName.Text))
            {
                using (SqlConnection conn = Global_asax.userManagement.Connect2SQLServerNoErrorHandling(""))
                {
                    SqlCommand command = new SqlCommand("INSERT INTO SSOSettings (Description) VALUES (@Description)", conn);

                    command.Parameters.AddWithValue("Description", txtSettingsName.Text);

                    command.ExecuteNonQuery();
                }
                PopulateSingleSignOnOptions();
            }
        }
        protected void btnDeleteSSO_Click(object sender, EventArgs e)
        {
            if (ddlSSOSettings.SelectedValue == "0")
            {
                return;
            }

            using (SqlConnection conn = Global_asax.userManagement.Connect2SQLServerNoErrorHandling(""))
            {
                // The batch deletes the group row, then deletes every SSOSetting row that no
                // longer has any link row in SSOSettings_SSOSetting.
                SqlCommand command = new SqlCommand(@"
DELETE FROM SSOSettings WHERE ID = @SSOSettingsID

Delete SSOSetting Where ID Not In (Select SSOSetting_ID From SSOSettings_SSOSetting)
", conn);

                command.Parameters.AddWithValue("SSOSettingsID", ddlSSOSettings.SelectedValue);

                command.ExecuteNonQuery();
            }

            // Rebuilds the dropdown so the deleted group no longer appears.
            PopulateSingleSignOnOptions();
        }
        /// <summary>
        /// Locks the group choice while its entries are edited. The dropdown and the add and edit
        /// buttons stay disabled until btnSaveSSO_Click turns them back on, so PopulateSPmenu and
        /// the entry save keep reading the same ddlSSOSettings.SelectedValue.
        /// </summary>
        protected void btnEditSSO_Click(object sender, EventArgs e)
        {
            if (ddlSSOSettings.SelectedValue == "0")
            {
                return;
            }

            PopulateSPmenu();
            ddlSSOSettings.Enabled = false;
            btnAddSSO.Enabled = false;
            btnEditSSO.Enabled = false;
            sso_idp_settings.Visible = true;
        }
        /// <summary>
        /// Writes the entry form to SSOSetting. A non-empty hfvID, set by the edit command, updates
        /// that row; otherwise a new row is inserted and linked to the selected group.
        /// </summary>
        protected void btnSaveSP_Click(object sender, EventArgs e)
        {
            using (SqlConnection conn = Global_asax.userManagement.Connect2SQLServerNoErrorHandling(""))
            {
                SqlCommand command = new SqlCommand();
                command.Connection = conn;

                string sql;

                if (!String.IsNullOrEmpty(hfvID.Value))
                {
                    sql = @"
update SSOSetting
set Description = @Description,
Name = @Name,
SignAuthnRequest = @SignAuthnRequest,
WantSAMLResponseSigned = @WantSAMLResponseSigned,
WantAssertionSigned = @WantAssertionSigned,
WantAssertionEncrypted = @WantAssertionEncrypted,
SingleSignOnServiceUrl = @SingleSignOnServiceUrl,
SingleLogoutServiceUrl = @SingleLogoutServiceUrl,
PartnerCertificateFile = @PartnerCertificateFile,
SSOType_ID = @SSOTypeID,
LocalCertificateFile = @LocalCertificateFile,
LocalCertificatePassword = @LocalCertificatePassword,
SignLogoutRequest = @SignLogoutRequest,
SingleLogoutServiceBinding = @SingleLogoutServiceBinding,
SignLogoutResponse = @SignLogoutResponse,
WantLogoutRequestSigned = @WantLogoutRequestSigned,
WantLogoutResponseSigned = @WantLogoutResponseSigned
where ID = @ID
";
                    command.CommandText = sql;

                    command.Parameters.AddWithValue("Description", txtSPdescription.Text);
                    command.Parameters.AddWithValue("Name", txtName.Text);
                    command.Parameters.AddWithValue("SignAuthnRequest", chkSignAuthnRequest.Checked);
                    command.Parameters.AddWithValue("WantSAMLResponseSigned", chkWantSAMLResponseSigned.Checked);
                    command.Parameters.AddWithValue("WantAssertionSigned", chkWantAssertionSigned.Checked);
                    command.Parameters.AddWithValue("WantAssertionEncrypted", chkWantAssertionEncrypted.Checked);
                    command.Parameters.AddWithValue("SingleSignOnServiceUrl", txtSingleSignOnServiceUrl.Text);
                    command.Parameters.AddWithValue("SingleLogoutServiceUrl", txtSingleLogoutServiceUrl.Text);
                    command.Parameters.AddWithValue("PartnerCertificateFile", txtPartnerCertificateFile.Text);
                    // Dropdown values are SSOType IDs loaded by PopulateSSOTypes. An empty
                    // selection gives "", and Convert.ToInt32 throws a FormatException on it.
                    command.Parameters.AddWithValue("SSOTypeID", Convert.ToInt32(ddlSSOType.SelectedValue));
                    command.Parameters.AddWithValue("LocalCertificateFile", txtLocalCertificateFile.Text);
                    // The password is stored encrypted through userManagement.
                    // listOfSSO_ItemCommand reverses this with GetDecryptedValue when it loads the
                    // row for editing.
                    command.Parameters.AddWithValue("LocalCertificatePassword", Global_asax.userManagement.SetEncryptedValue(txtLocalCertificatePassword.Text));
                    command.Parameters.AddWithValue("SignLogoutRequest", chkSignLogoutRequest.Checked);
                    command.Parameters.AddWithValue("SingleLogoutServiceBinding", txtSingleLogoutServiceBinding.Text);
                    command.Parameters.AddWithValue("SignLogoutResponse", chkSignLogoutResponse.Checked);
                    command.Parameters.AddWithValue("WantLogoutRequestSigned", chkWantLogoutRequestSigned.Checked);
                    command.Parameters.AddWithValue("WantLogoutResponseSigned", chkWantLogoutResponseSigned.Checked);
                    command.Parameters.AddWithValue("ID", Convert.ToInt32(hfvID.Value));
                }
                else
                {
                    // The batch inserts the entry, then adds a link row for the selected group,
                    // taking the new SSOSetting ID from SCOPE_IDENTITY() in the same scope. The
                    // link row starts with Enable and Force both set to 0.
                    sql = @"
Insert into SSOSetting (
    Description,
    Name,
    SignAuthnRequest,
    WantSAMLResponseSigned,
    WantAssertionSigned,
    WantAssertionEncrypted,
    SingleSignOnServiceUrl,
    SingleLogoutServiceUrl,
    PartnerCertificateFile,
    SSOType_ID,
    LocalCertificateFile,
    LocalCertificatePassword,
    SignLogoutRequest,
    SingleLogoutServiceBinding,
    SignLogoutResponse,
    WantLogoutRequestSigned,
    WantLogoutResponseSigned)
values
(   @Description,
    @Name,
    @SignAuthnRequest,
    @WantSAMLResponseSigned,
    @WantAssertionSigned,
    @WantAssertionEncrypted,
    @SingleSignOnServiceUrl,
    @SingleLogoutServiceUrl,
    @PartnerCertificateFile,
    @SSOType_ID,
    @LocalCertificateFile,
    @LocalCertificatePassword,
    @SignLogoutRequest,
    @SingleLogoutServiceBinding,
    @SignLogoutResponse,
    @WantLogoutRequestSigned,
    @WantLogoutResponseSigned)

insert into SSOSettings_SSOSetting (SSOSettings_ID, SSOSetting_ID, Enable, Force)
values
(@SSOSettingsID, SCOPE_IDENTITY(), 0, 0)
";
                    command.CommandText = sql;

                    command.Parameters.AddWithValue("Description", txtSPdescription.Text);
                    command.Parameters.AddWithValue("Name", txtName.Text);
                    command.Parameters.AddWithValue("SignAuthnRequest", chkSignAuthnRequest.Checked);
                    command.Parameters.AddWithValue("WantSAMLResponseSigned", chkWantSAMLResponseSigned.Checked);
                    command.Parameters.AddWithValue("WantAssertionSigned", chkWantAssertionSigned.Checked);
                    command.Parameters.AddWithValue("WantAssertionEncrypted", chkWantAssertionEncrypted.Checked);
                    command.Parameters.AddWithValue("SingleSignOnServiceUrl", txtSingleSignOnServiceUrl.Text);
                    command.Parameters.AddWithValue("SingleLogoutServiceUrl", txtSingleLogoutServiceUrl.Text);
                    command.Parameters.AddWithValue("PartnerCertificateFile", txtPartnerCertificateFile.Text);
                    // The insert SQL names this parameter @SSOType_ID, while the update branch
                    // uses @SSOTypeID; each name matches its own SQL text.
                    command.Parameters.AddWithValue("SSOType_ID", Convert.ToInt32(ddlSSOType.SelectedValue));
                    command.Parameters.AddWithValue("LocalCertificateFile", txtLocalCertificateFile.Text);
                    command.Parameters.AddWithValue("LocalCertificatePassword", Global_asax.userManagement.SetEncryptedValue(txtLocalCertificatePassword.Text));
                    command.Parameters.AddWithValue("SignLogoutRequest", chkSignLogoutRequest.Checked);
                    command.Parameters.AddWithValue("SingleLogoutServiceBinding", txtSingleLogoutServiceBinding.Text);
                    command.Parameters.AddWithValue("SignLogoutResponse", chkSignLogoutResponse.Checked);
                    command.Parameters.AddWithValue("WantLogoutRequestSigned", chkWantLogoutRequestSigned.Checked);
                    command.Parameters.AddWithValue("WantLogoutResponseSigned", chkWantLogoutResponseSigned.Checked);
                    // Group ID for the new link row, read from the dropdown that btnEditSSO_Click
                    // locked.
                    command.Parameters.AddWithValue("SSOSettingsID", Convert.ToInt32(ddlSSOSettings.SelectedValue));
                }

                // ExecuteNonQuery returns the number of affected rows. Zero means the update
                // matched no row, and then the form stays open with its values.
                if (command.ExecuteNonQuery() != 0)
                {
                    // On success the form is cleared and hidden, and the entry list is rebound so
                    // the change shows.
                    Control ctrl = Page;
                    ClearTextFields(ctrl);
                    Page = (Page)ctrl;
                    sso_idp.Visible = false;
                    PopulateSPmenu();
                }
            }
        }
        /// <summary>
        /// Ends group editing without touching the database, because each entry was already saved
        /// on its own. It only unlocks the group controls and hides both panels.
        /// </summary>
        protected void btnSaveSSO_Click(object sender, EventArgs e)
        {
            ddlSSOSettings.Enabled = true;
            btnAddSSO.Enabled = true;
            btnEditSSO.Enabled = true;
            sso_idp_settings.Visible = false;
            sso_idp.Visible = false;

        }
        /// <summary>
        /// Walks the control tree below ctrl recursively, emptying every TextBox except
        /// txtSSODescription and unchecking every CheckBox, which includes RadioButton because it
        /// derives from CheckBox. Starting from the Page, it also reaches boxes outside the entry
        /// form, such as txtSettingsName. A HiddenField is not a TextBox, so hfvID keeps its value.
        /// </summary>
        private void ClearTextFields(Control ctrl)
        {
            foreach (Control c in ctrl.Controls)
            {
                var tb = c as TextBox;
                if (tb != null)
                {
                    // Skipped by ID so the selected group's description stays visible.
                    if (tb.ID == "txtSSODescription") continue;
                    tb.Text = string.Empty;
                }
                var cb = c as CheckBox;
                if (cb != null)
                {
                    cb.Checked = false;

                }
                // Recurses into any control that has children, including naming containers such as
                // repeater items and panels.
                if (c.Controls.Count > 0)
                {
                    this.ClearTextFields(c);
                }
            }

        }
        /// <summary>
        /// Changing the type resets the form to that type's presets and discards whatever was
        /// typed.
        /// </summary>
        protected void ddlSSOType_SelectedIndexChanged(object sender, EventArgs e)
        {
            setSSOSettingsToType();
        }
        /// <summary>
        /// Returns the websites whose SSOSettings_ID equals the selected group, as id and name
        /// pairs. When no website matches it returns null rather than an empty list, and
        /// btnAddToWebsite_Click binds that null to radWebsites.
        /// </summary>
        private List<ELDANORWebsites> getWebsiteInfoFromSSOSettingsID()
        {
            using (SqlConnection conn = Global_asax.userManagement.Connect2SQLServerNoErrorHandling(""))
            {


                List<ELDANORWebsites> resultinator = new List<ELDANORWebsites>();
                SqlCommand command = new SqlCommand(@"
select SSOSettings.Description, UMSWebGeneralSettings.DisplayName, UMSWebGeneralSettings.ID
from UMSWebGeneralSettings
join SSOSettings on UMSWebGeneralSettings.SSOSettings_ID = SSOSettings.ID
where
SSOSettings.ID = @SSOSettingsID
", conn);

                command.Parameters.AddWithValue("SSOSettingsID", ddlSSOSettings.SelectedItem.Value);
                SqlDataReader reader = command.ExecuteReader();
                if (reader.HasRows)
                {
                    while (reader.Read())
                    {
                        // reader["id"] finds the ID column because SqlDataReader falls back to a
                        // case-insensitive match on column names.
                        ELDANORWebsites data = new ELDANORWebsites()
                        {
                            id = Convert.ToInt32(reader["id"]),
                            WebsiteName = Convert.ToString(reader["DisplayName"])
                        };
                        resultinator.Add(data);
                    }
                }
                else
                {
                    reader.Close();
                    return null;
                }
                reader.Close();
                return resultinator;
            }
        }
        /// <summary>
        /// Handles the per-entry buttons in the repeater: CommandArgument carries the SSOSetting ID
        /// and CommandName the action. After any handled command the list is rebound, so deletions
        /// and flag changes show.
        /// </summary>
        protected void listOfSSO_ItemCommand(object source, RepeaterCommandEventArgs e)
        {
            object id = e.CommandArgument;
            string cmd = e.CommandName;

            SqlDataReader reader;
            using (SqlConnection conn = Global_asax.userManagement.Connect2SQLServerNoErrorHandling(""))
            {
                switch (cmd ?? "")
                {
                    // Loads one SSOSetting row into the form and stores its ID in hfvID, so the
                    // next save updates that row.
                    case "edit":
                        SqlCommand editCommand = new SqlCommand("SELECT * FROM SSOSetting where ID = @ID", conn);
                        editCommand.Parameters.AddWithValue("ID", id);
                        reader = editCommand.ExecuteReader();
                        reader.Read();

                        // A DBNull text column becomes an empty string in its text box.
                        txtSPdescription.Text = Convert.ToString(reader["Description"] == DBNull.Value ? "" : reader["Description"]);
                        txtName.Text = Convert.ToString(reader["Name"] == DBNull.Value ? "" : reader["Name"]);
                        ddlSSOType.SelectedValue = Convert.ToString(reader["SSOType_ID"] == DBNull.Value ? "" : reader["SSOType_ID"]);
                        chkSignAuthnRequest.Checked = Convert.ToBoolean(reader["SignAuthnRequest"] == DBNull.Value ? "" : reader["SignAuthnRequest"]);
                        chkWantSAMLResponseSigned.Checked = Convert.ToBoolean(reader["WantSAMLResponseSigned"] == DBNull.Value ? "" : reader["WantSAMLResponseSigned"]);
                        chkWantAssertionSigned.Checked = Convert.ToBoolean(reader["WantAssertionSigned"] == DBNull.Value ? "" : reader["WantAssertionSigned"]);
                        chkWantAssertionEncrypted.Checked = Convert.ToBoolean(reader["WantAssertionEncrypted"] == DBNull.Value ? "" : reader["WantAssertionEncrypted"]);
                        txtSingleSignOnServiceUrl.Text = Convert.ToString(reader["SingleSignOnServiceUrl"] == DBNull.Value ? "" : reader["SingleSignOnServiceUrl"]);
                        txtSingleLogoutServiceUrl.Text = Convert.ToString(reader["SingleLogoutServiceUrl"] == DBNull.Value ? "" : reader["SingleLogoutServiceUrl"]);
                        txtPartnerCertificateFile.Text = Convert.ToString(reader["PartnerCertificateFile"] == DBNull.Value ? "" : reader["PartnerCertificateFile"]);
                        txtLocalCertificateFile.Text = Convert.ToString(reader["LocalCertificateFile"] == DBNull.Value ? "" : reader["LocalCertificateFile"]);
                        // Decrypts the stored password for display, the counterpart of
                        // SetEncryptedValue in btnSaveSP_Click.
                        txtLocalCertificatePassword.Text = Convert.ToString(reader["LocalCertificatePassword"] == DBNull.Value ? "" : Global_asax.userManagement.GetDecryptedValue(reader["LocalCertificatePassword"].ToString()));
                        txtSingleLogoutServiceBinding.Text = Convert.ToString(reader["SingleLogoutServiceBinding"] == DBNull.Value ? "" : reader["SingleLogoutServiceBinding"]);
                        chkSignLogoutRequest.Checked = Convert.ToBoolean(reader["SignLogoutRequest"] == DBNull.Value ? "" : reader["SignLogoutRequest"]);
                        chkSignLogoutResponse.Checked = Convert.ToBoolean(reader["SignLogoutResponse"] == DBNull.Value ? "" : reader["SignLogoutResponse"]);
                        chkWantLogoutRequestSigned.Checked = Convert.ToBoolean(reader["WantLogoutRequestSigned"] == DBNull.Value ? "" : reader["WantLogoutRequestSigned"]);
                        chkWantLogoutResponseSigned.Checked = Convert.ToBoolean(reader["WantLogoutResponseSigned"] == DBNull.Value ? "" : reader["WantLogoutResponseSigned"]);
                        hfvID.Value = Convert.ToString(reader["ID"] == DBNull.Value ? "" : reader["ID"]);

                        reader.Close();

                        sso_idp.Visible = true;
                        break;

                    // Deletes the SSOSetting row by ID and hides the editor in case it was showing
                    // this entry.
                    case "delete":
                        SqlCommand deleteCommand = new SqlCommand("DELETE FROM SSOSetting where ID = @ID", conn);
                        deleteCommand.Parameters.AddWithValue("ID", id);
                        deleteCommand.ExecuteNonQuery();
                        sso_idp.Visible = false;
                        break;

                    // The Enable and Force flags live on the link rows. These four commands filter
                    // only on SSOSetting_ID, so they change the entry's links in every group it
                    // belongs to.
                    case "enable":
                        SqlCommand enableCommand = new SqlCommand("update SSOSettings_SSOSetting set Enable = 'True' where SSOSetting_ID = @ID", conn);
                        enableCommand.Parameters.AddWithValue("ID", id);
                        enableCommand.ExecuteNonQuery();
                        break;

                    case "force":
                        SqlCommand forceCommand = new SqlCommand("update SSOSettings_SSOSetting set Force = 'True' where SSOSetting_ID = @ID", conn);
                        forceCommand.Parameters.AddWithValue("ID", id);
                        forceCommand.ExecuteNonQuery();
                        break;

                    case "disable":
                        SqlCommand disableCommand = new SqlCommand("update SSOSettings_SSOSetting set Enable = 'False' where SSOSetting_ID = @ID", conn);
                        disableCommand.Parameters.AddWithValue("ID", id);
                        disableCommand.ExecuteNonQuery();
                        break;

                    case "noforce":
                        SqlCommand noforceCommand = new SqlCommand("update SSOSettings_SSOSetting set Force = 'False' where SSOSetting_ID = @ID", conn);
                        noforceCommand.Parameters.AddWithValue("ID", id);
                        noforceCommand.ExecuteNonQuery();
                        break;

                    // Opens the entry's metadata page in a new browser window, with the ID
                    // appended to the query string.
                    case "meta":
                        string url = "/sso/metadata.aspx?id=" + id;
                        ScriptManager.RegisterStartupScript(Page, Page.GetType(), "popup", "window.open('" + url + "','_blank');", true);
                        break;

                    // Unknown command names throw, so a new repeater button needs a matching case
                    // here.
                    default:
                        throw new Exception("Case not found: " + cmd);
                }
            }

            PopulateSPmenu();
        }

        /// <summary>
        /// Rebuilds the group dropdown with a fixed "None" item of value 0, which the handlers
        /// treat as no selection, followed by one item per SSOSettings row with Description as text
        /// and ID as value.
        /// </summary>
        private void PopulateSingleSignOnOptions()
        {
            ddlSSOSettings.Items.Clear();
            ddlSSOSettings.Items.Add(new ListItem() { Text = "None", Value = "0" });

            using (SqlConnection conn = Global_asax.userManagement.Connect2SQLServerNoErrorHandling(""))
            {
                SqlDataReader reader = new SqlCommand("select * from SSOSettings", conn).ExecuteReader();
                while (reader.Read())
                {
                    ddlSSOSettings.Items.Add(new ListItem() { Text = Convert.ToString(reader["Description"]), Value = Convert.ToString(reader["ID"]) });
                }
                reader.Close();
            }
        }
        /// <summary>
        /// Runs two queries in one batch, so Fill creates two tables: Tables[0] holds the group's
        /// description, and Tables[1] holds its entries joined through SSOSettings_SSOSetting with
        /// their Enable and Force flags. If no group row matches, for example for the "None" item
        /// with ID 0, Tables[0] is empty, nothing is rebound and the repeater keeps its previous
        /// contents.
        /// </summary>
        private void PopulateSPmenu()
        {
            using (SqlConnection conn = Global_asax.userManagement.Connect2SQLServerNoErrorHandling(""))
            using (SqlDataAdapter ad = new SqlDataAdapter(new SqlCommand(@"
select description from SSOSettings where ID = @SSOSettingsID

Select SSOSetting.id, SSOSetting.description, SSOSettings_SSOSetting.Enable, SSOSettings_SSOSetting.Force
From SSOSettings
Join SSOSettings_SSOSetting On (SSOSettings_SSOSetting.SSOSettings_ID = SSOSettings.ID)
Join SSOSetting On (SSOSettings_SSOSetting.SSOSetting_ID = SSOSetting.ID)
Where
(SSOSettings.ID = @SSOSettingsID)
", conn)))
            {
                ad.SelectCommand.Parameters.AddWithValue("SSOSettingsID", ddlSSOSettings.SelectedValue);
                DataSet ds = new DataSet();
                ad.Fill(ds);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    txtSSODescription.Text = Convert.ToString(ds.Tables[0].Rows[0]["description"]);
                    listOfSSO.DataSource = ds.Tables[1];
                    listOfSSO.DataBind();
                }
            }
        }
        /// <summary>
        /// Fills the type dropdown from SSOType, ordered by description. Items are appended without
        /// clearing first, and Page_Load calls this only on the first request.
        /// </summary>
        private void PopulateSSOTypes()
        {
            using (SqlConnection conn = Global_asax.userManagement.Connect2SQLServerNoErrorHandling(""))
            {
                SqlDataReader reader = new SqlCommand("select * from SSOType order by Description", conn).ExecuteReader();
                while (reader.Read())
                {
                    ddlSSOType.Items.Add(new ListItem() { Text = Convert.ToString(reader["Description"]), Value = Convert.ToString(reader["ID"]) });
                }
                reader.Close();
            }
        }
        /// <summary>
        /// Clears ddlWebsites and refills it with every website, DisplayName as text and ID as
        /// value.
        /// </summary>
        private void PopulateWebsiteDropdown()
        {
            ddlWebsites.Items.Clear();
            using (SqlConnection conn = Global_asax.userManagement.Connect2SQLServerNoErrorHandling(""))
            {
                SqlDataReader reader = new SqlCommand("SELECT DisplayName, ID FROM UMSWebGeneralSettings", conn).ExecuteReader();
                while (reader.Read())
                {
                    ddlWebsites.Items.Add(new ListItem()
                    {
                        Text = Convert.ToString(reader["DisplayName"]),
                        Value = Convert.ToString(reader["ID"])
                    });
                }
                reader.Close();
            }
        }
        /// <summary>
        /// The delete command detaches a website from its group by setting SSOSettings_ID to null;
        /// the website row itself stays. Other command names are ignored.
        /// </summary>
        protected void radWebsites_ItemCommand(object sender, Telerik.Web.UI.RadListViewCommandEventArgs e)
        {
            if (e.CommandName == "delete" && e.CommandArgument != null)
            {
                int deleteID = Convert.ToInt32(e.CommandArgument);
                using (SqlConnection conn = Global_asax.userManagement.Connect2SQLServerNoErrorHandling(""))
                {
                    SqlCommand command = new SqlCommand("UPDATE UMSWebGeneralSettings SET SSOSettings_ID = null Where ID = @id", conn);

                    command.Parameters.AddWithValue("id", deleteID);

                    command.ExecuteNonQuery();
                }
            }
        }
        /// <summary>
        /// Clears the whole form through ClearTextFields, then fills in preset entity name,
        /// endpoint and certificate file values for the selected type, along with the signing check
        /// boxes that type expects. Type 3 leaves everything blank. Type 5 keeps a {TenantID}
        /// placeholder in its text. hfvID is not cleared, so an entry being edited keeps its ID.
        /// </summary>
        private void setSSOSettingsToType()
        {
            Control ctrl = Page;
            ClearTextFields(ctrl);
            Page = (Page)ctrl;
            // Cases compare SSOType ID values as strings. An empty dropdown gives "", which falls
            // to the default case and throws, as does any type ID without a case here.
            switch (ddlSSOType.SelectedValue ?? "")
            {
                case "1":
                    txtName.Text = "https://gapps-sso.emu.dk/simplesaml/saml2/idp/metadata.php";
                    txtSingleSignOnServiceUrl.Text = "https://gapps-sso.emu.dk/simplesaml/saml2/idp/SSOService.php";
                    txtSingleLogoutServiceUrl.Text = "https://gapps-sso.emu.dk/simplesaml/saml2/idp/SingleLogoutService.php";
                    txtPartnerCertificateFile.Text = "E=sso.contact_uni_c.dk_gapps_sso.emu.dk_OU=TAPP_O=UNI_C_C=DK.cer";
                    chkWantSAMLResponseSigned.Checked = true;
                    break;

                case "2":
                    txtName.Text = "http://din.adfs.example/adfs/services/trust";
                    txtSingleSignOnServiceUrl.Text = "https://sso.vendor.example/adfs/ls/";
                    txtSingleLogoutServiceUrl.Text = "https://sso.vendor.example/adfs/ls/";
                    txtPartnerCertificateFile.Text = "ADFS_Signing_sso.vendor.example.cer";
                    break;

                case "4":
                    txtName.Text = "https://wayf.wayf.dk";
                    txtSingleSignOnServiceUrl.Text = "https://wayf.wayf.dk/saml2/idp/SSOService2.php";
                    txtSingleLogoutServiceUrl.Text = "https://wayf.wayf.dk/saml2/idp/SingleLogoutService.php";
                    txtPartnerCertificateFile.Text = "wayf.2016_O=WAYF_C=DK.cer";
                    chkSignAuthnRequest.Checked = true;
                    chkWantSAMLResponseSigned.Checked = true;
                    break;

                case "5":
                    txtName.Text = "https://sts.windows.net/{TenantID}/";
                    txtSingleSignOnServiceUrl.Text = "https://login.microsoftonline.com/{TenantID}/saml2";
                    txtSingleLogoutServiceUrl.Text = "https://login.microsoftonline.com/{TenantID}/saml2";
                    chkSignAuthnRequest.Checked = true;
                    chkWantSAMLResponseSigned.Checked = true;
                    chkSignLogoutRequest.Checked = true;
                    chkWantLogoutResponseSigned.Checked = true;
                    break;

                case "3":
                    break;

                default:
                    throw new Exception("SSO type not supported");
            }
        }
    }
}
