/*
 * Backs a popup page where an employee views, creates or edits one monitored exam, identified by
 * Session["ID"]. The first, non-postback load checks access and decides whether the exam is linked
 * to an administrative-system Exams row. It then fills either the read-only automatic view or the
 * editable manual fields, fills option dropdowns filtered by the user's AD groups, selects the
 * stored settings and locks fields once the exam has started. Click handlers save changes, manage
 * participants and activities, and extend the end time. The date/time check puts users who also
 * sit in overlapping exams into Session["ExamsUsersToHandle"] for the exclude, allow and move
 * buttons.
 */
using Kendo.Mvc.Extensions;
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using ELDANOR.Data.XmlConversionModels;
using System.Web.Security;
using System.Web.UI.WebControls;
using System.Net.Mail;
using Microsoft.Data.SqlClient;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Threading.Tasks;
using ELDANOR.Data.Models;
using Telerik.Web.UI;
using System.Globalization;

namespace FenvoRo
{
    public partial class ExamPopup : UMSPage
    {
        public ExamPopup() : base(true)
        {
            // Page_Load is attached to Load in the constructor, so it runs on every request,
            // postbacks included; only the block guarded by IsPostBack is limited to the first
            // load.
            Load += Page_Load;
        }

        /// <summary>
        /// Access checks and form filling run only on the first GET; the participant list refresh
        /// and the label texts after the guard run on every request.
        /// </summary>
        protected async void Page_Load(object sender, EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                UserVariables UserVariablesObject;
                // UserVariables is the per-session object that also caches the home-drive,
                // shared-folder and printer lists filled further down, so changes made to it here
                // persist in the session.
                UserVariablesObject = (UserVariables)Session["UserVariables"];

                if (Session["UserName"] == null)
                {
                    // A visitor without a login has the requested path saved in FromHTTP before
                    // the login page is run in place of this one; the return stops Page_Load here.
                    Session["FromHTTP"] = System.Web.HttpContext.Current.Request.Url.AbsolutePath;
                    Server.Transfer("/Login/Default.aspx");
                    return;
                }
                // Once a login is present, the stored return path is cleared so it is not used
                // again.
                Session["FromHTTP"] = "";

                if (UserVariablesObject.UserType != "employee")
                {
                    // Only a UserType exactly equal to "employee" may open the page; other users
                    // get the message built for code 23 in session. Redirect with false plus
                    // CompleteRequest ends the request without aborting the thread, which is why
                    // an explicit return is still needed to stop the handler.
                    Session["ErrorMessage"] = Global_asax.SetErrorMessage(23);
                    Response.Redirect("/ErrorMessage.aspx", false);
                    Context.ApplicationInstance.CompleteRequest();
                    return;
                }

                // WebSiteSettings is indexed by the numeric WebSiteID from session; a website
                // whose exam license is off is sent to the error page the same way, with the
                // message for code 6.
                if (Global_asax.WebSiteSettings[Convert.ToInt32(Session["WebSiteID"])].ExamLicense == false)
                {
                    Session["ErrorMessage"] = Global_asax.SetErrorMessage(6);
                    Response.Redirect("/ErrorMessage.aspx", false);
                    Context.ApplicationInstance.CompleteRequest();
                    return;
                }

                // An ID already in session takes priority over the query string, so ?ID= is only
                // read when the session has none; with neither, the user is sent back to the exam
                // list.
                if (Session["ID"] == null)
                {
                    if (Request.QueryString["ID"] == null)
                    {
                        Response.Redirect("~/Exam/default.aspx", false);
                        Context.ApplicationInstance.CompleteRequest();
                        return;
                    }

                    // Example: no session ID and ?ID=42 stores the int 42, which later requests
                    // and the unboxing casts in the button handlers keep using.
                    Session["ID"] = Convert.ToInt32(Request.QueryString["ID"]);
                }

                // The result is kept in session because SetSelectedOptions, SaveChanges and later
                // postbacks branch on it without querying again.
                Session["FromAdminSystem"] = await FromAdminSystem();

                // Linked exams get read-only name, dates and rooms from the Exams table; unlinked
                // ones get editable fields loaded from Exams_Monitored.
                if ((bool)Session["FromAdminSystem"])
                    await PopulateAutoExam();
                else
                    await PopulateManuelExam();

                string AccessADGroups = "";
                // Builds a SQL IN predicate on AccessADGroup from the user's groups, doubling
                // single quotes. Example: groups Staff and Lab's give (AccessADGroup in ('Staff',
                // 'Lab''s', '')); the trailing '' absorbs the last comma and keeps the IN list
                // valid when the user has no groups at all.
                foreach (string groupName in UserVariablesObject.ADGroups)
                {
                    AccessADGroups += "'" + groupName.Replace("'", "''") + "', ";
                }
                AccessADGroups = "\n(AccessADGroup in (\n" + AccessADGroups + "\n''))\n";

                // Order matters here: Session["FromAdminSystem"] is set above before
                // SetSelectedOptions reads it, and every dropdown is filled before
                // SetSelectedOptions looks up the stored values in them.
                FillAccessGroups();
                FillExamTypes();
                await FillExamRulesList(); //Rule to display in login-window relative to school
                await FillInterNetBlock(AccessADGroups); //Block access to internet relative to school
                await FillExamDrives(AccessADGroups);
                await FillHomeDrive(AccessADGroups);
                await fillPrinter(AccessADGroups);
                await SetSelectedOptions();

                // Counts the files already uploaded for this exam; the same count is repeated when
                // the upload dialog is cancelled.
                fillFiles();

                // Locking only applies when name, date, start and end are all filled; otherwise
                // the form stays editable and chkDisabled is cleared. The single & evaluates all
                // four tests, which gives the same result here since none of them has side
                // effects.
                if (!string.IsNullOrEmpty(ExamNameTxtBox.Text) & !string.IsNullOrEmpty(ExamDate.Text) & !string.IsNullOrEmpty(ExamStarttime.Text) & !string.IsNullOrEmpty(ExamEndtime.Text))
                {
                    // Date and times stashed in session by the add-user, add-activity and
                    // date-check buttons replace the loaded values, so values typed before those
                    // actions are shown again; an empty stashed date leaves the loaded values in
                    // place.
                    if (Session["ExamDate"].ToString() != "")
                    {
                        ExamDate.Text = Convert.ToString(Session["ExamDate"]);
                        ExamStarttime.Text = Convert.ToString(Session["ExamStarttime"]);
                        ExamEndtime.Text = Convert.ToString(Session["ExamEndtime"]);
                    }

                    //Hvis eksamen er startet kan der kun rettes i hold og brugere eller ændres i antal timer.
                    if (IsExamStarted())
                    {
                        // A started exam keeps participant, upload, activity, remove and save
                        // controls usable and shows the extend button. IsExamStarted compares only
                        // the start time, so it is also true for a finished exam; the finished
                        // block below then runs too and overrides these settings and the dialog
                        // text.
                        chkDisabled.Checked = false;
                        btnExtendExam.Visible = true;
                        btnAddUploads.Enabled = true;
                        AddUserButton.Enabled = true;
                        AddActivityButton.Enabled = true;
                        ExamUsersListBox.Enabled = true;
                        RemoveButton.Enabled = true;
                        ModifyButton.Enabled = true;
                        //Set up dialog box
                        ConfirmHeaderText.Text = "Eksamen er begyndt";
                        ConfirmText.Text = "Eksamen er påbegyndt. Der kan kun rettes i deltagere, filer og hold. Samt at forlænge den med 30 min.\r\n";
                        //Reset checkbox to close without action
                        CloseConfirm.Checked = false;
                        //Show dialog box
                        ChangeConfirmDialog.Show();
                    }

                    //Hvis eksamen er færdig kan der kun kigges med
                    if (IsExamFinished())
                    {
                        // A finished exam turns all those controls off. Since this runs after the
                        // started block, its dialog header and text are the ones left in place
                        // when the dialog renders.
                        chkDisabled.Checked = true;
                        btnExtendExam.Enabled = false;
                        btnAddUploads.Enabled = false;
                        AddUserButton.Enabled = false;
                        AddActivityButton.Enabled = false;
                        ExamUsersListBox.Enabled = false;
                        RemoveButton.Enabled = false;
                        ModifyButton.Enabled = false;
                        //Set up dialog box
                        ConfirmHeaderText.Text = "Eksamen er færdig";
                        ConfirmText.Text = "Eksamen er færdig. Der kan ikke rettes i den længere.\r\n";
                        //Reset checkbox to close without action
                        CloseConfirm.Checked = false;
                        //Show dialog box
                        ChangeConfirmDialog.Show();
                    }

                    if (IsExamStarted() || IsExamFinished())
                    {
                        // Shared lock for both states: header fields, option dropdowns, create
                        // button and date picker are disabled. chkDisabled ends up checked here
                        // even for a started exam, overriding the false set in the started block.
                        chkDisabled.Checked = true;
                        ExamNameTxtBox.Enabled = false;
                        ExamEndtime.Enabled = false;
                        ExamRoomTxt.Enabled = false;
                        ExamStarttime.Enabled = false;
                        ExamType.Enabled = false;
                        ExamDate.Enabled = false;
                        CreateButton.Enabled = false;
                        DriveDropdown.Enabled = false;
                        HomeDriveDropdown.Enabled = false;
                        BlockInternetDropdown.Enabled = false;
                        RulesDropdown.Enabled = false;
                        ddlPrinter.Enabled = false;
                        CalenderPickerImage.Visible = false;
                    }
                }
                else
                {
                    // Any empty header field leaves chkDisabled unchecked and every control as the
                    // fill methods left it.
                    chkDisabled.Checked = false;
                }
            }

            // Runs on postbacks too, so the participant list and counts reflect changes made by
            // the dialogs or the remove button.
            await RefreshUserListUserList();

            ExamNameTxtBox.Focus();
            // ChangeLanguage runs last, so for action=create its visibility settings override
            // those made by PopulateAutoExam, for example showing the add and remove buttons
            // again.
            ChangeLanguage();
        }

