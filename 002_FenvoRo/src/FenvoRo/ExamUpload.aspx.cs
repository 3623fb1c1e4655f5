/*
 * Lets an employee see, upload and delete the files for one exam. The files live in a folder whose
 * path is the site's ExamUNC setting, then the session ID, then a backslash. The first load checks
 * login, user type and the site's exam license, then prepares that folder, points the upload
 * control at it and binds the file list. Every file system step runs while impersonating the
 * site's exam domain account. A rid query value deletes a file, and each completed upload saves
 * the file and then sets the exam's copied participant file rows to update or delete, depending on
 * whether the exam is running now.
 */
using System;
using System.Data;
using System.IO;
using System.Web;
using System.Web.UI.WebControls;
using ELDANOR.Data.Models;
using FenvoRo;

namespace FenvoRo
{
    public class ExamUpload : UMSPage
    {
        protected Telerik.Web.UI.RadCodeBlock rcbCssHandler;
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected Telerik.Web.UI.RadScriptManager scriptmanager1;
        protected Telerik.Web.UI.RadAjaxManager ajaxmanager1;
        protected System.Web.UI.HtmlControls.HtmlGenericControl popupMainContent;
        protected Telerik.Web.UI.RadAsyncUpload AsyncUpload1;
        protected Telerik.Web.UI.RadListView rlvUploadedFiles;
        protected System.Web.UI.WebControls.Button btnExamsUpload;

        /// <summary>
        /// Holds the formatted total set by the latest populateFilesList call in this request; it
        /// is a plain field, so it is empty on any request that does not rebuild the list before
        /// rlvUploadedFiles_PreRender reads it.
        /// </summary>
        private string TotalFileSize = "";

        /// <summary>
        /// Page_Load is attached here by hand, and true is passed on to the UMSPage constructor.
        /// </summary>
        public ExamUpload() : base(true) { Load += Page_Load; }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Access checks and initial setup run only on the first request; postbacks go straight
            // to the upload captions and the rid removal.
            if (!Page.IsPostBack)
            {
                var userVars = (UserVariables)Session["UserVariables"];

                // An anonymous session stores the requested path in FromHTTP before control is
                // transferred to the login page.
                if (Session["UserName"] == null)
                {
                    Session["FromHTTP"] = HttpContext.Current.Request.Url.AbsolutePath;
                    Server.Transfer("/Login/Default.aspx");
                }
                else
                {
                    Session["FromHTTP"] = "";

                    //Check User access
                    if (userVars.UserType != "employee")
                    {
                        Session["ErrorMessage"] = Global_asax.SetErrorMessage(23);
                        Response.Redirect("/ErrorMessage.aspx", false);
                        Context.ApplicationInstance.CompleteRequest();
                        return;
                    }
                    else if (Global_asax.WebSiteSettings[Convert.ToInt32(Session["WebSiteID"])].ExamLicense == false)
                    {
                        Session["ErrorMessage"] = Global_asax.SetErrorMessage(6);
                        Response.Redirect("/ErrorMessage.aspx", false);
                        Context.ApplicationInstance.CompleteRequest();
                        return;

                    }

                    ChangeLangauge();

                    // initUpload creates the exam folder when it is absent, so populateFilesList
                    // finds it and binds even an empty list.
                    initUpload();
                    populateFilesList();
                }
            }

            // These captions are set on every request, postbacks included.
            ChangeLangaugeUpload();

            if (!string.IsNullOrEmpty(Request.QueryString["rid"]))
            {
                // Path.GetFileName keeps only the last segment of rid, so x\notes.pdf is reduced
                // to notes.pdf before RemoveFile joins it to the exam folder path.
                string filename = Path.GetFileName(Request.QueryString["rid"]);
                RemoveFile(filename);
            }
        }//Page_Load

