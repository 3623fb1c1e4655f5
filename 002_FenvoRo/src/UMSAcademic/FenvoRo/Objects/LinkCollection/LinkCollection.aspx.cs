/*
 * Serves an admin page for a table of links, each with an optional PNG icon, plus named link
 * settings, the links placed in each setting, and the setting chosen for each ConfigurationTable
 * template. Page_Load checks the session user, the website's links license and the admin flags,
 * and on first load sets translated texts and empties the icon temp folder. PreRender reloads
 * every link into the data list on each request. Click handlers first copy the checked rows into a
 * DataTable kept in Session, then delete, load for edit or save that link. Each database step
 * opens its own connection, and dialogs open through scripts queued on RadAjaxManager.
 */
using System;
using System.Collections;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Microsoft.Data.SqlClient;
using System.IO;
using System.Collections.Generic;
using Telerik.Web.UI;
using Telerik.Web;
using ELDANOR.Common;
using ELDANOR.Data.Models;

namespace FenvoRo
{
    public partial class LinkCollection : UMSPage
    {
        /// <summary>
        /// Wires Page_Load to Load and the list refresh to PreRender. PreRender comes after
        /// postback event handlers in the page lifecycle, so the list is rebound after a click has
        /// been handled.
        /// </summary>
        public LinkCollection() : base(true)
        {
            Load += Page_Load;
            PreRender += SearchDataList_PreRender;

        }
        protected void Page_Load(object sender, EventArgs e)
        {
            // A missing UserVariables entry in Session is treated as "not logged in"; every later
            // branch depends on it.
            var UserVariable = (UserVariables)Session["UserVariables"];

            if (UserVariable == null)
            {
                // Stores the requested path in FromHTTP so the login page can send the user back
                // here, then hands the request over to the login page.
                Session["FromHTTP"] = HttpContext.Current.Request.Url.AbsolutePath;
                Server.Transfer("/Login/Default.aspx");
                return;
            }
            else if (!Global_asax.WebSiteSettings[UserVariable.WebSiteID].LinksLicense)
            {
                // The user's website has no links license, so the user is sent to the shared error
                // page with a message chosen by SetErrorMessage. Redirect with false does not stop
                // the page, so the return only ends Page_Load and later page events of this
                // request still run.
                Session["ErrorMessage"] = Global_asax.SetErrorMessage(6);
                Response.Redirect("/ErrorMessage.aspx", false);
                Context.ApplicationInstance.CompleteRequest();
                return;
            }
            else if (UserVariable.KioskMode)
            {
                // Kiosk-mode users never see this admin page and are sent to the kiosk page.
                Response.Redirect("/COP/kiosk.aspx", false);
                Context.ApplicationInstance.CompleteRequest();
                return;
            }
            else if (!UserVariable.GlobalAdmin && !UserVariable.LinkCollectionAdmin)
            {
                // Only global admins or link collection admins may continue; anyone else gets the
                // shared error page with its own message.
                Session["ErrorMessage"] = Global_asax.SetErrorMessage(23);
                Response.Redirect("/ErrorMessage.aspx", false);
                Context.ApplicationInstance.CompleteRequest();
                return;
            }

            // One-time setup that runs on the first GET only. Postbacks skip it, so labels, upload
            // filters and temp cleanup are not redone on each click.
            if (!Page.IsPostBack)
            {
                // A second login check on UserName, separate from the UserVariables check above;
                // it redirects instead of transferring.
                if (Session["UserName"] == null)
                {
                    Session["FromHTTP"] = HttpContext.Current.Request.Url.AbsolutePath;
                    Response.Redirect("/Login/Default.aspx", false);
                    Context.ApplicationInstance.CompleteRequest();
                }
                else
                {
                    // The user has reached the page, so the stored return path is cleared.
                    Session["FromHTTP"] = "";

                    // Translated texts are set only on first load; postbacks do not call
                    // ChangeLanguage again.
                    ChangeLanguage();

                    ((MasterPage)Master).FindControl("home_button").Visible = true;
                    ((MasterPage)Master).FindControl("back_button").Visible = true;

                    // Uploads are limited to .png, and the same list feeds the picker's filter.
                    // This matches the {ID}.png names that stored icons get in LinkPictures.
                    RadASyncUpload.AllowedFileExtensions = new[] { ".png" };
                    RadASyncUpload.FileFilters.Add(new FileFilter("Images", RadASyncUpload.AllowedFileExtensions));

                    // TD #31718. Skal gøre det muligt at vælge at linke login med SSO kræver enten at man accepterer at alle ændrer til SSO eller at man kunne lave det per link.
                    //      Dette er problemet som umiddelbar ikke har en løsning, derfor er "skal linke login med SSO" reduceret ud til vores kunde indtil vi finder en løsning.
                    chkSSO.Visible = false;

                    // Empties LinkPictures/temp so a new session starts with no leftover uploads
                    // from earlier saves.
                    InitFoldersForRadUpload();
                }
            }
        }

        protected void btnAbort_Click(object sender, EventArgs e)
        {
            // Cancel just closes the create/edit window on the client; nothing is saved or cleaned
            // up.
            CloseThisWindow();
        }

        protected void btnCreateNewLink_Click(object sender, EventArgs e)
        {
            //--- It seems to be that the double OnClick from the Content PlaceHolder from the site makes the SelectedObjects empty, which is wrong.
            //--- As we only allow on select in the list we can clear this session for now, but maybe in future we need to investigate this return of events for the Edit function.
            //--- For now, then create new is the only that have this problem 

            if (Session["SelectedObjects"] != null)
            {
                // Removing SelectedObjects here keeps a selection from an earlier edit out of the
                // new-link flow.
                Session.Remove("SelectedObjects");
            }

            // Blanks the form, including txtID. A blank txtID is what makes btnSaveLink_Click
            // insert a new row rather than update one.
            ClearAllFields();

            // Queues a client call that opens the create/edit RadWindow, found by its ClientID.
            RadAjaxManager.GetCurrent(Page).ResponseScripts.Add("openWindow('" + CreateNewLinkRadRad.ClientID + "');");
        }