        /// <summary>
        /// Returns true only when the Exams table is present and the monitored exam joins to an
        /// Exams row on both Exam_ID and ExamsAdminServers_ID; a manual exam, with no such row,
        /// gives false. When ExamsTableExists is false no query is sent at all.
        /// </summary>
        private async Task<bool> FromAdminSystem()
        {
            if (Global_asax.ExamsTableExists == false)
                return false;

            bool boolReturn = false;

            using (var localSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
            {
                SqlDataReader Datareader;
                SqlCommand localSQLCommand;
                localSQLCommand = new SqlCommand
                    (string.Format(
                    @"
Select 1
FROM Exams_Monitored 
Join Exams ON Exams.Exam_ID = Exams_Monitored.Exam_ID And Exams.ExamsAdminServers_ID = Exams_Monitored.ExamsAdminServers_ID

WHERE 
Exams_Monitored.ID = {0}
", Session["ID"]), localSQLDBConnection);

                Datareader = await localSQLCommand.ExecuteReaderAsync();

                // Only existence matters: the query selects a constant 1, and one or more rows
                // give true.
                if (Datareader.HasRows)
                    boolReturn = true;
                Datareader.Close();
            }

            return boolReturn;
        }

        /// <summary>
        /// Offers as schools only the website's exam editor groups whose GroupName appears in the
        /// user's AD groups. The item value is the editor group ID that SetSelectedOptions selects
        /// and SaveChanges stores as examEditor_Groups_ID; unlike the other dropdowns there is no
        /// "-" entry.
        /// </summary>
        private void FillAccessGroups()
        {
            UserVariables UserVariablesObject;
            UserVariablesObject = (UserVariables)Session["UserVariables"];

            ddlAccessGroup.Items.Clear();

            foreach (ELDANOR.Data.Models.Exam.ExamEditorGroup examEditor in Global_asax.WebSiteSettings[Convert.ToInt32(Session["WebSiteID"])].ExamEditorGroups)
            {
                // Array.IndexOf on the string array uses exact, case-sensitive equality, so a
                // group name differing only in case is not offered.
                if (Array.IndexOf(UserVariablesObject.ADGroups, examEditor.GroupName) >= 0)
                {
                    ListItem item = new ListItem
                    {
                        Value = examEditor.ID.ToString(),
                        Text = examEditor.Description
                    };
                    ddlAccessGroup.Items.Add(item);
                }
            }
        }

        /// <summary>
        /// Shows the count and total size of the files in the exam's upload folder, read while
        /// impersonating the website's exam domain account. Example: three files of 1000, 2000 and
        /// 500 bytes give FilesCount 3 and FilesSize 3500, formatted by calculateFilesSize. With no
        /// files or no folder both labels are hidden; any exception is logged and the label shows
        /// "-".
        /// </summary>
        private void fillFiles()
        {
            try
            {
                UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];

                int FilesSize = 0;
                int FilesCount = 0;
                string Str = "";

                String adminUsername = Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].ExamDomainAccount.Username;
                string adminPassword = Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].ExamDomainAccount.Password;
                string adminDomain = Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].ExamDomainAccount.Domain;

                // The exam domain account's name, password and domain come from the settings of
                // the user's own WebSiteID, and the NewCredentials logon type is used for the
                // folder access.
                UserManagement.ImpersonateUser impersonatedUser = new UserManagement.ImpersonateUser(adminUsername, adminPassword, adminDomain, ELDANOR.Common.Impersonation.LogonType.NewCredentials);
                if (impersonatedUser != null)
                {
                    //Folder must exist otherwise an error is returned
                    if (Directory.Exists(Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].ExamUNC + Session["ID"].ToString() + @"\"))
                    {
                        DirectoryInfo Info;
                        // ExamUNC is joined directly to the ID, so it must end with a backslash;
                        // for example a share path ending in exams\ with ID 42 gives exams\42\.
                        Info = new DirectoryInfo(Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].ExamUNC + Session["ID"].ToString() + @"\");
                        foreach (FileInfo File in Info.GetFiles())
                        {
                            FilesSize = (int)(FilesSize + File.Length);
                            FilesCount++;
                        }
                        Str = Global_asax.calculateFilesSize(FilesSize);
                    }
                    // Impersonation ends here, after the folder has been read; the label updates
                    // below run under the normal identity.
                    impersonatedUser.Dispose();
                }

                if (FilesCount > 0)
                {
                    lblFilesInfo.Text = FilesCount.ToString() + " fil(er) - " + Str;
                }
                else
                {
                    lblFilesInfo.Visible = false;
                    lblFilesHeader.Visible = false;
                }
            }
            catch (Exception exp)
            {
                Global_asax.objEventLog.WriteEntry("(" + Global_asax.userManagement.GetActualAsyncMethodName("fillFiles") + ") An Error has occurred - \r\n" + exp.Message, EventLogEntryType.Error);
                lblFilesInfo.Text = "-";
            }
        }

        /// <summary>
        /// Offers two fixed exam forms whose value equals their text; the selected value is saved
        /// to EvaluationFormShortDescription for manual exams and matched against the stored value
        /// in SetSelectedOptions.
        /// </summary>
        private void FillExamTypes()
        {
            ExamType.Items.Clear();
            ExamType.Visible = true;
            ListItem writtenItem = new ListItem { Value = "Skriftlig", Text = "Skriftlig" };
            ExamType.Items.Add(writtenItem);
            ListItem oralItem = new ListItem { Value = "Mundtlig", Text = "Mundtlig" };
            ExamType.Items.Add(oralItem);
        }

        /// <summary>
        /// Fills the home-drive dropdown with a leading "-" item of value 0, which SaveChanges
        /// turns into NULL, followed by the home drives allowed for the user's AD groups. The rows
        /// are read from Exams_HomeDrives only while UserVariables.ExamHomeDrives is null; once
        /// set, later calls rebuild the dropdown from that session list without a query.
        /// </summary>
        private async Task FillHomeDrive(string AccessADGroups)
        {
            UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];
            HomeDriveDropdown.Items.Clear();
            HomeDriveDropdown.Visible = true;
            ListItem item;
            item = new ListItem { Text = "-", Value = 0.ToString() };
            HomeDriveDropdown.Items.Add(item);

            if (UserVariablesObject.ExamHomeDrives == null)
            {
                using (var localSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
                {
                    SqlDataReader Datareader;
                    SqlCommand localSQLCommand;
                    // The cache list is created before reading, so even an empty result is cached
                    // and not queried again while it stays set.
                    UserVariablesObject.ExamHomeDrives = new List<LstItem>();

                    // AccessADGroups is inserted as the whole WHERE clause, so only rows whose
                    // AccessADGroup matches one of the user's groups are listed, sorted by
                    // Description.
                    localSQLCommand = new SqlCommand("\nSelect *\nFrom Exams_HomeDrives\nWhere\n" + AccessADGroups + "\nOrder By Description\n", localSQLDBConnection);
                    Datareader = await localSQLCommand.ExecuteReaderAsync();
                    while (Datareader.Read())
                    {
                        LstItem C = new LstItem
                        {
                            Value = Convert.ToString(Datareader["ID"]),
                            Text = Convert.ToString(Datareader["description"])
                        };
                        UserVariablesObject.ExamHomeDrives.Add(C);
                    }
                    Datareader.Close();
                    localSQLDBConnection.Close();
                }
            }

            foreach (var D in UserVariablesObject.ExamHomeDrives)
            {
                ListItem newHomeDriveItem = new ListItem
                {
                    Value = D.Value,
                    Text = D.Text,
                    Selected = false
                };
                HomeDriveDropdown.Items.Add(newHomeDriveItem);
            }
        }

        /// <summary>
        /// Same pattern as FillHomeDrive for network drives: "-" with value 0 first, then
        /// Exams_SharedFolders rows for the user's groups, cached in
        /// UserVariables.ExamSharedFolders after the first query.
        /// </summary>
        private async Task FillExamDrives(string AccessADGroups)
        {
            UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];
            DriveDropdown.Items.Clear();
            DriveDropdown.Visible = true;
            ListItem item;
            item = new ListItem { Text = "-", Value = 0.ToString() };
            DriveDropdown.Items.Add(item);

            SqlDataReader Datareader;
            SqlCommand localSQLCommand;

            if (UserVariablesObject.ExamSharedFolders == null)
            {
                var localSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web");
                UserVariablesObject.ExamSharedFolders = new List<LstItem>();

                localSQLCommand = new SqlCommand("\nSelect *\nFrom Exams_SharedFolders\nWhere\n" + AccessADGroups + "\nOrder By Description\n", localSQLDBConnection);
                Datareader = await localSQLCommand.ExecuteReaderAsync();
                while (Datareader.Read())
                {
                    LstItem item2 = new LstItem
                    {
                        Value = Convert.ToString(Datareader["ID"]),
                        Text = Convert.ToString(Datareader["description"])
                    };
                    UserVariablesObject.ExamSharedFolders.Add(item2);
                }
                Datareader.Close();
                localSQLDBConnection.Close();
            }