        private void ChangeLangauge()
        {

        }
        /// <summary>
        /// Deletes the named file from the session exam's folder if it exists, then rebinds the
        /// list so the entry disappears and the total is recomputed; a missing file just leads to
        /// the rebind.
        /// </summary>
        private void RemoveFile(string filename)
        {
            var userVars = (UserVariables)Session["UserVariables"];
            string domainUsername = Global_asax.WebSiteSettings[userVars.WebSiteID].ExamDomainAccount.Username;
            string domainPassword = Global_asax.WebSiteSettings[userVars.WebSiteID].ExamDomainAccount.Password;
            string domainName = Global_asax.WebSiteSettings[userVars.WebSiteID].ExamDomainAccount.Domain;

            var impersonateUser = new UserManagement.ImpersonateUser(domainUsername, domainPassword, domainName, ELDANOR.Common.Impersonation.LogonType.NewCredentials);
            if (impersonateUser != null)
            {
                if (File.Exists(Global_asax.WebSiteSettings[userVars.WebSiteID].ExamUNC + Session["ID"].ToString() + "\\" + filename))
                {
                    File.Delete(Global_asax.WebSiteSettings[userVars.WebSiteID].ExamUNC + Session["ID"].ToString() + "\\" + filename);
                }

                // The impersonation ends here, before populateFilesList opens one of its own.
                impersonateUser.Dispose();
            }

            populateFilesList();
        }
        /// <summary>
        /// Builds a table of the exam folder's files, binds it to rlvUploadedFiles and stores the
        /// formatted size sum in TotalFileSize; when the folder is missing nothing is bound, and an
        /// empty list gets a message in Danish or English by the user's language.
        /// </summary>
        private void populateFilesList()
        {
            var userVars = (UserVariables)Session["UserVariables"];
            DataTable dtFiles = new DataTable();
            int totalFileSize = 0;

            string domainUsername = Global_asax.WebSiteSettings[userVars.WebSiteID].ExamDomainAccount.Username;
            string domainPassword = Global_asax.WebSiteSettings[userVars.WebSiteID].ExamDomainAccount.Password;
            string domainName = Global_asax.WebSiteSettings[userVars.WebSiteID].ExamDomainAccount.Domain;

            // FileName holds a shortened display name and FullFileName the real name on disk.
            dtFiles.Columns.Add("FileName", typeof(string));
            dtFiles.Columns.Add("FullFileName", typeof(string));
            dtFiles.Columns.Add("DateUploaded", typeof(DateTime));
            dtFiles.Columns.Add("Size", typeof(string));
            dtFiles.Columns.Add("TotalFileSize", typeof(string));

            var impersonateUser = new UserManagement.ImpersonateUser(domainUsername, domainPassword, domainName, ELDANOR.Common.Impersonation.LogonType.NewCredentials);
            if (impersonateUser != null)
            {
                if (Directory.Exists(Global_asax.WebSiteSettings[userVars.WebSiteID].ExamUNC + Session["ID"].ToString() + "\\"))
                {
                    DirectoryInfo di = new DirectoryInfo(Global_asax.WebSiteSettings[userVars.WebSiteID].ExamUNC + Session["ID"].ToString() + "\\");

                    //Loop through files
                    foreach (FileInfo fi in di.GetFiles())
                    {
                        string filename;

                        // The running total is an int, so each file's long length is added and the
                        // sum cast back to int.
                        totalFileSize = (int)(totalFileSize + fi.Length);

                        // Names longer than 12 characters are cut to their first 12 for display,
                        // so budget_final_v2.pdf shows as budget_final.
                        if (fi.Name.Length > 12)
                        {
                            filename = fi.Name.Substring(0, 12);
                        }
                        else
                        {
                            filename = fi.Name;
                        }

                        // DateUploaded takes the file's UTC creation time, and calculateFilesSize
                        // formats the byte length for the Size column.
                        dtFiles.Rows.Add(new object[] { filename, fi.Name, fi.CreationTimeUtc, Global_asax.calculateFilesSize(fi.Length) });
                    }//For

                    TotalFileSize = Global_asax.calculateFilesSize(totalFileSize);

                    rlvUploadedFiles.DataSource = dtFiles;
                    rlvUploadedFiles.DataBind();
                }

                impersonateUser.Dispose();
            }


            if (rlvUploadedFiles.Items.Count == 0)
            {
                // This assumes the list's empty template puts a Label as the second child of its
                // first control; if that cast gives null, no message is set.
                Label lbl = rlvUploadedFiles.Controls[0].Controls[1] as Label;
                if (lbl != null)
                {
                    if (userVars.LanguageID == ELDANOR.Common.LanguageTypes.Danish)
                    {
                        lbl.Text = "Ingen filer uploaded til denne eksamen.";
                    }
                    else
                    {
                        lbl.Text = "No files uploaded for this exam.";
                    }
                }
            }

        }
        /// <summary>
        /// Creates the exam folder when absent and sets it as the upload control's TargetFolder,
        /// where AsyncUpload1_FileUploaded later saves files.
        /// </summary>
        private void initUpload()
        {
            var userVars = (UserVariables)Session["UserVariables"];
            string domainUsername = Global_asax.WebSiteSettings[userVars.WebSiteID].ExamDomainAccount.Username;
            string domainPassword = Global_asax.WebSiteSettings[userVars.WebSiteID].ExamDomainAccount.Password;
            string domainName = Global_asax.WebSiteSettings[userVars.WebSiteID].ExamDomainAccount.Domain;

            var impersonateUser = new UserManagement.ImpersonateUser(domainUsername, domainPassword, domainName, ELDANOR.Common.Impersonation.LogonType.NewCredentials);
            if (impersonateUser != null)
            {
                if (Directory.Exists(Global_asax.WebSiteSettings[userVars.WebSiteID].ExamUNC + Session["ID"].ToString() + "\\") == false)
                {
                    Directory.CreateDirectory(Global_asax.WebSiteSettings[userVars.WebSiteID].ExamUNC + Session["ID"].ToString() + "\\");
                }

                // TargetFolder ends in a backslash, so the upload handler can append a bare file
                // name.
                AsyncUpload1.TargetFolder = Global_asax.WebSiteSettings[userVars.WebSiteID].ExamUNC + Session["ID"].ToString() + "\\";

                impersonateUser.Dispose();
            }
        }