        protected async void btnDeleteLink_Click(object sender, EventArgs e)
        {
            // Builds a fresh, empty selection table and stores it in Session. SaveCheckboxes then
            // fills it through ref from the checked data list rows, and the filled table is stored
            // back.
            var dtResult = InitResultView();
            Session["SelectedIDs"] = dtResult;
            var dt = (DataTable)Session["SelectedIDs"];
            hiddenCatIDs.Text = SaveCheckboxes(ref dt, LinkCollectionDataList);
            Session["SelectedIDs"] = dt;

            // An empty joined string means no box was checked, so the click does nothing and shows
            // no message.
            if (string.IsNullOrWhiteSpace(hiddenCatIDs.Text)) return;

            var dtSelectedIDs = (DataTable)Session["SelectedIDs"];

            // Delete works on exactly one link. With two or more checked, only an explanatory
            // dialog is shown and no row is removed.
            if (dtSelectedIDs.Rows.Count > 1)
            {
                lblNoneSelectedHeader.Text = Global_asax.GetTranslationText("link_collection_more_than_one_link_header");
                lblNoneSelectedText.Text = Global_asax.GetTranslationText("link_collection_more_than_one_link_text");
                NoneSelectedDialog.Show();
                return;
            }

            using (var LocalSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
            {
                // The database row is deleted before the icon file. If the file step fails below,
                // the link is already gone from Links.
                var cmd = new SqlCommand("DELETE FROM Links WHERE ID = @ID", LocalSQLDBConnection);
                cmd.Parameters.AddWithValue("@ID", dtSelectedIDs.Rows[0]["ID"]);
                await cmd.ExecuteNonQueryAsync();

                try
                {
                    // we expect the file stored as ID.png, since ID should be present as ID we fetch that one at first, not 100% for duplicate file named such as Picture.png
                    if (File.Exists(Server.MapPath("../LinkPictures/" + string.Format($"{dtSelectedIDs.Rows[0]["ID"]}.png"))))
                    {
                        // Removes the icon stored as LinkPictures/{ID}.png for the deleted ID,
                        // when one exists.
                        File.Delete(Server.MapPath("../LinkPictures/" + string.Format($"{dtSelectedIDs.Rows[0]["ID"]}.png")));
                    }
                }
                catch (Exception ex)
                {
                    // Logs the file error here. ShowError is also called with WriteEventViewer
                    // true, so it writes its own event log entry as well.
                    Global_asax.objEventLog.WriteEntry($"({Global_asax.userManagement.GetActualAsyncMethodName()}) Error - \r\n{ex.Message}", EventLogEntryType.Error);
                    ShowError(Global_asax.GetTranslationText("link_collection_error_header"), Global_asax.GetTranslationText("link_collection_error_text_write"), ex.Message, true, false, true, Global_asax.userManagement.GetActualAsyncMethodName());
                    return;
                }

                // Success is reported through the same dialog used for the "more than one
                // selected" case, with different translated texts.
                lblNoneSelectedHeader.Text = Global_asax.GetTranslationText("link_collection_link_deleted_header");
                lblNoneSelectedText.Text = Global_asax.GetTranslationText("link_collection_link_deleted_text");
                NoneSelectedDialog.Show();
            }
        }

        protected async void btnEditLink_Click(object sender, EventArgs e)
        {
            // Same selection capture as the delete handler: new table into Session, filled by
            // SaveCheckboxes, stored back.
            var dtResult = InitResultView();
            Session["SelectedIDs"] = dtResult;
            var dt = (DataTable)Session["SelectedIDs"];
            hiddenCatIDs.Text = SaveCheckboxes(ref dt, LinkCollectionDataList);
            Session["SelectedIDs"] = dt;
            // Unlike delete, this check uses IsNullOrEmpty. SaveCheckboxes returns either "" or a
            // non-empty joined string, so both checks behave the same here.
            if (string.IsNullOrEmpty(hiddenCatIDs.Text)) return;

            var dtSelectedIDs = (DataTable)Session["SelectedIDs"];
            // Editing works on exactly one link. With more checked, a dialog is shown and the edit
            // window is not opened.
            if (dtSelectedIDs.Rows.Count > 1)
            {
                lblNoneSelectedHeader.Text = Global_asax.GetTranslationText("link_collection_more_than_one_link_header");
                lblNoneSelectedText.Text = Global_asax.GetTranslationText("link_collection_more_than_one_link_text");
                NoneSelectedDialog.Show();
                return;
            }

            // The checked row is also stored as SelectedObjects, the entry that
            // btnCreateNewLink_Click clears.
            Session["SelectedObjects"] = Session["SelectedIDs"];

            if (Session["SelectedObjects"] != null)
            {
                var dt1 = (DataTable)Session["SelectedObjects"];

                if (dt1.Rows.Count > 1)
                {
                    return;
                }

                // The ID column holds the label text as a string, so it is converted to int before
                // LoadEdit reads that link into the form.
                await LoadEdit(Convert.ToInt32(dt1.Rows[0]["id"]));
            }

            // The edit window is opened even if LoadEdit found no row and queued its own error
            // window.
            RadAjaxManager.GetCurrent(Page).ResponseScripts.Add("openWindow('" + CreateNewLinkRadRad.ClientID + "');");
        }

        protected void btnErrorOK_Click(object sender, EventArgs e)
        {
            // Registers a startup script that calls the client-side close() function, used by the
            // error dialog's OK button.
            ScriptManager.RegisterStartupScript(Page, Page.GetType(), "closeScript", "close();", true);
        }

        protected void btnResetLinks_Click(object sender, EventArgs e)
        {
            // Replaces the application-wide Global_asax.LinkPictures with a new Link_Pictures
            // instance; nothing else on this page is reset.
            Global_asax.LinkPictures = new Link_Pictures();
        }

        protected async void btnSaveLink_Click(object sender, EventArgs e)
        {
            // Description, link text and URL are all required. If any is blank or whitespace, an
            // error window is shown and nothing is written.
            if (string.IsNullOrWhiteSpace(txtDescription.Text) || string.IsNullOrWhiteSpace(txtLinkText.Text) || string.IsNullOrWhiteSpace(txtURL.Text))
            {
                ShowError(Global_asax.GetTranslationText("link_collection_missing_input_header"), Global_asax.GetTranslationText("link_collection_missing_input_text"), "", false, true, false, Global_asax.userManagement.GetActualAsyncMethodName());
                return;
            }

            if (string.IsNullOrWhiteSpace(txtID.Text))
            {
                // A blank ID becomes "0". The UPDATE below then matches no row, so the INSERT
                // branch runs; for example a new link gets ID 57 from SCOPE_IDENTITY.
                txtID.Text = "0";
            }

            int id = 0;
            var filename = "";
            // The picture parameter starts as DBNull. The SQL wraps it in ISNULL(@Picture,
            // Picture), so an update without a new upload keeps the stored picture.
            var parPicture = new SqlParameter("@Picture", SqlDbType.Image) { Value = DBNull.Value };

            if (RadASyncUpload.UploadedFiles.Count > 0)
            {
                // Only the first uploaded file is used. Path.GetFileName keeps just the file name,
                // which is then looked up in LinkPictures/temp.
                filename = Path.GetFileName(RadASyncUpload.UploadedFiles[0].FileName);
            }

            try
            {
                // With no upload, filename is "" and the path points at the temp folder itself.
                // File.Exists returns false for a directory, so the picture stays DBNull.
                if (File.Exists(Server.MapPath("../LinkPictures/temp/" + filename)))
                {
                    // The uploaded PNG's bytes go to the Picture column; the same temp file is
                    // copied to the web folder after the save.
                    parPicture.Value = File.ReadAllBytes(Server.MapPath("../LinkPictures/temp/" + filename));
                }
            }
            catch (Exception ex)
            {
                ShowError(Global_asax.GetTranslationText("link_collection_error_header"), Global_asax.GetTranslationText("link_collection_error_text_read"), ex.Message, true, true, true, Global_asax.userManagement.GetActualAsyncMethodName());
                return;
            }

            // Update-or-insert in one batch, returning the link's ID either way. If ID 12 exists,
            // the row is updated and 12 is returned; if ID is 0, a row is inserted with
            // Written2WebFolder 1 and its new identity is returned.
            var sqlStr = @"
UPDATE LINKS SET LinkText=@LinkText, Description=@Description, URL=@URL, Picture=ISNULL(@Picture, Picture), SSO=@SSO
WHERE ID = @ID

IF @@ROWCOUNT=0
Begin
    INSERT INTO Links (LinkText, Description, URL, Picture, SSO, Written2WebFolder)
    VALUES
    (@LinkText, @Description, @URL, @Picture, @SSO, 1)

    Select Convert(int, SCOPE_IDENTITY()) As ID
End
Else
Begin
    Select @ID as ID
End
";
            using (var LocalSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
            {
                var cmd = new SqlCommand(sqlStr, LocalSQLDBConnection);

                cmd.Parameters.AddWithValue("@LinkText", txtLinkText.Text);
                cmd.Parameters.AddWithValue("@Description", txtDescription.Text);
                cmd.Parameters.AddWithValue("@URL", txtURL.Text);
                // SSO is taken from the checkbox. Page_Load hides that checkbox on first load, so
                // the value is whatever state it holds.
                cmd.Parameters.AddWithValue("@SSO", chkSSO.Checked);
                cmd.Parameters.AddWithValue("@ID", Convert.ToInt32(txtID.Text));
                cmd.Parameters.Add(parPicture);

                // ExecuteScalar returns the first column of the first row, which is the ID
                // selected by either branch of the batch. That ID names the icon file below.
                id = Convert.ToInt32(await cmd.ExecuteScalarAsync());
            }

            try
            {
                // The old {id}.png is removed only when new picture bytes were read. Without an
                // upload, the existing icon file is kept.
                if (parPicture.Value != DBNull.Value && File.Exists(Server.MapPath($"../LinkPictures/{id}.png")))
                {
                    File.Delete(Server.MapPath($"../LinkPictures/{id}.png"));
                }

                if (File.Exists(Server.MapPath("../LinkPictures/temp/" + filename)))
                {
                    // File.Copy is called without overwrite. It depends on the delete above having
                    // removed any {id}.png, and the temp copy is deleted once it is in place.
                    File.Copy(Server.MapPath("../LinkPictures/temp/" + filename), Server.MapPath($"../LinkPictures/{id}.png"));

                    File.Delete(Server.MapPath("../LinkPictures/temp/" + filename));
                }
            }
            catch (Exception ex)
            {
                // The row is already saved at this point; only the icon file step failed, and the
                // window stays open to show the error.
                Global_asax.objEventLog.WriteEntry($"({Global_asax.userManagement.GetActualAsyncMethodName()}) Error - \r\n{ex.Message}", EventLogEntryType.Error);
                ShowError(Global_asax.GetTranslationText("link_collection_error_header"), Global_asax.GetTranslationText("link_collection_error_text_write"), ex.Message, true, false, true, Global_asax.userManagement.GetActualAsyncMethodName());
                return;
            }

            // Queues the window-close script, then redirects to the same page so the list is
            // reloaded on a fresh GET.
            CloseThisWindow();

            Response.Redirect("LinkCollection.aspx", false);
            Context.ApplicationInstance.CompleteRequest();
        }

        protected void btnUploadAnotherFile_Click(object sender, EventArgs e)
        {
            // Shows the upload control again in place of the current icon preview that LoadEdit
            // displayed.
            RadASyncUpload.Visible = true;
            lblFile.Visible = false;
            btnUploadAnotherFile.Visible = false;
        }

        /// <summary>
        /// Fills page labels, tooltips and button texts from Global_asax translation keys.
        /// </summary>
        private void ChangeLanguage()
        {
            lblModuleHeader.Text = Global_asax.GetTranslationText("link_collection_module_header");
            lblWelcomeText.Text = Global_asax.GetTranslationText("link_collection_welcome_text");
            FunctionPanelHeaderLbl.Text = Global_asax.GetTranslationText("link_collection_function_panel_header");
            lblFunctionsHeader.Text = Global_asax.GetTranslationText("link_collection_functions_header");
            lblCreateNewLink.ToolTip = Global_asax.GetTranslationText("link_collection_create_url_tooltip");
            lblDeleteLink.ToolTip = Global_asax.GetTranslationText("link_collection_delete_url_tooltip");
            lblEditLink.ToolTip = Global_asax.GetTranslationText("link_collection_edit_url_tooltip");
            lblCreateLinkSetting.ToolTip = Global_asax.GetTranslationText("link_collection_create_url_setting_tooltip");
            lblAddLinkToLinkSetting.ToolTip = Global_asax.GetTranslationText("link_collection_add_url_to_setting_tooltip");
            lblAddLinkSettingToTemplate.ToolTip = Global_asax.GetTranslationText("link_collection_add_url_setting_to_template_tooltip");
            lblResetLinks.ToolTip = Global_asax.GetTranslationText("link_collection_reset_urls_tooltip");
            lblLinkPath.Text = Global_asax.GetTranslationText("link_collection_link_path_label");
            lblLinkHeaderDescription.Text = Global_asax.GetTranslationText("link_collection_link_header_description_label");
            lblCreateNewLinkHeader.Text = Global_asax.GetTranslationText("link_collection_create_new_url_header");
            lblCreateNewLinkHelpline.Text = Global_asax.GetTranslationText("link_collection_create_new_url_helpline");
            lblTextDescription.Text = Global_asax.GetTranslationText("link_collection_text_description_label");
            lblURL.Text = Global_asax.GetTranslationText("link_collection_url_label");
            lblLinkText.Text = Global_asax.GetTranslationText("link_collection_link_text_label");
            btnUploadAnotherFile.Text = Global_asax.GetTranslationText("link_collection_upload_file_button");
            btnSaveLink.Text = Global_asax.GetTranslationText("link_collection_save_button");
            btnAbort.Text = Global_asax.GetTranslationText("link_collection_cancel_button");
            lblCreateLinkSettingHeader.Text = Global_asax.GetTranslationText("link_collection_create_new_url_setting_header");
            lblCreateLinkSettingHelpline.Text = Global_asax.GetTranslationText("link_collection_create_new_url_setting_helpline");
            btnEditLinkSetting.Text = Global_asax.GetTranslationText("link_collection_edit_button");
            btnDeleteLinkSetting.Text = Global_asax.GetTranslationText("link_collection_delete_button");
            btnCreateLinkSettingsAdd.Text = Global_asax.GetTranslationText("link_collection_create_button");
        }

        private void ClearAllFields()
        {
            // An empty txtID marks the form as a new link for btnSaveLink_Click.
            txtID.Text = "";
            txtLinkText.Text = "";
            txtDescription.Text = "";
            txtURL.Text = "";

            // Resets the picture area to "upload" mode: uploader shown, preview and "upload
            // another" button hidden.
            RadASyncUpload.Visible = true;
            lblFile.Visible = false;
            btnUploadAnotherFile.Visible = false;
        }

        private void CloseThisWindow()
        {
            // The script defines f, which closes the create/edit RadWindow and then unregisters
            // itself from Sys.Application load. It therefore runs once, on the next client load
            // after this response.
            var script = "function f(){$find(\"" + CreateNewLinkRadRad.ClientID + "\").close(); Sys.Application.remove_load(f);}" + "Sys.Application.add_load(f);";
            ScriptManager.RegisterStartupScript(Page, Page.GetType(), "CloseScript", script, true);
        }

        private List<string> FindAllIcons(string path = "")
        {
            // Lists files in LinkPictures/{path} whose full path contains ".png" anywhere, then
            // strips the folder prefix. For example, "...\LinkPictures\temp\a.png" with path
            // "temp" becomes "\a.png", leading separator included.
            return Directory.GetFiles(Server.MapPath("../LinkPictures/" + path)).Where(x => x.Contains(".png")).Select(x => x.Replace(Server.MapPath("../LinkPictures/" + path), "")).ToList();
        }

        protected void ibtnShowFullErrorDescription_Click(object sender, ImageClickEventArgs e)
        {
            // Toggles the full error text and switches the arrow image to match whether it is
            // shown.
            if (!lblFullErrorDescription.Visible)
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

        private void InitFoldersForRadUpload()
        {
            // Builds the temp folder path from the app's private bin path plus
            // "..\LinkPictures\temp", with separators normalized. The deletes below append
            // FindAllIcons results to this path, so it must resolve to the same folder that
            // FindAllIcons maps with MapPath.
            var tempFolder = (AppDomain.CurrentDomain.SetupInformation.PrivateBinPath + "\\..\\LinkPictures\\temp").Replace('\\', Path.DirectorySeparatorChar);

            try
            {
                if (!Directory.Exists(tempFolder))
                {
                    // Created on demand so that both the listing below and later upload lookups
                    // have a folder to work with.
                    Directory.CreateDirectory(tempFolder);
                }

                var iconsInTemp = FindAllIcons("temp");

                if (iconsInTemp != null)
                {
                    foreach (var icon in iconsInTemp)
                    {
                        // Each icon name starts with a separator, for example "\a.png", so a plain
                        // concatenation produces a full file path.
                        File.Delete(tempFolder + icon);
                    }
                }
            }
            catch (Exception ex)
            {
                // A cleanup failure is shown and logged through ShowError but does not stop the
                // page from loading.
                ShowError("Der skete en fejl", "Der skete en fejl, da vi forsøgte at slette alle temp ikon filer.", ex.Message, true, false, true, Global_asax.userManagement.GetActualAsyncMethodName());
            }
        }

        private DataTable InitResultView()
        {
            // Defines the selection table used in Session. SaveCheckboxes fills only ID, Text and
            // Description; Path, SSO and SelectBoxStyle stay empty.
            var dtResult = new DataTable();

            var dc = new DataColumn { ColumnName = "ID", DataType = typeof(string) };
            dtResult.Columns.Add(dc);

            dc = new DataColumn { ColumnName = "Text", DataType = typeof(string) };
            dtResult.Columns.Add(dc);

            dc = new DataColumn { ColumnName = "Description", DataType = typeof(string) };
            dtResult.Columns.Add(dc);

            dc = new DataColumn { ColumnName = "Path", DataType = typeof(string) };
            dtResult.Columns.Add(dc);

            dc = new DataColumn { ColumnName = "SSO", DataType = typeof(bool) };
            dtResult.Columns.Add(dc);

            dc = new DataColumn
            {
                ColumnName = "SelectBoxStyle",
                DataType = typeof(string)
            };
            dtResult.Columns.Add(dc);

            return dtResult;
        }

        private async Task LoadEdit(int id)
        {
            // Starts in "upload" mode; the preview is shown only if the row below has a picture.
            lblFile.Visible = false;
            RadASyncUpload.Visible = true;
            btnUploadAnotherFile.Visible = false;
            using (var LocalSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
            {
                var sqlCmd = new SqlCommand(@"
Select ID, Description, LinkText, URL, SSO, Written2WebFolder, Convert(bit, IIF(Picture Is Null, 0, 1)) As IsPicture
From Links
WHERE
ID = @ID
", LocalSQLDBConnection);
                sqlCmd.Parameters.AddWithValue("@ID", id);

                using (var aRead = await sqlCmd.ExecuteReaderAsync())
                {
                    // No row for this ID shows an error and returns before txtID is set, so the
                    // form keeps its previous ID.
                    if (!aRead.HasRows)
                    {
                        ShowError(Global_asax.GetTranslationText("link_collection_no_button_found_header"), Global_asax.GetTranslationText("link_collection_no_button_found_text"), "", false, true, false, Global_asax.userManagement.GetActualAsyncMethodName());
                        return;
                    }

                    // ID is the lookup key, so at most the first row is read.
                    aRead.Read();

                    txtLinkText.Text = Convert.ToString(aRead["LinkText"]);
                    txtDescription.Text = Convert.ToString(aRead["Description"]);
                    txtURL.Text = Convert.ToString(aRead["URL"]);

                    if ((bool)aRead["IsPicture"])
                    {
                        //we expect the picture stored as ID.png, to support this implementaion we request Id for link
                        lblFile.Text = "<img src='../LinkPictures/" + aRead["ID"].ToString() + ".png?no-cache=" + DateTime.Now.ToString("ddMMyyyyHHmmss") + "' style='max-width:32px;' />";
                        lblFile.Visible = true;
                        RadASyncUpload.Visible = false;
                        btnUploadAnotherFile.Visible = true;
                    }


                    // Records the expected icon file name in Session, whether or not the link has
                    // a picture.
                    Session["FileName"] = $"{aRead["ID"]}.png";
                }
            }

            // Setting txtID is what makes a later save update this row instead of inserting a new
            // one.
            txtID.Text = id.ToString();
        }

        private string NoRecordsFound()
        {
            // HTML shown in place of the list when Links has no rows: a fixed heading plus two
            // translated search hints.
            var strResult = "<div style='text-align:center; width:550px;'>";
            strResult += "<span class='HeaderText'>Ingen links fundet</span><br/>";
            strResult += "<hr style='width:500px; color: gray'/>";
            strResult += "<span>";
            strResult += Global_asax.GetTranslationText("to_begin_a_search_type_in_the_search_box") + "<br/>";
            strResult += Global_asax.GetTranslationText("for_a_more_specific_search_refine_search_area");
            strResult += "</span>";
            strResult += "</div>";

            return strResult;
        }

        private async Task PopulateList()
        {
            // Clears any earlier "no records" markup and shows the list before reloading it.
            SearchResults.InnerHtml = "";
            LinkCollectionDataList.Visible = true;

            // The column layout comes from DefineSearchDataTable("linksadmin"). It must have the
            // ID, Text, Description, Path, SSO and SelectBoxStyle columns set below.
            var dt = Global_asax.DefineSearchDataTable("linksadmin");

            using (var LocalSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
            {
                var sqlCmd = new SqlCommand("Select ID, Description, LinkText, URL, SSO from Links", LocalSQLDBConnection);

                using (var aRead = await sqlCmd.ExecuteReaderAsync())
                {
                    // An empty Links table hides the data list and shows the no-records HTML; no
                    // binding happens.
                    if (!aRead.HasRows)
                    {
                        LinkCollectionDataList.Visible = false;
                        SearchResults.InnerHtml = NoRecordsFound();
                        return;
                    }

                    while (aRead.Read())
                    {
                        DataRow dr = dt.NewRow();

                        dr["ID"] = aRead["ID"];
                        dr["Text"] = aRead["LinkText"];
                        dr["Description"] = aRead["Description"];
                        dr["Path"] = aRead["URL"];
                        dr["SSO"] = aRead["SSO"];
                        dr["SelectBoxStyle"] = "";

                        dt.Rows.Add(dr);
                    }
                }
            }

            // Binds a view sorted by Text ascending. This runs in PreRender on every request,
            // after click handlers have read the checkbox states through SaveCheckboxes.
            LinkCollectionDataList.DataSource = Global_asax.SetDataView("Text asc", dt, false);
            LinkCollectionDataList.DataBind();
        }

        private string SaveCheckboxes(ref DataTable dt, DataList SearchDataList)
        {
            var arrList = new ArrayList();

            // Reads the posted state of the "Selected" checkbox in each data list item, using the
            // labels in the same item for its values.
            foreach (DataListItem oItem in SearchDataList.Items)
            {
                if (((CheckBox)oItem.FindControl("Selected")).Checked)
                {
                    var lblID = (Label)oItem.FindControl("lblLinkID");
                    var lblText = (Label)oItem.FindControl("lblLinkText");
                    var lblDescription = (Label)oItem.FindControl("lblLinkDescription");
                    // The duplicate key joins description, ID and text with "¤". Identical items
                    // are added only once to both the returned string and the table.
                    var strResult1 = lblDescription.Text + "¤" + lblID.Text + "¤" + lblText.Text;

                    if (!arrList.Contains(strResult1))
                    {
                        arrList.Add(strResult1);

                        DataRow dr = dt.NewRow();
                        dr["ID"] = lblID.Text;
                        dr["Text"] = lblText.Text;
                        dr["Description"] = lblDescription.Text;

                        dt.Rows.Add(dr);
                    }
                }
            }

            // Joins the keys with "|". For example, two checked links give "Desc A¤3¤A|Desc
            // B¤7¤B", and none checked gives "".
            return string.Join("|", arrList.ToArray());
        }

        private async void SearchDataList_PreRender(object sender, EventArgs e)
        {
            // Rebuilds the link list on every request, first GET and postbacks alike.
            await PopulateList();
        }

        /// <summary>
        /// Fills the error window's labels. shouldUpdate refreshes its update panel,
        /// WriteEventViewer adds an event log entry tagged with MethodName, and the window is then
        /// opened on the client.
        /// </summary>
        private void ShowError(string headline, string shortMessage, string fullMessage, bool showFullError, bool shouldUpdate, bool WriteEventViewer, string MethodName)
        {
            lblErrorHeadline.Text = headline;
            lblErrorDescription.Text = shortMessage;
            lblFullErrorDescription.Text = fullMessage;
            ibtnShowFullErrorDescription.Visible = showFullError;

            if (shouldUpdate)
            {
                ErrorUpdatePanel.Update();
            }

            if (WriteEventViewer)
            {
                Global_asax.objEventLog.WriteEntry($"({MethodName}) {shortMessage}\r\n{fullMessage}", EventLogEntryType.Error);
            }

            RadAjaxManager.GetCurrent(Page).ResponseScripts.Add("openWindow('" + ErrorWindow.ClientID + "');");
        }

        protected async void btnAddLinkToLinkSetting_Click(object sender, EventArgs e)
        {
            // All three link-setting dropdowns are refilled before the connect window opens, so it
            // lists the current settings.
            await PopulateDropDownlistOfLinkSettings();

            RadAjaxManager.GetCurrent(Page).ResponseScripts.Add($"openWindow('{ConnectLinkToLinkSettingWindow.ClientID}');");
        }
        protected async void btnAddLinkSettingToTemplate_Click(object sender, EventArgs e)
        {
            // Loads the templates list, then opens the window that assigns a link setting to a
            // template.
            await PopulateTemplates();

            RadAjaxManager.GetCurrent(Page).ResponseScripts.Add("openWindow('" + ConnectLinkSettingToTemplateWindow.ClientID + "');");
        }

        private async Task PopulateTemplates()
        {
            // Clears old items so repeated opens do not pile up entries; DefaultMessage is the
            // placeholder text shown before a choice is made.
            ddlTemplateForConnectLinkSettings.Items.Clear();
            ddlTemplateForConnectLinkSettings.DefaultMessage = "Vælg en fra listen";

            var sqlStr = "Select Number, Template from ConfigurationTable";

            using (var LocalSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
            {
                var sqlCmd = new SqlCommand(sqlStr, LocalSQLDBConnection);

                using (var aRead = await sqlCmd.ExecuteReaderAsync())
                {
                    while (aRead.Read())
                    {
                        // Each template appears by its Template text, with its Number as the value
                        // later used to find its ConfigurationTable row.
                        ddlTemplateForConnectLinkSettings.Items.Add(
                            new DropDownListItem
                            {
                                Text = aRead["Template"].ToString(),
                                Value = aRead["Number"].ToString()
                            });
                    }
                }
            }

            ddlTemplateForConnectLinkSettings.DataBind();
        }

        protected async void btnCreateLinkSetting_Click(object sender, EventArgs e)
        {
            // The create/edit window for link settings uses the same dropdown refresh as the
            // connect window.
            await PopulateDropDownlistOfLinkSettings();

            RadAjaxManager.GetCurrent(Page).ResponseScripts.Add("openWindow('" + CreateLinkSettingWindow.ClientID + "');");
        }

        private async Task PopulateDropDownlistOfLinkSettings()
        {
            // All three dropdowns are cleared and refilled from the same LinksSettings rows, with
            // ID as value and Description as text.
            ddlLinkSettings.Items.Clear();
            ddlLinkSettingsForConnect.Items.Clear();
            ddlLinkSettingsForConnectTemplate.Items.Clear();

            // The template dropdown gets a leading "-1" item meaning "none".
            // btnSelectLinkSettingsForConnectTemplate_Click writes that choice as NULL.
            ddlLinkSettingsForConnectTemplate.Items.Add(new DropDownListItem { Text = "Ingen valgt", Value = "-1" });

            var sqlStr = "Select * from LinksSettings";

            using (var LocalSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
            {
                var sqlCmd = new SqlCommand(sqlStr, LocalSQLDBConnection);

                using (var aRead = await sqlCmd.ExecuteReaderAsync())
                {
                    // With no settings, the lists are still bound so the emptied state reaches the
                    // client, and the template list keeps only its "-1" item.
                    if (!aRead.HasRows)
                    {
                        ddlLinkSettings.DataBind();
                        ddlLinkSettingsForConnect.DataBind();
                        ddlLinkSettingsForConnectTemplate.DataBind();
                        return;
                    }

                    while (aRead.Read())
                    {
                         ddlLinkSettings.Items.Add(new DropDownListItem { Text = aRead["Description"].ToString(), Value = aRead["ID"].ToString() });

                         ddlLinkSettingsForConnect.Items.Add(new DropDownListItem { Text = aRead["Description"].ToString(), Value = aRead["ID"].ToString() });

                         ddlLinkSettingsForConnectTemplate.Items.Add(new DropDownListItem { Text = aRead["Description"].ToString(), Value = aRead["ID"].ToString() });
                    }
                }
            }

            ddlLinkSettings.DataBind();
            ddlLinkSettingsForConnect.DataBind();
            ddlLinkSettingsForConnectTemplate.DataBind();
        }

        private async Task PopulateDropdownForLinks(List<LinkItem> listOfLinks)
        {
            // Fills the add-link dropdown with every link that is not already in the given
            // setting's list, so a link already in the setting cannot be picked again.
            ddlLinksForConnectLinks.Items.Clear();

            var sqlStr = "Select * from Links";

            using (var LocalSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
            {
                var sqlCmd = new SqlCommand(sqlStr, LocalSQLDBConnection);

                using (var aRead = await sqlCmd.ExecuteReaderAsync())
                {
                    while (aRead.Read())
                    {
                        // Link IDs come from Links and are compared with the Id values that
                        // PopulateListOfLinks read from the same table.
                        if (!listOfLinks.Select(x => x.Id).Contains(Convert.ToInt32(aRead["ID"])))
                        {
                            ddlLinksForConnectLinks.Items.Add(new DropDownListItem { Text = aRead["LinkText"].ToString(), Value = aRead["ID"].ToString() });
                        }
                    }
                }
            }

            if (ddlLinksForConnectLinks.Items.Count > 0)
            {
                // Preselects the first remaining link so the add button has a value to post.
                ddlLinksForConnectLinks.SelectedIndex = 0;
            }

            ddlLinksForConnectLinks.DataBind();
        }

        protected void btnEditLinkSetting_Click(object sender, EventArgs e)
        {
            // Copies the chosen setting into the name box. A non-empty hfLinkSettingsEdit switches
            // the add button into update mode.
            txtLinkSettingName.Text = ddlLinkSettings.SelectedItem.Text;
            hfLinkSettingsEdit.Value = ddlLinkSettings.SelectedItem.Value;
            btnCreateLinkSettingsAdd.Text = "Gem";
        }

        protected async void btnCreateLinkSettingsAdd_Click(object sender, EventArgs e)
        {
            // A blank name is ignored without any message.
            if (string.IsNullOrWhiteSpace(txtLinkSettingName.Text)) return;

            // The name is compared case-insensitively with the names in ddlLinkSettings. On a
            // match, the information window opens with the "saved" texts and nothing is written.
            if (ddlLinkSettings.Items.Any(x => string.Equals(x.Text, txtLinkSettingName.Text, StringComparison.OrdinalIgnoreCase)))
            {
                lblInformationWindowHeader.Text = Global_asax.GetTranslationText("link_collection_link_setting_saved_header");
                lblInformationWindowMessage.Text = Global_asax.GetTranslationText("link_collection_link_setting_saved_text");
                InformationPanel.Update();

                RadAjaxManager.GetCurrent(Page).ResponseScripts.Add("openWindow('" + InformationWindow.ClientID + "');");
                return;
            }

            string sqlStr;

            // The hidden field holding an ID selects an UPDATE of that row; an empty field inserts
            // a new setting.
            if (hfLinkSettingsEdit.Value != "")
            {
                sqlStr = "Update LinksSettings Set Description = @Description Where ID = @ID";
            }
            else
            {
                sqlStr = "Insert Into LinksSettings Values (@Description)";
            }

            using (var LocalSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
            {
                var sqlCmd = new SqlCommand(sqlStr, LocalSQLDBConnection);
                // @ID is added for both statements; the INSERT text does not use it.
                sqlCmd.Parameters.AddWithValue("@ID", hfLinkSettingsEdit.Value);
                sqlCmd.Parameters.AddWithValue("@Description", txtLinkSettingName.Text);

                await sqlCmd.ExecuteNonQueryAsync();

                lblInformationWindowHeader.Text = Global_asax.GetTranslationText("link_collection_link_setting_saved_header");
                lblInformationWindowMessage.Text = Global_asax.GetTranslationText("link_collection_link_setting_saved_text");
                InformationPanel.Update();

                RadAjaxManager.GetCurrent(Page).ResponseScripts.Add("openWindow('" + InformationWindow.ClientID + "');");
            }

            // Leaves edit mode: restores the create label, clears the hidden ID and the name, then
            // reloads the dropdowns so the change shows.
            btnCreateLinkSettingsAdd.Text = Global_asax.GetTranslationText("link_collection_create_button");
            hfLinkSettingsEdit.Value = "";
            txtLinkSettingName.Text = "";

            await PopulateDropDownlistOfLinkSettings();
        }

        protected void btnInformationWindowOkay_Click(object sender, EventArgs e)
        {
            RadAjaxManager.GetCurrent(Page).ResponseScripts.Add($"$find('{InformationWindow.ClientID}').close();");
        }

        protected async void btnDeleteLinkSetting_Click(object sender, EventArgs e)
        {
            // Deletes the setting currently selected in ddlLinkSettings.
            var sqlStr = "Delete LinksSettings Where ID = @Id";

            using (var LocalSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
            {
                var sqlCmd = new SqlCommand(sqlStr, LocalSQLDBConnection);
                sqlCmd.Parameters.AddWithValue("@ID", ddlLinkSettings.SelectedItem.Value);

                await sqlCmd.ExecuteNonQueryAsync();

                lblInformationWindowHeader.Text = Global_asax.GetTranslationText("link_collection_link_setting_deleted_header");
                lblInformationWindowMessage.Text = Global_asax.GetTranslationText("link_collection_link_setting_deleted_text");
                InformationPanel.Update();

                // The information texts are set and the panel updated, and a closeWindow call is
                // queued for the information window.
                RadAjaxManager.GetCurrent(Page).ResponseScripts.Add("closeWindow('" + InformationWindow.ClientID + "');");
            }

            // Resets the edit state, as after a save, then refreshes the dropdowns without the
            // deleted setting.
            btnCreateLinkSettingsAdd.Text = Global_asax.GetTranslationText("link_collection_create_button");
            hfLinkSettingsEdit.Value = "";
            txtLinkSettingName.Text = "";

            await PopulateDropDownlistOfLinkSettings();
        }

        private async Task<List<LinkItem>> PopulateListOfLinks()
        {
            var listOfLinks = new List<LinkItem>();

            // Returns the links joined to the setting chosen in ddlLinkSettingsForConnect through
            // LinksSettings_Links_Xref. The result feeds both the repeater and the add-link
            // dropdown filter.
            var sqlStr = @"
Select Links.ID, Links.Description, Links.LinkText
from Links
Join LinksSettings_Links_Xref On LinksSettings_Links_Xref.Links_ID = Links.ID
Where
LinksSettings_ID = @LinkSettingsId
";

            using (var LocalSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
            {
                var sqlCmd = new SqlCommand(sqlStr, LocalSQLDBConnection);
                sqlCmd.Parameters.AddWithValue("@LinkSettingsId", ddlLinkSettingsForConnect.SelectedItem.Value);

                using (var aRead = await sqlCmd.ExecuteReaderAsync())
                {
                    while (aRead.Read())
                    {
                        listOfLinks.Add(new LinkItem
                        {
                            LinkText = aRead["LinkText"].ToString(),
                            Description = aRead["Description"].ToString(),
                            Id = Convert.ToInt32(aRead["ID"])
                        });
                    }
                }
            }

            return listOfLinks;
        }

        protected async void btnDeleteLinkIdFromLinkSettings_Click(object sender, EventArgs e)
        {
            // Removes one pairing of the chosen setting with the link whose ID is in
            // hfDeleteLinkId; the Links row itself remains.
            var sqlStr = @"
Delete LinksSettings_Links_Xref
Where
LinksSettings_ID = @LinkSettingsID
And Links_ID = @LinksID
";

            using (var LocalSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
            {
                var sqlCmd = new SqlCommand(sqlStr, LocalSQLDBConnection);
                sqlCmd.Parameters.AddWithValue("@LinkSettingsID", ddlLinkSettingsForConnect.SelectedItem.Value);
                sqlCmd.Parameters.AddWithValue("@LinksID", hfDeleteLinkId.Value);

                await sqlCmd.ExecuteNonQueryAsync();

                lblInformationWindowHeader.Text = Global_asax.GetTranslationText("link_collection_link_removed_header");
                lblInformationWindowMessage.Text = Global_asax.GetTranslationText("link_collection_link_removed_text");
                InformationPanel.Update();

                RadAjaxManager.GetCurrent(Page).ResponseScripts.Add("openWindow('" + InformationWindow.ClientID + "');");

                // Reloads the setting's links, then the dropdown, so the removed link becomes
                // pickable again.
                var listOfLinks = await PopulateListOfLinks();
                await PopulateDropdownForLinks(listOfLinks);

                LinksRow.Visible = true;
                repLinksOnLinkSetting.DataSource = listOfLinks;
                repLinksOnLinkSetting.DataBind();
            }
        }

        protected async void btnAddLinkToLinkSettings_Click(object sender, EventArgs e)
        {
            // Nothing is selected when every link is already in the setting and the dropdown is
            // empty, so there is nothing to add.
            if (ddlLinksForConnectLinks.SelectedItem == null)
            {
                return;
            }

            // New pairings always get SortOrder 0.
            var sqlStr = @"
            Insert Into LinksSettings_Links_Xref
            (LinksSettings_ID, Links_ID, SortOrder)
            Values
            (@LinkSettingsID, @LinksID, 0)
            ";

            using (var LocalSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
            {
                var sqlCmd = new SqlCommand(sqlStr, LocalSQLDBConnection);
                sqlCmd.Parameters.AddWithValue("@LinkSettingsID", ddlLinkSettingsForConnect.SelectedItem.Value);
                sqlCmd.Parameters.AddWithValue("@LinksID", ddlLinksForConnectLinks.SelectedItem.Value);

                await sqlCmd.ExecuteNonQueryAsync();
            }

            // Refreshes the repeater and the add-link dropdown so the added link moves from one to
            // the other.
            var listOfLinks = await PopulateListOfLinks();
            await PopulateDropdownForLinks(listOfLinks);

            LinksRow.Visible = true;
            repLinksOnLinkSetting.DataSource = listOfLinks;
            repLinksOnLinkSetting.DataBind();
        }

        private async Task PopulateLinkSettings()
        {
            // Refilling the dropdowns clears their selection, so the template's current setting is
            // selected again below.
            await PopulateDropDownlistOfLinkSettings();

            var sqlStr = "Select LinksSettings_ID from ConfigurationTable Where Number = @Number";

            using (var LocalSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
            {
                var sqlCmd = new SqlCommand(sqlStr, LocalSQLDBConnection);
                sqlCmd.Parameters.AddWithValue("@Number", ddlTemplateForConnectLinkSettings.SelectedItem.Value);

                using (var aRead = await sqlCmd.ExecuteReaderAsync())
                {
                    // A template number with no row leaves the dropdowns freshly filled with
                    // nothing selected.
                    if (!aRead.HasRows) return;

                    aRead.Read();

                    if (aRead["LinksSettings_ID"] == DBNull.Value)
                    {
                        // A NULL setting on the template is shown as the "-1" (none) item.
                        ddlLinkSettingsForConnectTemplate.SelectedValue = "-1";
                    }
                    else
                    {
                        var nLinksSetting_ID = Convert.ToInt32(aRead["LinksSettings_ID"]);
                        ddlLinkSettingsForConnectTemplate.SelectedValue = nLinksSetting_ID.ToString();
                    }

                    aRead.Close();
                }
            }
        }

        protected async void btnSelectLinkSettingsForConnectTemplate_Click(object sender, EventArgs e)
        {
            var sqlStr = @"
Update ConfigurationTable
Set LinksSettings_ID = @LinksSettingsID
Where Number = @Number
";

            using (var LocalSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
            {
                var sqlCmd = new SqlCommand(sqlStr, LocalSQLDBConnection);
                // The template to update is the one chosen in ddlTemplateForConnectLinkSettings,
                // matched on Number.
                sqlCmd.Parameters.AddWithValue("@Number", ddlTemplateForConnectLinkSettings.SelectedItem.Value);

                // Any real setting ID is stored with "added" texts; the "-1" item stores NULL with
                // "removed" texts.
                if (ddlLinkSettingsForConnectTemplate.SelectedItem.Value != "-1")
                {
                    lblInformationWindowHeader.Text = Global_asax.GetTranslationText("link_collection_link_setting_added_header");
                    lblInformationWindowMessage.Text = Global_asax.GetTranslationText("link_collection_link_setting_added_text");
                    sqlCmd.Parameters.AddWithValue("@LinksSettingsID", ddlLinkSettingsForConnectTemplate.SelectedItem.Value);
                }
                else
                {
                    lblInformationWindowHeader.Text = Global_asax.GetTranslationText("link_collection_link_setting_removed_header");
                    lblInformationWindowMessage.Text = Global_asax.GetTranslationText("link_collection_link_setting_removed_text");
                    sqlCmd.Parameters.AddWithValue("@LinksSettingsID", DBNull.Value);
                }

                int numberOfEffectedRows = await sqlCmd.ExecuteNonQueryAsync();

                // The refresh and the information window happen only when a template row was
                // updated. Zero affected rows shows nothing.
                if (numberOfEffectedRows != 0)
                {
                    await PopulateLinkSettings();
                    showLinkSettings.Visible = false;
                    InformationPanel.Update();

                    RadAjaxManager.GetCurrent(Page).ResponseScripts.Add("openWindow('" + InformationWindow.ClientID + "');");
                }
            }
        }

        protected async void ddlTemplateForConnectLinkSettings_SelectedIndexChanged(object sender, DropDownListEventArgs e)
        {
            // Choosing a template loads the setting it uses and shows the settings area.
            await PopulateLinkSettings();
            showLinkSettings.Visible = true;
        }

        protected async void ddlLinkSettingsForConnect_SelectedIndexChanged(object sender, DropDownListEventArgs e)
        {
            // Choosing a setting lists its links, limits the add dropdown to the links it lacks,
            // and shows the links row.
            var listOfLinks = await PopulateListOfLinks();
            await PopulateDropdownForLinks(listOfLinks);

            LinksRow.Visible = true;
            repLinksOnLinkSetting.DataSource = listOfLinks;
            repLinksOnLinkSetting.DataBind();
        }
    }
}
