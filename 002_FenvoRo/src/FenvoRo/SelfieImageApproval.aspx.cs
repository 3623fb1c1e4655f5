/*
 * Runs a page where staff review selfie images kept on a configured file share: they approve or
 * reject pending images, view rejected ones and remove a student's approved image. Page_Load
 * checks access, then on the first request lists either the pending or the rejected subfolder,
 * depending on a session flag. The "aid" and "rid" query parameters start an approval or a
 * rejection for a username and file extension. Decisions are written to AppSelfieImages before the
 * image moves between the pending, approved and rejected subfolders, and folder access runs under
 * an impersonated domain account. Session keys PageCount and SelfieApprovalPictureOption hold the
 * list page and view across the redirects that end most actions, and a PreRender handler can
 * rebind the pending list filtered by a search stored in session.
 */
namespace FenvoRo
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Web;
    using System.Web.UI.WebControls;
    using Microsoft.Data.SqlClient;
    using Telerik.Web.UI;
    using ELDANOR.Common;
    using ELDANOR.Common.Impersonation;
    using ELDANOR.Common.SMS;
    using ELDANOR.Data.Models;
    using UserManagement;

    public partial class SelfieImageApproval : UMSPage
    {
        /// <summary>
        /// Page_Load and the PreRender handler are wired by hand here; the true passed to UMSPage
        /// takes effect in that base class.
        /// </summary>
        public SelfieImageApproval()
              : base(true)
        {
            this.Load += new EventHandler(this.Page_Load);
            this.PreRender += new EventHandler(SelfieImageApproval_PreRender);
        }

        /// <summary>
        /// The access check runs on every request. Session defaults and the initial bind happen
        /// only on a first GET, but aid and rid are checked on postbacks too.
        /// </summary>
        protected async void Page_Load(object sender, EventArgs e)
        {
            // LicensCheck's redirects pass false and call CompleteRequest, so the rest of this
            // method still executes after one of them.
            this.LicensCheck();

            if (!this.Page.IsPostBack)
            {
                // PageCount is the zero-based list page, and SelfieApprovalPictureOption is 0 for
                // pending and 1 for rejected. Both must be set before the (int) casts below, which
                // would throw on null.
                if (Session["PageCount"] == null)
                {
                    Session["PageCount"] = 0;
                }

                if (Session["SelfieApprovalPictureOption"] == null)
                {
                    Session["SelfieApprovalPictureOption"] = 0;
                }

                // ChangeLanguage reads SelfieApprovalPictureOption, so it has to run after the
                // default is stored.
                this.ChangeLanguage();

                if ((int)Session["SelfieApprovalPictureOption"] == 0)
                {
                    await this.PopulateImages();
                }
                else
                {
                    await this.ShowRejected();
                }
            }

            // aid names the user to approve, and fileext is appended to rebuild the file name,
            // e.g. "s123" and ".jpg" give "s123.jpg".
            if (Request.QueryString["aid"] != null)
            {
                string username = Request.QueryString["aid"];
                string fileext = Request.QueryString["fileext"];

                await this.ApproveImage(username, fileext);
            }

            // rid does not reject at once. RejectImage opens the reject dialog, and the rejection
            // happens when its confirm button posts back.
            if (Request.QueryString["rid"] != null)
            {
                string username = Request.QueryString["rid"];
                string fileext = Request.QueryString["fileext"];

                await this.RejectImage(username, fileext);
            }
        }

        /// <summary>
        /// Requires UserVariables in session and, on the first GET, UserName as well; otherwise it
        /// stores the current path under FromHTTP and transfers to the login page. It then requires
        /// the AppSelfieAccessGroup flag and a non-empty AppSelfieUNC for the user's website, and
        /// redirects to the error page if either is missing.
        /// </summary>
        private void LicensCheck()
        {
            var userVariablesObject = (UserVariables)Session["UserVariables"];

            if (userVariablesObject == null)
            {
                this.Session["FromHTTP"] = HttpContext.Current.Request.Url.AbsolutePath;
                this.Server.Transfer("/Login/Default.aspx");
            }
            else
            {
                // Postbacks skip the UserName check and rely on UserVariables alone; a present
                // UserName clears FromHTTP.
                if (!IsPostBack)
                {
                    if (this.Session["UserName"] == null)
                    {
                        this.Session["FromHTTP"] = HttpContext.Current.Request.Url.AbsolutePath;
                        this.Server.Transfer("/Login/Default.aspx");
                        return;
                    }
                    else
                    {
                        this.Session["FromHTTP"] = string.Empty;
                    }
                }

                if (!userVariablesObject.AppSelfieAccessGroup)
                {
                    this.Session["ErrorMessage"] = Global_asax.SetErrorMessage(37);
                    // Passing false and calling CompleteRequest ends the ASP.NET pipeline without
                    // the thread abort that a plain Redirect raises.
                    this.Response.Redirect("/ErrorMessage.aspx", false);
                    this.Context.ApplicationInstance.CompleteRequest();
                    return;
                }

                // Every listing, move and delete appends subfolder names straight onto
                // AppSelfieUNC, so the setting must end with a path separator for those paths to
                // resolve.
                if (string.IsNullOrEmpty(Global_asax.WebSiteSettings[userVariablesObject.WebSiteID].AppSelfieUNC))
                {
                    this.Session["ErrorMessage"] = Global_asax.SetErrorMessage(38);
                    this.Response.Redirect("/ErrorMessage.aspx", false);
                    this.Context.ApplicationInstance.CompleteRequest();
                }
            }
        }

        /// <summary>
        /// Translates the page's static labels. The header and the toggle link follow the current
        /// view; in the rejected view both get the same key, so the link reads as the way back to
        /// images awaiting approval.
        /// </summary>
        private void ChangeLanguage()
        {
            this.lblModuleHeader.Text = Global_asax.GetTranslationText("selfie_module_header");
            this.lblWelcomeText.Text = Global_asax.GetTranslationText("selfie_welcome_text");
            this.btnRejectCancel.Text = Global_asax.GetTranslationText("selfie_reject_cancel_button");
            this.btnRejectImage.Text = Global_asax.GetTranslationText("selfie_reject_image_button");
            this.lblRemoveImageFromStudentHeadline.Text = Global_asax.GetTranslationText("selfie_remove_image_headline");
            this.lblChooseType.Text = Global_asax.GetTranslationText("selfie_choose_type_label");
            this.lblResultSearchuser.Text = Global_asax.GetTranslationText("selfie_result_searchuser_label");
            this.btnRemoveImageFromStudent.Text = Global_asax.GetTranslationText("selfie_remove_image_button");

            if ((int)Session["SelfieApprovalPictureOption"] == 0)
            {
                this.lblHeader.Text = Global_asax.GetTranslationText("selfie_header");
                this.linkShowRejected.Text = Global_asax.GetTranslationText("selfie_show_rejected_link");
            }
            else
            {
                this.lblHeader.Text = Global_asax.GetTranslationText("selfie_show_images_no_approval");
                this.linkShowRejected.Text = Global_asax.GetTranslationText("selfie_show_images_no_approval");
            }
        }

        /// <summary>
        /// Only Labels that are direct children of the list view's first child control are found.
        /// The actions header is translated only in the "approve" view; in the rejected view it
        /// keeps its markup text.
        /// </summary>
        private void ChangeLanguageGridListView(string view)
        {
            List<Label> items = new List<Label>();
            items.AddRange(GridListView.Controls[0].Controls.OfType<Label>());

            foreach (Label item in items)
            {
                if (item.ID == "headerUsername")
                {
                    item.Text = Global_asax.GetTranslationText("selfie_grid_username");
                }

                if (item.ID == "headerActiveImage")
                {
                    item.Text = Global_asax.GetTranslationText("selfie_grid_active_image");
                }

                if (item.ID == "headerPendingImage")
                {
                    item.Text = Global_asax.GetTranslationText("selfie_grid_pending_image");
                }

                if (item.ID == "headerTimeDate")
                {
                    item.Text = Global_asax.GetTranslationText("selfie_grid_time");
                }

                if (item.ID == "headerActions" && view == "approve")
                {
                    item.Text = Global_asax.GetTranslationText("selfie_grid_actions");
                }
            }
        }


        /// <summary>
        /// Lists the pending subfolder into a six-column table. With no arguments every image is
        /// shown. UserNames limits the rows to those names, and Activity adds each StudieNr whose
        /// Aktivitet matches. If the activity query returns no rows and no names were passed,
        /// UserNames stays null and every pending image is listed.
        /// </summary>
        private async Task PopulateImages(List<string> UserNames = null, string Activity = null)
        {
            UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];

            DataTable myDataTable = new DataTable();

            // A missing domain account is replaced by an empty DomainAccount, so the impersonation
            // constructor still gets values.
            DomainAccount DA = Global_asax.userManagement.GetDomainAccount(Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].AppSelfieDomainAccounts_ID);
            if (DA == null)
                DA = new DomainAccount();
            ImpersonateUser Impersonator = new ImpersonateUser(DA.Username, DA.Password, DA.Domain, LogonType.NewCredentialsNetOnly);

            if (Impersonator != null)
            {
                DirectoryInfo PendingFolder = new DirectoryInfo(Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].AppSelfieUNC + "pending/");
                // Each pattern is listed separately and the results are concatenated, .jpg files
                // first and then .jpeg.
                FileInfo[] Jpgfiles = PendingFolder.GetFiles("*.jpg");
                FileInfo[] Jpegfiles = PendingFolder.GetFiles("*.jpeg");
                List<FileInfo> fileslist = Jpgfiles.ToList().Concat(Jpegfiles.ToList()).ToList();

                // ShowRejected builds the same columns; "view" holds "approve" here and "rejected"
                // there, and Fileextension is later sent back with the action.
                myDataTable.Columns.Add("Username", typeof(string));
                myDataTable.Columns.Add("RequestDate", typeof(DateTime));
                myDataTable.Columns.Add("NewImageHandler", typeof(string));
                myDataTable.Columns.Add("OldImageHandler", typeof(string));
                myDataTable.Columns.Add("view", typeof(string));
                myDataTable.Columns.Add("Fileextension", typeof(string));

                if (Activity != null)
                {
                    using (SqlConnection LocalSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
                    {
                        string strSQL = @"
Select Distinct StudieNr
From Students
Where
Aktivitet = @Activity
";
                        using (SqlCommand myCommand = new SqlCommand(strSQL, LocalSQLDBConnection))
                        {
                            myCommand.Parameters.AddWithValue("@Activity", Activity);
                            using (SqlDataReader myData = await myCommand.ExecuteReaderAsync())
                            {
                                if (myData.HasRows)
                                {
                                    // Activity results are appended to any names already passed,
                                    // so both filters combine as a union.
                                    if (UserNames == null)
                                    {
                                        UserNames = new List<string>();
                                    }

                                    while (myData.Read())
                                    {
                                        UserNames.Add(Convert.ToString(myData["StudieNr"]));
                                    }
                                }
                            }
                        }
                    }
                }

                foreach (var file in fileslist)
                {
                    // Skips files that disappeared between the directory listing and this loop.
                    if (File.Exists(file.FullName))
                    {
                        string tempUsername;
                        // With SavePicturesWithSSN set, the file stem is another key, which
                        // GetUsernameByCPR turns into a username; an empty result is dropped
                        // below. Replace removes every occurrence of the extension text, e.g.
                        // "a.jpg.jpg" becomes "a".
                        if (Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].SavePicturesWithSSN)
                        {
                            tempUsername = file.Name.Replace(file.Extension, "");
                            tempUsername = await Global_asax.GetUsernameByCPR(tempUsername);
                        }
                        else
                        {
                            tempUsername = file.Name.Replace(file.Extension, "");
                        }

                        // List.Find returns null when no name matches. The comparison ignores
                        // case, so "S123" matches a file for "s123".
                        if (UserNames == null || UserNames.Find(x => x.Equals(tempUsername, StringComparison.OrdinalIgnoreCase)) != null)
                        {
                            if (!string.IsNullOrWhiteSpace(tempUsername))
                            {
                                // The file's LastWriteTime serves as the request date. GetImage
                                // supplies one handler for the pending picture and one for the
                                // user's current picture, so both can be shown side by side.
                                myDataTable.Rows.Add(
                                    tempUsername,
                                    file.LastWriteTime,
                                    Global_asax.userManagement.GetImage(PictureTypes.Pending, tempUsername, true),
                                    Global_asax.userManagement.GetImage(PictureTypes.Image, tempUsername, true),
                                    "approve",
                                    file.Extension);
                            }
                        }
                    }
                }

                Impersonator.Dispose();
            }

            // The restored page index is applied after the first bind and needs a Rebind. Example:
            // PageCount 2 with 3 pages shows the third page; with 2 pages (indexes 0 and 1) the
            // list stays on its first page.
            GridListView.DataSource = myDataTable;
            GridListView.DataBind();
            if ((int)Session["PageCount"] < GridListView.PageCount)
            {
                GridListView.CurrentPageIndex = Convert.ToInt32(Session["PageCount"]);
                GridListView.Rebind();
            }

            // When there are no rows, Controls[1] of the first child is read as the empty-list
            // label; if it is not a Label, the cast gives null and no text is set.
            if (GridListView.Items.Count == 0)
            {
                Label noAccountFound = GridListView.Controls[0].Controls[1] as Label;
                if (noAccountFound != null)
                {
                    noAccountFound.Text = Global_asax.GetTranslationText("selfie_no_pending_images");
                }
            }
            else
            {
                this.ChangeLanguageGridListView("approve");
            }
        }

        /// <summary>
        /// Mirrors PopulateImages for the rejected subfolder, without filtering. The
        /// key-to-username lookup runs only for numeric stems. The Username column gets the raw
        /// file stem, while the image handlers use the looked-up username.
        /// </summary>
        private async Task ShowRejected()
        {
            // Clears the items left from an earlier bind in this request, e.g. when the toggle
            // link switches views.
            GridListView.Items.Clear();
            UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];

            DataTable myDataTable = new DataTable();

            myDataTable.Columns.Add("Username", typeof(string));
            myDataTable.Columns.Add("RequestDate", typeof(DateTime));
            myDataTable.Columns.Add("NewImageHandler", typeof(string));
            myDataTable.Columns.Add("OldImageHandler", typeof(string));
            myDataTable.Columns.Add("view", typeof(string));
            myDataTable.Columns.Add("Fileextension", typeof(string));

            DomainAccount DA = Global_asax.userManagement.GetDomainAccount(Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].AppSelfieDomainAccounts_ID);
            if (DA == null)
                DA = new DomainAccount();
            ImpersonateUser Impersonator = new ImpersonateUser(DA.Username, DA.Password, DA.Domain, LogonType.NewCredentialsNetOnly);

            if (Impersonator != null)
            {
                DirectoryInfo PendingFolder = new DirectoryInfo(Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].AppSelfieUNC + "rejected/");
                FileInfo[] Jpgfiles = PendingFolder.GetFiles("*.jpg");
                FileInfo[] Jpegfiles = PendingFolder.GetFiles("*.jpeg");
                List<FileInfo> fileslist = Jpgfiles.ToList().Concat(Jpegfiles.ToList()).ToList();

                foreach (var file in fileslist)
                {
                    if (File.Exists(file.FullName))
                    {
                        string username;

                        if (Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].SavePicturesWithSSN)
                        {
                            username = file.Name.Replace(file.Extension, "");
                            // Non-numeric stems are taken as usernames already, even when
                            // SavePicturesWithSSN is set.
                            if (Global_asax.userManagement.IsNumeric(username))
                            {
                                username = await Global_asax.GetUsernameByCPR(username);
                            }
                        }
                        else
                        {
                            username = file.Name.Replace(file.Extension, "");
                        }

                        if (!string.IsNullOrWhiteSpace(username))
                        {
                            myDataTable.Rows.Add(
                                file.Name.Replace(file.Extension, ""),
                                file.LastWriteTime,
                                Global_asax.userManagement.GetImage(PictureTypes.Rejected, username, true),
                                Global_asax.userManagement.GetImage(PictureTypes.Image, username, true),
                                "rejected",
                                file.Extension);
                        }
                    }
                }

                Impersonator.Dispose();
            }

            GridListView.DataSource = myDataTable;
            GridListView.DataBind();

            if ((int)Session["PageCount"] < GridListView.PageCount)
            {
                GridListView.CurrentPageIndex = Convert.ToInt32(Session["PageCount"]);
                GridListView.Rebind();
            }

            if (GridListView.Items.Count == 0)
            {
                Label noAccountFound = GridListView.Controls[0].Controls[1] as Label;
                if (noAccountFound != null)
                {
                    noAccountFound.Text = Global_asax.GetTranslationText("selfie_no_rejected_images");
                }
            }
            else
            {
                this.ChangeLanguageGridListView("rejected");
            }
        }

        /// <summary>
        /// Inserts an approval row with Approved 'True' and the server's GETDATE(), using the
        /// reject message box as the message. It then moves the file from pending to approved and
        /// redirects. The row is written first, so it stays even if the file move fails.
        /// </summary>
        private async Task ApproveImage(string username, string fileext)
        {
            UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];

            var approveSql = @"
