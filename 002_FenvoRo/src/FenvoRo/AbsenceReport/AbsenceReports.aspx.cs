/*
 * Runs an administration page for absence email reports. A report is picked from a drop-down, and
 * its content elements are split between an active and an inactive list box; the order of the
 * active list is saved back as the report's design rows. Page_Load turns away users with no
 * session, students, sites without the extended absence license and users who are not global
 * administrators, then fills the drop-downs, lists and settings fields. Session entries carry
 * state between postbacks: SelectedSetting holds the chosen report id, action names the operation
 * waiting in the yes/no dialog, editPageID holds the page being edited, and cssFile/backgroundFile
 * hold the names of freshly uploaded files. Handlers usually open a connection, run one SQL batch,
 * repopulate the controls it affects and report the outcome in a RadWindow that a registered
 * startup script opens on the client.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Microsoft.Data.SqlClient;
using Telerik.Web.UI;
using ELDANOR.Common;
using System.Diagnostics;
using System.Linq;
using ELDANOR.Data.Models;

namespace FenvoRo.AbsenceReports
{
    public partial class AbsenceReports : UMSPage
    {
        /// <summary>
        /// Passes true to the UMSPage base constructor and subscribes Page_Load to Load explicitly,
        /// so Page_Load runs through this subscription.
        /// </summary>
        public AbsenceReports() : base(true)
        {
            this.Load += new EventHandler(Page_Load);
        }
        /// <summary>
        /// Tracks moves between the two list boxes so that btnSaveOrder_Click knows which design
        /// rows to delete. An item moved into ActiveList is marked inserted. An item moved out is
        /// marked deleted only if it was not inserted during this editing round. For example, an
        /// element dragged from inactive to active and back again keeps inserted=True and
        /// deleted=False, so saving issues no DELETE for it.
        /// </summary>
        protected void ActiveList_Transferred(object sender, RadListBoxTransferredEventArgs e)
        {

            foreach (RadListBoxItem Item in e.Items)
            {
                if (e.DestinationListBox.ID == ActiveList.ID)
                {
                    Item.Attributes["inserted"] = Convert.ToString(true);
                    Item.Attributes["deleted"] = Convert.ToString(false);
                }
                else
                {
                    // Convert.ToBoolean turns a missing attribute (null) into false, so items
                    // without the flag count as not inserted.
                    if (!Convert.ToBoolean(Item.Attributes["inserted"]))
                    {
                        Item.Attributes["deleted"] = Convert.ToString(true);
                        Item.Attributes["inserted"] = Convert.ToString(false);
                    }
                }
            }

        }
        /// <summary>
        /// Does all its setup only on the first GET; later postbacks rely on view state and on the
        /// Session entries that the handlers maintain.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            // Pressing Enter in the form submits the save-order button.
            this.Page.Form.DefaultButton = this.btnSaveOrder.UniqueID;

            if (!IsPostBack)
            {


                // Server.Transfer ends the current request. Each later check therefore runs only
                // when every earlier one has passed, and the first failing check sends the user to
                // the login page.
                if (Session["UserName"] == null)
                {

                    // Keeps the requested path in FromHTTP before leaving. The else branch clears
                    // it once the user is known.
                    Session["FromHTTP"] = HttpContext.Current.Request.Url.AbsolutePath;
                    Server.Transfer("/Login/Default.aspx");
                    return;

                }
                else
                {
                    Session["FromHTTP"] = "";
                    // Assumes UserVariables is present whenever UserName is set. It supplies the
                    // user type, site id, admin flag and language used below and in most other
                    // methods.
                    UserVariables userVariables = (UserVariables)Session["UserVariables"];

                    if (string.IsNullOrEmpty(userVariables.UserType) || userVariables.UserType == "student")
                    {
                        Server.Transfer("/Login/Default.aspx");
                    }

                    // WebSiteSettings is indexed by the user's WebSiteID; the page needs the
                    // extended absence license of that site.
                    if (!Global_asax.WebSiteSettings[userVariables.WebSiteID].AbsenceExtendedLicense)
                    {
                        Server.Transfer("/Login/Default.aspx");
                    }

                    if (!userVariables.GlobalAdmin)
                    {
                        Server.Transfer("/Login/Default.aspx");
                    }

                    // Only Danish and English are mapped here; for any other LanguageID the
                    // Session Language value stays as it was.
                    switch (((UserVariables)Session["UserVariables"]).LanguageID)
                    {
                        case LanguageTypes.Danish:
                            Session["Language"] = "danish";
                            break;
                        case LanguageTypes.English:
                            Session["Language"] = "english";
                            break;
                    }

                    Master.FindControl("home_button").Visible = true;
                    Master.FindControl("back_button").Visible = true;

                    // The order matters: PopulateSettingsDropDown sets Session SelectedSetting,
                    // and PopulateStyleDropDown, PopulatePages and PopulatePortalSettings return
                    // at once when that entry is null. The three Disable calls with false enable
                    // everything first; PopulateSettingsDropDown disables it again if no report
                    // exists.
                    ChangeLanguage();
                    DisableLists(false);
                    DisableStyles(false);
                    DisableSettings(false);
                    PopulateSettingsDropDown();
                    PopulateStyleDropDown();
                    PopulatePages();
                    PopulatePortalSettings();
                    LoadCustomFonts();
                }


            }

        }
        /// <summary>
        /// Stores an uploaded background image under the control's TargetFolder, replacing any file
        /// of the same name. It records the stored file name in Session backgroundFile for
        /// btnSaveStyle_Click. With several uploaded files, the session keeps the name from the
        /// last pass of the loop.
        /// </summary>
        protected void radUploadBackground_FileUploaded(object sender, FileUploadedEventArgs e)

        {


            foreach (UploadedFile file in radUploadBackground.UploadedFiles)
            {
                string directoryPath = Server.MapPath(radUploadBackground.TargetFolder);
                // GetUploadFilePath returns null for an empty name or for a path outside the
                // folder; such files are skipped.
                string filePath = GetUploadFilePath(directoryPath, file.FileName);
                if (filePath == null)
                {
                    continue;
                }

                FileInfo TheFile = new FileInfo(filePath);
                // Deletes an existing file of the same name first, so the new upload replaces it.
                if (TheFile.Exists)
                {
                    TheFile.Delete();
                }
                e.File.SaveAs(filePath);
                Session["backgroundFile"] = TheFile.Name;

            }


        }
        /// <summary>
        /// Same flow as the background upload, for the stylesheet: the file is saved into
        /// radUploadCSS.TargetFolder and its name goes to Session cssFile.
        /// </summary>
        protected void radUploadCSS_FileUploaded(object sender, FileUploadedEventArgs e)
        {


            foreach (UploadedFile file in radUploadCSS.UploadedFiles)
            {
                string directoryPath = Server.MapPath(radUploadCSS.TargetFolder);
                string filePath = GetUploadFilePath(directoryPath, file.FileName);
                if (filePath == null)
                {
                    continue;
                }

                FileInfo TheFile = new FileInfo(filePath);
                if (TheFile.Exists)
                {
                    TheFile.Delete();
                }
                e.File.SaveAs(filePath);
                Session["cssFile"] = TheFile.Name;

            }

        }
        /// <summary>
        /// Builds the absolute target path for an uploaded file name, or returns null.
        /// Path.GetFileName drops any client directory part, so "C:\x\a.png" becomes "a.png". The
        /// combined path is resolved with GetFullPath and kept only if it still starts with the
        /// normalised folder. For example, a name of ".." resolves to the parent folder and yields
        /// null.
        /// </summary>
        private static string GetUploadFilePath(string directoryPath, string fileName)
        {
            string name = Path.GetFileName(fileName ?? "");
            if (string.IsNullOrEmpty(name))
                return null;

            // Normalises the folder to exactly one trailing separator. Without it, a sibling such
            // as "Images2" would pass the StartsWith test against "Images".
            string basePath = Path.GetFullPath(directoryPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(Path.Combine(basePath, name));
            return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase) ? fullPath : null;
        }
        /// <summary>
        /// Clears the other list's selection, so at most one list holds the selected page that the
        /// edit, preview and delete handlers read.
        /// </summary>
        protected void ActiveList_SelectedIndexChanged(object sender, EventArgs e)
        {

            InactiveList.SelectedIndex = -1;

        }
        /// <summary>
        /// Requires a selected report, fills the page-type drop-down and then opens the new-page
        /// window.
        /// </summary>
        protected void btnAdd_Click(object sender, EventArgs e)
        {
            if (Session["SelectedSetting"] == null) 
                return;

            PopulateNewPageDropDown();
            // The script registers f on the ASP.NET AJAX client load event and removes it once it
            // has run. The window therefore opens once, after the postback's client controls
            // exist.
            string script = "function f(){$find(\"" + createNewPageWindow.ClientID + "\").show(); Sys.Application.remove_load(f);}Sys.Application.add_load(f);";
            // ScriptManager keeps only the first startup script registered under the same type and
            // key in a request. Handlers that open two windows use different keys for them.
            ScriptManager.RegisterStartupScript(this.Page, Page.GetType(), "key", script, true);

        }
        /// <summary>
        /// Creates a WelcomePages row for the current site. "Custom HTML" (value "0") inserts empty
        /// Danish and English HTML with PageType 0. Any other choice copies HTML_DK, HTML_US and
        /// PageType from the chosen page id. New rows are never system pages and may be copied
        /// later. On success the lists are reloaded and the headline box is cleared.
        /// </summary>
        protected void btnAddOK_Click(object sender, EventArgs e)
        {
            StringBuilder sbSql = new StringBuilder();
            UserVariables uVariables = ((UserVariables)Session["UserVariables"]);
            // The insert stores the site's UMSWebGeneralSettings_ID, which is a different value
            // from the user's WebSiteID used as the index.
            int webSiteID = Global_asax.WebSiteSettings[uVariables.WebSiteID].UMSWebGeneralSettings_ID;
            if (Session["SelectedSetting"] != null && ddlNewPages.SelectedItem != null)
            {
                if (string.IsNullOrEmpty(txtHeadline.Text))
                {
                    this.ShowError("Manglende overskrift", "Du skal indtaste en overskrift til siden, ellers kan vi ikke finde den igen...");
                    return;
                }
                SqlConnection myConnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web");

                // Matches on the item text that PopulateNewPageDropDown gives its first, built-in
                // entry.
                if (ddlNewPages.SelectedItem.Text == "Custom HTML")
                {
                    sbSql.AppendLine("insert into WelcomePages(Description, html_DK, HTML_US, IsSystem, UMSWebGeneralSettings_ID, PageType, AllowCopy)");
                    sbSql.AppendLine("Values (@HeadLine, '', '', 'false', @WebSiteId, '0', 'True')");
                }
                else
                {
                    sbSql.AppendLine("insert into WelcomePages(Description, html_DK, HTML_US, IsSystem, UMSWebGeneralSettings_ID, PageType, AllowCopy)");
                    sbSql.AppendLine("select @HeadLine, HTML_DK, HTML_US, 'false', @WebSiteId, PageType, 'True' from WelcomePages");
                    sbSql.AppendLine("where id = @NewPages");
                }

                try
                {
                    SqlCommand myCommand = new SqlCommand(sbSql.ToString(), myConnection);
                    myCommand.Parameters.AddWithValue("@HeadLine", txtHeadline.Text);
                    // @NewPages is added in both branches; in the Custom HTML batch SQL Server
                    // simply leaves it unused.
                    myCommand.Parameters.AddWithValue("@NewPages", ddlNewPages.SelectedItem.Value);
                    myCommand.Parameters.AddWithValue("@WebSiteId", webSiteID);
                    myCommand.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    // A duplicate description is recognised from the SQL Server message text, not
                    // from an error number, and gets its own message.
                    if (ex.Message.Contains("Violation of UNIQUE KEY constraint"))
                    {
                        lblErrorHeadline.Text = "Der er sket en fejl";
                        lblErrorDescription.Text = "Der findes allerede en side med den overskrift.";
                    }
                    else
                    {
                        lblErrorHeadline.Text = "Der er sket en fejl";
                        lblErrorDescription.Text = "Kunne ikke oprette siden i SQL databasen, prøv igen.";
                    }

                    lblFullErrorDescription.Text = ex.Message;
                    this.ibtnShowFullErrorDescription.Visible = true;

                    string script = "function f(){$find(\"" + ErrorWindow.ClientID + "\").show(); Sys.Application.remove_load(f);}Sys.Application.add_load(f);";
                    ScriptManager.RegisterStartupScript(this.Page, Page.GetType(), "key", script, true);
                    myConnection.Close();
                    return;
                }

                this.PopulatePages();
                txtHeadline.Text = "";
                myConnection.Close();

            }

        }
        /// <summary>
        /// Adds a report to Absence_EmailReports under the typed name, with a fixed default
        /// description and published set to 1. On success the create window is closed and a
        /// confirmation is shown. Afterwards the report drop-down, lists and style drop-down are
        /// reloaded, and the report just added may or may not become the selected one.
        /// </summary>
        protected void btnAddSetting_Click(object sender, EventArgs e)
        {
            SqlConnection myConnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web");
            StringBuilder sbSql = new StringBuilder();

            if (string.IsNullOrEmpty(txtPortalDescription.Text))
            {
                this.ShowError("Manglende overskrift", "Du skal indtaste et navn til rapporten, ellers kan vi ikke finde den igen...");
                myConnection.Close();
                return;
            }

            sbSql.AppendLine("Insert into Absence_EmailReports(ReportName,ReportDescription,published) VALUES (@Description,'Ingen beskrivelse',1)");

            try
            {
                SqlCommand myCommand = new SqlCommand(sbSql.ToString(), myConnection);
                myCommand.Parameters.AddWithValue("@Description", txtPortalDescription.Text);
                int result = myCommand.ExecuteNonQuery();
                if (result == 0)
                {
                    this.ShowError("fejl", "Rapporten blev ikke gemt...");
                }
                else
                {
                    // Uses the key "Close" so this script and ShowError's "error" script both
                    // register in the same request.
                    string scriptClose = "function f(){$find(\"" + createNewPortalWindow.ClientID + "\").close(); Sys.Application.remove_load(f);}Sys.Application.add_load(f);";
                    ScriptManager.RegisterStartupScript(this.Page, Page.GetType(), "Close", scriptClose, true);
                    this.ShowError("Gemt", "Din rapport er blevet gemt...");
                }


            }
            catch (Exception ex)
            {


                if (ex.Message.Contains("Violation of UNIQUE KEY constraint"))
                {
                    lblErrorHeadline.Text = "Der er sket en fejl";
                    lblErrorDescription.Text = "Der findes allerede en rapport med det navn.";
                }
                else
                {
                    lblErrorHeadline.Text = "Der er sket en fejl";
                    lblErrorDescription.Text = "Kunne ikke oprette setting i SQL databasen, prøv igen.";
                }

                lblFullErrorDescription.Text = ex.Message;
                this.ibtnShowFullErrorDescription.Visible = true;

                // Re-renders the error panel so the new label texts reach the browser in a partial
                // postback.
                this.ErrorUpdatePanel.Update();
                string script = "function f(){$find(\"" + ErrorWindow.ClientID + "\").show(); Sys.Application.remove_load(f);}Sys.Application.add_load(f);";
                ScriptManager.RegisterStartupScript(this.Page, Page.GetType(), "key", script, true);
                myConnection.Close();
                return;
            }


            myConnection.Close();
            // PopulateSettingsDropDown rewrites Session SelectedSetting from the refilled
            // drop-down before the page lists and styles are reloaded from it.
            PopulateSettingsDropDown();
            PopulatePages();
            PopulateStyleDropDown();
            txtHeadline.Text = "";
        }
        /// <summary>
        /// Inserts a blank, non-system WelcomeStyles row (empty CSS and background) under the typed
        /// description. The style drop-down is refilled only when a row was written, but the
        /// new-style window is closed in either case.
        /// </summary>
        protected void btnAddStyle_Click(object sender, EventArgs e)
        {
            StringBuilder sbsql = new StringBuilder();
            SqlConnection myConnection;

            if (string.IsNullOrEmpty(txtStyleDescription.Text))
            {
                this.ShowError("Der er sket en fejl", "Du skal skrive en overskrift...");
                return;
            }

            // The connection is opened only after the description check, so the early return has
            // nothing to close; finally closes it on every path after this point.
            myConnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web");
            sbsql.AppendLine("INSERT INTO WelcomeStyles (Description, IsSystem, CSS, BackGroundImage)");
            sbsql.AppendLine("VALUES (@StyleDescription, 'false', '', '')");

            try
            {
                SqlCommand myCommand = new SqlCommand(sbsql.ToString(), myConnection);
                myCommand.Parameters.AddWithValue("@StyleDescription", txtStyleDescription.Text);
                int result = myCommand.ExecuteNonQuery();
                if (result > 0)
                {
                    PopulateStyleDropDown();
                }
                ChangeStyleUpdatePanel.Update();
                string script = "function f(){$find(\"" + newStyleWindow.ClientID + "\").close(); Sys.Application.remove_load(f);}Sys.Application.add_load(f);";
                ScriptManager.RegisterStartupScript(this.Page, Page.GetType(), "CloseScript", script, true);

            }
            catch (Exception ex)
            {

                // As elsewhere, a duplicate name is detected from the exception message text.
                if (ex.Message.Contains("Violation of UNIQUE KEY constraint"))
                {
                    this.ShowError("Der er sket en fejl", "Der findes allerede en style med det navn, prøv igen.", ex.Message, true);
                }
                else
                {
                    this.ShowError("Der er sket en fejl", "Kunne ikke hente styles fra SQL databasen, prøv igen.", ex.Message, true);
                }

            }
            finally
            {
                myConnection.Close();
            }


        }
        /// <summary>
        /// Opens the style window only while a report is selected.
        /// </summary>
        protected void btnChangeStyle_Click(object sender, EventArgs e)
        {
            if (Session["SelectedSetting"] == null) 
                return;

            string script = "function f(){$find(\"" + ChangeStyleWindow.ClientID + "\").show(); Sys.Application.remove_load(f);}Sys.Application.add_load(f);";
            ScriptManager.RegisterStartupScript(this.Page, Page.GetType(), "key", script, true);

        }
        /// <summary>
        /// Opens the create-report window and puts the focus on its name box.
        /// </summary>
        protected void btnCreateNewSetting_Click(object sender, EventArgs e)
        {
            string script = "function f(){$find(\"" + createNewPortalWindow.ClientID + "\").show(); Sys.Application.remove_load(f);}Sys.Application.add_load(f);";
            ScriptManager.RegisterStartupScript(this.Page, Page.GetType(), "key", script, true);
            txtPortalDescription.Focus();

        }
        protected void btnCreateNewStyle_Click(object sender, EventArgs e)
        {
            string script = "function f(){$find(\"" + newStyleWindow.ClientID + "\").show(); Sys.Application.remove_load(f);}Sys.Application.add_load(f);";
            ScriptManager.RegisterStartupScript(this.Page, Page.GetType(), "key", script, true);
        }
        /// <summary>
        /// Accepts a delete request only when exactly one item is selected in one of the lists and
        /// that item is not flagged IsSystem. The deletion itself waits for the yes/no dialog:
        /// Session action is set to deletePage, and btnYesNoOk_Click reads it.
        /// </summary>
        protected void btnDelete_Click(object sender, EventArgs e)
        {
            if (Session["SelectedSetting"] == null) 
                return;
            
            // Fails only when neither list has exactly one selected item; the selection handlers
            // clear the other list, so normally only one can match.
            if (ActiveList.SelectedItems.Count != 1 && InactiveList.SelectedItems.Count != 1)
            {
                this.ShowError("Intet valgt", "Du skal vælge en side for at slette den.", "", false, "error", false);
                return;
            }

            bool modulIsSystem = false;

            if (ActiveList.SelectedItem != null)
            {
                // The flag is compared as the string "True", the form Convert.ToString(true)
                // writes when PopulatePages builds the items.
                if (ActiveList.SelectedItem.Attributes["IsSystem"] == "True")
                {
                    modulIsSystem = true;
                }
            }

            if (InactiveList.SelectedItem != null)
            {
                if (InactiveList.SelectedItem.Attributes["IsSystem"] == "True")
                {
                    modulIsSystem = true;
                }
            }

            if (modulIsSystem)
            {
                this.ShowError("Der skete en fejl", "Du kan ikke slette system moduler", "", false, "error", false);
                return;
            }

            Session["action"] = "deletePage";
            lblYesNoHeadline.Text = "Er du sikker?";
            lblYesNoDescription.Text = "Er du sikker på at du vil slette det valgte modul?";
            string script = "function f(){$find(\"" + YesNoWindow.ClientID + "\").show(); Sys.Application.remove_load(f);}Sys.Application.add_load(f);";
            ScriptManager.RegisterStartupScript(this.Page, Page.GetType(), "key", script, true);
        }
        /// <summary>
        /// Queues a report deletion for the yes/no dialog. The report id is read from ddlSettings
        /// only when the user confirms.
        /// </summary>
        protected void btnDeleteSettings_Click(object sender, EventArgs e)
        {
            Session["action"] = "deleteSetting";
            lblYesNoHeadline.Text = "Er du sikker?";
            lblYesNoDescription.Text = "Er du sikker på at du vil slette den valgte rapport?";
            string script = "function f(){$find(\"" + YesNoWindow.ClientID + "\").show(); Sys.Application.remove_load(f);}Sys.Application.add_load(f);";
            ScriptManager.RegisterStartupScript(this.Page, Page.GetType(), "key", script, true);
        }
        /// <summary>
        /// Deletes the selected WelcomeStyles row. Settings that pointed at it are first set to the
        /// id returned by TOP 1 from WelcomeStyles, and then the row is deleted, both in one batch.
        /// The drop-down is refilled when the batch affected any row.
        /// </summary>
        protected void btnDeleteStyle_Click(object sender, EventArgs e)
        {

            SqlConnection myConnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web");
            StringBuilder sbsql = new StringBuilder();

            // A value of 0 is treated as "no stylesheet chosen".
            if (Convert.ToDouble(ddlStyleSheet.SelectedItem.Value) == 0)
            {
                this.ShowError("Der er sket en fejl", "Du skal vælge et stylesheet for at gemme.");
                return;
            }

            sbsql.AppendLine("UPDATE WelcomeSettings SET WelcomeStyles_ID = (SELECT TOP 1 id FROM WelcomeStyles)");
            sbsql.AppendLine("WHERE WelcomeStyles_ID = @WelcomeStyles");
            sbsql.AppendLine("DELETE FROM WelcomeStyles WHERE ID = @WelcomeStyles");

            try
            {

                SqlCommand myCommand = new SqlCommand(sbsql.ToString(), myConnection);
                myCommand.Parameters.AddWithValue("@WelcomeStyles", ddlStyleSheet.SelectedItem.Value);
                // For a multi-statement batch, ExecuteNonQuery returns the rows affected by all of
                // its statements together.
                int result = myCommand.ExecuteNonQuery();
                if (result > 0)
                {
                    PopulateStyleDropDown();
                }
            }
            catch (Exception ex)
            {
                this.ShowError("Der er sket en fejl", "Kunne ikke hente styles fra SQL databasen, prøv igen.", ex.Message, true);
            }
            finally
            {
                myConnection.Close();
            }


        }
        /// <summary>
        /// Loads one WelcomePages row into the Danish and English editors and opens the editor
        /// window. The id comes from the single selected item of ActiveList, or else of
        /// InactiveList. System pages are refused with an error dialog. The loaded id goes to
        /// Session editPageID, which btnEditorSave_Click uses as the row to update.
        /// </summary>
        protected void btnEdit_Click(object sender, EventArgs e)
        {
            StringBuilder sbSql = new StringBuilder();

            if (Session["SelectedSetting"] == null) 
                return;

            SqlDataReader myReader;
            SqlConnection myConnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web");
            string pageId;

            sbSql.AppendLine("SELECT ID, HTML_DK, HTML_US, PageType, IsSystem FROM WelcomePages");
            sbSql.AppendLine("WHERE");

            if (ActiveList.SelectedItems.Count == 1)
            {
                sbSql.AppendLine("id = @PageId");
                pageId = ActiveList.SelectedItem.Value;
            }
            else if (InactiveList.SelectedItems.Count == 1)
            {
                sbSql.AppendLine("id = @PageId");
                pageId = InactiveList.SelectedItem.Value;
            }
            else
            {
                lblErrorHeadline.Text = "Intet valgt";
                lblErrorDescription.Text = "Du skal vælge en side først... ";

                string ErrorScript = "function f(){$find(\"" + ErrorWindow.ClientID + "\").show(); Sys.Application.remove_load(f);}Sys.Application.add_load(f);";
                ScriptManager.RegisterStartupScript(this.Page, Page.GetType(), "key", ErrorScript, true);
                return;
            }

            try
            {
                SqlCommand myCommand = new SqlCommand(sbSql.ToString(), myConnection);
                myCommand.Parameters.AddWithValue("@PageId", pageId);
                myReader = myCommand.ExecuteReader();
                if (myReader.HasRows)
                {
                    myReader.Read();

                    // IsSystem is read as a SQL bit column and cast straight to bool.
                    if ((bool)myReader["IsSystem"])
                    {
                        lblErrorHeadline.Text = "Du kan ikke redigere i en system side.";
                        lblErrorDescription.Text = "Du kan ikke redigere i en system side, da disse bliver lavet af systemet. <br /> nogle af siderne kan oprettes via opret side.";

                        string ErrorScript = "function f(){$find(\"" + ErrorWindow.ClientID + "\").show(); Sys.Application.remove_load(f);}Sys.Application.add_load(f);";
                        ScriptManager.RegisterStartupScript(this.Page, Page.GetType(), "key", ErrorScript, true);
                        myConnection.Close();
                        return;
                    }


                    RadEditorDK.Content = Convert.ToString(myReader["HTML_DK"]);
                    RadEditorENG.Content = Convert.ToString(myReader["HTML_US"]);
                    Session["editPageID"] = myReader["ID"];
                    myReader.Close();
                }
            }
            catch (Exception ex)
            {

                lblErrorHeadline.Text = "Der er sket en fejl";
                lblErrorDescription.Text = "Kunne ikke hente siden fra SQL databasen, prøv igen.";
                lblFullErrorDescription.Text = ex.Message;
                this.ibtnShowFullErrorDescription.Visible = true;

                string ErrorScript = "function f(){$find(\"" + ErrorWindow.ClientID + "\").show(); Sys.Application.remove_load(f);}Sys.Application.add_load(f);";
                ScriptManager.RegisterStartupScript(this.Page, Page.GetType(), "key", ErrorScript, true);
                myConnection.Close();
                return;
            }

            string script = "function f(){$find(\"" + this.RadWindowWithEditor.ClientID + "\").show(); Sys.Application.remove_load(f);}Sys.Application.add_load(f);";
            ScriptManager.RegisterStartupScript(this.Page, Page.GetType(), "key", script, true);
            myConnection.Close();
        }
        /// <summary>
        /// Writes both editors' HTML back to the row named by Session editPageID. Nothing happens
        /// when no page has been opened for editing this session.
        /// </summary>
        protected void btnEditorSave_Click(object sender, EventArgs e)
        {
            SqlConnection myConnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web");
            StringBuilder sbSql = new StringBuilder();

            if (Session["editPageID"] != null)
            {
                sbSql.AppendLine("UPDATE WelcomePages");
                sbSql.AppendLine("SET html_DK=@HtmlDK, ");
                sbSql.AppendLine("html_US=@HtmlUS");
                sbSql.AppendLine("WHERE id = @EditPageId");

                try
                {

                    SqlCommand myCommand = new SqlCommand(sbSql.ToString(), myConnection);
                    myCommand.Parameters.AddWithValue("@HtmlDK", RadEditorDK.Content);
                    myCommand.Parameters.AddWithValue("@HtmlUS", RadEditorENG.Content);
                    myCommand.Parameters.AddWithValue("@EditPageId", Session["editPageID"].ToString());
                    int result = myCommand.ExecuteNonQuery();
                    if (result == 0)
                    {
                        // Zero affected rows means the id no longer matches a row.
                        this.ShowError("fejl", "Siden blev ikke gemt, prøv igen.", " ", true, "error", false);
                    }
                }
                catch (Exception ex)
                {
                    lblErrorHeadline.Text = "Der er sket en fejl";
                    lblErrorDescription.Text = "Kunne ikke gemme siden i SQL databasen, prøv igen.";

                    lblFullErrorDescription.Text = ex.Message;
                    this.ibtnShowFullErrorDescription.Visible = true;

                    string scriptError = "function f(){$find(\"" + ErrorWindow.ClientID + "\").show(); Sys.Application.remove_load(f);}Sys.Application.add_load(f);";
                    ScriptManager.RegisterStartupScript(this.Page, Page.GetType(), "key", scriptError, true);
                    myConnection.Close();
                    return;
                }

                myConnection.Close();
            }

        }
        /// <summary>
        /// Registers a startup call to a client-side close() function.
        /// </summary>
        protected void btnErrorOK_Click(object sender, EventArgs e)
        {
            ScriptManager.RegisterStartupScript(this.Page, Page.GetType(), "closeScript", "close();", true);
        }
        protected void btnSaveOrder_Click(object sender, EventArgs e)
        {

            SqlConnection myConnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web");
            StringBuilder sbSql = new StringBuilder();
            int SortingCounter;
            int InactiveContentId;
            // A single command collects the numbered parameters while the SQL text is being built;
            // the text and connection are attached just before execution.
            SqlCommand myCommand = new SqlCommand();

            SortingCounter = 1;

            foreach (RadListBoxItem Item in ActiveList.Items.Cast<RadListBoxItem>())
            {
                // Numbering the names by position keeps every parameter unique inside the single
                // batch, e.g. @ContentOrder_2 and @ContentId_2 for the second active item.
                string parameterName1 = string.Format("@ContentOrder_{0}", SortingCounter);
                string parameterId1 = string.Format("@ContentId_{0}", SortingCounter);

                sbSql.AppendLine("Update Absence_EmailReports_Design");
                sbSql.AppendLine("SET content_order = " + parameterName1 + " ");
                sbSql.AppendLine("WHERE report_id = @ReportId");
                sbSql.AppendLine("AND content_id = " + parameterId1 + " ");
                // @@ROWCOUNT refers to the UPDATE just above, so the INSERT runs only when this
                // report has no row yet for that element.
                sbSql.AppendLine("IF @@ROWCOUNT = 0");
                sbSql.AppendLine("INSERT INTO Absence_EmailReports_Design");
                sbSql.AppendLine("(report_id, content_id, content_order)");
                sbSql.AppendLine("VALUES");
                sbSql.AppendLine("(@ReportId," + parameterId1 + "," + parameterName1 + ")");
                sbSql.AppendLine("");


                // The item's position is now stored in the batch, so its pending flags are
                // cleared.
                Item.Attributes["deleted"] = Convert.ToString(false);
                Item.Attributes["inserted"] = Convert.ToString(false);

                myCommand.Parameters.AddWithValue(parameterName1, SortingCounter);
                myCommand.Parameters.AddWithValue(parameterId1, Item.Value);
                SortingCounter++;
            }

            // deleted Module
            sbSql.AppendLine("-- deleted");
            InactiveContentId = 0;
            foreach (RadListBoxItem Item in InactiveList.Items.Cast<RadListBoxItem>())
            {
                // Only items that ActiveList_Transferred marked as moved out (and not inserted
                // earlier) produce a DELETE.
                if (Convert.ToBoolean(Item.Attributes["deleted"]))
                {
                    string parameterName1 = string.Format("@InactiveContentId_{0}", InactiveContentId);
                    sbSql.AppendLine("delete from Absence_EmailReports_Design");
                    sbSql.AppendLine("WHERE report_id = @ReportId");
                    sbSql.AppendLine("AND content_id = " + parameterName1);
                    sbSql.AppendLine("");

                    Item.Attributes["deleted"] = Convert.ToString(false);
                    Item.Attributes["inserted"] = Convert.ToString(false);

                    // The suffix is the item's index in the whole inactive list, which keeps the
                    // names unique. For example, in [X, Y] with only Y flagged, the batch uses
                    // @InactiveContentId_1.
                    myCommand.Parameters.AddWithValue(string.Format("@InactiveContentId_{0}", InactiveContentId), Item.Value);


                }
                // Incremented for every inactive item, flagged or not.
                InactiveContentId++;
            }


            // With both lists empty the builder holds only the "-- deleted" line and its newline,
            // about 12 characters. That falls under 15, so nothing is sent.
            if (sbSql.Length < 15) 
                return;

            try
            {

                // Session SelectedSetting is read inside the try, so a missing report id ends in
                // the catch and its error dialog.
                myCommand.Parameters.AddWithValue("@ReportId", Session["SelectedSetting"].ToString());
                myCommand.CommandText = sbSql.ToString();
                myCommand.Connection = myConnection;
                int result = myCommand.ExecuteNonQuery();
                // The count covers every update, insert and delete in the batch; zero means
                // nothing was stored.
                if (result > 0)
                {
                    PopulatePages();
                }
                else
                {
                    this.ShowError("Der er sket en fejl", "Kunne ikke gemme order, prøv igen.");
                }

            }
            catch (Exception ex)
            {
                this.ShowError("Der er sket en fejl", "Kunne ikke gemme order, prøv igen.", ex.Message, true);
                myConnection.Close();
                return;
            }
            finally
            {
                myConnection.Close();
            }

        }
        /// <summary>
        /// Saves the Danish and English headline and slogan of the selected report's
        /// WelcomeSettings row. On success the settings window is closed and a confirmation is
        /// shown; a zero row count shows an error instead.
        /// </summary>
        protected void btnSaveSettings_Click(object sender, EventArgs e)
        {
            StringBuilder sbSql = new StringBuilder();

            if (Session["SelectedSetting"] != null)
            {

                SqlConnection myConnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web");

                sbSql.AppendLine("UPDATE WelcomeSettings");
                sbSql.AppendLine("SET HeadLineDK=@HeadLineDK, ");
                sbSql.AppendLine("HeadLineUS=@HeadLineUS, ");
                sbSql.AppendLine("SloganDK=@SloganDK, ");
                sbSql.AppendLine("SloganUS=@SloganUS ");
                sbSql.AppendLine("WHERE ID = @SettingId");

                try
                {

                    SqlCommand myCommand = new SqlCommand(sbSql.ToString(), myConnection);
                    myCommand.Parameters.AddWithValue("@HeadLineDK", txtPortalTitleDK.Text);
                    myCommand.Parameters.AddWithValue("@HeadLineUS", txtPortalTitleUS.Text);
                    myCommand.Parameters.AddWithValue("@SloganDK", txtSloganDK.Text);
                    myCommand.Parameters.AddWithValue("@SloganUS", txtSloganUS.Text);
                    myCommand.Parameters.AddWithValue("@SettingId", Session["SelectedSetting"].ToString());

                    int result = myCommand.ExecuteNonQuery();
                    if (result == 0)
                    {
                        this.ShowError("Der er sket en fejl", "Siden blev ikke gemt, prøv igen.");
                    }
                    else
                    {
                        // The "close" key differs from the "success" key that ShowError uses
                        // below, so both scripts are registered.
                        var scriptInActive = "function f(){$find(\"" + RadSettingsWindow.ClientID + "\").close(); Sys.Application.remove_load(f);}Sys.Application.add_load(f);";
                        ScriptManager.RegisterStartupScript(this.Page, Page.GetType(), "close", scriptInActive, true);
                        this.ShowError("Gemt", "Dine indstillingere er blevet gemt.", "", false, "success", true);
                    }
                }
                catch (Exception ex)
                {
                    this.ShowError("Der er sket en fejl", "Kunne ikke gemme siden i SQL databasen, prøv igen.", ex.Message, true);
                    myConnection.Close();
                    return;
                }

                myConnection.Close();
            }

        }
        /// <summary>
        /// Stores the CSS file name and background image name on the selected WelcomeStyles row. A
        /// file uploaded during this session (Session cssFile or backgroundFile) takes precedence
        /// over the text box. Otherwise the text box value is written. For example, after uploading
        /// only "bg.png", CSS takes txtCssFile.Text and BackGroundImage takes "bg.png".
        /// </summary>
        protected void btnSaveStyle_Click(object sender, EventArgs e)
        {

            SqlConnection myConnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web");
            StringBuilder sbsql = new StringBuilder();

            if (Convert.ToDouble(ddlStyleSheet.SelectedItem.Value) == 0)
            {
                this.ShowError("Der er sket en fejl", "Du skal vælge et stylesheet for at gemme", "", false, "error", true);
                return;
            }

            // The non-short-circuit | evaluates both tests. Both boxes must hold text even when an
            // upload will replace one of them.
            if (string.IsNullOrEmpty(txtBackgroundImage.Text) | string.IsNullOrEmpty(txtCssFile.Text))
            {
                this.ShowError("Der er sket en fejl", "Du skal oploade både en css fil og en billede fil.", "", false, "error", true);
                return;
            }

            // The SET list is built from whichever source applies; @CSS and @BackgroundImage are
            // added below in every case, unused or not.
            if (Session["cssFile"] == null)
            {
                sbsql.AppendLine("UPDATE WelcomeStyles SET CSS = @CSS,");
            }
            else
            {
                sbsql.AppendLine("UPDATE WelcomeStyles SET CSS = @CssFile,");
            }

            if (Session["backgroundFile"] == null)
            {
                sbsql.AppendLine("BackGroundImage = @BackgroundImage");
            }
            else
            {
                sbsql.AppendLine("BackGroundImage = @BackgroundFile");
            }

            sbsql.AppendLine("WHERE ID = @StyleSheet");

            try
            {

                SqlCommand myCommand = new SqlCommand(sbsql.ToString(), myConnection);
                myCommand.Parameters.AddWithValue("@CSS", txtCssFile.Text);
                myCommand.Parameters.AddWithValue("@BackgroundImage", txtBackgroundImage.Text);
                myCommand.Parameters.AddWithValue("@StyleSheet", ddlStyleSheet.SelectedItem.Value);
                if (Session["cssFile"] != null)
                {
                    myCommand.Parameters.AddWithValue("@CssFile", Session["cssFile"].ToString());
                }
                if (Session["backgroundFile"] != null)
                {
                    myCommand.Parameters.AddWithValue("@BackgroundFile", Session["backgroundFile"].ToString());
                }


                int result = myCommand.ExecuteNonQuery();
                if (result == 0)
                {
                    this.ShowError("Der er sket en fejl", "Kunne ikke gemme din style til SQL databasen, prøv igen.");
                }
                else
                {
                    this.ShowError("Gemt", "Din style er blevet gemt.", "", false, "myError", true);
                }
                // Clears the upload names after a completed attempt, so the next save falls back
                // to the text boxes unless another file is uploaded. When the update throws, these
                // entries remain.
                Session.Remove("cssFile");
                Session.Remove("backgroundFile");
            }
            catch (Exception ex)
            {

                this.ShowError("Der er sket en fejl", "Kunne ikke hente styles fra SQL databasen, prøv igen.", ex.Message, true, "myError", true);
            }
            finally
            {
                myConnection.Close();
            }


        }
        /// <summary>
        /// Links the chosen stylesheet to the selected report's WelcomeSettings row. The id is also
        /// stored as a StyleID attribute on the selected report item before the update runs.
        /// </summary>
        protected void btnSelectStyle_Click(object sender, EventArgs e)
        {

            if (Session["SelectedSetting"] == null) 
                return;

            SqlConnection myConnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web");
            StringBuilder sbsql = new StringBuilder();

            if (Convert.ToDouble(ddlStyleSheet.SelectedItem.Value) == 0)
            {
                this.ShowError("Der er sket en fejl", "Du skal vælge et stylesheet for at gemme.");
                return;
            }

            sbsql.AppendLine("UPDATE WelcomeSettings SET WelcomeStyles_ID = @WelcomeStyleId ");
            sbsql.AppendLine("WHERE ID = @SettingId");

            ddlSettings.SelectedItem.Attributes["StyleID"] = ddlStyleSheet.SelectedItem.Value;

            try
            {
                SqlCommand myCommand = new SqlCommand(sbsql.ToString(), myConnection);
                myCommand.Parameters.AddWithValue("@WelcomeStyleId", ddlStyleSheet.SelectedItem.Value);
                myCommand.Parameters.AddWithValue("@SettingId", Session["SelectedSetting"].ToString());
                int result = myCommand.ExecuteNonQuery();
                if (result > 0)
                {
                    PopulateStyleDropDown();
                    this.ShowError("Gemt", "Der er nu lagt en ny style på velkomsten", "", false, "myError", true);
                }
            }
            catch (Exception ex)
            {

                this.ShowError("Der er sket en fejl", "Kunne ikke hente styles fra SQL databasen, prøv igen.", ex.Message, true);
            }
            finally
            {
                myConnection.Close();
            }

        }
        /// <summary>
        /// Reloads the settings fields from the database before opening the window, so unsaved
        /// edits from an earlier opening are discarded.
        /// </summary>
        protected void btnSettings_Click(object sender, EventArgs e)
        {
            if (Session["SelectedSetting"] == null) 
                return;
            

            PopulatePortalSettings();

            string script = "function f(){$find(\"" + RadSettingsWindow.ClientID + "\").show(); Sys.Application.remove_load(f);}Sys.Application.add_load(f);";
            ScriptManager.RegisterStartupScript(this.Page, Page.GetType(), "key", script, true);

        }
        /// <summary>
        /// Fills the preview window for the selected page. Pages with PageType above 0 are system
        /// pages and get a message instead of a preview. Other pages show their Danish and English
        /// HTML, the report's custom stylesheet and background when one is set, and the headline
        /// and slogan from WelcomeSettings.
        /// </summary>
        protected void btnShowPreview_Click(object sender, EventArgs e)
        {
            StringBuilder sbsql = new StringBuilder();

            if (Session["SelectedSetting"] == null) 
                return;

            SqlDataReader myReader;
            SqlConnection myConnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web");
            string pageId;

            sbsql.AppendLine("SELECT HTML_DK, HTML_US, PageType, Description FROM WelcomePages");
            sbsql.AppendLine("WHERE");

            if (ActiveList.SelectedItems.Count == 1)
            {
                sbsql.AppendLine("ID = @PageId");
                pageId = ActiveList.SelectedItem.Value;
            }
            else if (InactiveList.SelectedItems.Count == 1)
            {
                sbsql.AppendLine("ID = @PageId");
                pageId = InactiveList.SelectedItem.Value;
            }
            else
            {
                lblErrorHeadline.Text = "Intet valgt";
                lblErrorDescription.Text = "Du skal vælge en side først...";

                string ErrorScript = "function f(){$find(\"" + ErrorWindow.ClientID + "\").show(); Sys.Application.remove_load(f);}Sys.Application.add_load(f);";
                ScriptManager.RegisterStartupScript(this.Page, Page.GetType(), "key", ErrorScript, true);
                return;
            }

            try
            {
                SqlCommand pageCommand = new SqlCommand(sbsql.ToString(), myConnection);
                pageCommand.Parameters.AddWithValue("@PageId", pageId);
                myReader = pageCommand.ExecuteReader();
                // The result of Read is not checked; when the id matches no row, reading a column
                // throws and the catch shows the error dialog.
                myReader.Read();

                if ((int)myReader["PageType"] > 0)
                {
                    lblPreviewDK.Text = myReader["Description"].ToString() + " er en system side, så den kan ikke vises som preview.";
                    lblPreviewUS.Text = myReader["Description"].ToString() + " er en system side, så den kan ikke vises som preview.";
                    this.ShowError("Preview af systemsider", myReader["Description"].ToString() + " er en system side, så den kan ikke vises som preview.", "", false, "error", false);
                    return;
                }

                lblPreviewDK.Text = Convert.ToString(myReader["HTML_DK"]);
                lblPreviewUS.Text = Convert.ToString(myReader["HTML_US"]);
                // If GetSelectedStyleSetting returns null after a SQL error, reading ws.CSS throws
                // and the catch below reports it.
                WelcomeStyles ws = this.GetSelectedStyleSetting();
                if (ws.CSS != "")
                {
                    // An empty CSS means no custom style. For example, CSS "blue.css" with
                    // background "bg.png" sets href "Styles/blue.css" and background
                    // url('../WelcomeModule/Images/bg.png') on both content panels.
                    SelectedCSS.Attributes.Add("href", "Styles/" + ws.CSS);
                    CustomContent.Style.Add("background-image", "url('../WelcomeModule/Images/" + ws.BackgroundImage + "')");
                    CustomContent2.Style.Add("background-image", "url('../WelcomeModule/Images/" + ws.BackgroundImage + "')");

                }
                else
                {
                    CustomContent.Style.Remove("background-image");
                    CustomContent2.Style.Remove("background-image");
                    SelectedCSS.Attributes.Remove("href");
                }

                sbsql.Clear();
                sbsql.Append("Select HeadLineDK, HeadLineUS, SloganDK, SloganUS from WelcomeSettings where WelcomeSettings.ID = @SettingId");
                // The first reader must be closed before the second command runs on the same
                // connection, which allows one open reader at a time.
                myReader.Close();
                SqlCommand settingsCommand = new SqlCommand(sbsql.ToString(), myConnection);
                settingsCommand.Parameters.AddWithValue("@SettingId", Session["SelectedSetting"].ToString());
                myReader = settingsCommand.ExecuteReader();
                myReader.Read();
                lblHeaderPreviewDK.Text = Convert.ToString(myReader["HeadLineDK"]);
                lblSublinePreviewDK.Text = Convert.ToString(myReader["SloganDK"]);
                lblHeaderPreviewUS.Text = Convert.ToString(myReader["HeadLineUS"]);
                lblSublinePreviewUS.Text = Convert.ToString(myReader["SloganUS"]);
                myReader.Close();

                string script = "function f(){$find(\"" + previewWindow.ClientID + "\").show(); Sys.Application.remove_load(f);}Sys.Application.add_load(f);";
                ScriptManager.RegisterStartupScript(this.Page, Page.GetType(), "key", script, true);

            }
            catch (Exception ex)
            {

                lblErrorHeadline.Text = "Der er sket en fejl";
                lblErrorDescription.Text = "Kunne ikke hente siden fra SQL databasen, prøv igen.";
                lblFullErrorDescription.Text = ex.Message;
                this.ibtnShowFullErrorDescription.Visible = true;

                string ErrorScript = "function f(){$find(\"" + ErrorWindow.ClientID + "\").show(); Sys.Application.remove_load(f);}Sys.Application.add_load(f);";
                ScriptManager.RegisterStartupScript(this.Page, Page.GetType(), "key", ErrorScript, true);
                myConnection.Close();
            }

            myConnection.Close();
        }
        /// <summary>
        /// Carries out the operation that Session action queued. deletePage removes the selected
        /// non-system page of this site from WelcomePages. deleteSetting removes the report and its
        /// design and subscription rows in one batch. The connection is disposed by the using
        /// block. Session action is cleared only after a run that does not throw.
        /// </summary>
        protected void btnYesNoOk_Click(object sender, EventArgs e)
        {
            StringBuilder sbSql = new StringBuilder();
            UserVariables uVariables = ((UserVariables)Session["UserVariables"]);
            int webSiteID = Global_asax.WebSiteSettings[uVariables.WebSiteID].UMSWebGeneralSettings_ID;

            using (SqlConnection myConnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
            {
                if (Session["action"].ToString() == "deletePage")
                {
                    sbSql.AppendLine("DELETE FROM WelcomePages");
                    sbSql.AppendLine("WHERE UMSWebGeneralSettings_ID = '" + webSiteID + "' And (IsSystem = 'False')");

                    // Uses the same list precedence as the parameter code below, so the parameter
                    // the SQL names is the one that gets added.
                    if (ActiveList.SelectedItems.Count != 0)
                    {
                        sbSql.AppendLine("AND id = @ActiveListSelected");
                    }
                    else if (InactiveList.SelectedItems.Count != 0)
                    {
                        sbSql.AppendLine("AND id = @InactiveListSelected");
                    }
                }
                else if (Session["action"].ToString() == "deleteSetting")
                {
                    // The report id comes from ddlSettings at confirm time; each of the three
                    // statements deletes by that id.
                    sbSql.AppendLine("DELETE FROM Absence_EmailReports");
                    sbSql.AppendLine("WHERE id = @ReportId;");


                    sbSql.AppendLine("DELETE FROM Absence_EmailReports_Design");
                    sbSql.AppendLine("WHERE report_id = @ReportId;");

                    sbSql.AppendLine("DELETE FROM Absence_EmailReports_Subscriptions");
                    sbSql.AppendLine("WHERE report_id = @ReportId");
                }

                try
                {
                    SqlCommand myCommand = new SqlCommand(sbSql.ToString(), myConnection);
                    // @ReportId is added in every case; the deletePage batch just does not refer
                    // to it.
                    myCommand.Parameters.AddWithValue("@ReportId", ddlSettings.SelectedItem.Value);
                    if (ActiveList.SelectedItems.Count != 0)
                    {
                        myCommand.Parameters.AddWithValue("@ActiveListSelected", ActiveList.SelectedItem.Value);
                    }
                    else if (InactiveList.SelectedItems.Count != 0)
                    {
                        myCommand.Parameters.AddWithValue("@InactiveListSelected", InactiveList.SelectedItem.Value);
                    }

                    int result = myCommand.ExecuteNonQuery();
                    // The total includes rows from all three deletes, so a report with no design
                    // or subscription rows still counts as deleted.
                    if (result > 0)
                    {
                        this.PopulatePages();
                        this.PopulateSettingsDropDown();
                    }
                    else
                    {
                        this.ShowError("Der er sket en fejl", "Kunne ikke slette den valgte rapport, prøv igen.");
                    }
                }
                catch (Exception ex)
                {

                    this.ShowError("Der er sket en fejl", "Kunne ikke slette den valgte rapport, prøv igen.", string.Join("r\n", ex));
                    return;
                }

                Session.Remove("action");
            }



        }
        /// <summary>
        /// Sets every caption in English or from GetTranslationText keys first. It then overrides a
        /// fixed subset for Danish, Norwegian, Faroese and German. Any language without a case, and
        /// any caption the matching case leaves out, keeps the first value.
        /// </summary>
        private void ChangeLanguage()
        {

            UserVariables UV = ((UserVariables)Session["UserVariables"]);

            module_header.Text = "Absence email report";
            module_text.Text = "<br /><span style='color:white;'>Here you can edit and create absence report emails</span>";

            lblFunctionHeader.Text = "Your functions";
            lblAddBtn.ToolTip = "Add page";
            lblEditBtn.ToolTip = "Edit page";
            lblDeleteBtn.ToolTip = "Delete page";
            lblPreviewBtn.ToolTip = "Preview page";
            lblChangeStyleBtn.ToolTip = "Change style";
            lblSettingsButton.ToolTip = "Settings";

            lblWebsiteSettingsHeadline.Text = "Absence report";
            lblSettingsHelpline.Text = "Create a new report. The report cannot have the same name as an existing one.";
            btnCreateNewSetting.Text = "Create";
            btnDeleteSettings.Text = "Delete";

            // The list headers are templates, so their labels are found inside Header; the casts
            // need labels with these ids to exist there.
            Label lblActiveListHeader = (Label)this.ActiveList.Header.FindControl("lblActiveListHeader");
            Label lblInactiveListHeader = (Label)this.InactiveList.Header.FindControl("lblInactiveListHeader");

            lblActiveListHeader.Text = "Active modules";
            lblInactiveListHeader.Text = "Inactive modules";

            btnSaveOrder.Text = "Save";

            createNewPageWindow.Title = Global_asax.GetTranslationText("create_new_page");
            lblNewPageHeadline.Text = Global_asax.GetTranslationText("create_new_page");
            lblNewPageType.Text = "Type";
            lblNewPageDescription.Text = Global_asax.GetTranslationText("description");
            btnAddOK.Text = Global_asax.GetTranslationText("create");

            createNewPortalWindow.Title = "Create new report";
            lblNewPortalHeadline.Text = "Create new report";
            lblNewPortalDescription.Text = "Report name";
            btnAddPortal.Text = Global_asax.GetTranslationText("create");
            btnPortalCancel.Text = Global_asax.GetTranslationText("cancel");

            previewWindow.Title = Global_asax.GetTranslationText("preview");

            RadWindowWithEditor.Title = Global_asax.GetTranslationText("edit_page");
            // The editor tabs are found by value, the numeric LanguageTypes value written as a
            // string, e.g. the Danish enum value's digits.
            var tabDK = RadTabStrip1.FindTabByValue(((int)LanguageTypes.Danish).ToString());
            var tabUK = RadTabStrip1.FindTabByValue(((int)LanguageTypes.English).ToString());
            tabDK.Text = Global_asax.GetTranslationText("danish_dk");
            tabUK.Text = Global_asax.GetTranslationText("english_eng");
            btnEditorCancel.Text = Global_asax.GetTranslationText("cancel");
            btnEditorSave.Text = Global_asax.GetTranslationText("save");
            ibtnShowFullErrorDescription.ToolTip = Global_asax.GetTranslationText("click_here_to_see_the_full_error_description");
            YesNoWindow.Title = Global_asax.GetTranslationText("are_you_sure");
            btnYesNoOk.Text = "Yes";
            btnYesNoCancel.Text = Global_asax.GetTranslationText("cancel");

            ChangeStyleWindow.Title = Global_asax.GetTranslationText("style_and_design");
            lblNewStyleHelpline.Text = Global_asax.GetTranslationText("here_you_can_style_your_welcome_portal_to_align_it_with_the_school_design_and_branding");
            btnCreateNewStyle.Text = Global_asax.GetTranslationText("create_new_design");

            radUploadCSS.Localization.Select = Global_asax.GetTranslationText("select");
            radUploadCSS.Localization.Remove = Global_asax.GetTranslationText("remove");

            lblBackgroundImageHelpline.Text = Global_asax.GetTranslationText("to_function_optimally_the_picture_must_be_770520_px");

            radUploadBackground.Localization.Select = Global_asax.GetTranslationText("select");
            radUploadBackground.Localization.Remove = Global_asax.GetTranslationText("remove");

            btnSaveStyle.Text = Global_asax.GetTranslationText("save_design");
            lblNewStyleHeadline.Text = Global_asax.GetTranslationText("styles");
            lblStyleSheetHeadline.Text = Global_asax.GetTranslationText("style_sheet");
            btnSelectStyle.Text = Global_asax.GetTranslationText("select");
            btnDeleteStyle.Text = Global_asax.GetTranslationText("delete");
            lblCssHelpline.Text = Global_asax.GetTranslationText("select_a_style_sheet");
            lblBackgroundHeadline.Text = Global_asax.GetTranslationText("background");
            lblBackgroundHelpline.Text = Global_asax.GetTranslationText("select_background_image");

            lblSchoolInfoHeadline.Text = Global_asax.GetTranslationText("settings");
            lblSchoolInfoHelpline.Text = Global_asax.GetTranslationText("change_welcome_header_and_subheader");
            lblPortalTitleDK.Text = Global_asax.GetTranslationText("type_welcome_header_dk");
            lblPortalTitleUS.Text = Global_asax.GetTranslationText("type_welcome_header_eng");
            lblSloganDK.Text = Global_asax.GetTranslationText("type_subheader_dk");
            lblSloganUS.Text = Global_asax.GetTranslationText("type_subheader_eng");
            btnSaveSettings.Text = Global_asax.GetTranslationText("save");
            RadSettingsWindow.Title = Global_asax.GetTranslationText("settings");

            // The switch uses the finer LanguageCodes, so both Norwegian codes share one block of
            // texts.
            switch (GlobalUMSVariables.Convert_LanguageTypes_To_LanguageCodes(UV.LanguageID))
            {
                case LanguageCodes.Danish_Denmark:
                    this.module_header.Text = "Fraværs email-rapport";
                    module_text.Text = "<br /><span style='color:white;'>Her kan du rette og oprette email-rapporter til fravær</span>";

                    lblFunctionHeader.Text = "Dine funktioner";
                    lblAddBtn.ToolTip = "Tilføj side";
                    lblEditBtn.ToolTip = "Redigere side";
                    lblDeleteBtn.ToolTip = "Slet side";
                    lblPreviewBtn.ToolTip = "Vis side";
                    lblChangeStyleBtn.ToolTip = "Skift design";
                    lblSettingsButton.ToolTip = "Indstillinger";

                    lblWebsiteSettingsHeadline.Text = "Fraværsrapport";
                    lblSettingsHelpline.Text = "Opret en ny rapport. Rapporten må ikke hedde det samme som en eksisterende.";
                    btnCreateNewSetting.Text = "Opret";
                    btnDeleteSettings.Text = "Slet";

                    lblActiveListHeader.Text = "Aktive moduler";
                    lblInactiveListHeader.Text = "Inaktive moduler";

                    btnSaveOrder.Text = "Gem";

                    lblNewPageType.Text = "Type";
                    createNewPortalWindow.Title = "Opret ny rapport";
                    lblNewPortalHeadline.Text = "Opret ny rapport";
                    lblNewPortalDescription.Text = "Rapportnavn";
                    btnYesNoOk.Text = "Ja";
                    break;
                case LanguageCodes.Norwegian:
                case LanguageCodes.Norwegian_NorwegianBokmal:
                    this.module_header.Text = "Fraværsmelding på e-post";
                    module_text.Text = "<br /><span style='color:white;'>Her kan du redigere og lage e-postrapporter for fravær</span>";

                    lblFunctionHeader.Text = "Dine funksjoner";
                    lblAddBtn.ToolTip = "Legg til side";
                    lblEditBtn.ToolTip = "Rediger side";
                    lblDeleteBtn.ToolTip = "Slett siden";
                    lblPreviewBtn.ToolTip = "Forhåndsvisningsside";
                    lblChangeStyleBtn.ToolTip = "Endre stil";
                    lblSettingsButton.ToolTip = "Innstillinger";

                    lblWebsiteSettingsHeadline.Text = "Fraværsmelding";
                    lblSettingsHelpline.Text = "Opprett en ny rapport. Rapporten må ikke ha samme navn som en eksisterende.";
                    btnCreateNewSetting.Text = "Skape";
                    btnDeleteSettings.Text = "Slett";

                    lblActiveListHeader.Text = "Aktive moduler";
                    lblInactiveListHeader.Text = "Inaktive moduler";

                    btnSaveOrder.Text = "Sag";

                    lblNewPageType.Text = "Type";
                    createNewPortalWindow.Title = "Opprett ny rapport";
                    lblNewPortalHeadline.Text = "Opprett ny rapport";
                    lblNewPortalDescription.Text = "Rapportnavn";
                    btnYesNoOk.Text = "Ja";
                    break;
                case LanguageCodes.Faroes_FaroeseIslands:
                    this.module_header.Text = "Fráveru teldupostfrágreiðing";
                    module_text.Text = "<br /><span style='color:white;'>Her kanst tú rætta og gera teldupostfrágreiðingar fyri fráveru</span>";

                    lblFunctionHeader.Text = "Tínar funktiónir";
                    lblAddBtn.ToolTip = "Legg síðu til";
                    lblEditBtn.ToolTip = "Rætta síðu";
                    lblDeleteBtn.ToolTip = "Strika síðu";
                    lblPreviewBtn.ToolTip = "Forskoðan av síðu";
                    lblChangeStyleBtn.ToolTip = "Broyt stíl";
                    lblSettingsButton.ToolTip = "Innstillingar";

                    lblWebsiteSettingsHeadline.Text = "Fráverufrágreiðing";
                    lblSettingsHelpline.Text = "Stovna eina nýggja frágreiðing. Frágreiðingin má ikki hava sama heiti sum ein verandi.";
                    btnCreateNewSetting.Text = "Skapa";
                    btnDeleteSettings.Text = "Strúka burtur";

                    lblActiveListHeader.Text = "Virk modul";
                    lblInactiveListHeader.Text = "Óvirkin modul";

                    btnSaveOrder.Text = "Sá";

                    lblNewPageType.Text = "Slag";
                    createNewPortalWindow.Title = "Stovna nýggja frágreiðing";
                    lblNewPortalHeadline.Text = "Stovna nýggja frágreiðing";
                    lblNewPortalDescription.Text = "Frágreiðingarnavn";
                    btnYesNoOk.Text = "Ja";
                    break;
                case LanguageCodes.German_Germany:
                    this.module_header.Text = "Abwesenheits-E-Mail-Bericht";
                    module_text.Text = "<br /><span style='color:white;'>Hier können Sie E-Mail-Berichte für Abwesenheiten bearbeiten und erstellen</span>";

                    lblFunctionHeader.Text = "Ihre Funktionen";
                    lblAddBtn.ToolTip = "Seite hinzufügen";
                    lblEditBtn.ToolTip = "Seite bearbeiten";
                    lblDeleteBtn.ToolTip = "Seite löschen";
                    lblPreviewBtn.ToolTip = "Vorschauseite";
                    lblChangeStyleBtn.ToolTip = "Stil ändern";
                    lblSettingsButton.ToolTip = "Einstellungen";

                    lblWebsiteSettingsHeadline.Text = "Abwesenheitsbericht";
                    lblSettingsHelpline.Text = "Erstellen Sie einen neuen Bericht. Der Bericht darf nicht denselben Namen wie ein vorhandener Bericht haben.";
                    btnCreateNewSetting.Text = "Erstellen";
                    btnDeleteSettings.Text = "Löschen";

                    lblActiveListHeader.Text = "Aktive Module";
                    lblInactiveListHeader.Text = "Inaktive Module";

                    btnSaveOrder.Text = "Gesehen";

                    lblNewPageType.Text = "Typ";
                    createNewPortalWindow.Title = "Neuen Bericht erstellen";
                    lblNewPortalHeadline.Text = "Neuen Bericht erstellen";
                    lblNewPortalDescription.Text = "Berichtsname";
                    btnYesNoOk.Text = "Ja";
                    break;
            }
        }
        /// <summary>
        /// Enables the headline box only for page types that may be copied. "False" matches the
        /// string Convert.ToString writes for a false AllowCopy bit.
        /// </summary>
        protected void ddlNewPages_SelectedIndexChanged(object sender, DropDownListEventArgs e)
        {
            if (ddlNewPages.SelectedItem.Attributes["AllowCopy"] == "False")
            {
                txtHeadline.Enabled = false;
            }

            else
            {
                txtHeadline.Enabled = true;
            }

        }
        /// <summary>
        /// Stores the new report id first, because the three reload methods read Session
        /// SelectedSetting.
        /// </summary>
        protected void ddlSettings_SelectedIndexChanged(object sender, Telerik.Web.UI.DropDownListEventArgs e)
        {
            Session["SelectedSetting"] = ddlSettings.SelectedValue;
            this.PopulatePages();
            this.PopulateStyleDropDown();
            this.PopulatePortalSettings();
        }
        /// <summary>
        /// Shows the WelcomeStyles row of the chosen stylesheet. A system style hides the extended
        /// style panel. A custom style shows it with its background image and CSS file name. If the
        /// id matches no row, the controls keep their previous state.
        /// </summary>
        protected void ddlStyleSheet_SelectedIndexChanged(object sender, Telerik.Web.UI.DropDownListEventArgs e)
        {

            SqlConnection myConnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web");
            StringBuilder sbsql = new StringBuilder();

            sbsql.AppendLine("Select BackGroundImage, CSS, IsSystem FROM WelcomeStyles");
            sbsql.AppendLine("WHERE ID = @SheetSelectedItem");

            try
            {
                SqlCommand myCommand = new SqlCommand(sbsql.ToString(), myConnection);
                myCommand.Parameters.AddWithValue("@SheetSelectedItem", ddlStyleSheet.SelectedItem.Value);

                SqlDataReader myReader = myCommand.ExecuteReader();
                if (myReader.HasRows)
                {
                    myReader.Read();
                    if ((bool)myReader["IsSystem"])
                    {
                        this.ExtendedStyleSetting.Visible = false;
                        return;
                    }
                    else
                    {
                        this.ExtendedStyleSetting.Visible = true;
                        // A NULL background leaves the previous image URL in place.
                        if (myReader["BackGroundImage"] != DBNull.Value)
                        {
                            imgBackground.ImageUrl = "../WelcomeModule/Images/" + myReader["BackGroundImage"].ToString();
                        }

                        lblSelectedCSS.Text = Convert.ToString(myReader["CSS"]);
                        myReader.Close();
                    }


                }

            }
            catch (Exception ex)
            {
                this.ShowError("Der er sket en fejl", "Kunne ikke hente styles fra SQL databasen, prøv igen.", ex.Message, true);
            }
            finally
            {
                myConnection.Close();
            }

        }
        /// <summary>
        /// true disables the two list boxes and the save-order button; false enables them.
        /// PopulateSettingsDropDown passes true when no report exists.
        /// </summary>
        private void DisableLists(bool b)
        {


            if (b)
            {
                this.ActiveList.Enabled = false;
                this.InactiveList.Enabled = false;
                btnSaveOrder.Enabled = false;

            }
            else
            {
                this.ActiveList.Enabled = true;
                this.InactiveList.Enabled = true;
                btnSaveOrder.Enabled = true;
            }


        }
        /// <summary>
        /// true disables the report drop-down and its delete button; false enables them.
        /// </summary>
        private void DisableSettings(bool b)
        {
            if (b)
            {
                this.ddlSettings.Enabled = false;
                btnDeleteSettings.Enabled = false;
            }
            else
            {
                this.ddlSettings.Enabled = true;
                btnDeleteSettings.Enabled = true;
            }
        }
        /// <summary>
        /// true disables the stylesheet drop-down, the style save button and both upload controls;
        /// false enables them.
        /// </summary>
        private void DisableStyles(bool b)
        {
            if (b)
            {
                this.ddlStyleSheet.Enabled = false;
                btnSaveStyle.Enabled = false;
                this.radUploadBackground.Enabled = false;
                radUploadCSS.Enabled = false;

            }
            else
            {
                this.ddlStyleSheet.Enabled = true;
                btnSaveStyle.Enabled = true;
                this.radUploadBackground.Enabled = true;
                radUploadCSS.Enabled = true;
            }
        }
        /// <summary>
        /// Reads the CSS and background of the style linked to the selected report's
        /// WelcomeSettings row through WelcomeStyles_ID. A system style leaves both fields as empty
        /// strings, which btnShowPreview_Click treats as having no custom style. Any SQL error,
        /// including a report with no row (Read is not checked), is written to the event log and
        /// the method returns null.
        /// </summary>
        private WelcomeStyles GetSelectedStyleSetting()
        {
            SqlConnection myConnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web");
            StringBuilder sbsql = new StringBuilder();
            WelcomeStyles ws = new WelcomeStyles();


            sbsql.AppendLine("Select CSS, BackgroundImage, IsSystem");
            sbsql.AppendLine("from WelcomeSettings");
            sbsql.AppendLine("inner join WelcomeStyles ON WelcomeStyles_ID = WelcomeStyles.id");
            sbsql.AppendLine("WHERE WelcomeSettings.ID = @SettingId");

            try
            {

                SqlCommand myCommand = new SqlCommand(sbsql.ToString(), myConnection);
                myCommand.Parameters.AddWithValue("@SettingId", Session["SelectedSetting"].ToString());
                SqlDataReader myReader = myCommand.ExecuteReader();
                myReader.Read();
                if (!(bool)myReader["IsSystem"])
                {
                    ws.CSS = Convert.ToString(myReader["CSS"]);
                    ws.BackgroundImage = Convert.ToString(myReader["BackgroundImage"]);
                }
                myReader.Close();
                myConnection.Close();
                return ws;

            }
            catch (Exception ex)
            {
                // The log entry names the method through GetActualAsyncMethodName, followed by the
                // SQL error text.
                Global_asax.objEventLog.WriteEntry("(" + Global_asax.userManagement.GetActualAsyncMethodName("GetSelectedStyleSetting") + ") SQL error - " + ex.Message, EventLogEntryType.Error);
                myConnection.Close();
                return null;
            }


        }
        /// <summary>
        /// Toggles the full error text and swaps the arrow image to match the new state.
        /// </summary>
        protected void ibtnShowFullErrorDescription_Click(object sender, ImageClickEventArgs e)
        {
            if (lblFullErrorDescription.Visible == false)
            {
                lblFullErrorDescription.Visible = true;
                ibtnShowFullErrorDescription.ImageUrl = "../WelcomeModule/Images/errorArrowClicked.png";
            }
            else
            {
                lblFullErrorDescription.Visible = false;
                ibtnShowFullErrorDescription.ImageUrl = "../WelcomeModule/Images/errorArrow.png";
            }
        }
        /// <summary>
        /// Mirror of ActiveList_SelectedIndexChanged: clears ActiveList's selection.
        /// </summary>
        protected void InactiveList_SelectedIndexChanged(object sender, EventArgs e)
        {

            ActiveList.SelectedIndex = -1;

        }
        /// <summary>
        /// Gives the Danish and English editors the same ten font names; Page_Load calls it only on
        /// the first request.
        /// </summary>
        private void LoadCustomFonts()
        {
            //Adding custom fonts to the list of fonts
            RadEditorDK.FontNames.Add("DaxCondensedRegular");
            RadEditorDK.FontNames.Add("Arial");
            RadEditorDK.FontNames.Add("Courier New");
            RadEditorDK.FontNames.Add("Garamond");
            RadEditorDK.FontNames.Add("Georgia");
            RadEditorDK.FontNames.Add("MS Sans Serif");
            RadEditorDK.FontNames.Add("Segoe UI");
            RadEditorDK.FontNames.Add("Tahoma");
            RadEditorDK.FontNames.Add("Times New Roman");
            RadEditorDK.FontNames.Add("Verdana");

            //English
            RadEditorENG.FontNames.Add("DaxCondensedRegular");
            RadEditorENG.FontNames.Add("Arial");
            RadEditorENG.FontNames.Add("Courier New");
            RadEditorENG.FontNames.Add("Garamond");
            RadEditorENG.FontNames.Add("Georgia");
            RadEditorENG.FontNames.Add("MS Sans Serif");
            RadEditorENG.FontNames.Add("Segoe UI");
            RadEditorENG.FontNames.Add("Tahoma");
            RadEditorENG.FontNames.Add("Times New Roman");
            RadEditorENG.FontNames.Add("Verdana");
        }
        /// <summary>
        /// Refills the page-type drop-down for the new-page window from WelcomePages rows that
        /// allow copying. "Custom HTML" (value "0") goes first whenever the query runs. Each row is
        /// then kept or dropped by its PageType and the site's licenses, in the condition below.
        /// </summary>
        private void PopulateNewPageDropDown()
        {
            SqlConnection myConnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web");
            StringBuilder sbSql = new StringBuilder();
            SqlDataReader myReader;
            UserVariables uVariables = ((UserVariables)Session["UserVariables"]);

            ddlNewPages.Items.Clear();

            // A NULL site id reads as 0, which the filter below treats as a page shared by all
            // sites.
            sbSql.AppendLine("SELECT WelcomePages.ID as id, Description, IsSystem, PageType, AllowCopy, IsNull(UMSWebGeneralSettings_ID, 0) as UMSWebGeneralSettings_ID FROM WelcomePages");
            sbSql.AppendLine("WHERE ");
            sbSql.AppendLine("AllowCopy = 'True'");

            try
            {

                myReader = new SqlCommand(sbSql.ToString(), myConnection).ExecuteReader();

                DropDownListItem customHTMLPage = new DropDownListItem();
                customHTMLPage.Text = "Custom HTML";
                customHTMLPage.Value = "0";
                customHTMLPage.Attributes.Add("IsSystem", "False");
                customHTMLPage.Attributes.Add("AllowCopy", "True");
                ddlNewPages.Items.Add(customHTMLPage);

                if (myReader.HasRows)
                {

                    while (myReader.Read())
                    {
                        DropDownListItem Item = new DropDownListItem();
                        Item.Text = Convert.ToString(myReader["Description"]);
                        Item.Value = Convert.ToString(myReader["ID"]);
                        Item.Attributes.Add("IsSystem", Convert.ToString(myReader["IsSystem"]));
                        Item.Attributes.Add("AllowCopy", Convert.ToString(myReader["AllowCopy"]));

                        // PageType 1 needs the SMS subscription license and 2 the user-info
                        // license. PageType 0 passes with the basic app license, or when the page
                        // has no site (0) or belongs to this site. For example, a PageType 0 page
                        // of site 5 shown to site 3 without the basic license is dropped; other
                        // PageType values are never added.
                        if (((int)myReader["PageType"] == 1 && Global_asax.WebSiteSettings[uVariables.WebSiteID].SMSSubscriptionLicense) ||
                            ((int)myReader["PageType"] == 2 && Global_asax.WebSiteSettings[uVariables.WebSiteID].UserInfoLicense) ||

                            ((int)myReader["PageType"] == 0 && Global_asax.WebSiteSettings[uVariables.WebSiteID].AppBasicLicense) ||
                            ((int)myReader["PageType"] == 0 && ((int)myReader["UMSWebGeneralSettings_ID"]) == 0) ||
                            ((int)myReader["PageType"] == 0 && ((int)myReader["UMSWebGeneralSettings_ID"]) == Global_asax.WebSiteSettings[uVariables.WebSiteID].UMSWebGeneralSettings_ID))
                        {
                            ddlNewPages.Items.Add(Item);
                        }
                    }
                    myReader.Close();
                    myConnection.Close();

                }
            }
            catch (Exception ex)
            {
                this.ShowError("Der er sket en fejl", "Kunne ikke hente settings fra SQL databasen, prøv igen.", ex.Message, true);
            }

        }
        /// <summary>
        /// Rebuilds both list boxes for the selected report. Elements stored in the report's design
        /// rows go to ActiveList, and all other elements go to InactiveList. Each item gets pending
        /// flags set to false and IsSystem set to True. Item text uses the Danish or English
        /// element name; for other languages the text is left empty and the SQL gets no ORDER BY.
        /// </summary>
        private void PopulatePages()
        {
            StringBuilder sbsql = new StringBuilder();

            SqlDataReader myReader;
            UserVariables uVariables = ((UserVariables)Session["UserVariables"]);

            if (Session["SelectedSetting"] == null) 
                return;

            SqlConnection myConnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web");
            ActiveList.Items.Clear();
            InactiveList.Items.Clear();

            // When the design table is empty for every report, every element is returned as not
            // present with order 1.
            sbsql.AppendLine("IF (select count(*) from Absence_EmailReports_Design)=0 ");
            sbsql.AppendLine("begin");
            sbsql.AppendLine("select Absence_EmailReports_ContentElements.*,0 as Present,1 as content_order from Absence_EmailReports_ContentElements");
            sbsql.AppendLine("end");
            sbsql.AppendLine("else");
            sbsql.AppendLine("begin");
            // Elements in this report's design come back as present, with their stored
            // content_order.
            sbsql.AppendLine("select Absence_EmailReports_ContentElements.*,1 as Present,absence_EmailReports_Design.content_order from Absence_EmailReports_ContentElements,Absence_EmailReports_Design");
            sbsql.AppendLine("where Absence_EmailReports_ContentElements.id = Absence_EmailReports_Design.content_id");
            sbsql.AppendLine("and Absence_EmailReports_Design.report_id=@ReportId");
            sbsql.AppendLine("UNION");
            // The comma join repeats each element once per design row; UNION (not UNION ALL)
            // collapses those repeats to one row each.
            sbsql.AppendLine("select Absence_EmailReports_ContentElements.*,0 as Present,1 as content_order from Absence_EmailReports_ContentElements,Absence_EmailReports_Design");
            sbsql.AppendLine("where Absence_EmailReports_ContentElements.id not in (select distinct content_id from Absence_EmailReports_Design where report_id=@ReportId)");

            switch (uVariables.LanguageID)
            {
                case LanguageTypes.Danish:
                    sbsql.AppendLine("order by Absence_EmailReports_Design.content_order,Absence_EmailReports_ContentElements.Element_Name_DK");
                    break;
                case LanguageTypes.English:
                    sbsql.AppendLine("order by Absence_EmailReports_Design.content_order,Absence_EmailReports_ContentElements.Element_Name_UK");
                    break;
            }
            sbsql.AppendLine("end");

            try
            {
                SqlCommand myCommand = new SqlCommand(sbsql.ToString(), myConnection);
                myCommand.Parameters.AddWithValue("@ReportId", Session["SelectedSetting"].ToString());
                myReader = myCommand.ExecuteReader();
                if (myReader.HasRows)
                {
                    while (myReader.Read())
                    {
                        RadListBoxItem Item = new RadListBoxItem();
                        switch (uVariables.LanguageID)
                        {
                            case LanguageTypes.Danish:
                                Item.Text = Convert.ToString(myReader["Element_Name_DK"]);
                                break;
                            case LanguageTypes.English:
                                Item.Text = Convert.ToString(myReader["Element_Name_UK"]);
                                break;
                        }
                        Item.Value = Convert.ToString(myReader["ID"]);
                        Item.Attributes.Add("changed", "false");
                        Item.Attributes.Add("deleted", "false");
                        Item.Attributes.Add("inserted", "false");
                        Item.Attributes.Add("IsSystem", Convert.ToString(true));

                        // Present 1 puts the item in ActiveList. For example, element 4 stored for
                        // this report becomes active, and element 9 missing from it becomes
                        // inactive.
                        if ((int)myReader["Present"] == 1)
                        {
                            this.ActiveList.Items.Add(Item);
                        }
                        else
                        {
                            this.InactiveList.Items.Add(Item);
                        }
                    }
                    myReader.Close();
                    myConnection.Close();
                }

            }
            catch (Exception ex)
            {

                this.ShowError("Der er sket en fejl", "Kunne ikke hente siderne fra SQL databasen, prøv igen.", ex.Message, true);
            }
        }
        /// <summary>
        /// Loads the selected report's Danish and English headline and slogan into the settings
        /// text boxes. IsNull turns NULL columns into empty strings. When no row matches, the boxes
        /// keep their current text.
        /// </summary>
        private void PopulatePortalSettings()
        {
            if (Session["SelectedSetting"] == null) 
                return;

            SqlConnection myConnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web");
            StringBuilder sbsql = new StringBuilder();

            sbsql.AppendLine("SELECT IsNull(HeadlineDK, '') as HeadlineDK, IsNull(HeadlineUS, '') as HeadlineUS, IsNull(SloganDK, '') as SloganDK, IsNull(SloganUS, '') as SloganUS");
            sbsql.AppendLine("FROM");
            sbsql.AppendLine("WelcomeSettings");
            sbsql.AppendLine("WHERE id=@SettingId");

            try
            {
                SqlCommand myCommand = new SqlCommand(sbsql.ToString(), myConnection);
                myCommand.Parameters.AddWithValue("@SettingId", Session["SelectedSetting"].ToString());
                SqlDataReader myReader = myCommand.ExecuteReader();
                if (myReader.HasRows)
                {
                    myReader.Read();

                    txtPortalTitleDK.Text = Convert.ToString(myReader["HeadLineDK"]);
                    txtPortalTitleUS.Text = Convert.ToString(myReader["HeadLineUS"]);
                    txtSloganDK.Text = Convert.ToString(myReader["SloganDK"]);
                    txtSloganUS.Text = Convert.ToString(myReader["SloganUS"]);
                    myReader.Close();
                    myConnection.Close();
                }
            }
            catch (Exception ex)
            {
                this.ShowError("Der er sket en fejl", "Kunne ikke hente indstillinger fra SQL databasen, prøv igen.", ex.Message, true);
            }
        }
        /// <summary>
        /// Refills the report drop-down from Absence_EmailReports. When reports exist, it enables
        /// the dependent controls and sets Session SelectedSetting to the drop-down's selected
        /// value after the refill. With no reports it removes that entry and disables the lists,
        /// styles and report controls, which makes the other Populate methods return early.
        /// </summary>
        private void PopulateSettingsDropDown()
        {
            StringBuilder sbsql = new StringBuilder();
            SqlDataReader myReader;
            SqlConnection myConnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web");
            ddlSettings.Items.Clear();

            sbsql.AppendLine("select ID ,ReportName from Absence_EmailReports");

            try
            {

                myReader = new SqlCommand(sbsql.ToString(), myConnection).ExecuteReader();
                if (myReader.HasRows)
                {
                    DisableLists(false);
                    DisableStyles(false);
                    DisableSettings(false);

                    while (myReader.Read())
                    {
                        DropDownListItem item = new DropDownListItem();
                        item.Text = Convert.ToString(myReader["ReportName"]);
                        item.Value = Convert.ToString(myReader["ID"]);
                        ddlSettings.Items.Add(item);

                    }
                    // Whatever the refilled drop-down reports as selected becomes the report id
                    // for all later queries.
                    Session["SelectedSetting"] = ddlSettings.SelectedValue; ;
                    myReader.Close();
                    myConnection.Close();

                }
                else
                {
                    Session.Remove("SelectedSetting");
                    DisableLists(true);
                    DisableStyles(true);
                    DisableSettings(true);

                }

            }
            catch (Exception ex)
            {
                this.ShowError("Der er sket en fejl", "Kunne ikke hente settings fra SQL databasen, prøv igen.", ex.Message, true);
            }

        }
        /// <summary>
        /// Refills the stylesheet drop-down with the names of the rows in
        /// Absence_EmailReports_ContentElements, in Danish or English by user language. Each item
        /// is given IsSystem True. The selected item's flag then decides whether the extended style
        /// panel is hidden or loaded from WelcomeStyles. An empty result hides the panel.
        /// </summary>
        private void PopulateStyleDropDown()
        {

            if (Session["SelectedSetting"] == null) 
                return;

            SqlConnection myConnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web");
            StringBuilder sbsql = new StringBuilder();
            SqlDataReader myReader;
            UserVariables uVariables = ((UserVariables)Session["UserVariables"]);

            ddlStyleSheet.Items.Clear();

            sbsql.AppendLine("select ID,Element_type,element_name_dk,element_description_dk,element_name_uk,element_description_uk from Absence_EmailReports_ContentElements");

            try
            {
                myReader = new SqlCommand(sbsql.ToString(), myConnection).ExecuteReader();
                if (myReader.HasRows)
                {

                    while (myReader.Read())
                    {
                        DropDownListItem Item = new DropDownListItem();
                        switch (uVariables.LanguageID)
                        {
                            case LanguageTypes.Danish:
                                Item.Text = Convert.ToString(myReader["element_name_dk"]);
                                break;
                            case LanguageTypes.English:
                                Item.Text = Convert.ToString(myReader["element_name_uk"]);
                                break;
                        }
                        Item.Value = Convert.ToString(myReader["ID"]);
                        Item.Attributes.Add("IsSystem", Convert.ToString(true));
                        ddlStyleSheet.Items.Add(Item);
                    }

                    // The attribute holds the string Convert.ToString(true) wrote above, which
                    // Convert.ToBoolean reads back as true.
                    if (Convert.ToBoolean(ddlStyleSheet.SelectedItem.Attributes["IsSystem"]))
                    {
                        this.ExtendedStyleSetting.Visible = false;
                    }
                    else
                    {
                        sbsql.Clear();

                        sbsql.AppendLine("Select BackGroundImage, CSS, IsSystem FROM WelcomeStyles");
                        sbsql.AppendLine("WHERE ID = @ID");

                        try
                        {
                            SqlCommand myCommand = new SqlCommand(sbsql.ToString(), myConnection);
                            myCommand.Parameters.AddWithValue("@ID", ddlStyleSheet.SelectedItem.Value);

                            myReader = myCommand.ExecuteReader();
                            if (myReader.HasRows)
                            {
                                myReader.Read();
                                if ((bool)myReader["IsSystem"])
                                {
                                    this.ExtendedStyleSetting.Visible = false;
                                    return;
                                }
                                else
                                {
                                    this.ExtendedStyleSetting.Visible = true;
                                    if (myReader["BackGroundImage"] != DBNull.Value)
                                    {
                                        imgBackground.ImageUrl = "../WelcomeModule/Images/" + myReader["BackGroundImage"].ToString();
                                    }

                                    lblSelectedCSS.Text = Convert.ToString(myReader["CSS"]);
                                    myReader.Close();
                                    myConnection.Close();
                                }


                            }

                        }
                        catch (Exception ex)
                        {
                            this.ShowError("Der er sket en fejl", "Kunne ikke hente styles fra SQL databasen, prøv igen.", ex.Message, true);
                        }
                        this.ExtendedStyleSetting.Visible = true;
                    }


                    myReader.Close();
                    myConnection.Close();
                }
                else
                {
                    // With no rows the panel is hidden and the drop-down stays empty.
                    this.ExtendedStyleSetting.Visible = false;
                }

            }
            catch (Exception ex)
            {
                this.ShowError("Der er sket en fejl", "Kunne ikke hente settings fra SQL databasen, prøv igen.", ex.Message, true);
            }

        }
        /// <summary>
        /// Central error and status dialog. It fills the headline, short and full message labels,
        /// and shows the expand arrow only when showFullError is true. It refreshes the error panel
        /// unless shouldUpdate is false, and registers the opening script under key. The default
        /// key "error" keeps it apart from scripts registered as "key", so another window and this
        /// dialog can both open in one request.
        /// </summary>
        private void ShowError(string headline, string shortMessage, string fullMessage = "", bool showFullError = false, string key = "error", bool shouldUpdate = true)
        {

            lblErrorHeadline.Text = headline;
            lblErrorDescription.Text = shortMessage;
            lblFullErrorDescription.Text = fullMessage;
            ibtnShowFullErrorDescription.Visible = showFullError;
            if (shouldUpdate)
            {
                ErrorUpdatePanel.Update();
            }
            string script = "function f(){$find(\"" + ErrorWindow.ClientID + "\").show(); Sys.Application.remove_load(f);}Sys.Application.add_load(f);";
            ScriptManager.RegisterStartupScript(this.Page, Page.GetType(), key, script, true);

        }

        /// <summary>
        /// Holds a style's CSS file name and background image name. Both default to "", so an
        /// object from a system style, or one never filled, means no custom style to
        /// btnShowPreview_Click.
        /// </summary>
        private class WelcomeStyles
        {
            public string BackgroundImage = "";
            public string CSS = "";

        }
    }
}