        /// <summary>
        /// Runs for each completed upload; a save failure is logged and shown through
        /// doErrorHandling, and the database update below still runs.
        /// </summary>
        protected void AsyncUpload1_FileUploaded(object sender, Telerik.Web.UI.FileUploadedEventArgs e)
        {
            var userVars = (UserVariables)Session["UserVariables"];
            string domainUsername = Global_asax.WebSiteSettings[userVars.WebSiteID].ExamDomainAccount.Username;
            string domainPassword = Global_asax.WebSiteSettings[userVars.WebSiteID].ExamDomainAccount.Password;
            string domainName = Global_asax.WebSiteSettings[userVars.WebSiteID].ExamDomainAccount.Domain;

            var impersonateUser = new UserManagement.ImpersonateUser(domainUsername, domainPassword, domainName, ELDANOR.Common.Impersonation.LogonType.NewCredentials);
            if (impersonateUser != null)
            {
                try
                {
                    // Only the last segment of the client name is kept, so C:\docs\a.pdf is saved
                    // as a.pdf, and true overwrites any file with that name.
                    e.File.SaveAs(AsyncUpload1.TargetFolder + Path.GetFileName(e.File.FileName), true);
                }
                catch (Exception ex)
                {
                    doErrorHandling("Could not upload file", "an error has occurred when uploading file", Global_asax.userManagement.GetActualAsyncMethodName("AsyncUpload1_FileUploaded"), ref ex);
                }

                impersonateUser.Dispose();
            }

            //Move if Exam is ongoing
            using var connection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web");
            // The query shifts the UTC time by the configured offset and joins each exam's date
            // with its start and end times; with 09:00 to 12:00, an upload at 10:30 sets
            // UpdateFiles True and DeleteFiles False, and one at 12:30 sets the reverse.
            var sqSetCommandText = @"
Declare @ID Int = @ExamID
Declare @GetDate As DateTime = SWITCHOFFSET(Convert(DatetimeOffset, GetUTCDate()), @TimeZoneOffset)

If Exists(
Select 1
From Exams_Monitored
Where
(@GetDate Between (DATEADD(day, DATEDIFF(day, 0, Exams_Monitored.ExamDate), Cast(Exams_Monitored.StartTime As datetime2))) And (DATEADD(day, DATEDIFF(day, 0, Exams_Monitored.ExamDate), Cast(Exams_Monitored.EndTime As datetime2))))
And Exams_Monitored.ID = @ID
)
Begin
	Update Exams_Monitored_CopiedParticipant_Files Set DeleteFiles = 'False', UpdateFiles = 'True' Where (Exams_Monitored_ID = @ID)
End
Else
Begin
    Update Exams_Monitored_CopiedParticipant_Files Set DeleteFiles = 'True', UpdateFiles = 'False' Where (Exams_Monitored_ID = @ID)
End
";
            var command1 = new Microsoft.Data.SqlClient.SqlCommand(sqSetCommandText, connection);
            command1.Parameters.AddWithValue("@ExamID", Convert.ToInt32(Session["ID"]));
            // A null offset string is sent as an empty string, not a null parameter.
            command1.Parameters.AddWithValue("@TimeZoneOffset", (object)Global_asax.userManagement.TimeZoneOffsetString ?? "");
            command1.ExecuteNonQuery();
        }