INSERT INTO AppSelfieImages (Username, Message, ApprovedBy, Approved, ApprovedTime, domain)
VALUES (@Username, @Message, @ApprovedBy, 'True', GETDATE(), @Domain)
";
            using (SqlConnection LocalSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
            {
                SqlCommand approveCommand = new SqlCommand(approveSql, LocalSQLDBConnection);
                approveCommand.Parameters.AddWithValue("@Username", username);
                approveCommand.Parameters.AddWithValue("@Message", this.txtRejectMessage.Text);
                approveCommand.Parameters.AddWithValue("@ApprovedBy", UserVariablesObject.UserName);
                approveCommand.Parameters.AddWithValue("@Domain", UserVariablesObject.Domain);
                await approveCommand.ExecuteNonQueryAsync();
            }

            DomainAccount DA = Global_asax.userManagement.GetDomainAccount(Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].AppSelfieDomainAccounts_ID);
            if (DA == null)
                DA = new DomainAccount();
            ImpersonateUser Impersonator = new ImpersonateUser(DA.Username, DA.Password, DA.Domain, LogonType.NewCredentialsNetOnly);

            if (Impersonator != null)
            {
                // Both folders go through LocalPath before use; these methods join subfolders with
                // backslashes, while the listings use forward slashes.
                var pendingImage = Global_asax.LocalPath(Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].AppSelfieUNC + "pending\\");
                var approvedPath = Global_asax.LocalPath(Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].AppSelfieUNC + "approved\\");

                string filename;

                // Rebuilds the stored file name from the username: GetCPR maps it back to the stem
                // used on disk when SavePicturesWithSSN is set. Otherwise it is username plus
                // extension, e.g. "s123" + ".jpeg".
                if (Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].SavePicturesWithSSN)
                {
                    filename = await Global_asax.GetCPR(username) + fileext;
                }
                else
                {
                    filename = username + fileext;
                }

                // File.Move throws if the target exists, so an older approved image for the same
                // name is deleted first.
                if (File.Exists(approvedPath + filename))
                {
                    File.Delete(approvedPath + filename);
                }

                File.Move(pendingImage + filename, approvedPath + filename);

                Impersonator.Dispose();
            }

            // Redirecting to the bare page URL drops aid and rid, so a browser reload does not
            // repeat the action.
            Response.Redirect("SelfieImageApproval.aspx", false);
            this.Context.ApplicationInstance.CompleteRequest();
        }

        /// <summary>
        /// Looks the typed text up as a StudieNr in Students. On a match it shows that user's
        /// current image, swaps the search row for the result row and enables the remove button;
        /// otherwise it shows the translated not-found error. Blank input does nothing.
        /// </summary>
        protected async void btnSearchUser_Click(object sender, EventArgs e)
        {
            if (!string.IsNullOrWhiteSpace(this.txtUsername.Text))
            {
                this.errorresult.Visible = false;

                using (SqlConnection LocalSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
                {
                    SqlCommand myCommand = new SqlCommand("select distinct STUDIENR from Students where STUDIENR = @StudieNummer", LocalSQLDBConnection);
                    myCommand.Parameters.AddWithValue("@StudieNummer", this.txtUsername.Text);

                    SqlDataReader myData = await myCommand.ExecuteReaderAsync();

                    if (myData.HasRows)
                    {
                        this.lblSearchedUser.Text = this.txtUsername.Text;
                        // Picture handler for searched user's picture
                        var imageLink = Global_asax.userManagement.GetImage(PictureTypes.Image, this.txtUsername.Text, true);
                        this.imgRemoveImageFromStudentImage.ImageUrl = imageLink;
                        this.searchboxresult.Visible = true;
                        this.searchbox.Visible = false;
                        this.btnRemoveImageFromStudent.Enabled = true;
                    }
                    else
                    {
                        this.errorresult.Visible = true;
                        this.lblError.Text = Global_asax.GetTranslationText("selfie_user_not_found");
                    }
                }
            }
        }

        /// <summary>
        /// An empty rid still calls rejectimage, which reads its username from the reject text
        /// boxes, then logs the failure and redirects. Otherwise the name and extension go into
        /// those text boxes so the dialog's postback can read them, and a client script opens the
        /// dialog by its ClientID.
        /// </summary>
        private async Task RejectImage(string username, string fileext)
        {
            if (string.IsNullOrWhiteSpace(username))
            {
                await this.rejectimage();

                Global_asax.objEventLog.WriteEntry(
                    "(" + HttpContext.Current.Request.Url.AbsolutePath + ")(" + Global_asax.userManagement.GetActualAsyncMethodName("RejectImage") + ") Failed to reject image\r\nUsername not found",
                    EventLogEntryType.Error);

                Response.Redirect("SelfieImageApproval.aspx", false);
                this.Context.ApplicationInstance.CompleteRequest();
            }
            else
            {
                this.txtRejectUsername.Text = username;
                this.txtRejectFileext.Text = fileext;
                RadAjaxManager.GetCurrent(Page).ResponseScripts.Add(string.Format("openWindow('{0}');", this.RadRejectImage.ClientID));
            }
        }

        /// <summary>
        /// Redirecting to the clean URL drops rid and reloads the page, which also dismisses the
        /// dialog.
        /// </summary>
        protected void btnRejectCancel_Click(object sender, EventArgs e)
        {
            Response.Redirect("SelfieImageApproval.aspx", false);
            this.Context.ApplicationInstance.CompleteRequest();
        }

        /// <summary>
        /// The username and extension come from the text boxes that RejectImage filled before the
        /// dialog opened.
        /// </summary>
        protected async void btnRejectImage_Click(object sender, EventArgs e)
        {
            await this.rejectimage();

            Response.Redirect("SelfieImageApproval.aspx", false);
            this.Context.ApplicationInstance.CompleteRequest();
        }

        /// <summary>
        /// Inserts a row that leaves out the Approved column, loads the user's contact info, moves
        /// the pending file to rejected (replacing any older one) and then may text the user.
        /// Database and file errors propagate to the caller; only SMS errors are caught.
        /// </summary>
        private async Task rejectimage()
        {
            UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];
            var username = this.txtRejectUsername.Text;
            var fileext = this.txtRejectFileext.Text;

            var rejectSql = @"
INSERT INTO AppSelfieImages
(Username, Message, ApprovedBy, ApprovedTime, domain)
VALUES
(@Username, @Message, @ApprovedBy, GETDATE(), @Domain);
";
            using (SqlConnection LocalSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
            {
                SqlCommand rejectCommand = new SqlCommand(rejectSql, LocalSQLDBConnection);
                rejectCommand.Parameters.AddWithValue("@Username", username);
                rejectCommand.Parameters.AddWithValue("@Message", this.txtRejectMessage.Text);
                rejectCommand.Parameters.AddWithValue("@ApprovedBy", UserVariablesObject.UserName);
                rejectCommand.Parameters.AddWithValue("@Domain", UserVariablesObject.Domain);
                await rejectCommand.ExecuteNonQueryAsync();
            }

            UserManagement.ContactInfo ContactInfo = await Global_asax.userManagement.GetContactInfo(username);

            // These paths are built before impersonation starts; only the delete and the move run
            // inside it.
            var pendingImage = Global_asax.LocalPath(Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].AppSelfieUNC + "pending\\");
            var rejectPath = Global_asax.LocalPath(Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].AppSelfieUNC + "rejected\\");

            string filename;
            if (Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].SavePicturesWithSSN)
            {
                filename = await Global_asax.GetCPR(username) + fileext;
            }
            else
            {
                filename = username + fileext;
            }

            DomainAccount DA = Global_asax.userManagement.GetDomainAccount(Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].AppSelfieDomainAccounts_ID);
            if (DA == null)
                DA = new DomainAccount();
            ImpersonateUser Impersonator = new ImpersonateUser(DA.Username, DA.Password, DA.Domain, LogonType.NewCredentialsNetOnly);

            if (Impersonator != null)
            {
                if (File.Exists(rejectPath + filename))
                {
                    File.Delete(rejectPath + filename);
                }

                File.Move(pendingImage + filename, rejectPath + filename);

                Impersonator.Dispose();
            }

            // Send message
            if (!ContactInfo.DeniedSMS && !string.IsNullOrWhiteSpace(this.txtRejectMessage.Text))
            {
                // The text is sent only when the contact has not denied SMS and a message was
                // typed. The website's display name is appended after a blank line. Failures are
                // logged, because the database row and the file move are already done by this
                // point.
                try
                {
                    var sms = new ELDANOR.Common.SMS.SMS()
                    {
                        SendToPhone = ContactInfo.PhoneNumber,
                        Message = this.txtRejectMessage.Text + "\r\n\r\n" + Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].DisplayName
                    };
                    await Global_asax.SMS.SendSMS2User(Global_asax.SMSSettings, sms);
                }
                catch (Exception ex)
                {
                    Global_asax.objEventLog.WriteEntry(
                        "(" + HttpContext.Current.Request.Url.AbsolutePath + ")(" + Global_asax.userManagement.GetActualAsyncMethodName("rejectimage") + ") SMS Error\r\n" + ex.Message,
                        EventLogEntryType.Error);
                }
            }
        }

        /// <summary>
        /// Switches between the pending and rejected views and resets the list to page 0. A missing
        /// option is treated like the rejected view, so the click goes to pending.
        /// </summary>
        protected async void linkShowRejected_Click(object sender, EventArgs e)
        {
            Session["PageCount"] = 0;
            if (Session["SelfieApprovalPictureOption"] != null && (int)Session["SelfieApprovalPictureOption"] == 0)
            {
                Session["SelfieApprovalPictureOption"] = 1;
                this.lblHeader.Text = Global_asax.GetTranslationText("selfie_show_images_no_approval");
                this.linkShowRejected.Text = Global_asax.GetTranslationText("selfie_show_images_no_approval");
                await this.ShowRejected();
            }
            else
            {
                Session["SelfieApprovalPictureOption"] = 0;
                this.lblHeader.Text = Global_asax.GetTranslationText("selfie_header");
                this.linkShowRejected.Text = Global_asax.GetTranslationText("selfie_show_rejected_link");
                await this.PopulateImages();
            }
        }

        /// <summary>
        /// Stores the new index and reloads with a GET; Page_Load then binds and restores the page
        /// through PageCount.
        /// </summary>
        protected void GridListView_PageIndexChanged(object sender, RadListViewPageChangedEventArgs e)
        {
            Session["PageCount"] = e.NewPageIndex;
            Response.Redirect("SelfieImageApproval.aspx", false);
            Context.ApplicationInstance.CompleteRequest();
        }

        /// <summary>
        /// Runs on every request after the event handlers. Pressing Enter (key code 13) in the
        /// search box returns false so it does not submit the form. With a search object in session
        /// and the precise flag set to 1, the pending list is rebound by scope whatever view is
        /// selected; otherwise a modal asks the user to choose.
        /// </summary>
        private async void SelfieImageApproval_PreRender(object sender, EventArgs e)
        {
            Master.FindControl("home_button").Visible = true;
            Master.FindControl("back_button").Visible = true;
            ((Button)this.searchcontrol.FindControl("StartSearch")).Visible = false;
            ((TextBox)this.searchcontrol.FindControl("SearchText")).Attributes["onkeydown"] =
                "if(event.which || event.keyCode){" +
                "if ((event.which == 13) || (event.keyCode == 13)) {" +
                "return false;" +
                "} else {" +
                "return true;" +
                "}" +
                "} ";

            if (Session["SearchObject"] != null && Session["SearchObject"].ToString() != "")
            {
                if (Session["Precise"] != null && (int)Session["precise"] == 1)
                {
                    object scope = Session["SearchScope"];
                    string value = Convert.ToString(Session["SearchObject"]);

                    switch (scope as string)
                    {
                        case "student":
                        case "teacher":
                        case "employee":
                            // Person scopes filter by one name, e.g. "student" with "s123" lists
                            // only that user's pending image.
                            await this.PopulateImages(new List<string>(1) { value });
                            break;

                        case "course":
                        case "activity":
                            // Course and activity values go to the Aktivitet query in
                            // PopulateImages.
                            await this.PopulateImages(null, value);
                            break;

                        default:
                            await this.PopulateImages();
                            break;
                    }

                    this.searchcontrol.SearchText.Text = Convert.ToString(Session["SearchDisplayName"]);
                }
                else
                {
                    this.NoneSelectedHeaderLbl.Text = Global_asax.GetTranslationText("selfie_none_selected_header");
                    this.NoneSelectedTextLbl.Text = Global_asax.GetTranslationText("selfie_none_selected_text");
                    this.NoneSelectedDialog.Show();
                }
            }
        }

        /// <summary>
        /// Opens the remove-image dialog on the client through the Ajax manager's response scripts.
        /// </summary>
        protected void DeleteImageButton_Click(object sender, EventArgs e)
        {
            RadAjaxManager.GetCurrent(Page).ResponseScripts.Add(string.Format("openWindow('{0}');", this.RadRemoveImageFromStudent.ClientID));
        }

        /// <summary>
        /// Returns the dialog to its search state and disables removal before closing it.
        /// </summary>
        protected void btnRemoveImageFromStudentCancel_Click(object sender, EventArgs e)
        {
            this.searchboxresult.Visible = false;
            this.searchbox.Visible = true;
            this.txtUsername.Text = "";
            this.btnRemoveImageFromStudent.Enabled = false;

            RadAjaxManager.GetCurrent(Page).ResponseScripts.Add(string.Format("closeWindow('{0}');", this.RadRemoveImageFromStudent.ClientID));
        }

        /// <summary>
        /// Deletes the typed user's approved .jpg and .jpeg under impersonation, mapping the name
        /// through GetCPR when SavePicturesWithSSN is set. It also deletes a .jpg in a Pictures
        /// folder beside the application's bin path. It uses txtUsername as it stands at click
        /// time, then resets the dialog.
        /// </summary>
        protected async void btnRemoveImageFromStudent_Click(object sender, EventArgs e)
        {
            UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];

            string approvedImage;
            string approvedImage2;
            if (Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].SavePicturesWithSSN)
            {
                approvedImage = Global_asax.LocalPath(Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].AppSelfieUNC + "approved\\" + await Global_asax.GetCPR(this.txtUsername.Text) + ".jpg");
                approvedImage2 = Global_asax.LocalPath(Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].AppSelfieUNC + "approved\\" + await Global_asax.GetCPR(this.txtUsername.Text) + ".jpeg");
            }
            else
            {
                approvedImage = Global_asax.LocalPath(Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].AppSelfieUNC + "approved\\" + this.txtUsername.Text + ".jpg");
                approvedImage2 = Global_asax.LocalPath(Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].AppSelfieUNC + "approved\\" + this.txtUsername.Text + ".jpeg");
            }

            // The path is PrivateBinPath + "/../Pictures/", plus inifile.Name and a backslash when
            // inifile is set, plus username + ".jpg". This delete checks only .jpg and runs before
            // impersonation starts.
            if (File.Exists(Global_asax.LocalPath(AppDomain.CurrentDomain.SetupInformation.PrivateBinPath + "/../Pictures/" + (Global_asax.inifile == null ? "" : Global_asax.inifile.Name + "\\") + this.txtUsername.Text + ".jpg")))
            {
                File.Delete(Global_asax.LocalPath(AppDomain.CurrentDomain.SetupInformation.PrivateBinPath + "/../Pictures/" + (Global_asax.inifile == null ? "" : Global_asax.inifile.Name + "\\") + this.txtUsername.Text + ".jpg"));
            }

            DomainAccount DA = Global_asax.userManagement.GetDomainAccount(Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].AppSelfieDomainAccounts_ID);
            if (DA == null)
                DA = new DomainAccount();
            ImpersonateUser Impersonator = new ImpersonateUser(DA.Username, DA.Password, DA.Domain, LogonType.NewCredentialsNetOnly);

            // Each extension is deleted only if it exists, so a user with neither file gets no
            // error.
            if (Impersonator != null)
            {
                if (File.Exists(approvedImage))
                {
                    File.Delete(approvedImage);
                }

                if (File.Exists(approvedImage2))
                {
                    File.Delete(approvedImage2);
                }

                Impersonator.Dispose();
            }

            // The reset matches the cancel handler, so the dialog reopens ready for a new search.
            this.searchboxresult.Visible = false;
            this.searchbox.Visible = true;
            this.txtUsername.Text = "";
            this.btnRemoveImageFromStudent.Enabled = false;

            RadAjaxManager.GetCurrent(Page).ResponseScripts.Add(string.Format("closeWindow('{0}');", this.RadRemoveImageFromStudent.ClientID));
        }
    }
}