            foreach (var P in UserVariablesObject.ExamSharedFolders)
            {
                ListItem newDriveItem = new ListItem
                {
                    Value = P.Value,
                    Text = P.Text,
                    Selected = false
                };
                DriveDropdown.Items.Add(newDriveItem);
            }
        }

        /// <summary>
        /// Same pattern for printer groups from Exams_Printers_Settings, cached in
        /// UserVariables.ExamPrinters; the selected ID is what btnPrinterInfo_Click uses to list
        /// share paths.
        /// </summary>
        private async Task fillPrinter(string AccessADGroups)
        {
            UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];
            ddlPrinter.Items.Clear();
            ddlPrinter.Visible = true;
            ListItem item;
            item = new ListItem { Text = "-", Value = 0.ToString() };
            ddlPrinter.Items.Add(item);

            SqlDataReader Datareader;
            SqlCommand localSQLCommand;

            if (UserVariablesObject.ExamPrinters == null)
            {
                var localSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web");
                UserVariablesObject.ExamPrinters = new List<LstItem>();

                localSQLCommand = new SqlCommand("\nSelect *\nFrom Exams_Printers_Settings\nWhere\n" + AccessADGroups + "\nOrder By Description\n", localSQLDBConnection);
                Datareader = await localSQLCommand.ExecuteReaderAsync();
                while (Datareader.Read())
                {
                    LstItem item2 = new LstItem
                    {
                        Value = Convert.ToString(Datareader["ID"]),
                        Text = Convert.ToString(Datareader["description"])
                    };
                    UserVariablesObject.ExamPrinters.Add(item2);
                }
                Datareader.Close();
                localSQLDBConnection.Close();
            }

            foreach (var P in UserVariablesObject.ExamPrinters)
            {
                ListItem newpritnerItem = new ListItem
                {
                    Value = P.Value,
                    Text = P.Text,
                    Selected = false
                };
                ddlPrinter.Items.Add(newpritnerItem);
            }
        }

        /// <summary>
        /// Fills the internet-access dropdown from Exams_InternetAccessGroups for the user's
        /// groups, after a "-" item of value 0. Unlike the drive and printer lists it is queried on
        /// every call with no session cache, and it also makes BlockInternetSection visible.
        /// </summary>
        private async Task FillInterNetBlock(string AccessADGroups)
        {
            var localSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web");
            SqlCommand localSQLCommand;
            SqlDataReader Datareader;

            localSQLCommand = new SqlCommand("\nSelect ID, Description \nFROM Exams_InternetAccessGroups \nWhere\n" + AccessADGroups + "\nOrder By Description\n", localSQLDBConnection);
            Datareader = await localSQLCommand.ExecuteReaderAsync();
            BlockInternetDropdown.Items.Clear();
            BlockInternetSection.Visible = true;
            ListItem item;
            item = new ListItem { Text = "-", Value = 0.ToString() };
            BlockInternetDropdown.Items.Add(item);
            while (Datareader.Read())
            {
                ListItem newBlockItem = new ListItem
                {
                    Value = Convert.ToString(Datareader["ID"]),
                    Text = Convert.ToString(Datareader["description"]),
                    Selected = false
                };
                BlockInternetDropdown.Items.Add(newBlockItem);
            }
            Datareader.Close();
            localSQLDBConnection.Close();
        }

        /// <summary>
        /// Fills the rules dropdown from ActivitiesWebMergeLists rows with EntryType 4, after a "-"
        /// item of value 0. This list is not filtered by AD group and not cached.
        /// </summary>
        private async Task FillExamRulesList()
        {
            var localSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web");
            SqlCommand localSQLCommand;
            SqlDataReader Datareader;

            localSQLCommand = new SqlCommand("\nSelect ID, Description\nFrom ActivitiesWebMergeLists\nWhere\nEntryType = 4\nOrder By Description\n", localSQLDBConnection);
            Datareader = await localSQLCommand.ExecuteReaderAsync();
            RulesDropdown.Items.Clear();
            ListItem item;
            item = new ListItem { Text = "-", Value = 0.ToString() };
            RulesDropdown.Items.Add(item);
            while (Datareader.Read())
            {
                ListItem ruleItem = new ListItem
                {
                    Value = Convert.ToString(Datareader["ID"]),
                    Text = Convert.ToString(Datareader["description"]),
                    Selected = false
                };
                RulesDropdown.Items.Add(ruleItem);
            }
            Datareader.Close();
            localSQLDBConnection.Close();
        }

        /// <summary>
        /// Sets up the editable layout for a manual exam and loads its name, date, start, extended
        /// end and room into the text boxes. The inner join with Exams_Monitored_Settings means a
        /// monitored row without a settings row fills nothing.
        /// </summary>
        private async Task PopulateManuelExam()
        {
            ExamNameTxtBox.Enabled = true;
            ManuelExamInputDate.Visible = true;
            ManuelExamInputRoom.Visible = true;
            AutoExamDate.Visible = false;
            ExamType.Enabled = true;
            AutoExamCountRow.Visible = false;
            ManuelCountHeaderLbl.Visible = true;
            ManuelMemberCountLbl.Visible = true;
            extendTable.Visible = true;

            using (var localSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
            {
                SqlDataReader Datareader;
                SqlCommand localSQLCommand;
                // realEndTime adds the ExtendEndTime minutes to EndTime and casts to time,
                // dropping any day part. Example: EndTime 12:00 with ExtendEndTime 30 shows 12:30;
                // 23:45 with 30 shows 0:15.
                localSQLCommand = new SqlCommand
                    (string.Format(
                        @"
Select *
, Cast(DateAdd(MINUTE, Exams_Monitored.ExtendEndTime, Exams_Monitored.EndTime) As time) As realEndTime
FROM Exams_Monitored 
Join Exams_Monitored_Settings ON Exams_Monitored.ID = Exams_Monitored_Settings.Exams_Monitored_ID
WHERE 
Exams_Monitored.ID = {0}
", Session["ID"]), localSQLDBConnection);
                Datareader = await localSQLCommand.ExecuteReaderAsync();
                if (Datareader.HasRows)
                {
                    Datareader.Read();

                    if (!Page.IsPostBack)
                    {
                        ExamNameTxtBox.Text = Convert.ToString(Datareader["EventName"] != DBNull.Value ? Datareader["EventName"] : "");

                        // A NULL date passes through DateTime.MinValue as a marker and ends up as
                        // an empty date box; a real date is shown as dd-MM-yyyy, the format
                        // IsExamStarted and SaveChanges parse.
                        DateTime examDate = Convert.ToDateTime(Datareader["Examdate"] != DBNull.Value ? Datareader["Examdate"] : DateTime.MinValue);

                        if (examDate != DateTime.MinValue)
                            ExamDate.Text = examDate.ToString("dd-MM-yyyy");
                        else
                            ExamDate.Text = "";

                        // Times show hours without padding and minutes with two digits, e.g. 9:05;
                        // IsExamStarted and IsExamFinished later split this text on ':'.
                        ExamStarttime.Text = Datareader["Starttime"] != DBNull.Value ? ((TimeSpan)Datareader["Starttime"]).Hours.ToString() + ":" + ((TimeSpan)Datareader["Starttime"]).Minutes.ToString("00") : "";
                        ExamEndtime.Text = Datareader["realEndTime"] != DBNull.Value ? ((TimeSpan)Datareader["realEndTime"]).Hours.ToString() + ":" + ((TimeSpan)Datareader["realEndTime"]).Minutes.ToString("00") : "";

                        //Sætter hidden felter op med samme værdi til check for ændring ved load
                        if (string.IsNullOrEmpty(ExamDateHidden.Text) & string.IsNullOrEmpty(ExamStarttimeHidden.Text) & string.IsNullOrEmpty(ExamEndtimeHidden.Text))
                        {
                            // The hidden copies are only written while all three are empty, so
                            // they keep the first loaded date and times.
                            ExamDateHidden.Text = examDate != DateTime.MinValue ? examDate.ToString("dd-MM-yyyy") : "";
                            ExamStarttimeHidden.Text = Datareader["Starttime"] != DBNull.Value ? ((TimeSpan)Datareader["Starttime"]).Hours.ToString() + ":" + ((TimeSpan)Datareader["Starttime"]).Minutes.ToString("00") : "";
                            ExamEndtimeHidden.Text = Datareader["realEndTime"] != DBNull.Value ? ((TimeSpan)Datareader["realEndTime"]).Hours.ToString() + ":" + ((TimeSpan)Datareader["realEndTime"]).Minutes.ToString("00") : "";
                        }

                        ExamRoomTxt.Text = Convert.ToString(Datareader["RoomDescription"] != DBNull.Value ? Datareader["RoomDescription"] : "");
                    }
                }
                Datareader.Close();
            }
        }

        /// <summary>
        /// Sets up the read-only layout for an exam linked to the administrative system, hides the
        /// add and remove buttons, and fills name, activity and summary labels from every Exams row
        /// joined to this monitored exam. FromAdminSystem found at least one row on the same join,
        /// so Rows[0] exists when Page_Load calls this.
        /// </summary>
        private async Task PopulateAutoExam()
        {
            ExamNameTxtBox.Enabled = false;
            ManuelExamInputDate.Visible = false;
            ManuelExamInputRoom.Visible = false;
            AutoExamDate.Visible = true;
            ExamType.Enabled = false;
            AutoExamCountRow.Visible = true;
            ManuelCountHeaderLbl.Visible = false;
            ManuelMemberCountLbl.Visible = false;
            RemoveButton.Visible = false;
            AddUserButton.Visible = false;
            AddActivityButton.Visible = false;

            DataSet selectionDataset = new DataSet();
            using (var localSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
            {
                SqlDataAdapter localSQLDataAdapter
                = new SqlDataAdapter
                (new SqlCommand
                (string.Format(
                        @"
SELECT Exams.ExamDate, Cast(Exams.StartTime As Time) As StartTime, Cast(Exams.EndTime As Time) As EndTime
, IsNull(Exams.RoomNumber, '') as RoomNumber, IsNull(Exams.RoomDescription, '') as RoomDescription,  IsNull(Exams.RoomShortDescription, '') as RoomShortDescription, IsNull(Exams.CourseLevel, '') as CourseLevel
, IsNull(Exams.CourseDescription, '') as CourseDescription,  IsNull(Exams.EventName, '') as EventName,  IsNull(Exams.EvaluationFormShortDescription, '') as EvaluationFormShortDescription, ISNULL(Exams.Activity, '') as Activity
, Cast(DateAdd(MINUTE, Exams_Monitored.ExtendEndTime, Exams.EndTime) As time) As realEndTime

FROM Exams 
JOIN Exams_Monitored ON Exams.Exam_ID = Exams_Monitored.Exam_ID AND Exams.ExamsAdminServers_ID = Exams_Monitored.ExamsAdminServers_ID 
WHERE 
Exams_Monitored.ID = {0}

order by Exams.ExamDate, Exams.StartTime
",
                    Session["ID"]), localSQLDBConnection));

                localSQLDataAdapter.Fill(selectionDataset);
            }

            // The name is the course description with the event name in brackets; Math and Oral
            // give "Math (Oral)".
            ExamNameTxtBox.Text = selectionDataset.Tables[0].Rows[0]["CourseDescription"].ToString() + " (" + selectionDataset.Tables[0].Rows[0]["EventName"].ToString() + ")";
            ActivityNameLbl.Text = Convert.ToString(selectionDataset.Tables[0].Rows[0]["Activity"]);
            ExamType.Items.Add(selectionDataset.Tables[0].Rows[0]["EvaluationFormShortDescription"].ToString());

            // Both arrays start with one slot per row and are trimmed by Array.Resize once the
            // distinct entries are known; CountRows and CountRooms count the slots used.
            string[][] arrDateTimeFrom = new string[selectionDataset.Tables[0].Rows.Count][];
            string[][] arrRoom = new string[selectionDataset.Tables[0].Rows.Count][];
            int CountRows = 0;
            int CountRooms = 0;

            foreach (DataRow DataTableRow in selectionDataset.Tables[0].Rows)
            {
                TimeSpan starttime = (TimeSpan)DataTableRow["StartTime"];
                TimeSpan realEndTime = (TimeSpan)DataTableRow["realEndTime"];
                DateTime examDateTimeStart = Convert.ToDateTime(DataTableRow["ExamDate"]).Add(starttime);
                DateTime examDateTimeEnd = Convert.ToDateTime(DataTableRow["ExamDate"]).Add(realEndTime);
                // The extend table is shown when the current time falls inside any row's window
                // from start to extended end.
                if (examDateTimeStart <= DateTime.Now && examDateTimeEnd >= DateTime.Now)
                {
                    extendTable.Visible = true;
                }
                // The first row always supplies the first date line and the first room.
                if (CountRows == 0)
                {
                    string[][] dates;
                    dates = arrDateTimeFrom;
                    dates[0] = new string[] {
                        Convert.ToString(DataTableRow["ExamDate"]),
                    starttime.Hours.ToString() + ":" + starttime.Minutes.ToString("00"),
                    realEndTime.Hours.ToString() + ":" + realEndTime.Minutes.ToString("00") };
                    arrRoom[0] = new string[] { Convert.ToString(DataTableRow["RoomNumber"]), Convert.ToString(DataTableRow["RoomDescription"]), Convert.ToString(DataTableRow["RoomShortDescription"]) };
                    CountRows++;
                    CountRooms++;
                }
                else
                {
                    // A later row adds a date line only when its date differs from the previous
                    // date line; rows are ordered by date and start, so only a day's first start
                    // and end appear. Example: day 1 9:00-12:00, day 1 13:00-15:00, day 2
                    // 9:00-11:00 give two lines, day 1 9:00-12:00 and day 2 9:00-11:00.
                    if ((DateTime)DataTableRow["ExamDate"] != Convert.ToDateTime(arrDateTimeFrom[CountRows - 1][0]))
                    {
                        string[][] dates;
                        dates = arrDateTimeFrom;
                        dates[CountRows] = new string[] {
                        Convert.ToString(DataTableRow["ExamDate"]),
                        starttime.Hours.ToString() + ":" + starttime.Minutes.ToString("00"),
                        realEndTime.Hours.ToString() + ":" + realEndTime.Minutes.ToString("00") };
                        CountRows++;
                    }

                    // Rooms are deduplicated by RoomNumber against every room collected so far, so
                    // rooms A, B, A give two room lines.
                    bool showNewRoom = true;
                    for (int i = 0; i <= CountRooms - 1; i++)
                    {
                        if (DataTableRow["RoomNumber"].ToString() == arrRoom[i][0])
                        {
                            showNewRoom = false;
                            break;
                        }
                    }
                    if (showNewRoom)
                    {
                        arrRoom[CountRooms] = new string[] { Convert.ToString(DataTableRow["RoomNumber"]), Convert.ToString(DataTableRow["RoomDescription"]), Convert.ToString(DataTableRow["RoomShortDescription"]) };
                        CountRooms++;
                    }
                }
            }
            Array.Resize(ref arrDateTimeFrom, CountRows);
            Array.Resize(ref arrRoom, CountRooms);

            // Each date line reads date, start and extended end; the date is the DataRow value
            // through Convert.ToString, so its format follows the current culture and includes a
            // time part. Lines are separated by <br> markup.
            AutoExamDatetimes.Text = "";
            foreach (string[] date in arrDateTimeFrom)
            {
                AutoExamDatetimes.Text += date[0] + " " + date[1] + "-" + date[2] + "<br>";
            }
            AutoExamRooms.Text = "";
            foreach (string[] room in arrRoom)
            {
                AutoExamRooms.Text += room[0] + " " + room[1] + " " + room[2] + "<br>";
            }
        }

        /// <summary>
        /// Selects the stored option values for this exam and then disables lists with nothing to
        /// choose. For linked exams the query also joins Exams and reads its
        /// EvaluationFormShortDescription under an alias, which replaces the settings row's own
        /// column for the exam type.
        /// </summary>
        private async Task SetSelectedOptions()
        {
            if (Session["ID"] == null)
                return;

            using (var localSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
            {
                SqlDataReader Datareader;
                SqlCommand localSQLCommand;
                localSQLCommand = new SqlCommand
                    (string.Format(
@"
Select *
{0}
From Exams_Monitored_Settings
Join Exams_Monitored On (Exams_Monitored_Settings.Exams_Monitored_ID = Exams_Monitored.ID)
{1}
where 
exams_monitored_ID = {2}",
(bool)Session["FromAdminSystem"] ? ", Exams.EvaluationFormShortDescription As Exams_EvaluationFormShortDescription" : "",
(bool)Session["FromAdminSystem"] ? @"Join Exams ON Exams.Exam_ID = Exams_Monitored.Exam_ID And Exams.ExamsAdminServers_ID = Exams_Monitored.ExamsAdminServers_ID" : "", Session["ID"]), localSQLDBConnection);

                Datareader = await localSQLCommand.ExecuteReaderAsync();

                if (Datareader.HasRows)
                {
                    Datareader.Read();
                    // Exam type: linked exams use the administrative system's form, manual exams
                    // the stored one; NULL becomes empty text.
                    ExamType.SelectedValue = Convert.ToString(Convert.ToBoolean(Session["FromAdminSystem"]) ? Datareader["Exams_EvaluationFormShortDescription"] != DBNull.Value ? Datareader["Exams_EvaluationFormShortDescription"] : "" : Datareader["EvaluationFormShortDescription"] != DBNull.Value ? Datareader["EvaluationFormShortDescription"] : "");
                    // Dropdown selections are only restored when the name box has text.
                    if (!string.IsNullOrEmpty(ExamNameTxtBox.Text))
                    {
                        // each list holds only what the user's groups may choose, which an exam of another school's editors may lack
                        HomeDriveDropdown.SelectedIndex = HomeDriveDropdown.Items.IndexOf(HomeDriveDropdown.Items.FindByValue(Convert.ToString(Datareader["Exams_HomeDrives_ID"] != DBNull.Value ? Datareader["Exams_HomeDrives_ID"] : 0)));
                        // FindByValue returns null for an ID missing from the list, IndexOf then
                        // gives -1 and the selection is cleared; a NULL stored ID becomes 0 and
                        // selects the "-" item.
                        DriveDropdown.SelectedIndex = DriveDropdown.Items.IndexOf(DriveDropdown.Items.FindByValue(Convert.ToString(Datareader["Exams_SharedFolders_ID"] != DBNull.Value ? Datareader["Exams_SharedFolders_ID"] : 0)));
                        BlockInternetDropdown.SelectedIndex = BlockInternetDropdown.Items.IndexOf(BlockInternetDropdown.Items.FindByValue(Convert.ToString(Datareader["Exams_InternetAccessGroups_ID"] != DBNull.Value ? Datareader["Exams_InternetAccessGroups_ID"] : 0)));
                        RulesDropdown.SelectedIndex = RulesDropdown.Items.IndexOf(RulesDropdown.Items.FindByValue(Convert.ToString(Datareader["ActivitiesWebMergeListsID"] != DBNull.Value ? Datareader["ActivitiesWebMergeListsID"] : 0)));
                        ddlPrinter.SelectedIndex = ddlPrinter.Items.IndexOf(ddlPrinter.Items.FindByValue(Convert.ToString(Datareader["Exams_Printers_Settings_ID"] != DBNull.Value ? Datareader["Exams_Printers_Settings_ID"] : 0)));
                        // ddlAccessGroup has no "-" item, so a NULL or unknown group ID selects
                        // nothing here.
                        ddlAccessGroup.SelectedIndex = ddlAccessGroup.Items.IndexOf(ddlAccessGroup.Items.FindByValue(Convert.ToString(Datareader["ExamEditor_Groups_ID"] != DBNull.Value ? Datareader["ExamEditor_Groups_ID"] : 0)));
                    }
                }
                Datareader.Close();
            }

            // A list holding only the "-" item offers no choice and is disabled; the access group
            // list needs at least two schools to be enabled, since a single school is the only
            // possible value anyway.
            if (HomeDriveDropdown.Items.Count < 2)
            {
                HomeDriveDropdown.Enabled = false;
            }
            if (DriveDropdown.Items.Count < 2)
            {
                DriveDropdown.Enabled = false;
            }
            if (BlockInternetDropdown.Items.Count < 2)
            {
                BlockInternetDropdown.Enabled = false;
            }
            if (RulesDropdown.Items.Count < 2)
            {
                RulesDropdown.Enabled = false;
            }
            if (ddlPrinter.Items.Count < 2)
            {
                ddlPrinter.Enabled = false;
            }

            if (ddlAccessGroup.Items.Count > 1)
            {
                ddlAccessGroup.Enabled = true;
            }
            else
            {
                ddlAccessGroup.Enabled = false;
            }
        }
        /// <summary>
        /// Sets label and tooltip texts from translation keys, except the school label, which is
        /// fixed. The action query parameter switches between edit mode, with only the modify
        /// button, and create mode, with only the create button plus the count row and the add and
        /// remove buttons.
        /// </summary>
        private void ChangeLanguage()
        {
            lblAccessGroup.Text = "Vælg skole:";

            if (!string.IsNullOrEmpty(Request.QueryString["action"]))
            {
                // The comparison is case-insensitive; any other or missing action leaves the
                // buttons as the markup and earlier steps set them.
                switch (Request.QueryString["action"]?.ToLower() ?? "")
                {
                    case "edit":
                        HeaderLbl.Text = Global_asax.GetTranslationText("edit_exam");
                        HelpLbl.Text = Global_asax.GetTranslationText("edit_future_exam");
                        CreateButton.Visible = false;
                        ModifyButton.Visible = true;
                        break;
                    case "create":
                        HeaderLbl.Text = Global_asax.GetTranslationText("create_exam_for_monitoring");
                        HelpLbl.Text = Global_asax.GetTranslationText("enter_required_rules_for_this_new_exam");
                        CreateButton.Visible = true;
                        ModifyButton.Visible = false;
                        AutoExamCountRow.Visible = true;
                        ManuelCountHeaderLbl.Visible = false;
                        ManuelMemberCountLbl.Visible = false;
                        RemoveButton.Visible = true;
                        AddUserButton.Visible = true;
                        AddActivityButton.Visible = true;
                        break;
                }
            }

            CloseButton.ToolTip = Global_asax.GetTranslationText("close_this_window");
            CreateButton.Text = Global_asax.GetTranslationText("create");
            CreateButton.ToolTip = Global_asax.GetTranslationText("save_this_exam");
            ModifyButton.Text = Global_asax.GetTranslationText("edit");
            ModifyButton.ToolTip = Global_asax.GetTranslationText("save_changes_to_this_exam");
            toTimeLbl.Text = Global_asax.GetTranslationText("to");
            ExamStarttime.ToolTip = Global_asax.GetTranslationText("enter_start_time_for_this_exam");
            ExamEndtime.ToolTip = Global_asax.GetTranslationText("enter_end_time_for_this_exam");
            DateLbl.Text = Global_asax.GetTranslationText("date");
            ExamDate.ToolTip = Global_asax.GetTranslationText("enter_date_for_exam");
            AutoRoomLbl.Text = Global_asax.GetTranslationText("rooms");
            TimeLbl.Text = Global_asax.GetTranslationText("time");
            NameLbl.Text = Global_asax.GetTranslationText("name");
            ExamNameTxtBox.ToolTip = Global_asax.GetTranslationText("choose_a_descriptive_name_for_the_exam");
            CalenderPickerImage.ToolTip = Global_asax.GetTranslationText("select_a_date");
            ExamTypeLbl.Text = Global_asax.GetTranslationText("exam_form");
            DriveLbl.Text = Global_asax.GetTranslationText("network_drive");
            RuleLbl.Text = Global_asax.GetTranslationText("rules");
            BlockLbl.Text = Global_asax.GetTranslationText("internet_access");
            NumberParticiantHeaderLbl.Text = Global_asax.GetTranslationText("number_of_participants");
            ExamUsersLbl.Text = Global_asax.GetTranslationText("participants");
            HomeDriveLbl.Text = Global_asax.GetTranslationText("home_drive");
            HomeDriveDropdown.ToolTip = Global_asax.GetTranslationText("is_access_to_home_drive_allowed_during_the_exam");
            BlockInternetDropdown.ToolTip = Global_asax.GetTranslationText("is_internet_access_allowed");
            RulesDropdown.ToolTip = Global_asax.GetTranslationText("select_rules_to_display_for_the_exam");
            DriveDropdown.ToolTip = Global_asax.GetTranslationText("select_exam_drive");
            ExamType.ToolTip = Global_asax.GetTranslationText("select_exam_type");
            ChangeConfirm_Close.Text = Global_asax.GetTranslationText("ok");
        }

        /// <summary>
        /// Writes a script that reloads the top-level window at its current address; when this page
        /// is shown inside a frame of that window, the reload replaces the whole page, popup
        /// included. replace() keeps the reload out of the browser history.
        /// </summary>
        private void CloseThisWindow()
        {
            Response.Write("<script>top.location.replace(top.location.href);</script>");
        }

        protected void CloseButton_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            CloseThisWindow();
        }

        /// <summary>
        /// Cancelling in create mode deletes the monitored exam row for this ID and flags its
        /// copied participant files for deletion, then clears Session["ID"] so the next popup does
        /// not reuse it. In edit mode nothing is written; both cases close the popup.
        /// </summary>
        protected void CancelButton_Click(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(Request.QueryString["action"]))
            {
                if ((Request.QueryString["action"]?.ToLower() ?? "") == "create")
                {
                    using (var localSQLDBConnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
                    {
                        SqlCommand localSQLCommand = new SqlCommand
                            (string.Format(
                                @"
DELETE Exams_Monitored WHERE ID = {0}

Update Exams_Monitored_CopiedParticipant_Files Set DeleteFiles = 'True' Where (Exams_Monitored_ID = {1})
", Session["ID"], Session["ID"]), localSQLDBConnection);

                        localSQLCommand.ExecuteNonQuery();
                    }
                    Session["ID"] = null;
                }
            }
            CloseThisWindow();
        }

        /// <summary>
        /// Create refuses to save once the start time has passed and only shows the started dialog;
        /// otherwise it saves with Create set, which only changes the dialog and mail wording.
        /// </summary>
        protected async void CreateButton_Click(object sender, System.EventArgs e)
        {
            if (IsExamStarted())
            {
                //Set up dialog box
                ConfirmHeaderText.Text = "Eksamen er begyndt";
                ConfirmText.Text = "Eksamen er påbegyndt. Der kan ikke rettes i den længere.\r\n";
                //Reset checkbox to close without action
                CloseConfirm.Checked = false;
                //Show dialog box
                ChangeConfirmDialog.Show();
            }
            else
            {
                await SaveChanges(true);
            }
        }

        /// <summary>
        /// Modify saves without the start-time check that Create applies.
        /// </summary>
        protected async void ModifyButton_Click(object sender, System.EventArgs e)
        {
            await SaveChanges(false);
        }

        /// <summary>
        /// Writes the form back on one connection: for manual exams it validates and updates the
        /// Exams_Monitored header, then for all exams it updates Exams_Monitored_Settings, reads
        /// the lead time and sends a notification mail. Validation failures show a dialog with
        /// CloseConfirm cleared and return before anything is written; success sets CloseConfirm so
        /// the dialog's OK closes the popup.
        /// </summary>
        private async Task SaveChanges(bool Create)
        {
            using (var localSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
            {
                SqlCommand localSQLCommand;
                SqlDataReader Datareader;

                // Linked exams skip the header update; their name, date and times come from the
                // administrative system.
                if (!(bool)Session["FromAdminSystem"])
                {
                    //Check for empty date
                    if (string.IsNullOrEmpty(ExamDate.Text))
                    {
                        //Set up dialog box
                        ConfirmText.Text = "Eksamens dato skal være udfyldt, indtast en og prøv igen.";
                        ConfirmHeaderText.Text = "Manglende indtastning";
                        //Reset checkbox to close without action
                        CloseConfirm.Checked = false;
                        //Show dialog box
                        ChangeConfirmDialog.Show();
                        return;
                    }

                    //Check for empty name
                    if (string.IsNullOrWhiteSpace(ExamNameTxtBox.Text))
                    {
                        //Set up dialog box
                        ConfirmText.Text = "Eksamen kan ikke oprettes uden navn, indtast venligst alle informationer og prøv igen.";
                        ConfirmHeaderText.Text = "Manglende navn på eksamen";
                        //Reset checkbox to close without action
                        CloseConfirm.Checked = false;
                        //Show dialog box
                        ChangeConfirmDialog.Show();
                        return;
                    }

                    DateTime examDate;

                    //Try to convert exam date from textbox
                    try
                    {
                        // The date is parsed as dd-MM-yyyy first and, failing that, by
                        // Convert.ToDateTime in the server culture; either way it is written back
                        // as dd-MM-yyyy for SQL style 105.
                        examDate = DateTime.ParseExact(ExamDate.Text, "dd-MM-yyyy", CultureInfo.InvariantCulture);
                    }
                    catch (Exception)
                    {
                        try
                        {
                            examDate = Convert.ToDateTime(ExamDate.Text);
                        }
                        catch (Exception)
                        {
                            //Set up dialog box
                            ConfirmText.Text = "Eksamens dato skal muligvis være i et andet format, indtast en ny og prøv igen.";
                            ConfirmHeaderText.Text = "Kunne ikke oversætte dato";
                            //Reset checkbox to close without action
                            CloseConfirm.Checked = false;
                            //Show dialog box
                            ChangeConfirmDialog.Show();
                            return;
                        }
                    }

                    //Test if starttime is smaller than endtime
                    try
                    {
                        // isStartTimeAndEndTimeCorrect throws on an end before the start and also
                        // on text it cannot split and parse, and both cases show the same dialog;
                        // equal start and end pass. Each time is first cut by Substring to the
                        // length LowestLength(5, text) returns.
                        isStartTimeAndEndTimeCorrect(ExamStarttime.Text.Substring(0, Global_asax.userManagement.LowestLength(5, ExamStarttime.Text)), ExamEndtime.Text.Substring(0, Global_asax.userManagement.LowestLength(5, ExamEndtime.Text)));
                    }
                    catch (Exception)
                    {
                        //Set up dialog box
                        ConfirmText.Text = "Eksamens start tidspunkt skal være størrer end slut tidspunktet, indtast en ny og prøv igen.";
                        ConfirmHeaderText.Text = "Start tidspunkt er størrer end slut tidspunkt";
                        //Reset checkbox to close without action
                        CloseConfirm.Checked = false;
                        //Show dialog box
                        ChangeConfirmDialog.Show();
                        return;
                    }

                    string examName = ExamNameTxtBox.Text;
                    string startTime = ExamStarttime.Text.Substring(0, Global_asax.userManagement.LowestLength(5, ExamStarttime.Text));
                    string endTime = ExamEndtime.Text.Substring(0, Global_asax.userManagement.LowestLength(5, ExamEndtime.Text));
                    string examType = ExamType.SelectedValue;
                    string examRoom = ExamRoomTxt.Text;

                    // Style 105 in Convert reads dd-mm-yyyy, matching the layout of SqlExamDate.
                    // The times are sent as the cut text and converted by SQL Server to the column
                    // type.
                    localSQLCommand = new SqlCommand
                        (@"
UPDATE Exams_Monitored SET 
StartTime = @StartTime
, EndTime = @EndTime
, EventName = @ExamName
, EvaluationFormShortDescription = @ExamType
, RoomDescription = @ExamRoom
, ExamDate = Convert(datetime, @SqlExamDate, 105)
Where
ID = @ID", localSQLDBConnection);
                    localSQLCommand.Parameters.AddWithValue("StartTime", startTime);
                    localSQLCommand.Parameters.AddWithValue("EndTime", endTime);
                    localSQLCommand.Parameters.AddWithValue("ExamName", examName);
                    localSQLCommand.Parameters.AddWithValue("ExamType", examType);
                    localSQLCommand.Parameters.AddWithValue("ExamRoom", examRoom);
                    localSQLCommand.Parameters.AddWithValue("SqlExamDate", examDate.ToString("dd-MM-yyyy"));
                    localSQLCommand.Parameters.AddWithValue("ID", Session["ID"]);

                    await localSQLCommand.ExecuteNonQueryAsync();
                }

                // Runs for every exam. Each save sets DeleteFiles on all copied participant files
                // of the exam, not only on changed users.
                localSQLCommand = new SqlCommand
                    (@"
UPDATE Exams_Monitored_Settings SET 
ActivitiesWebMergeListsID = @ActivitiesWebMergeListsID
, Exams_InternetAccessGroups_ID = @InternetAccessGroups
, Exams_HomeDrives_ID = @HomeDrives
, Exams_SharedFolders_ID = @SharedFolders
, Exams_Printers_Settings_ID = @PrintersSettings
, examEditor_Groups_ID = @EditorGroups
Where
Exams_monitored_ID = @ID

Update Exams_Monitored_CopiedParticipant_Files Set DeleteFiles = 'True' Where (Exams_Monitored_ID = @ID)
", localSQLDBConnection);

                // Index 0 is the "-" item, stored as NULL; any other selection stores its ID text.
                // Choosing the third item of RulesDropdown stores that item's value, while leaving
                // "-" clears ActivitiesWebMergeListsID.
                if (RulesDropdown.SelectedIndex > 0)
                {
                    localSQLCommand.Parameters.AddWithValue("ActivitiesWebMergeListsID", RulesDropdown.SelectedValue);
                }
                else
                {
                    localSQLCommand.Parameters.AddWithValue("ActivitiesWebMergeListsID", DBNull.Value);
                }

                if (BlockInternetDropdown.SelectedIndex > 0)
                {
                    localSQLCommand.Parameters.AddWithValue("InternetAccessGroups", BlockInternetDropdown.SelectedValue);
                }
                else
                {
                    localSQLCommand.Parameters.AddWithValue("InternetAccessGroups", DBNull.Value);
                }

                if (HomeDriveDropdown.SelectedIndex > 0)
                {
                    localSQLCommand.Parameters.AddWithValue("HomeDrives", HomeDriveDropdown.SelectedValue);
                }
                else
                {
                    localSQLCommand.Parameters.AddWithValue("HomeDrives", DBNull.Value);
                }

                if (DriveDropdown.SelectedIndex > 0)
                {
                    localSQLCommand.Parameters.AddWithValue("SharedFolders", DriveDropdown.SelectedValue);
                }
                else
                {
                    localSQLCommand.Parameters.AddWithValue("SharedFolders", DBNull.Value);
                }

                if (ddlPrinter.SelectedIndex > 0)
                {
                    localSQLCommand.Parameters.AddWithValue("PrintersSettings", ddlPrinter.SelectedValue);
                }
                else
                {
                    localSQLCommand.Parameters.AddWithValue("PrintersSettings", DBNull.Value);
                }
                // The school is always stored as the selected value, since ddlAccessGroup has no
                // "-" item.
                localSQLCommand.Parameters.AddWithValue("EditorGroups", ddlAccessGroup.SelectedValue);


                localSQLCommand.Parameters.AddWithValue("ID", Session["ID"]);
                await localSQLCommand.ExecuteNonQueryAsync();

                // query for earliest time login is allowed
                localSQLCommand = new SqlCommand("Select MinutesBeforeStart From Exams_Settings", localSQLDBConnection);
                Datareader = await localSQLCommand.ExecuteReaderAsync();
                // The first Exams_Settings row supplies MinutesBeforeStart, the lead time shown in
                // the confirmation text; 15 reads as rules taking effect 15 minutes before the
                // start.
                Datareader.Read();

                if (Create)
                {
                    //Set up dialog box
                    ConfirmText.Text = "Eksamen er nu oprettet, og reglerne vil træde " + Datareader["MinutesBeforeStart"].ToString() + " min inden starttidspunktet.";
                    ConfirmHeaderText.Text = "Eksamen oprettet";
                }
                else
                {
                    //Set up dialog box
                    ConfirmText.Text = "Eksamen er nu rettet, og reglerne vil træde " + Datareader["MinutesBeforeStart"].ToString() + " min inden starttidspunktet.";
                    ConfirmHeaderText.Text = "Eksamen rettet";
                }

                // A connection allows one open reader unless MARS is enabled, so this reader is
                // closed before the mail queries reuse the connection.
                Datareader.Close();
                //Send Mail

                try
                {
                    UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];

                    string mail = "";
                    // The first Exams_Settings row with a non-empty MailGroup gives the recipient;
                    // with none, mail stays empty and is still passed on to SendMailAsync.
                    localSQLCommand = new SqlCommand("Select MailGroup From Exams_Settings Where (MailGroup <> '')", localSQLDBConnection);
                    Datareader = await localSQLCommand.ExecuteReaderAsync();
                    if (Datareader.HasRows)
                    {
                        Datareader.Read();
                        mail = Convert.ToString(Datareader["MailGroup"]);
                    }
                    Datareader.Close();
                    // The sender account comes from GetMailSettings; with no account the mail is
                    // skipped and an information entry is logged.
                    ELDANOR.Common.MailAccount LocalMailAccount = await GetMailSettings(localSQLDBConnection);
                    if (LocalMailAccount != null)
                    {
                        // Both mails list school, name with quotes doubled, date, times, printer
                        // group and drives by their displayed texts, so "-" appears for options
                        // left unset.
                        if (Create)
                        {
                            //Send Mail to chosen address
                            await Global_asax.userManagement.SendMailAsync(LocalMailAccount.ID
                        , LocalMailAccount.MailAccountFrom
                        , mail
                        , "Exam created"
                                    , "An new exam has been created\r\n" +
                                      "Created on school: " + ddlAccessGroup.SelectedItem.Text + "\r\n" +
                                      "Eksamensnavn: " + ExamNameTxtBox.Text.Replace("'", "''") + "\r\n" +
                                      "Date: " + ExamDate.Text + "\r\n" +
                                      "Time: " + ExamStarttime.Text + " - " + ExamEndtime.Text + "\r\n" +
                                      "Printer gruppe: " + ddlPrinter.SelectedItem.Text + "\r\n" +
                                      "Drive: " + DriveDropdown.SelectedItem.Text + "\r\n" +
                                      "HomeDrive: " + HomeDriveDropdown.SelectedItem.Text, true);
                        }
                        else
                        {
                            //Send Mail to chosen address
                            await Global_asax.userManagement.SendMailAsync(LocalMailAccount.ID
                        , LocalMailAccount.MailAccountFrom
                        , mail
                        , "Exam modified"
                                    , "An exam has been modified\r\n" +
                                      "Edited on school: " + ddlAccessGroup.SelectedItem.Text + "\r\n" +
                                      "Eksamensnavn: " + ExamNameTxtBox.Text.Replace("'", "''") + "\r\n" +
                                      "Date: " + ExamDate.Text + "\r\n" +
                                      "Time: " + ExamStarttime.Text + " - " + ExamEndtime.Text + "\r\n" +
                                      "Printer gruppe: " + ddlPrinter.SelectedItem.Text + "\r\n" +
                                      "Drive: " + DriveDropdown.SelectedItem.Text + "\r\n" +
                                      "HomeDrive: " + HomeDriveDropdown.SelectedItem.Text, true);
                        }
                    }
                    else
                    {
                        Global_asax.objEventLog.WriteEntry("(" + Global_asax.userManagement.GetActualAsyncMethodName("SaveChanges") + ") - No exam mail address has been specified.", EventLogEntryType.Information);
                    }
                }
                catch (Exception exp)
                {
                    // A mail failure is logged and rethrown, so the confirmation dialog after the
                    // using block is not shown, although both updates have already been executed.
                    Global_asax.objEventLog.WriteEntry("(" + Global_asax.userManagement.GetActualAsyncMethodName("SaveChanges") + ") - Error when sending info mail about exams\r\n" + string.Join(",", exp), EventLogEntryType.Error);
                    throw;
                }
            }

            //Reset checkbox to confirm close.
            CloseConfirm.Checked = true;
            //Show dialog box
            ChangeConfirmDialog.Show();

        }

        /// <summary>
        /// Splits each "H:mm" text on ':' into hours and minutes and throws when the start is later
        /// than the end. Example: 9:30 and 9:15 give 9:30 &gt; 9:15 and throw; 9:15 and 9:15 pass.
        /// A missing ':' or non-numeric parts also throw, from the parsing itself.
        /// </summary>
        private void isStartTimeAndEndTimeCorrect(string v1, string v2)
        {
            TimeSpan OneHourz1 = new TimeSpan(Convert.ToInt32(v1.Split(':')[0]), Convert.ToInt32(v1.Split(':')[1]), 0);
            TimeSpan OneHourz2 = new TimeSpan(Convert.ToInt32(v2.Split(':')[0]), Convert.ToInt32(v2.Split(':')[1]), 0);

            if (OneHourz1 > OneHourz2)
            {
                throw new Exception("Starttime is bigger than endtime");
            }
        }

        /// <summary>
        /// Reads GlobalMailAddress from the first Table_DatabaseInformation row as a mail account
        /// ID and resolves it with GetMailAccount; an empty table gives null. The caller's
        /// connection is reused and left open.
        /// </summary>
        private async Task<ELDANOR.Common.MailAccount> GetMailSettings(SqlConnection localSQLDBConnection)
        {
            ELDANOR.Common.MailAccount LocalMailAccount = null;

            var LocalSQLCommand = new SqlCommand(@"SELECT Table_DatabaseInformation.GlobalMailAddress As Mail_ID From Table_DatabaseInformation", localSQLDBConnection);
            var Datareader = await LocalSQLCommand.ExecuteReaderAsync();
            if (Datareader.HasRows)
            {
                Datareader.Read();
                LocalMailAccount = Global_asax.userManagement.GetMailAccount((int)Datareader["Mail_ID"]);
            }
            Datareader.Close();
            return LocalMailAccount;
        }

        /// <summary>
        /// CloseConfirm is a flag for the shared dialog's OK button: handlers set it after a
        /// completed save or extension so OK closes the popup, and clear it for warnings so OK only
        /// dismisses the dialog.
        /// </summary>
        protected void CloseWindow_Click(object sender, EventArgs e)
        {
            if (CloseConfirm.Checked)
            {
                //Close page
                CloseThisWindow();
            }
        }

        /// <summary>
        /// Opens the users dialog in user mode for a non-zero exam ID, first stashing the typed
        /// date and times in session, where Page_Load restores them. The unboxing cast needs
        /// Session["ID"] to hold an int.
        /// </summary>
        protected void AddUserButton_Click(object sender, EventArgs e)
        {
            if ((int)Session["ID"] != 0)
            {
                Session["ActionType"] = "user";
                Session["ExamDate"] = ExamDate.Text.ToString();
                Session["ExamStarttime"] = ExamStarttime.Text.ToString();
                Session["ExamEndtime"] = ExamEndtime.Text.ToString();
                UsersPopupDialog.Show();
            }
        }

        /// <summary>
        /// Rebuilds the participant list from Global_asax.RefreshUserListUserList and selects the
        /// previously selected item again by value. ManCount fills the manual member count label,
        /// while NumberParticiant shows the total number of list items; with an empty list both
        /// counts are hidden.
        /// </summary>
        private async Task RefreshUserListUserList()
        {
            var lastSelected = ExamUsersListBox.SelectedValue;

            // Convert.ToInt32 turns a missing session ID into 0.
            var (ManCount, list) = await Global_asax.RefreshUserListUserList(Convert.ToInt32(Session["ID"]));
            ExamUsersListBox.Items.Clear();
            foreach (ListItem item in list.Items)
            {
                ExamUsersListBox.Items.Add(item);
            }

            foreach (ListItem item in ExamUsersListBox.Items)
            {
                if (lastSelected == item.Value)
                {
                    item.Selected = true;
                    break;
                }
            }
            ExamUsersListBox.Enabled = true;
            ManuelMemberCountLbl.Text = ManCount.ToString();

            if (ExamUsersListBox.Items.Count == 0)
                ManuelMemberCountLbl.Visible = false;
            if (ExamUsersListBox.Items.Count == 0)
            {
                NumberParticiant.Visible = false;
                NumberParticiantHeaderLbl.Visible = false;
            }
            else
            {
                NumberParticiant.Text = ExamUsersListBox.Items.Count.ToString();
            }
        }

        /// <summary>
        /// The selected value packs three '|'-separated parts: a user or activity name, a manual
        /// activity ID and an entry kind. Example: s1|17|team_user adds s1 to the exclusions of
        /// activity 17, leaving the activity attached, and s1|17|excluded_team_user removes that
        /// exclusion again.
        /// </summary>
        protected async void RemoveButton_Click(object sender, EventArgs e)
        {
            string SQLStr = "";

            if (!string.IsNullOrEmpty(ExamUsersListBox.SelectedValue))
            {
                string[] ValuesStr = ExamUsersListBox.SelectedValue.Split('|');

                // user deletes a manual participant and flags its copied files; activity deletes
                // the manual activity whose name is in the first part.
                switch (ValuesStr[2].ToLower())
                {
                    case "user":
                        SQLStr =
@"
DELETE Exams_Monitored_ManualParticipants where exams_monitored_id = @MonitoredID AND UserName = @Username

Update Exams_Monitored_CopiedParticipant_Files Set DeleteFiles = 'True' Where (Exams_Monitored_ID = @MonitoredID) And (UserName = @Username)
";
                        break;
                    case "team_user":
                        SQLStr =
@"
INSERT INTO Exams_ManualActivities_ExcludedParticipants 
(Exams_Monitored_ManualActivities_ID, UserName) 
VALUES (@ManualActivitesID, @Username)
";
                        break;
                    case "excluded_team_user":
                        SQLStr = @"DELETE Exams_ManualActivities_ExcludedParticipants where Exams_Monitored_ManualActivities_ID = @ManualActivitesID AND UserName = @Username";
                        break;
                    case "activity":
                        SQLStr = @"DELETE Exams_Monitored_ManualActivities where exams_monitored_id = @MonitoredID AND Activity = @Username";
                        break;
                }
                // All three parameters are bound for every kind; each statement uses only the ones
                // it names.
                using (var localSQLDBConnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
                {
                    var localSQLCommand = new SqlCommand(SQLStr, localSQLDBConnection);
                    localSQLCommand.Parameters.AddWithValue("Username", ValuesStr[0]);
                    localSQLCommand.Parameters.AddWithValue("ManualActivitesID", ValuesStr[1]);
                    localSQLCommand.Parameters.AddWithValue("MonitoredID", Convert.ToInt32(Session["ID"]));
                    await localSQLCommand.ExecuteNonQueryAsync();
                }
                await RefreshUserListUserList();
            }
        }

        /// <summary>
        /// Both the close and the cancel button of the users dialog refresh the list, so entries
        /// added in the dialog show up.
        /// </summary>
        protected async void CloseAddUserButton_Click(object sender, EventArgs e)
        {
            await RefreshUserListUserList();
        }

        protected async void CancelAddUserButton_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            await RefreshUserListUserList();
        }

        /// <summary>
        /// Same as AddUserButton_Click, with the dialog in activity mode.
        /// </summary>
        protected void AddActivityButton_Click(object sender, EventArgs e)
        {
            if ((int)Session["ID"] != 0)
            {
                Session["ActionType"] = "activity";
                Session["ExamDate"] = ExamDate.Text.ToString();
                Session["ExamStarttime"] = ExamStarttime.Text.ToString();
                Session["ExamEndtime"] = ExamEndtime.Text.ToString();
                UsersPopupDialog.Show();
            }
        }

        /// <summary>
        /// Each click adds 30 minutes to ExtendEndTime and to BlockTo of every AD group block of
        /// the exam; clicks accumulate. Example: EndTime 12:00 after two clicks has ExtendEndTime
        /// 60, so the shown end becomes 13:00. CloseConfirm is set, so OK closes the popup and
        /// reloads.
        /// </summary>
        protected async void btnExtendExam_Click(object sender, EventArgs e)
        {
            using (var localSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
            {
                var localSQLCommand = new SqlCommand(
                    string.Format(
@"
UPDATE Exams_Monitored SET ExtendEndTime = ExtendEndTime + 30 WHERE ID = {0}
UPDATE Exams_ADGroupsBlock SET BlockTo = DateAdd(mi, 30, BlockTo) WHERE Exams_Monitored_ID ={1}", Session["ID"], Session["ID"]), localSQLDBConnection);
                await localSQLCommand.ExecuteNonQueryAsync();
            }
            //Set up dialog box
            ConfirmHeaderText.Text = "Eksamen er nu blevet forlænget";
            ConfirmText.Text = "Eksamen er nu blevet forlænget med 30 minutter.\r\n";
            //Reset checkbox to close without action
            CloseConfirm.Checked = true;
            //Show dialog box
            ChangeConfirmDialog.Show();
        }

        /// <summary>
        /// True once the current time is past the exam date combined with the start text's hours
        /// and minutes; an empty date or any parse failure gives false. The date must be exactly
        /// dd-MM-yyyy after trimming. Example: start 9:00 today and now 9:01 give 1 elapsed minute,
        /// so true, and it stays true after the exam ends.
        /// </summary>
        private bool IsExamStarted()
        {
            if (string.IsNullOrEmpty(ExamDate.Text))
            {
                return false;
            }

            DateTime examDateTime;

            try
            {
                var tempExamDate = DateTime.ParseExact(ExamDate.Text.Trim(), "dd-MM-yyyy", null);
                examDateTime = new DateTime(tempExamDate.Year, tempExamDate.Month, tempExamDate.Day, Convert.ToInt32(ExamStarttime.Text.Split(':')[0]), Convert.ToInt32(ExamStarttime.Text.Split(':')[1]), 0);
            }
            catch (Exception)
            {
                try
                {
                    var tempExamDate = DateTime.ParseExact(ExamDate.Text.Trim(), "dd-MM-yyyy", null);
                    examDateTime = new DateTime(tempExamDate.Year, tempExamDate.Month, tempExamDate.Day, Convert.ToInt32(ExamStarttime.Text.Split(':')[0]), Convert.ToInt32(ExamStarttime.Text.Split(':')[1]), 0);
                }
                catch (Exception)
                {
                    return false;
                }
            }

            // Calculate time difference directly
            var timeElapsedMinutes = (DateTime.Now - examDateTime).TotalMinutes;

            return timeElapsedMinutes > 0;
        }
        /// <summary>
        /// Same test against the end text. For manual exams that text holds the extended end loaded
        /// from realEndTime, so an extension moves the finished point: end 12:00 with 30 minutes
        /// added shows 12:30, and the exam counts as finished from 12:30.
        /// </summary>
        private bool IsExamFinished()
        {
            // Check if exam date is provided
            if (string.IsNullOrEmpty(ExamDate.Text))
            {
                return false;
            }

            DateTime examDateTime;

            try
            {
                var tempExamDate = DateTime.ParseExact(ExamDate.Text.Trim(), "dd-MM-yyyy", null);
                examDateTime = new DateTime(tempExamDate.Year, tempExamDate.Month, tempExamDate.Day, Convert.ToInt32(ExamEndtime.Text.Split(':')[0]), Convert.ToInt32(ExamEndtime.Text.Split(':')[1]), 0);
            }
            catch (Exception)
            {
                try
                {
                    var tempExamDate = DateTime.ParseExact(ExamDate.Text.Trim(), "dd-MM-yyyy", null);
                    examDateTime = new DateTime(tempExamDate.Year, tempExamDate.Month, tempExamDate.Day, Convert.ToInt32(ExamEndtime.Text.Split(':')[0]), Convert.ToInt32(ExamEndtime.Text.Split(':')[1]), 0);
                }
                catch (Exception)
                {
                    return false;
                }
            }

            // Calculate time difference directly
            var timeElapsedMinutes = (DateTime.Now - examDateTime).TotalMinutes;

            return timeElapsedMinutes > 0;
        }

        /// <summary>
        /// Loads the upload page into the dialog's frame and shows it, only for a non-zero exam ID;
        /// cancelling the dialog recounts the files.
        /// </summary>
        protected void btnAddUploads_Click(object sender, EventArgs e)
        {
            if ((int)Session["ID"] != 0)
            {
                IframeHolder_Upload.Src = "ExamUpload.aspx";
                ExamsUploadDialog.Show();
            }
        }

        protected void CancelExamsUploadButton_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            fillFiles();
        }

        /// <summary>
        /// Lists the share paths of all printers in the selected printer group; the left join gives
        /// one row with an empty path for a group without printers, which adds nothing. Paths are
        /// appended to what lblShowPrinter already holds, and nothing happens while "-" is
        /// selected.
        /// </summary>
        protected async void btnPrinterInfo_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            if (ddlPrinter.SelectedIndex != 0)
            {
                using (var localSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
                {
                    var localSQLCommand = new SqlCommand(@"
Select Exams_Printers_Settings.*, RemoveNetworkPrinters, IsNull(PrinterSharePath, '') As PrinterSharePath, IsNull(SetAsDefault, 'False') As SetAsDefault 
From Exams_Printers_Settings 
Left Outer Join Exams_Printers On Exams_Printers_Settings.ID = Exams_Printers.Exams_Printers_Settings_ID 
Where 
(Exams_Printers_Settings.ID = @ExamPrinterSettingsID)
", localSQLDBConnection);

                    localSQLCommand.Parameters.AddWithValue("ExamPrinterSettingsID", ddlPrinter.SelectedItem.Value);
                    var Datareader = await localSQLCommand.ExecuteReaderAsync();
                    while (Datareader.Read())
                    {
                        if (Datareader["PrinterSharePath"].ToString() != "")
                        {
                            lblShowPrinter.Text = (lblShowPrinter.Text + Datareader["PrinterSharePath"].ToString() + "<br />").ToString();
                        }
                    }
                    Datareader.Close();
                }
                ShowPrinter.Show();
            }
        }

        /// <summary>
        /// Validates the typed date and times, stores them, and looks for users who are in this
        /// exam and also in another exam overlapping the chosen interval. Found rows go to
        /// Session["ExamsUsersToHandle"], and a dialog lists which users can be moved.
        /// </summary>
        protected async void btnDatesAndStuffChanged_Click(object sender, EventArgs e)
        {
            //Check if times are correct hh:mm:ss or mm:ss e.g. 9:1 == 09:01
            string startTime = ExamStarttime.Text.Replace("_", "0");
            // Masked input leaves underscores for unfilled digits; they become zeros, so 1_:3_
            // turns into 10:30.
            string endtime = ExamEndtime.Text.Replace("_", "0");

            //Check if date and time are correct
            try
            {
                IFormatProvider TempFormat = CultureInfo.InvariantCulture;
                // The date must match dd-MM-yyyy exactly; a failure shows the error dialog and
                // stops before anything is stored.
                DateTime.ParseExact(ExamDate.Text, "dd-MM-yyyy", TempFormat);
            }
            catch (Exception)
            {
                ConfirmText.Text = "Fejl i dato format.";
                ConfirmHeaderText.Text = "Der er opstået en fejl";
                ChangeConfirmDialog.Show();
                return;
            }

            try
            {
                // Building a DateTime checks hour 0-23 and minute 0-59, so 24:00 or 9:60 throws
                // and shows the time error; the date part is fixed and only the time parts are
                // checked.
                new DateTime(2000, 01, 01, Convert.ToInt32(startTime.Split(':')[0]), Convert.ToInt32(startTime.Split(':')[1]), 0);
                new DateTime(2000, 01, 01, Convert.ToInt32(endtime.Split(':')[0]), Convert.ToInt32(endtime.Split(':')[1]), 0);
            }
            catch (Exception)
            {
                ConfirmText.Text = "fejl i start eller slut tidspunktet.";
                ConfirmHeaderText.Text = "Der er opstået en fejl";
                ChangeConfirmDialog.Show();
                return;
            }

            // Valid values are stored in session and written back to the boxes with the
            // underscores replaced.
            Session["ExamDate"] = ExamDate.Text;
            Session["ExamStarttime"] = startTime;
            Session["ExamEndtime"] = endtime;
            ExamStarttime.Text = startTime; ;
            ExamEndtime.Text = endtime;

            // get users on selected date-time-interval
            DataSet selectionDataset = new DataSet();
            using (var localSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
            {
                // The SQL first collects other exams whose interval overlaps the new one: an exam
                // overlaps when it contains the new start, contains the new end, or lies inside
                // the new interval. Example: existing 9:00-12:00 and new 11:00-13:00 match on the
                // start; new 8:00-13:00 matches the third test. The exam's own ID is excluded, and
                // other exams are compared without their extension minutes.
                SqlCommand localSQLCommand = new SqlCommand
            (
                    @"
DECLARE @StartTime AS DateTime = Convert(DateTime, @StartTimeText, 105)
DECLARE @EndTime AS DateTime = Convert(DateTime, @EndTimeText, 105)

Set NoCount On

If (EXISTS(select name from tempdb.sys.tables where object_id = object_id('tempdb..#ActiveExams_IDS'))) 
    Drop Table #ActiveExams_IDS

If (EXISTS(select name from tempdb.sys.tables where object_id = object_id('tempdb..#ActiveUsers'))) 
    Drop Table #ActiveUsers

If (EXISTS(select name from tempdb.sys.tables where object_id = object_id('tempdb..#ActiveUsers_NewExam'))) 
    Drop Table #ActiveUsers_NewExam

If (EXISTS(select name from tempdb.sys.tables where object_id = object_id('tempdb..#ActiveExams_IDS_NewExam'))) 
    Drop Table #ActiveExams_IDS_NewExam

-- Old Exams users

--Make table with active exams
Select * 
Into #ActiveExams_IDS
From (
--Manual Exams
Select ID, Exam_ID, ExamsAdminServers_ID
From Exams_Monitored 
where
(ExamsAdminServers_ID Is Null)
And (
--In Interval
(((DATEADD(day, DATEDIFF(day, 0, ExamDate), Cast(Starttime as datetime2))) <= @StartTime) And ((DATEADD(day, DATEDIFF(day, 0, ExamDate), Cast(EndTime as datetime2))) >= @StartTime))
Or (((DATEADD(day, DATEDIFF(day, 0, ExamDate), Cast(Starttime as datetime2))) <= @EndTime) And ((DATEADD(day, DATEDIFF(day, 0, ExamDate), Cast(EndTime as datetime2))) >= @EndTime))

--outside interval
Or (((DATEADD(day, DATEDIFF(day, 0, ExamDate), Cast(Starttime as datetime2))) >= @StartTime) And ((DATEADD(day, DATEDIFF(day, 0, ExamDate), Cast(EndTime as datetime2))) <= @EndTime))

)

" + (Global_asax.ExamsTableExists ?
@"
Union

----Automatic Exams
Select Exams_Monitored.ID, Exams.Exam_ID, Exams.ExamsAdminServers_ID
From Exams
Join Exams_Monitored On (Exams.Exam_ID = Exams_Monitored.Exam_ID) And (Exams.ExamsAdminServers_ID = Exams_Monitored.ExamsAdminServers_ID) 
Where 
(
--In Interval
(((DATEADD(day, DATEDIFF(day, 0, Exams.ExamDate), Cast(Exams.StartTime as datetime2))) <= @StartTime) And ((DATEADD(day, DATEDIFF(day, 0, Exams.ExamDate), Cast(Exams.EndTime as datetime2))) >= @StartTime))
Or (((DATEADD(day, DATEDIFF(day, 0, Exams.ExamDate), Cast(Exams.StartTime as datetime2))) <= @EndTime) And ((DATEADD(day, DATEDIFF(day, 0, Exams.ExamDate), Cast(Exams.EndTime as datetime2))) >= @EndTime))

--outside interval
Or (((DATEADD(day, DATEDIFF(day, 0, Exams.ExamDate), Cast(Exams.StartTime as datetime2))) >= @StartTime) And ((DATEADD(day, DATEDIFF(day, 0, Exams.ExamDate), Cast(Exams.EndTime as datetime2))) <= @EndTime))
)
" : "") +
@"
) As TempTable
Where 
(TempTable.ID <> @NewID)


If (@@ROWCOUNT = 0)
	Return
	
	
Select Distinct TempTable.ID, TempTable.UserName, Activity, Exams_Monitored_ManualActivities_ID, AttachedType
Into #ActiveUsers
From (
--User attached from administrative system
Select Distinct #ActiveExams_IDS.ID, Students.STUDIENR As UserName, '' As Activity, 0 As Exams_Monitored_ManualActivities_ID, 0 As AttachedType
From Students
Join Exams_Participants On (Students.CPR = Exams_Participants.SSN) 
Join #ActiveExams_IDS On (Exams_Participants.Exam_ID = #ActiveExams_IDS.Exam_ID) And (Exams_Participants.ExamsAdminServers_ID = #ActiveExams_IDS.ExamsAdminServers_ID) 
Where 
(students.UserTypes_ID = 1)

UNION

---User manually attached
Select Distinct #ActiveExams_IDS.ID, Exams_Monitored_ManualParticipants.UserName, '' As Activity, 0 As Exams_Monitored_ManualActivities_ID, 1 As AttachedType
From Exams_Monitored_ManualParticipants
Join #ActiveExams_IDS On (#ActiveExams_IDS.ID = Exams_Monitored_ManualParticipants.Exams_Monitored_ID)

UNION

--Activity manually attached and user on activity
Select Distinct #ActiveExams_IDS.ID, Students.STUDIENR As UserName, Exams_Monitored_ManualActivities.Activity, Exams_Monitored_ManualActivities.ID As Exams_Monitored_ManualActivities_ID,2 As AttachedType
From Exams_Monitored_ManualActivities
Join #ActiveExams_IDS On (#ActiveExams_IDS.ID = Exams_Monitored_ManualActivities.Exams_Monitored_ID)
Join students On (students.AKTIVITET = Exams_Monitored_ManualActivities.Activity) 
where 
(students.UserTypes_ID = 1)
--Remove Manually excluded users 
And (Students.STUDIENR Not In (
Select Username
From Exams_ManualActivities_ExcludedParticipants 
Where
(Exams_ManualActivities_ExcludedParticipants.Exams_Monitored_ManualActivities_ID = Exams_Monitored_ManualActivities.ID)
))

) As TempTable

If (@@ROWCOUNT = 0)
	Return


-- New Exam Users

--Make table with active exams
Select * 
Into #ActiveExams_IDS_NewExam
From (
--Manual Exams
Select ID, Exam_ID, ExamsAdminServers_ID
From Exams_Monitored 
where
(Exams_Monitored.ID = @NewID)

" + (Global_asax.ExamsTableExists ?
@"
Union

----Automatic Exams
Select Top 1 Exams_Monitored.ID, Exams.Exam_ID, Exams.ExamsAdminServers_ID
From Exams
Join Exams_Monitored On (Exams.Exam_ID = Exams_Monitored.Exam_ID) And (Exams.ExamsAdminServers_ID = Exams_Monitored.ExamsAdminServers_ID) 
Where 
(Exams_Monitored.ID = @NewID)
" : "") +
@"
) As TempTable


If (@@ROWCOUNT = 0)
	Return


	
Select Distinct TempTable.ID, TempTable.UserName, Activity, Exams_Monitored_ManualActivities_ID, AttachedType
Into #ActiveUsers_NewExam
From (
--User attached from administrative system
Select Distinct #ActiveExams_IDS_NewExam.ID, Students.STUDIENR As UserName, '' As Activity, 0 As Exams_Monitored_ManualActivities_ID, 0 As AttachedType
From Students
Join Exams_Participants On (Students.CPR = Exams_Participants.SSN) 
Join #ActiveExams_IDS_NewExam On (Exams_Participants.Exam_ID = #ActiveExams_IDS_NewExam.Exam_ID) And (Exams_Participants.ExamsAdminServers_ID = #ActiveExams_IDS_NewExam.ExamsAdminServers_ID) 
Where 
(students.UserTypes_ID = 1)

UNION

---User manually attached
Select Distinct #ActiveExams_IDS_NewExam.ID, Exams_Monitored_ManualParticipants.UserName, '' As Activity, 0 As Exams_Monitored_ManualActivities_ID, 1 As AttachedType
From Exams_Monitored_ManualParticipants
Join #ActiveExams_IDS_NewExam On (#ActiveExams_IDS_NewExam.ID = Exams_Monitored_ManualParticipants.Exams_Monitored_ID)

UNION

--Activity manually attached and user on activity
Select Distinct #ActiveExams_IDS_NewExam.ID, Students.STUDIENR As UserName, Exams_Monitored_ManualActivities.Activity, Exams_Monitored_ManualActivities.ID As Exams_Monitored_ManualActivities_ID,2 As AttachedType
From Exams_Monitored_ManualActivities
Join #ActiveExams_IDS_NewExam On (#ActiveExams_IDS_NewExam.ID = Exams_Monitored_ManualActivities.Exams_Monitored_ID)
Join students On (students.AKTIVITET = Exams_Monitored_ManualActivities.Activity) 
where 
(students.UserTypes_ID = 1)
--Remove Manually excluded users 
And (Students.STUDIENR Not In (
Select Username
From Exams_ManualActivities_ExcludedParticipants 
Where
(Exams_ManualActivities_ExcludedParticipants.Exams_Monitored_ManualActivities_ID = Exams_Monitored_ManualActivities.ID)
))

) As TempTable

If (@@ROWCOUNT = 0)
	Return


--Return overlapping users
Select #ActiveUsers.* 
From #ActiveUsers
Join #ActiveUsers_NewExam On (#ActiveUsers_NewExam.UserName = #ActiveUsers.UserName)
Order By UserName
", localSQLDBConnection);

                // The date and time texts are joined with a space and converted in SQL with style
                // 105, the dd-mm-yyyy layout.
                localSQLCommand.Parameters.AddWithValue("StartTimeText", ExamDate.Text + " " + startTime);
                localSQLCommand.Parameters.AddWithValue("EndTimeText", ExamDate.Text + " " + endtime);
                // Users are gathered for the overlapping exams and for this exam from three
                // sources, tagged by AttachedType: 0 from the administrative system's
                // participants, 1 manually added users, 2 members of manually added activities
                // minus excluded users. The rows returned are the other exams' entries for users
                // found in both sets, ordered by user name.
                localSQLCommand.Parameters.AddWithValue("NewID", Convert.ToInt32(Session["ID"]));
                // Each @@ROWCOUNT = 0 check returns before any result set, which leaves the
                // DataSet without a table and makes the method stop below.
                new SqlDataAdapter(localSQLCommand).Fill(selectionDataset);
            }

            // No data present or zero existing users stop
            if (selectionDataset.Tables.Count == 0 || selectionDataset.Tables[0].Rows.Count == 0)
                return;

            // Transform found data to new list
            var usersList = new List<Global_asax.ExamsUsersFound>();
            // Each row keeps the other exam's ID, user, activity name, manual activity ID and
            // attachment type for the three follow-up buttons.
            foreach (DataRow Row in selectionDataset.Tables[0].Rows)
            {
                var NewRow = new Global_asax.ExamsUsersFound
                {
                    id = Convert.ToInt32(Row["ID"]),
                    UserName = Convert.ToString(Row["UserName"]),
                    Activity = Convert.ToString(Row["Activity"]),
                    Exams_Monitored_ManualActivities_ID = Convert.ToInt32(Row["Exams_Monitored_ManualActivities_ID"]),
                    attachedType = Convert.ToInt32(Row["attachedType"])
                };

                usersList.Add(NewRow);
            }

            if (usersList.Count > 0)
            {
                // Save found users for later to be used
                Session["ExamsUsersToHandle"] = usersList;

                // Set up dialog box
                lblCanBeMoved.Text = "";
                lblCantBeMoved.Text = "";

                // Rows are ordered by user name, so comparing with the previous name lists each
                // user once, classified by their first row. Type 0, attached by the administrative
                // system, goes to the cannot-be-moved list, other types to the can-be-moved list.
                string lastName = "";
                // Set up dialog box
                foreach (Global_asax.ExamsUsersFound UserRow in usersList)
                {
                    if (lastName != UserRow.UserName)
                    {
                        lastName = UserRow.UserName;
                        if (UserRow.attachedType == 0)
                        {
                            lblCantBeMoved.Text += UserRow.UserName + "<br />";
                        }
                        else
                        {
                            lblCanBeMoved.Text += UserRow.UserName + "<br />";
                        }
                    }
                }
                RadMultiplyActivity.Show();
            }
        }

        /// <summary>
        /// For each found row attached through an activity (type 2), excludes that user from this
        /// exam's manual activity with the same name; rows of type 0 and 1 are skipped. With no
        /// type 2 rows nothing is sent and the list is not refreshed.
        /// </summary>
        protected async void btnDontMoveUserActivity_Click(object sender, EventArgs e)
        {
            // get cached found users
            var usersList = (List<Global_asax.ExamsUsersFound>)Session["ExamsUsersToHandle"];
            string SQLStr = "";
            // The command is built without a connection and only gets one if there is SQL to run;
            // Session["ID"] is bound once and shared by every generated statement.
            var sqlCmd = new SqlCommand();
            sqlCmd.Parameters.AddWithValue("ExamMonitoredID", Session["ID"]);

            // generate sql command
            for (int index = 0; index <= usersList.Count - 1; index++)
            {
                var UserRow = usersList[index];

                switch (UserRow.attachedType)
                {
                    case 0:
                        continue;
                    case 1:
                        continue;
                    case 2:
                        break;
                    default:
                        continue;
                }

                // Parameters carry the row's list index, so row 3 binds @Username_3 and
                // @Activity_3 and no two statements share a name.
                SQLStr +=
string.Format(@"
Insert into Exams_ManualActivities_ExcludedParticipants (Exams_Monitored_ManualActivities_ID, UserName)
Select ID As Exams_Monitored_ManualActivities_ID, @Username_{0} As UserName From Exams_Monitored_ManualActivities
Where 
Activity = @Activity_{1}
And Exams_Monitored_ID = @ExamMonitoredID
", index, index);

                sqlCmd.Parameters.AddWithValue(string.Format("Username_{0}", index), UserRow.UserName);
                sqlCmd.Parameters.AddWithValue(string.Format("Activity_{0}", index), UserRow.Activity);
            }

            // something to do?
            if (!string.IsNullOrEmpty(SQLStr))
            {
                using (var localSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
                {
                    sqlCmd.Connection = localSQLDBConnection;
                    sqlCmd.CommandText = SQLStr;
                    await sqlCmd.ExecuteNonQueryAsync();
                }
                //Refresh user list
                await RefreshUserListUserList();
            }
        }

        protected async void btnAllowActivity_Click(object sender, EventArgs e)
        {
            var usersList = (List<Global_asax.ExamsUsersFound>)Session["ExamsUsersToHandle"];
            string SQLStr = "";
            string valueStr = "";
            var valueParams = new List<SqlParameter>();
            var handledValues = new HashSet<string>();
            int index = 0;

            foreach (Global_asax.ExamsUsersFound UserRow in usersList)
            {
                if (string.IsNullOrEmpty(UserRow.Activity))
                {
                    if (!handledValues.Add("user|" + UserRow.UserName))
                        continue;
                    SQLStr += string.Format("INSERT INTO Exams_Monitored_ManualParticipants (Exams_Monitored_ID, UserName) VALUES (@ExamMonitoredID, @Value_{0})\n", index);
                    valueStr = UserRow.UserName;
                }
                else
                {
                    if (!handledValues.Add("activity|" + UserRow.Activity))
                        continue;
                    SQLStr += string.Format("INSERT INTO Exams_Monitored_ManualActivities (Exams_Monitored_ID, Activity) VALUES (@ExamMonitoredID, @Value_{0})\n", index);
                    valueStr = UserRow.Activity;
                }
                // A null name or activity is bound as an empty string.
                valueParams.Add(new SqlParameter(string.Format("Value_{0}", index), valueStr ?? ""));
                index++;
            }

            using (var localSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
            {
                SqlCommand sqlCmd = new SqlCommand(SQLStr, localSQLDBConnection);
                sqlCmd.Parameters.AddWithValue("ExamMonitoredID", Convert.ToInt32(Session["ID"]));
                sqlCmd.Parameters.AddRange(valueParams.ToArray());
                await sqlCmd.ExecuteNonQueryAsync();
            }
        }

        /// <summary>
        /// Splits the found rows into plain users and activity rows by whether Activity is empty.
        /// </summary>
        protected async void btnMoveUserActivity_Click(object sender, EventArgs e)
        {
            var usersList = (List<Global_asax.ExamsUsersFound>)Session["ExamsUsersToHandle"];

            var Participants = new List<Global_asax.ExamsUsersFound>();
            var Activities = new List<Global_asax.ExamsUsersFound>();

            foreach (Global_asax.ExamsUsersFound UserRow in usersList)
            {
                if (string.IsNullOrEmpty(UserRow.Activity))
                {
                    Participants.Add(UserRow);
                }
                else
                {
                    Activities.Add(UserRow);
                }
            }
            // Both lists go to Global_asax with this exam's ID, users first, then activities.
            await Global_asax.MoveStudent(Convert.ToInt32(Session["ID"]), Participants);
            await Global_asax.MoveActivity(Convert.ToInt32(Session["ID"]), Activities);
        }
    }
}
