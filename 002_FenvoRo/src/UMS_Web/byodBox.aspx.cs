/*
 * Runs a page that lets a logged-in exam participant browse, upload to and download from their own
 * exam folder on a network share through a Telerik file explorer. Page_Load sends users without
 * session data to the login page, and on first load opens the explorer only when the site has the
 * exam license and the user is currently at an exam. InitBox builds the folder path from the
 * site's exam share, the exam ID and the user name, and locks the explorer's view, upload and
 * delete paths to that one folder. The folder checks and both download handlers run under an
 * ImpersonateUser built from the site's exam domain account. One download handler streams a single
 * chosen file and the other streams a zip of the whole folder.
 */
namespace FenvoRo
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.IO.Compression;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;

    using Telerik.Web.UI;

    using UMS.API;
    using ELDANOR.Common.Impersonation;
    using ELDANOR.Data.Models;
    using ELDANOR.Data.Utilities;

    using UserManagement;

    public class byodBox : UMSPage
    {
        protected HtmlForm form1;
        protected RadScriptManager scriptManagerNeeded;
        protected RadFileExplorer radManager;
        protected RadNotification radNotify;
        protected Button btnDownloadAll;
        protected Button downloadButton;
        /// <summary>
        /// Set by InitBox to the participant's root folder path.
        /// </summary>
        protected HiddenField path;
        /// <summary>
        /// Path of the file to download, relative to the participant's root folder, as read by
        /// downloadButton_Click.
        /// </summary>
        protected HiddenField filepath;
        protected HiddenField FileHref;

        public byodBox()
            : base(true)
        {
            // Page_Load is wired here in the constructor, so it runs on every request, postbacks
            // included.
            this.Load += this.Page_Load;
        }

        // ************************************************************************
        // Method:  Page_Load 
        // Updated: 05-05-2023
        // Purpose: Standard Page_Load function. Initializes site.
        // ************************************************************************
        protected async void Page_Load(object sender, EventArgs e)
        {
            // Both checks below send the user to login and store the current path in
            // Session["FromHTTP"]; once a check passes, the value is reset to empty.
            var userVariablesObject = (UserVariables)Session["UserVariables"];
            if (userVariablesObject == null)
            {
                Session["FromHTTP"] = HttpContext.Current.Request.Url.AbsolutePath;
                Server.Transfer("/Login/Default.aspx");
                return;
            }

            // The user variables exist, but a missing UserName still leads to the login page.
            Session["FromHTTP"] = string.Empty;

            if (Session["UserName"] == null)
            {
                Session["FromHTTP"] = HttpContext.Current.Request.Url.AbsolutePath;
                Server.Transfer("/Login/Default.aspx");
                return;
            }

            Session["FromHTTP"] = string.Empty;

            // The explorer is set up only on the first request, so postbacks such as the download
            // buttons don't rebuild it.
            if (!this.Page.IsPostBack)
            {
                var isExamCampusMasterEnabled = Global_asax.WebSiteSettings[userVariablesObject.WebSiteID].ExamLicense;
 
                var isEndUserAtExam = await Global_asax.IsEndUserAtExam(userVariablesObject);

                // Both conditions must hold; otherwise the explorer is hidden and a centered
                // notice says the exam has not started yet.
                if (isExamCampusMasterEnabled && isEndUserAtExam)
                {
                    InitBox(userVariablesObject);
                }
                else
                {
                    this.radManager.Visible = false;
                    this.radNotify.Title = "Prøven er endnu ikke startet!";
                    this.radNotify.Position = NotificationPosition.Center;
                    this.radNotify.Show("Prøven er endnu ikke startet, derfor kan du ikke få adgang til dit prøvedrev endnu.");
                }
            }
        }

        // ************************************************************************
        // Method:  InitBox - Initialize byodBox for Elever
        // Updated: 10-05-2023
        // Purpose: This is used to show the content of the EndUser personal
        //          Exam Folder in byodBox, if the End User
        //          is assigned to this Exam.
        // ************************************************************************
        private void InitBox(UserVariables UserVariablesObject)
        {
            //setup root directory
            this.path.Value = Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].ExamUNC + "Participants\\" + UserVariablesObject.ExamsID + "\\" + UserVariablesObject.UserName;
            // The grid's "Open" item is renamed to "Download", and the filter further down keeps
            // menu items by those exact texts.
            this.radManager.GridContextMenu.FindItemByText("Open").Text = "Download";
            this.radManager.GridContextMenu.Width = Unit.Pixel(400);

            // remove the context menu items of the tree view
            foreach (RadMenuItem item in this.radManager.TreeView.ContextMenus[0].GetAllItems())
            {
                // Every tree view context menu item is removed, so folders in the tree offer no
                // actions.
                item.Remove();
            }

            // The existing Upload button is taken before the toolbar is cleared, so it can be
            // added back after the new download-all button.
            var uploadButton = this.radManager.ToolBar.Items.FindItemByValue("Upload") as RadToolBarButton;

            while (this.radManager.ToolBar.Items.Count > 0)
            {
                this.radManager.ToolBar.Items.RemoveAt(0);
            }

            var downloadAllButton = new RadToolBarButton
            {
                Text = "Download alle filer",
                ToolTip = "Download alle filer",
                CommandName = "Download",
                CommandArgument = "ALL"
            };
            // Toolbar clicks go to a client-side function of this name, which handles the
            // "Download"/"ALL" command of the new button.
            this.radManager.ToolBar.OnClientButtonClicked = "OnClientButtonClicked";

            this.radManager.ToolBar.Items.Add(downloadAllButton);
            this.radManager.ToolBar.Items.Add(uploadButton);

            foreach (RadMenuItem item in this.radManager.GridContextMenu.GetAllItems())
            {
                // Only the "Download" item (the renamed "Open") and "Upload" stay in the grid
                // context menu.
                if ((item.Text != "Download") && (item.Text != "Upload"))
                {
                    item.Remove();
                }
            }

            var domainUser = Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].ExamDomainAccount.Username;

            var domainPass = Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].ExamDomainAccount.Password;

            var domain = Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].ExamDomainAccount.Domain;
            // The directory check and configuration below run under the exam domain account, which
            // has access to the share.
            var impersonateUser = new ImpersonateUser(domainUser, domainPass, domain, LogonType.NewCredentials);

            if (impersonateUser != null)
            {
                string[] rootImpersonatePath = { Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].ExamUNC + "Participants\\" + UserVariablesObject.ExamsID + "\\" + UserVariablesObject.UserName };
                // If the participant's folder does not exist yet, the explorer is hidden and a
                // notice asks the user to try later or contact the person in charge of the exam.
                if (Directory.Exists(rootImpersonatePath[0]))
                {
                    // View, upload and delete are all limited to the same single root, so the user
                    // can't leave their own folder in the explorer.
                    this.radManager.Configuration.ViewPaths = rootImpersonatePath;
                    this.radManager.Configuration.UploadPaths = rootImpersonatePath;
                    this.radManager.Configuration.DeletePaths = rootImpersonatePath;

                    // This is the default limit, used when the global setting is empty.
                    this.radManager.Configuration.MaxUploadFileSize = Convert.ToInt32("6291456");
                    if (!string.IsNullOrEmpty(Global_asax.GlobalSettings.ExamMaxUploadFileSize))
                    {
                        // The setting is read as megabytes and turned into bytes, e.g. "2.5" gives
                        // 2.5 * 1024 * 1024 = 2621440.
                        this.radManager.Configuration.MaxUploadFileSize = (int)Math.Round(Convert.ToDouble(Global_asax.GlobalSettings.ExamMaxUploadFileSize) * 1024 * 1024);
                    }

                    this.radManager.AsyncUpload.MultipleFileSelection = Telerik.Web.UI.AsyncUpload.MultipleFileSelection.Automatic;
                    this.radManager.AsyncUpload.DisableChunkUpload = true;
                    this.radManager.Configuration.SearchPatterns = new[] { "*.*" };
                    // File operations in the explorer go through CustomFileSystemProvider, named
                    // by its assembly-qualified type name.
                    this.radManager.Configuration.ContentProviderTypeName = typeof(CustomFileSystemProvider).AssemblyQualifiedName;
                    this.radManager.Skin = "Bootstrap";
                    this.radManager.RenderMode = RenderMode.Lightweight;
                    this.radManager.Language = "da-DK";
                    this.radManager.LocalizationPath = "~/App_GlobalResources";
                    this.radManager.Grid.LocalizationPath = "~/App_GlobalResources";
                    this.radManager.Grid.HeaderStyle.Width = Unit.Percentage(100);
                    this.radManager.Grid.MasterTableView.NoMasterRecordsText = "Ingen filer fundet";
                    this.radManager.Grid.MasterTableView.NoDetailRecordsText = "Ingen filer fundet";
                }
                else
                {
                    this.radManager.Visible = false;
                    this.radNotify.Title = "Dit prøvesdrev blev ikke fundet!";
                    this.radNotify.Position = NotificationPosition.Center;
                    this.radNotify.Skin = "Bootstrap";
                    this.radNotify.Show("Der er endnu ikke blevet oprettet mapper og filer til prøven, prøv igen senere. Eller kontakt den prøvesansvarlige.");
                }

                // Disposed after either branch of the directory check has run.
                impersonateUser.Dispose();
            }
            else
            {
                this.radManager.Visible = false;
                this.radNotify.Title = "Dit prøvesdrev blev ikke fundet!";
                this.radNotify.Position = NotificationPosition.Center;
                this.radNotify.Show("Der er endnu ikke blevet oprettet mapper og filer til prøven, prøv igen senere. Eller kontakt den prøvesansvarlige.");
            }
        }

        // ************************************************************************
        // Method:  btnDownloadAll_Click
        // Updated: 05-05-2023
        // Purpose: Download all files uploaded to participants folder. Deletes
        //          zip file created after download.
        // ************************************************************************
        protected void btnDownloadAll_Click(object sender, EventArgs e)
        {
            var userVariablesObject = (UserVariables)Session["UserVariables"];

            var domainUser = Global_asax.WebSiteSettings[userVariablesObject.WebSiteID].ExamDomainAccount.Username;

            var domainPass = Global_asax.WebSiteSettings[userVariablesObject.WebSiteID].ExamDomainAccount.Password;

            var domain = Global_asax.WebSiteSettings[userVariablesObject.WebSiteID].ExamDomainAccount.Domain;

            // The same per-user folder as in InitBox: exam share, "Participants", exam ID, user
            // name.
            var studentFolders = Global_asax.WebSiteSettings[userVariablesObject.WebSiteID].ExamUNC + "Participants\\" + userVariablesObject.ExamsID + "\\" + userVariablesObject.UserName;
            var impersonateUser = new ImpersonateUser(domainUser, domainPass, domain, LogonType.NewCredentials);

            // The finally block disposes the impersonation even when Response.End ends the request
            // by throwing.
            try
            {
                if (impersonateUser != null)
                {
                    if (Directory.Exists(studentFolders))
                    {
                        // The zip is written to a downloads folder at the root of the exam share,
                        // created on first use.
                        if (!Directory.Exists(Global_asax.WebSiteSettings[userVariablesObject.WebSiteID].ExamUNC + "/downloads"))
                        {
                            Directory.CreateDirectory(Global_asax.WebSiteSettings[userVariablesObject.WebSiteID].ExamUNC + "/downloads");
                        }

                        // The file name is made from the user name and the current time, with '-',
                        // ':', '/' and '\' turned into '_' and spaces into '-', so a time part
                        // like "14:30:00" becomes "14_30_00".
                        var path = Global_asax.WebSiteSettings[userVariablesObject.WebSiteID].ExamUNC + "/downloads/download_" + userVariablesObject.UserName + "_"
                                   + DateTime.Now.ToString().Replace("-", "_").Replace(":", "_").Replace("/", "_").Replace("\\", "_").Replace(" ", "-") + ".zip";

                        // Zips the whole participant folder, subfolders included;
                        // CreateFromDirectory throws if a file with this name already exists.
                        ZipFile.CreateFromDirectory(studentFolders, path);

                        Response.Clear();
                        var zip = new FileInfo(path);
                        // The using block closes the stream before zip.Delete runs, so the file is
                        // no longer held open when it is deleted.
                        using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
                        {
                            Response.ContentType = "application/octet-stream";
                            Response.AddHeader("Content-Disposition", "attachment; filename=" + (zip.Name));
                            stream.CopyTo(Response.OutputStream);
                        }

                        // The zip is only a temporary copy and is removed as soon as it has been
                        // sent.
                        zip.Delete();

                        // Ends the response, so no page markup follows the zip bytes.
                        Response.End();
                    }
                }
            }
            finally
            {
                impersonateUser?.Dispose();
            }
        }

        // ************************************************************************
        // Method:  downloadButton_Click
        // Updated: 08-02-2018
        // Purpose: Download selected file, only one file at a time is possible.
        // ************************************************************************
        protected void downloadButton_Click(object sender, EventArgs e)
        {
            var userVariablesObject = (UserVariables)Session["UserVariables"];

            var domainUser = Global_asax.WebSiteSettings[userVariablesObject.WebSiteID].ExamDomainAccount.Username;

            var domainPass = Global_asax.WebSiteSettings[userVariablesObject.WebSiteID].ExamDomainAccount.Password;

            var domain = Global_asax.WebSiteSettings[userVariablesObject.WebSiteID].ExamDomainAccount.Domain;

            // Resolving and reading the file happens under the exam domain account.
            using (var impersonateUser = new ImpersonateUser(domainUser, domainPass, domain, LogonType.NewCredentials))
            {
                var rootPath = Path.GetFullPath(Global_asax.WebSiteSettings[userVariablesObject.WebSiteID].ExamUNC + "Participants\\" + userVariablesObject.ExamsID + "\\" + userVariablesObject.UserName);
                // GetFullPath resolves ".." segments in the client-supplied relative path before
                // the check below.
                var fullPath = Path.GetFullPath(rootPath + "/" + this.filepath.Value);
                // The resolved path must lie under the root followed by a separator, e.g.
                // "..\\other\\a.txt" resolves outside the folder and is refused. If any condition
                // fails, nothing is sent and the page renders normally.
                if ((impersonateUser != null) && fullPath.StartsWith(rootPath + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase) && File.Exists(fullPath))
                {
                    Response.Clear();
                    var file = new FileInfo(fullPath);
                    var stream = new FileStream(fullPath, FileMode.Open, FileAccess.Read, FileShare.Read);
                    Response.ContentType = "application/octet-stream";
                    // The file name is URL-encoded so that spaces and non-ASCII characters survive
                    // in the Content-Disposition header.
                    Response.AddHeader("Content-Disposition", "attachment; filename=" + HttpUtility.UrlEncode(file.Name));
                    stream.CopyTo(Response.OutputStream);
                    Response.End();
                }
            }
        }

        // ************************************************************************
        // Method:  radManager_PreRender
        // Updated: 08-03-2018
        // Purpose: To adjust the column width.
        // ************************************************************************
        protected void radManager_PreRender(object sender, EventArgs e)
        {
            // Sets the grid's "Size" column to a fixed 100 pixels for both its header and its
            // cells.
            var column = this.radManager.Grid.MasterTableView.GetColumn("Size");
            column.HeaderStyle.Width = Unit.Pixel(100);
            column.ItemStyle.Width = Unit.Pixel(100);
        }
    }
}