        /// <summary>
        /// Sets the select and remove captions of the upload control.
        /// </summary>
        private void ChangeLangaugeUpload()
        {
            AsyncUpload1.Localization.Select = "Vælg filer";
            AsyncUpload1.Localization.Remove = "Fjern";
        }

        /// <summary>
        /// Rebinds the list so files uploaded since the last bind appear with a new total.
        /// </summary>
        protected void btnExamsUpload_Click(object sender, EventArgs e)
        {
            populateFilesList();
        }

        /// <summary>
        /// PreRender runs after Page_Load and click handlers, so the label shows the total from the
        /// latest rebuild in this request.
        /// </summary>
        protected void rlvUploadedFiles_PreRender(object sender, EventArgs e)
        {
            Label lblAllFilesSize = rlvUploadedFiles.FindControl("AllFilesSize") as Label;
            if (lblAllFilesSize != null)
            {
                lblAllFilesSize.Text = TotalFileSize;
            }
        }


        /// <summary>
        /// Logs an error to the application event log, adding ex.Message when an exception is
        /// given, then shows title and content in a RadNotification; if looking it up on the master
        /// page throws, a new one is created and added to form1.
        /// </summary>
        private void doErrorHandling(string title, string content, string method, ref Exception ex)
        {
            // The non-short-circuit | evaluates both checks, and an empty title or content throws
            // before anything is logged.
            if (string.IsNullOrEmpty(title) | string.IsNullOrEmpty(content)) { throw new ArgumentNullException("Title or Content is empty."); }

            if (ex != null)
            {
                Global_asax.objEventLog.WriteEntry("(" + method + ") " + content + ex.Message, System.Diagnostics.EventLogEntryType.Error);
            }
            else
            {
                Global_asax.objEventLog.WriteEntry("(" + method + ") " + content, System.Diagnostics.EventLogEntryType.Error);
            }

            Telerik.Web.UI.RadNotification RadErrorHandling;
            try
            {
                RadErrorHandling = (Telerik.Web.UI.RadNotification)this.Master.FindControl("RadErrorHandling");
            }
            catch (Exception)
            {
                RadErrorHandling = new Telerik.Web.UI.RadNotification
                {
                    Position = Telerik.Web.UI.NotificationPosition.Center,
                    ID = "RadErrorHandling",
                    Animation = Telerik.Web.UI.NotificationAnimation.Fade,
                    AnimationDuration = 20,
                    EnableShadow = true,
                    EnableRoundedCorners = false,
                    VisibleOnPageLoad = false
                };
                form1.Controls.Add(RadErrorHandling);
            }

            RadErrorHandling.Title = title;
            RadErrorHandling.Show(content);
        }
    }
}
