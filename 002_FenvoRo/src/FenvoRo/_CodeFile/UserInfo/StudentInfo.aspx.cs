/*
 * Runs a Web Forms page where the signed-in user views and edits their own profile: contact
 * numbers, address, courses, contact teachers, parking plates, a selfie picture and, for
 * employees, a note. The first non-postback request builds everything through the Load* methods.
 * EditUserInfo=1 switches to edit mode, and DeleteParking or CreateParking open parking dialogs.
 * Most methods read the UserVariables object in Session, and other session keys carry state
 * between requests: OldEmailAddress to SaveInfo, action and actionid to the delete confirmation,
 * and JegHaderSessions from the upload handlers to SaveInfo. SaveInfo verifies and stores the
 * data, may send a welcome SMS, queues mail-forwarding rows and redirects.
 */
using Microsoft.Data.SqlClient;
using System;
using System.IO;
using System.Threading.Tasks;
using Telerik.Web.UI;
using System.Drawing;
using System.Web.UI.WebControls;
using ELDANOR.Data.Models;
using FenvoRo.Dallefen.Common;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Drawing.Imaging;
using ELDANOR;
using ELDANOR.Common;

namespace FenvoRo
{
    public partial class StudentInfo : UMSPage
    {
        /// <summary>
        /// Passes true to the UMSPage base constructor and attaches Page_Load to the Load event in
        /// code, so the handler is wired here rather than by its name.
        /// </summary>
        public StudentInfo() : base(true)
        {
            Load += Page_Load;
        }

        /// <summary>
        /// Only the first, non-postback request loads data, builds the tables and sets texts. The
        /// query-string checks at the end run on every request, so while the URL still carries
        /// DeleteParking or CreateParking, each postback shows the matching dialog again.
        /// </summary>
        protected async void Page_Load(object sender, EventArgs e)
        {
            // Read before the login check but first dereferenced after it, so a request without
            // UserName is redirected before a missing UserVariables object is touched.
            UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];
            FileUpload1.Width = Unit.Pixel(83);
            if (!Page.IsPostBack)
            {
                // Reset on each fresh load. The upload handlers set it to true, and SaveInfo skips
                // its closing redirect while it is true.
                Session["JegHaderSessions"] = false;
                if (Session["UserName"] == null)
                {
                    // Stores the requested path in FromHTTP before sending the user to the login
                    // page.
                    Session["FromHTTP"] = Context.Request.Url.AbsolutePath;
                    // Redirect with false plus CompleteRequest ends the request without the thread
                    // abort that a plain Redirect(url) raises. It does not stop this method, hence
                    // the return that follows.
                    Response.Redirect("/Login/Default.aspx", false);
                    Context.ApplicationInstance.CompleteRequest();
                    return;
                }
                else
                {
                    // Clears any return path stored by an earlier redirect to login.
                    Session["FromHTTP"] = "";
                }

                // The loaders run one after another, and each opens and disposes its own
                // connection.
                await LoadUserInfo();
                await LoadEduInfo();
                await LoadContactTeacher();

                // Parking data is loaded only for users with HasParking. For other users the whole
                // panel is hidden, which also makes SetActiveAccordian skip it when counting
                // panes.
                if (UserVariablesObject.HasParking)
                {
                    await LoadParkingInfo();
                }
                else
                {
                    ParkingPanel.Visible = false;
                }

                // The edit button is hidden only when all seven Show* flags are false. The single
                // & evaluates every operand but gives the same result as && would.
                if (!UserVariablesObject.ShowAllowNeverReceiveSMS
                    & !UserVariablesObject.ShowPicturePrivacySetting
                    & !UserVariablesObject.ShowPrivateMail
                    & !UserVariablesObject.ShowPrivateMobilePhone
                    & !UserVariablesObject.ShowPrivatePhone
                    & !UserVariablesObject.ShowWorkMobilePhone
                    & !UserVariablesObject.ShowWorkPhone)
                {
                    EditUserInfoButton.Visible = false;
                }

                // Runs only on the first load. Among other texts it sets EditUserInfoButton to the
                // translated save or edit text, which EditUserInfoButton_Click later uses to tell
                // the two modes apart.
                ChangeLanguage();
            }
            if (Request.QueryString["DeleteParking"] != null)
            {
                // The id is taken from the query string as is and only stored here.
                // btnConfirmAccept_Click later looks it up among the user's own plates before
                // anything is deleted.
                string id = Request.QueryString["DeleteParking"];
                SetActiveAccordian("ParkingPanel");
                // action and actionid carry the pending delete to btnConfirmAccept_Click, which
                // acts only when action is "delete".
                Session["action"] = "delete";
                Session["actionid"] = id;

                lblConfirmHeader.Text = "Er du sikker?";
                lblConfirmMessage.Text = "Du er igang med at slette en parkeringstilladelse, når bilen er blevet slettet, er der ikke nogen gyldig parkeringstilladelse!<br /><br /> Er du sikker?";
                ConfirmDialog.Show();
            }
            // Shown on every request; LoadParkingInfo fills the list only for users with
            // HasParking.
            ddlSystem.Visible = true;
            lblSelectSystem.Visible = true;
            // The CreateParking link opens the registration-number dialog with the parking pane
            // selected.
            if (Request.QueryString["CreateParking"] != null)
            {
                SetActiveAccordian("ParkingPanel");
                RegNoDialog.Show();
            }
            // ShowParking only selects the parking pane. btnRegNoCancel_Click redirects here with
            // it after an entry is cancelled.
            if (Request.QueryString["ShowParking"] != null)
            {
                SetActiveAccordian("ParkingPanel");
            }
        }

        /// <summary>
        /// Adds one four-cell row per course to EduInfoTable, then a closing help row that spans
        /// all four columns. With no courses the header row is hidden and a centered message row
        /// stands in for the data rows. Two courses therefore append three rows, and no courses
        /// append two.
        /// </summary>
        private async Task LoadEduInfo()
        {
            UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];

            List<ELDANOR.Data.Models.UserinfoCourse> courses = new List<ELDANOR.Data.Models.UserinfoCourse>();
            // GetUserCourses runs synchronously on the open connection, which is disposed as soon
            // as the list is returned.
            using (var connection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync(""))
                courses = ELDANOR.Data.Controllers.Userinfo.GetUserCourses(connection, UserVariablesObject.UserName);

            foreach (var course in courses)
            {
                TableRow row = new TableRow();

                TableCell col1 = new TableCell()
                {
                    Text = course.Activity,
                    CssClass = "ActivityTableCell"
                };
                row.Cells.Add(col1);
                TableCell col2 = new TableCell()
                {
                    Text = course.Description,
                    CssClass = "ActivityTableCell"
                };
                row.Cells.Add(col2);
                // A missing date becomes an empty cell. Present dates use the current culture's
                // short date format.
                TableCell col3 = new TableCell()
                {
                    Text = course.StartDate != null ? course.StartDate.Value.ToShortDateString() : "",
                    CssClass = "ActivityTableCell"
                };
                row.Cells.Add(col3);
                TableCell col4 = new TableCell()
                {
                    Text = course.EndDate != null ? course.EndDate.Value.ToShortDateString() : "",
                    CssClass = "ActivityTableCell"
                };
                row.Cells.Add(col4);

                EduInfoTable.Rows.Add(row);
            }

            // Runs after the loop, so with an empty list the no-activities row is the first row
            // added after the markup rows.
            if (courses.Count == 0)
            {
                EduInfoHeaderRow.Visible = false;
                TableCell NoActivitiesCell = new TableCell();
                TableRow NoActivitiesRow = new TableRow();

                NoActivitiesCell.Text = Global_asax.GetTranslationText("you_are_not_enrolled_in_any_activities");
                NoActivitiesCell.ColumnSpan = 4;
                NoActivitiesCell.HorizontalAlign = HorizontalAlign.Center;
                NoActivitiesCell.VerticalAlign = VerticalAlign.Middle;
                NoActivitiesCell.Height = 100;
                NoActivitiesRow.Cells.Add(NoActivitiesCell);
                EduInfoTable.Rows.Add(NoActivitiesRow);
            }

            // Appended in every case, after either the course rows or the no-activities row.
            TableCell descriptionCell = new TableCell();
            TableRow descriptionRow = new TableRow();
            descriptionCell.Text = Global_asax.GetTranslationText("if_you_are_enrolled_in_courses_that_are_not_listed_or_if_some_data_are_not_correct_please_contact_the_student_administration");
            descriptionCell.ColumnSpan = 4;
            descriptionCell.HorizontalAlign = HorizontalAlign.Center;
            descriptionCell.VerticalAlign = VerticalAlign.Middle;
            descriptionCell.Height = 50;
            descriptionRow.Cells.Add(descriptionCell);
            EduInfoTable.Rows.Add(descriptionRow);
        }

        /// <summary>
        /// Fills the personal-information panel from a UserInfo loaded for the session's user. It
        /// sets view-mode labels and edit-mode text boxes to the same values. When EditUserInfo=1
        /// it also calls ShowHide, selects the stored privacy setting and prepares the selfie
        /// upload. Page_Load calls it only on the first load.
        /// </summary>
        private async Task LoadUserInfo()
        {
            string userInfoAdress = "";

            UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];

            // The user's admin systems decide which phone rows ShowHideHeaders shows and which of
            // them ShowHide lets the user edit.
            List<AdminSystems> adminSystem = await Global_asax.userManagement.GetAdminSystems(UserVariablesObject.UserName);
            Dallefen.Common.UserInfo ui;
            // The connection is disposed right after the constructor, so every property read below
            // must already be filled by it.
            using (var connection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync(""))
                ui = new UserInfo(connection, UserVariablesObject.UserName);

            // Hidden by default. Only edit mode shows it again, and only for employees.
            btnCreateEmployeeNote.Visible = false;
            if (UserVariablesObject.UserType == "employee")
            {
                trEmployeeNote.Visible = true;

                // LoadEmployeeNote returns HTML-encoded text, so the note renders literally in the
                // label.
                lblEmployeeNote.Text = await LoadEmployeeNote();
            }
            else
            {
                trEmployeeNote.Visible = false;
            }

            ShowHideHeaders(UserVariablesObject, adminSystem);

            // Receives either a data URL of the selfie on the share or the fallback picture from
            // GetImage.
            pictureHolder.Src = await LoadTempImage();

            lblName.Text = ui.FirstName + " " + ui.LastName;

            // A non-empty Place adds a third line; otherwise it is left out. For Adress "Main 1",
            // Place "", ZipCode "1000" and City "Town", the label becomes "Main 1<br />1000,
            // Town".
            if (!string.IsNullOrEmpty(ui.Place) & !string.IsNullOrEmpty(ui.Place))
            {
                userInfoAdress = ui.Adress + "<br />" + ui.Place + "<br />" + ui.ZipCode + ", " + ui.City;
            }
            else if (string.IsNullOrEmpty(ui.Place))
            {
                userInfoAdress = ui.Adress + "<br />" + ui.ZipCode + ", " + ui.City;
            }

            lblUserAdress.Text = userInfoAdress;

            // OldEmailAddress keeps the private mail as loaded, so SaveInfo can queue a removal
            // row for it. It holds an empty string when the user has no private mail.
            if (!string.IsNullOrEmpty(ui.PrivateMail))
            {
                lblPrivateMail.Text = ui.PrivateMail;
                txtPrivateMail.Text = ui.PrivateMail;
                Session["OldEmailAddress"] = ui.PrivateMail;
            }
            else
            {
                Session["OldEmailAddress"] = "";
            }

            // Only the first match is ticked, tested in the order private mobile, work mobile,
            // work phone, home phone. SaveInfo uses the same order to pick the new MobilePhone. If
            // MobilePhone equals both the private mobile and the home phone, only
            // chkPrivateMobileNumber is ticked.
            if (!string.IsNullOrWhiteSpace(ui.MobilePhone))
            {
                if (ui.MobilePhone.Equals(ui.PrivateMobilePhone, StringComparison.OrdinalIgnoreCase))
                {
                    chkPrivateMobileNumber.Checked = true;
                }
                else if (ui.MobilePhone.Equals(ui.WorkMobilePhone, StringComparison.OrdinalIgnoreCase))
                {
                    chkWorkMobilePhone.Checked = true;
                }
                else if (ui.MobilePhone.Equals(ui.WorkPhoneNumber, StringComparison.OrdinalIgnoreCase))
                {
                    chkWorkPhoneNumber.Checked = true;
                }
                else if (ui.MobilePhone.Equals(ui.PhoneNumber, StringComparison.OrdinalIgnoreCase))
                {
                    chkPhoneNumber.Checked = true;
                }
            }

            // Each number goes to both a view label and an edit text box. ShowHide decides which
            // of the pair is visible.
            lblPrivateMobileNumber.Text = ui.PrivateMobilePhone;
            txtPrivateMobileNumber.Text = ui.PrivateMobilePhone;

            lblWorkMobilePhone.Text = ui.WorkMobilePhone;
            txtWorkMobilePhone.Text = ui.WorkMobilePhone;

            lblWorkPhoneNumber.Text = ui.WorkPhoneNumber;
            txtWorkPhoneNumber.Text = ui.WorkPhoneNumber;

            lblPhoneNumber.Text = ui.PhoneNumber;
            txtPhoneNumber.Text = ui.PhoneNumber;

            lblPreMainContactPhone.Text = Global_asax.GetTranslationText("number_used");
            // GetPhoneNumber gives the number currently in use, and an empty result shows "-".
            // ShowHide later strips dashes from this label and compares it with the private
            // mobile, so "-" compares as an empty string.
            lblMainContactPhone.Text = await Global_asax.userManagement.GetPhoneNumber(UserVariablesObject.UserName);

            if (string.IsNullOrEmpty(lblMainContactPhone.Text))
            {
                lblMainContactPhone.Text = "-";
            }

            // The opt-out label and checkbox are set only when the flag is true. A false flag
            // leaves them as the markup defines them.
            if (ui.NeverReceiveSMS)
            {
                lblDontAllowSmsSet.Visible = true;
                chkDontAllowSms.Checked = ui.NeverReceiveSMS;
            }

            // The UNI-Login row appears only when a login exists and the user type, compared
            // without case, is employee or teacher.
            if (!string.IsNullOrEmpty(ui.UNILogin))
            {
                if ((UserVariablesObject.UserType.ToLower() == "employee") | UserVariablesObject.UserType.ToLower() == "teacher")
                {
                    TeacherUNIRow.Visible = true;
                    lblTeacherUNILogin.Text = ui.UNILogin;
                }
                else
                {
                    TeacherUNIRow.Visible = false;
                }
            }
            else
            {
                TeacherUNIRow.Visible = false;
            }

            // Values 0, 1 and 2 map to the same three translated texts that ShowHide uses as
            // dropdown items. Any other value leaves the label text unchanged, though the row is
            // still shown.
            if (UserVariablesObject.ShowPicturePrivacySetting)
            {
                if (ui.PicturePrivacySetting == 0)
                {
                    lblStudentPicturePrivacy.Text = Global_asax.GetTranslationText("show_everywhere");
                }
                else if (ui.PicturePrivacySetting == 1)
                {
                    lblStudentPicturePrivacy.Text = Global_asax.GetTranslationText("show_internally");
                }
                else if (ui.PicturePrivacySetting == 2)
                {
                    lblStudentPicturePrivacy.Text = Global_asax.GetTranslationText("do_not_show");
                }

                StudentPicturePrivacy.Visible = true;
            }
            // Shows whether a forwarding contact exists. The checkbox stays disabled outside edit
            // mode, and SaveInfo compares it with UserinfoMailContactExists to decide whether to
            // write forwarding rows.
            chkForwardEmail.Checked = UserVariablesObject.UserinfoMailContactExists;
            chkForwardEmail.Enabled = false;

            if (Convert.ToDouble(Request.QueryString["EditUserInfo"]) == 1)
            {
                ShowHide(UserVariablesObject, adminSystem);
                btnCreateEmployeeNote.Visible = (UserVariablesObject.UserType == "employee");
                // Comes after ShowHide, which adds the three items this value selects among.
                ddlStudentPicturePrivacy.SelectedValue = ui.PicturePrivacySetting.ToString();
                chkForwardEmail.Enabled = true;

                // Upload is prepared only when selfies are enabled for the user, a share path is
                // configured and a domain account id is set. The camera option additionally needs
                // PhotoBoothLicense.
                if (UserVariablesObject.UserInfoSelfieEnabled && !string.IsNullOrEmpty(Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].AppSelfieUNC) && Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].AppSelfieDomainAccounts_ID != 0)
                {
                    InitUpload(UserVariablesObject);
                    if (Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].PhotoBoothLicense)
                    {
                        TakePictureDiv.Visible = true;
                    }
                }
            }
        }
        /// <summary>
        /// Lists the contact teachers of the session's user by joining Students to itself on
        /// ContactTeacherSSN = CPR for the row whose StudieNr is the user name. Distinct removes
        /// repeated name pairs, and IsNull turns missing names into empty strings. The panel is
        /// shown only if the table holds rows after the loop.
        /// </summary>
        private async Task LoadContactTeacher()
        {
            UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];
            using (SqlConnection localSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync(""))
            {
                // The user name is passed as the @UserName parameter rather than placed in the SQL
                // text.
                SqlCommand sqlCmd = new SqlCommand("\nSelect Distinct IsNull(ContactTeacher.Fornavne, '') As FirstName, IsNull(ContactTeacher.Efternavn, '') As LastName\nFrom Students\nJoin Students As ContactTeacher On ContactTeacher.CPR = Students.ContactTeacherSSN\nWhere\n(Students.ContactTeacherSSN Is Not Null)\nAnd (Students.StudieNr = @UserName)\n", localSQLDBConnection);
                sqlCmd.Parameters.AddWithValue("UserName", UserVariablesObject.UserName);
                SqlDataReader dr = await sqlCmd.ExecuteReaderAsync();
                while (dr.Read())
                {
                    TableRow row = new TableRow();
                    row.Cells.AddRange(new TableCell[]{new TableCell(){Text = Convert.ToString(dr["FirstName"]),CssClass = "ActivityTableCell"},new TableCell(){Text = Convert.ToString(dr["LastName"]),CssClass = "ActivityTableCell"},});
                    ContactTeacherTable.Rows.Add(row);
                }
                dr.Close();
            }
            ContactTeacherPanel.Visible = ((ContactTeacherTable.Rows.Count != 0));
        }
        /// <summary>
        /// Builds the picture shown in the profile. It looks for a .jpg on the selfie share, under
        /// approved\ when pictures are auto-approved and under pending\ otherwise. The file is
        /// named by the CPR value or the user name, depending on SavePicturesWithSSN. A found file
        /// is redrawn, stamped with a pending notice when approval is required, and returned as a
        /// JPEG data URL. Any failure falls back to GetImage.
        /// </summary>
        private async Task<string> LoadTempImage()
        {
            UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];
            try
            {
                string FullOldImagePath;
                // Four paths are possible. AppSelfieUNC must end with a separator because the
                // folder name is appended directly. For user name abc, without SavePicturesWithSSN
                // and without auto-approval, the file is AppSelfieUNC + "pending\abc.jpg".
                if (Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].AppSelfieAutoApprovePictures)
                {
                    if (Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].SavePicturesWithSSN)
                    {
                        string UNCPath = Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].AppSelfieUNC;
                        var cpr = await Global_asax.GetCPR(UserVariablesObject.UserName);
                        FullOldImagePath = UNCPath + "approved\\" + cpr + ".jpg";
                    }
                    else
                    {
                        FullOldImagePath = Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].AppSelfieUNC + "approved\\" + UserVariablesObject.UserName + ".jpg";
                    }
                }
                else
                {
                    if (Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].SavePicturesWithSSN)
                    {
                        string UNCPath = Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].AppSelfieUNC;
                        var cpr = await Global_asax.GetCPR(UserVariablesObject.UserName);
                        FullOldImagePath = UNCPath + "pending\\" + cpr + ".jpg";
                    }
                    else
                    {
                        FullOldImagePath = Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].AppSelfieUNC + "pending\\" + UserVariablesObject.UserName + ".jpg";
                    }
                }
                // Image.FromFile throws FileNotFoundException when there is no picture, and the
                // outer catch turns that into the PersonPicture fallback. This read happens before
                // impersonation starts.
                System.Drawing.Image img = System.Drawing.Image.FromFile(FullOldImagePath);
                // Falls back to a new DomainAccount when GetDomainAccount returns null.
                var SelfieImageDomainAccount = Global_asax.userManagement.GetDomainAccount(Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].AppSelfieDomainAccounts_ID) ?? new DomainAccount();

                // The impersonation stays in effect until Dispose is called on the success path
                // below.
                UserManagement.ImpersonateUser SelfieImageImpersonateUser = new UserManagement.ImpersonateUser(
                SelfieImageDomainAccount.Username,
                SelfieImageDomainAccount.Password,
                SelfieImageDomainAccount.Domain,
                ELDANOR.Common.Impersonation.LogonType.LOGON32_LOGON_NEW_CREDENTIALS
                );
                if (SelfieImageImpersonateUser != null)
                {
                    try
                    {
                        // The original is drawn unscaled onto a new bitmap of the same size. The
                        // overlay text is painted on this copy, and the file on the share is not
                        // changed.
                        System.Drawing.Bitmap originalImage = new Bitmap(FullOldImagePath);
                        System.Drawing.Bitmap newBitmap = new Bitmap(originalImage.Width, originalImage.Height);
                        var graphics = Graphics.FromImage(newBitmap);
                        graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                        System.Drawing.Rectangle ImageSize = new System.Drawing.Rectangle(0, 0, originalImage.Width, originalImage.Height);
                        graphics.DrawImage(originalImage, ImageSize, 0, 0, originalImage.Width, originalImage.Height, GraphicsUnit.Pixel);
                        //sets format for drawn text
                        StringFormat SF = new System.Drawing.StringFormat();
                        SF.Alignment = StringAlignment.Center;
                        SF.LineAlignment = StringAlignment.Center;

                        //determines drawn square size and location
                        System.Drawing.Rectangle rect = new System.Drawing.Rectangle(0, 0, originalImage.Width, originalImage.Height);
                        //draws text


                        int fontSize = 24;
                        // Font size grows with width: up to 600 pixels gives 24, 601 to 1900 gives
                        // 64, and above 1900 gives 124, since the second test overrides the first.
                        // An 800-pixel image gets 64, and a 2000-pixel image gets 124.
                        if (originalImage.Width > 600)
                        {
                            fontSize = 64;
                        }
                        if (originalImage.Width > 1900)
                        {
                            fontSize = 124;
                        }
                        // The notice is drawn only when approval is required, in Danish for Danish
                        // users and in English for all others. It is centered in a rectangle
                        // covering the whole image. Auto-approved pictures are only re-encoded.
                        bool showPending = !Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].AppSelfieAutoApprovePictures;
                        if (showPending && UserVariablesObject.LanguageID == LanguageTypes.Danish)
                        {
                            graphics.DrawString("Afventer godkendelse", new Font("Arial", fontSize, FontStyle.Bold), Brushes.White, rect, SF);
                        }
                        else if (showPending)
                        {
                            graphics.DrawString("Pending approval", new Font("Arial", fontSize, FontStyle.Bold), Brushes.White, rect, SF);
                        }

                        // Encoded as JPEG and wrapped as a data URL, so the browser shows it
                        // without requesting the file from the share.
                        MemoryStream ms = new MemoryStream();
                        newBitmap.Save(ms, ImageFormat.Jpeg);
                        string base64String = Convert.ToBase64String(ms.ToArray());
                        //clean up
                        graphics.Dispose();
                        originalImage.Dispose();
                        newBitmap.Dispose();
                        SelfieImageImpersonateUser.Dispose();
                        img.Dispose();

                        //Converted picture to base64 string
                        return "data:image/jpeg;base64," + base64String;
                    }
                    catch (Exception ex)
                    {
                        // A drawing failure is logged with the resolved method name and answered
                        // with the UserTempPersonPicture image.
                        Global_asax.objEventLog.WriteEntry($"({Global_asax.userManagement.GetActualAsyncMethodName(nameof(LoadTempImage))}) GDI - {ex.Message}", System.Diagnostics.EventLogEntryType.Error);
                        return Global_asax.userManagement.GetImage(PictureTypes.UserTempPersonPicture, UserVariablesObject.UserName, true);
                    }
                }
            }
            catch (FileNotFoundException)
            {
                // A missing file is not logged and falls back to PersonPicture.
                return Global_asax.userManagement.GetImage(PictureTypes.PersonPicture, UserVariablesObject.UserName, true);
            }
            catch (Exception ex)
            {
                // Any other failure is logged before the same PersonPicture fallback.
                Global_asax.objEventLog.WriteEntry($"({Global_asax.userManagement.GetActualAsyncMethodName(nameof(LoadTempImage))}) Could not create TempImage - {ex.Message}", System.Diagnostics.EventLogEntryType.Error);
                return Global_asax.userManagement.GetImage(PictureTypes.PersonPicture, UserVariablesObject.UserName, true);
            }
            // Reached only when the impersonation object is null.
            return Global_asax.userManagement.GetImage(PictureTypes.PersonPicture, UserVariablesObject.UserName, true);
        }
        /// <summary>
        /// Prepares the selfie upload control. Under the selfie account it makes sure the temporary
        /// folder exists. It then limits uploads to one JPEG file and points TargetFolder at the
        /// share's approved\ or pending\ folder, the same folder LoadTempImage reads. On any
        /// failure it logs, shows the error dialog and returns before the control is configured.
        /// </summary>
        private void InitUpload(UserVariables UserVariablesObject)
        {
            try
            {
                var SelfieImageDomainAccount = Global_asax.userManagement.GetDomainAccount(Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].AppSelfieDomainAccounts_ID) ?? new DomainAccount();

                UserManagement.ImpersonateUser SelfieImageImpersonateUser = new UserManagement.ImpersonateUser(
                SelfieImageDomainAccount.Username,
                SelfieImageDomainAccount.Password,
                SelfieImageDomainAccount.Domain,
                ELDANOR.Common.Impersonation.LogonType.LOGON32_LOGON_NEW_CREDENTIALS
                );
                if (SelfieImageImpersonateUser != null)
                {
                    // The folder path is built from PrivateBinPath plus ..\popups\tempimages\,
                    // while TemporaryFolder below names popups/tempimages relative to the
                    // application root.
                    if (!Directory.Exists(AppDomain.CurrentDomain.SetupInformation.PrivateBinPath + @"\..\popups\tempimages\"))
                    {
                        Directory.CreateDirectory(AppDomain.CurrentDomain.SetupInformation.PrivateBinPath + @"\..\popups\tempimages\");
                    }
                    SelfieImageImpersonateUser.Dispose();
                }
            }
            catch (Exception ex)
            {
                Global_asax.objEventLog.WriteEntry($"({Global_asax.userManagement.GetActualAsyncMethodName(nameof(InitUpload))}) could not create proper init - {ex.Message}", System.Diagnostics.EventLogEntryType.Error);
                BadNumberHeaderLbl.Text = "Der er opstået en fejl";
                BadNumberTextLbl.Text = "Der er opstået en fejl under klargøringen af mappe til upload.";
                BadNumberDialog.Show();
                return;
            }
            // Only .jpeg and .jpg are accepted, and the same list feeds the file-dialog filter.
            radUploadForm.AllowedFileExtensions = (new string[] { ".jpeg", ".jpg" });
            radUploadForm.MaxFileInputsCount = Convert.ToInt32("1");
            radUploadForm.HideFileInput = true;
            radUploadForm.Localization.Select = "Upload";
            radUploadForm.FileFilters.Add(new FileFilter("Images", radUploadForm.AllowedFileExtensions));
            // The control gets zero width with its file input hidden, and UploadImage is made
            // visible.
            radUploadForm.Width = 0;
            UploadImage.Visible = (true);

            radUploadForm.DisablePlugins = true;
            radUploadForm.TemporaryFolder = "~/popups/tempimages/";
            // Auto-approved pictures go straight to approved\, and others wait in pending\. The
            // file name is chosen in radUploadForm_FileUploaded.
            if (Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].AppSelfieAutoApprovePictures)
            {
                radUploadForm.TargetFolder = Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].AppSelfieUNC + "approved\\";
            }
            else
            {
                radUploadForm.TargetFolder = Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].AppSelfieUNC + "pending\\";
            }
        }
        /// <summary>
        /// Turns view labels into edit text boxes for edit mode. Private mobile and private mail
        /// depend only on their Show flags. Home phone, work mobile and work phone also need the
        /// UserInfo license and the Userinfo or SOLTENIAAdmin admin system, and the two work
        /// numbers are for employees only. Only LoadUserInfo calls it, on the first load, so the
        /// three privacy items are added once.
        /// </summary>
        private void ShowHide(UserVariables UserVariablesObject, List<AdminSystems> adminSystem)
        {
            if (UserVariablesObject.ShowPrivateMobilePhone)
            {
                txtPrivateMobileNumber.Visible = true;
                lblPrivateMobileNumber.Visible = false;
                chkPrivateMobileNumber.Visible = true;
            }

            if (UserVariablesObject.ShowPrivateMail)
            {
                txtPrivateMail.Visible = true;
                lblPrivateMail.Visible = false;
            }

            if (Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].UserInfoLicense)
            {

                if (adminSystem.Contains(AdminSystems.Userinfo) || adminSystem.Contains(AdminSystems.SOLTENIAAdmin))
                {
                    if (UserVariablesObject.ShowPrivatePhone)
                    {
                        txtPhoneNumber.Visible = true;
                        lblPhoneNumber.Visible = false;
                        chkPhoneNumber.Visible = true;
                    }

                    if (UserVariablesObject.UserType == "employee")
                    {
                        if (UserVariablesObject.ShowWorkMobilePhone)
                        {
                            txtWorkMobilePhone.Visible = true;
                            lblWorkMobilePhone.Visible = false;
                            chkWorkMobilePhone.Visible = true;
                        }

                        if (UserVariablesObject.ShowWorkPhone)
                        {
                            txtWorkPhoneNumber.Visible = true;
                            lblWorkPhoneNumber.Visible = false;
                            chkWorkPhoneNumber.Visible = true;
                        }
                    }
                }

                else
                {
                    // With the license but neither admin system, the private mobile is locked as
                    // the chosen number when it equals the number in use. Dashes are removed
                    // first, so "-" becomes "" and matches an empty private mobile, and "12-34"
                    // matches "1234".
                    if (lblMainContactPhone.Text.Replace("-", "").Equals(txtPrivateMobileNumber.Text, StringComparison.OrdinalIgnoreCase))
                    {
                        chkPrivateMobileNumber.Checked = true;
                        chkPrivateMobileNumber.Enabled = false;
                    }
                }
            }

            // The SMS opt-out checkbox becomes editable only for non-employees with
            // ShowAllowNeverReceiveSMS.
            if (UserVariablesObject.UserType != "employee" && UserVariablesObject.ShowAllowNeverReceiveSMS)
            {

                chkDontAllowSms.Visible = true;
                lblDontAllowSmsSet.Visible = false;
            }

            if (UserVariablesObject.ShowPicturePrivacySetting)
            {
                // Item values 0, 1 and 2 are the stored PicturePrivacySetting numbers, which
                // SaveInfo reads back with Convert.ToInt32.
                ddlStudentPicturePrivacy.Items.Add(new ListItem(Global_asax.GetTranslationText("show_everywhere"), 0.ToString()));
                ddlStudentPicturePrivacy.Items.Add(new ListItem(Global_asax.GetTranslationText("show_internally"), 1.ToString()));
                ddlStudentPicturePrivacy.Items.Add(new ListItem(Global_asax.GetTranslationText("do_not_show"), 2.ToString()));
                ddlStudentPicturePrivacy.Visible = true;
                lblStudentPicturePrivacy.Visible = false;
                StudentPicturePrivacy.Visible = true;
            }
        }
        /// <summary>
        /// Sets the visible texts on the first load. Most come from GetTranslationText.
        /// Employee-note, parking, contact-teacher, camera and parking-error texts are first
        /// written in English, then replaced by switches for Danish, German, Norwegian and Faroese.
        /// Language codes outside those cases keep the English defaults.
        /// </summary>
        private void ChangeLanguage()
        {
            var UserVariablesObject = (UserVariables)Session["UserVariables"];

            CloseButton.ToolTip = Global_asax.GetTranslationText("cancel_all_changes_and_close_window");
            StudentInfoHeaderLbl.Text = Global_asax.GetTranslationText("your_information");
            UserInfoHeaderLbl.Text = Global_asax.GetTranslationText("personal_information");
            lblNameHeader.Text = Global_asax.GetTranslationText("name");
            lblAdressHeader.Text = Global_asax.GetTranslationText("address");
            lblPrivateMailHeader.Text = Global_asax.GetTranslationText("private_email");
            lblPhoneNumberHeader.Text = Global_asax.GetTranslationText("home_phone");
            lblPrivateMobileNumberHeader.Text = Global_asax.GetTranslationText("private_mobile");
            lblWorkMobilePhoneHeader.Text = Global_asax.GetTranslationText("work_mobile");
            lblWorkPhoneNumberHeader.Text = Global_asax.GetTranslationText("work_phone");
            lblStudentPicturePrivacyHeader.Text = Global_asax.GetTranslationText("show_picture") + ":";
            EduInfoHeaderLbl.Text = Global_asax.GetTranslationText("enrolled_in_courses");
            ActivityTableHeaderLbl.Text = Global_asax.GetTranslationText("activity");
            DescTableHeaderLbl.Text = Global_asax.GetTranslationText("description");
            StartDateTableHeaderLbl.Text = Global_asax.GetTranslationText("start");
            EndDateTableHeaderLbl.Text = Global_asax.GetTranslationText("end");
            OKButton.Text = Global_asax.GetTranslationText("close");
            OKButton.ToolTip = Global_asax.GetTranslationText("mobile");
            CancelEditUserInfoButton.Text = Global_asax.GetTranslationText("cancel");
            CancelEditUserInfoButton.ToolTip = Global_asax.GetTranslationText("cancel_all_changes");

            // The edit-button can changed to save-button and contrawise depending on what is happening
            if (Convert.ToDouble(Request.QueryString["EditUserInfo"]) == 1)
            {
                // EditUserInfoButton_Click compares the button's text with the translated "save"
                // to decide whether to save or enter edit mode, so both places must use the same
                // translation key.
                EditUserInfoButton.Text = Global_asax.GetTranslationText("save");
                CancelEditUserInfoButton.Visible = true;
            }
            else
            {
                EditUserInfoButton.Text = Global_asax.GetTranslationText("edit");
                CancelEditUserInfoButton.Visible = false;
            }


            // Warning message if user has chosen to delete his mobile number without having been warned first
            WarningHeaderLbl.Text = Global_asax.GetTranslationText("warning");
            WarningTextLbl.Text = Global_asax.GetTranslationText("if_you_delete_your_mobile_number_all_your_current_sms_service_subscriptions_will_be_deleted_it_this_ok");
            CancelWarning.Text = Global_asax.GetTranslationText("no");
            OKWarning.Text = Global_asax.GetTranslationText("yes");

            // Warning message that is shown when the chosen mobile number is not accepted
            BadNumberHeaderLbl.Text = Global_asax.GetTranslationText("warning");
            // Cleared here. SaveInfo and InitUpload fill it with the error message before showing
            // the dialog.
            BadNumberTextLbl.Text = "";
            BadNumberConfirm_Close.Text = Global_asax.GetTranslationText("ok");

            // The sentence next to the Check-box for dont recieve SMS
            chkDontAllowSms.Text = Global_asax.GetTranslationText("i_do_not_want_to_receive_sms_messages_from_the_school");
            lblDontAllowSmsSet.Text = Global_asax.GetTranslationText("i_do_not_want_to_receive_sms_messages_from_the_school");
            lblTeacherUNILoginHeader.Text = "UNI-Login:";

            LblLicensePlate.Text = Global_asax.GetTranslationText("enter_registration");
            lblEmployeeNoteHeader.Text = "Employee note";
            // GlobalUMSVariables maps the user's language type to a language code, and each later
            // switch uses the same mapping.
            switch (GlobalUMSVariables.Convert_LanguageTypes_To_LanguageCodes(UserVariablesObject.LanguageID))
            {
                case ELDANOR.Common.LanguageCodes.Danish_Denmark:
                    lblEmployeeNoteHeader.Text = "Medarbejdernote";
                    break;
                case ELDANOR.Common.LanguageCodes.German_Germany:
                    lblEmployeeNoteHeader.Text = "Mitarbeiternotiz";
                    break;
                case ELDANOR.Common.LanguageCodes.Norwegian_Norway:
                case ELDANOR.Common.LanguageCodes.Norwegian_Bokmål_Norway:
                    lblEmployeeNoteHeader.Text = "Ansattmerknad";
                    break;
                case ELDANOR.Common.LanguageCodes.Faroese_FaroeIslands:
                    lblEmployeeNoteHeader.Text = "Starvsfólkaviðmerking";
                    break;
            }

            lblParkingTableRegNo.Text = "VRN";
            lblParkingTableWhenCreated.Text = "Created";
            lblParkingTableWhenUpdated.Text = "Updated";
            lblParkingTableDeletionLink.Text = "Actions";
            lblCreateNewParkingLabel.Text = "Create new";
            lblParkingHeader.Text = "Parking";
            lblSelectSystem.Text = "Select parking place:";

            switch (GlobalUMSVariables.Convert_LanguageTypes_To_LanguageCodes(UserVariablesObject.LanguageID))
            {
                case ELDANOR.Common.LanguageCodes.Danish_Denmark:
                    lblParkingTableRegNo.Text = "Registreringsnummer";
                    lblParkingTableWhenCreated.Text = "Oprettet";
                    lblParkingTableWhenUpdated.Text = "Ændret";
                    lblParkingTableDeletionLink.Text = "Handlinger";
                    lblCreateNewParkingLabel.Text = "Opret ny";
                    lblParkingHeader.Text = "Parkering";
                    lblSelectSystem.Text = "Vælg parkeringsplads:";
                    break;
                case ELDANOR.Common.LanguageCodes.German_Germany:
                    lblParkingTableRegNo.Text = "Registrierungsnummer";
                    lblParkingTableWhenCreated.Text = "Erstellt";
                    lblParkingTableWhenUpdated.Text = "Geändert";
                    lblParkingTableDeletionLink.Text = "Aktionen";
                    lblCreateNewParkingLabel.Text = "Neu erstellen";
                    lblParkingHeader.Text = "Parken";
                    break;
                case ELDANOR.Common.LanguageCodes.Norwegian_Norway:
                case ELDANOR.Common.LanguageCodes.Norwegian_Bokmål_Norway:
                    lblParkingTableRegNo.Text = "Registreringsnummer";
                    lblParkingTableWhenCreated.Text = "Opprettet";
                    lblParkingTableWhenUpdated.Text = "Endret";
                    lblParkingTableDeletionLink.Text = "Handlinger";
                    lblCreateNewParkingLabel.Text = "Opprett ny";
                    lblParkingHeader.Text = "Parkering";
                    break;
                case ELDANOR.Common.LanguageCodes.Faroese_FaroeIslands:
                    lblParkingTableRegNo.Text = "Skrásetingarnummar";
                    lblParkingTableWhenCreated.Text = "Stovnað";
                    lblParkingTableWhenUpdated.Text = "Broytt";
                    lblParkingTableDeletionLink.Text = "Herkingar";
                    lblCreateNewParkingLabel.Text = "Stovna nýtt";
                    lblParkingHeader.Text = "Parkering";
                    break;
            }

            lblContactTeacherHeader.Text = "Contact teachers";
            lblContactTeacherFirstName.Text = "Firstname";
            lblContactTeacherLastName.Text = "Lastname";

            switch (GlobalUMSVariables.Convert_LanguageTypes_To_LanguageCodes(UserVariablesObject.LanguageID))
            {
                case ELDANOR.Common.LanguageCodes.Danish_Denmark:
                    lblContactTeacherHeader.Text = "Kontakt lærere";
                    lblContactTeacherFirstName.Text = "Fornavn";
                    lblContactTeacherLastName.Text = "Efternavn";
                    break;
                case ELDANOR.Common.LanguageCodes.German_Germany:
                    lblContactTeacherHeader.Text = "Kontakt zu Lehrern";
                    lblContactTeacherFirstName.Text = "Vorname";
                    lblContactTeacherLastName.Text = "Nachname";
                    break;
                case ELDANOR.Common.LanguageCodes.Norwegian_Norway:
                case ELDANOR.Common.LanguageCodes.Norwegian_Bokmål_Norway:
                    lblContactTeacherHeader.Text = "Kontakt lærere";
                    lblContactTeacherFirstName.Text = "Fornavn";
                    lblContactTeacherLastName.Text = "Etternavn";
                    break;
                case ELDANOR.Common.LanguageCodes.Faroese_FaroeIslands:
                    lblContactTeacherHeader.Text = "Samband við lærarar";
                    lblContactTeacherFirstName.Text = "Fornavn";
                    lblContactTeacherLastName.Text = "Eftirnavn";
                    break;
            }

            btnTakePhoto.Text = "Take picture";
            btnSelectImage.Text = "Select picture";

            // RADWINDOW - FILE UPLOAD OR MANUAL PHOTO IMPLEMENTATION
            startbuttonText.InnerText = "Take picture";
            clearPhotoText.InnerText = "Take new picture";
            showOverlayText.InnerText = "Show overlay";
            closeCameraWindowText.InnerText = "Close";
            camNotFound.InnerText = "Webcam not found";
            btnUsePhoto.Text = "Accept picture";

            // Defaults for the empty registration-number case. ShowErrorHandlerParking replaces
            // lblErrorDescription with its own message before the error window is shown.
            lblErrorHeadline.Text = "Error";
            lblErrorDescription.Text = "No regnumber entered.";

            switch (GlobalUMSVariables.Convert_LanguageTypes_To_LanguageCodes(UserVariablesObject.LanguageID))
            {
                case ELDANOR.Common.LanguageCodes.Danish_Denmark:
                    lblEmployeeNoteHeader.Text = "Medarbejdernote";
                    btnTakePhoto.Text = "Tag billede";
                    btnSelectImage.Text = "Vælg billede";

                    // RADWINDOW - FILE UPLOAD OR MANUAL PHOTO IMPLEMENTATION
                    startbuttonText.InnerText = "Tag billede";
                    clearPhotoText.InnerText = "Tag nyt billede";
                    showOverlayText.InnerText = "Vis overlay";
                    closeCameraWindowText.InnerText = "Luk";
                    camNotFound.InnerText = "Webcam ikke fundet";
                    btnUsePhoto.Text = "Godkend billede";

                    lblErrorHeadline.Text = "Der er opstået en fejl";
                    lblErrorDescription.Text = "Der blev ikke indtastet en nummerplade.";
                    break;
                case ELDANOR.Common.LanguageCodes.German_Germany:
                    lblEmployeeNoteHeader.Text = "Mitarbeiternotiz";
                    btnTakePhoto.Text = "Ein Foto machen";
                    btnSelectImage.Text = "Bild auswählen";

                    // RADWINDOW - FILE UPLOAD OR MANUAL PHOTO IMPLEMENTATION
                    startbuttonText.InnerText = "Ein Foto machen";
                    clearPhotoText.InnerText = "Ein neues Bild aufnehmen";
                    showOverlayText.InnerText = "Overlay anzeigen";
                    closeCameraWindowText.InnerText = "Schließen";
                    camNotFound.InnerText = "Webcam nicht gefunden";
                    btnUsePhoto.Text = "Bild akzeptieren";

                    lblErrorHeadline.Text = "Fehler";
                    lblErrorDescription.Text = "Keine Registrierungsnummer eingegeben.";
                    break;
                case ELDANOR.Common.LanguageCodes.Norwegian_Norway:
                case ELDANOR.Common.LanguageCodes.Norwegian_Bokmål_Norway:
                    lblEmployeeNoteHeader.Text = "Ansattmerknad";
                    btnTakePhoto.Text = "Ta et bilde";
                    btnSelectImage.Text = "Velg bilde";

                    // RADWINDOW - FILE UPLOAD OR MANUAL PHOTO IMPLEMENTATION
                    startbuttonText.InnerText = "Ta et bilde";
                    clearPhotoText.InnerText = "Ta et nytt bilde";
                    showOverlayText.InnerText = "Vis overlegg";
                    closeCameraWindowText.InnerText = "Lukke";
                    camNotFound.InnerText = "Webkamera ikke funnet";
                    btnUsePhoto.Text = "Godta bildet";

                    lblErrorHeadline.Text = "Feil";
                    lblErrorDescription.Text = "Ingen regnnummer angitt.";
                    break;
                case ELDANOR.Common.LanguageCodes.Faroese_FaroeIslands:
                    lblEmployeeNoteHeader.Text = "Starvsfólkaviðmerking";
                    btnTakePhoto.Text = "Tak mynd";
                    btnSelectImage.Text = "Vel mynd";

                    // RADWINDOW - FILE UPLOAD OR MANUAL PHOTO IMPLEMENTATION
                    startbuttonText.InnerText = "Tak eina mynd";
                    clearPhotoText.InnerText = "Tak eina nýggja mynd";
                    showOverlayText.InnerText = "Vís yvirlag";
                    closeCameraWindowText.InnerText = "Lata aftur";
                    camNotFound.InnerText = "Vevmyndatól ikki funnið";
                    btnUsePhoto.Text = "Góðtaka mynd";

                    lblErrorHeadline.Text = "Feilur";
                    lblErrorDescription.Text = "Einki endurnummar er skrivað inn.";
                    break;
            }
        }
        /// <summary>
        /// Decides which optional contact rows appear and sets the forwarding status line. All four
        /// rows start hidden, so only the tests below can show them. In edit mode the status line
        /// is hidden, and the method returns before setting it.
        /// </summary>
        private void ShowHideHeaders(UserVariables UserVariablesObject, List<AdminSystems> adminSystem)
        {
            WorkMobilePhoneRow.Visible = false;
            PhoneNumberRow.Visible = false;
            WorkPhoneNumberRow.Visible = false;
            MailForwardRow.Visible = false;

            // Only UserinfoMailSetting 1 shows the forwarding row.
            if (UserVariablesObject.UserinfoMailSetting == 1)
            {
                MailForwardRow.Visible = (true);
            }

            // Home phone shows for Userinfo or SOLTENIAAdmin users. The two work numbers show only
            // when such a user is also an employee.
            if (adminSystem.Contains(AdminSystems.Userinfo) || adminSystem.Contains(AdminSystems.SOLTENIAAdmin))
            {
                PhoneNumberRow.Visible = true;
                if (UserVariablesObject.UserType == "employee")
                {
                    WorkPhoneNumberRow.Visible = true;
                    WorkMobilePhoneRow.Visible = true;
                }
            }
            if (Convert.ToDouble(Request.QueryString["EditUserInfo"]) == 1)
            {
                lblRedirectEmail.Visible = false;
                return;
            }
            // The status reads "on" whenever a contact exists. "Off" needs a setting of at least 0
            // and a non-empty private-mail label. Otherwise the label keeps its markup text but is
            // still shown.
            if (UserVariablesObject.UserinfoMailContactExists)
            {
                lblRedirectEmail.Text = Global_asax.GetTranslationText("email_forwarding_is_on");
            }
            else if ((UserVariablesObject.UserinfoMailSetting >= 0) & !string.IsNullOrEmpty(lblPrivateMail.Text))
            {
                lblRedirectEmail.Text = Global_asax.GetTranslationText("email_forwarding_is_off");
            }
            RedirectSpacer.Visible = true;
            lblRedirectEmail.Visible = true;
        }
        /// <summary>
        /// Writes a script that reloads the top-level window's current URL with location.replace,
        /// which adds no history entry. When this page runs inside a frame, the whole host page
        /// reloads.
        /// </summary>
        private void CloseThisWindow()
        {
            Response.Write("<script>top.location.replace(top.location.href);</script>");
        }
        protected void CloseButton_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            CloseThisWindow();
        }

        protected void OKButton_Click(object sender, EventArgs e)
        {
            CloseThisWindow();
        }

        /// <summary>
        /// In edit mode the button reads the translated "save", and a click saves. Otherwise the
        /// click reloads the page with EditUserInfo=1. The test uses the current translation, so if
        /// the two texts ever differ, a click reopens edit mode instead of saving.
        /// </summary>
        protected async void EditUserInfoButton_Click(object sender, EventArgs e)
        {
            if (EditUserInfoButton.Text == Global_asax.GetTranslationText("save"))
            {
                await SaveInfo("userinfo");
                return;
            }
            else
            {
                Response.Redirect("StudentInfo.aspx?EditUserInfo=1", false);
                Context.ApplicationInstance.CompleteRequest();
            }
        }

        /// <summary>
        /// Saves the edited contact data. Only infoType "userinfo", compared without case, does
        /// anything; any other value just opens and closes a connection. The steps run in this
        /// order: pick MobilePhone, verify it through VerifyUserInfo, fill the remaining fields and
        /// decide on export. It then drops an unchanged MobilePhone, saves, sends a welcome SMS for
        /// a new number, writes mail-forwarding rows and redirects to view mode.
        /// </summary>
        public async Task SaveInfo(string infoType)
        {
            UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];
            using (SqlConnection localSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync(""))
            {
                if ((infoType.ToLower() == ("userinfo")))
                {
                    // Perform verification of Phone number
                    string strMobilePhoneTemp = "";
                    // The first ticked checkbox wins, in the order private mobile, work mobile,
                    // work phone, home phone. With none ticked, MobilePhone is an empty string. If
                    // both the private and home checkboxes are ticked, the private mobile is used.
                    if (chkPrivateMobileNumber.Checked)
                    {
                        strMobilePhoneTemp = txtPrivateMobileNumber.Text;
                    }
                    else if (chkWorkMobilePhone.Checked)
                    {
                        strMobilePhoneTemp = txtWorkMobilePhone.Text;
                    }
                    else if (chkWorkPhoneNumber.Checked)
                    {
                        strMobilePhoneTemp = txtWorkPhoneNumber.Text;
                    }
                    else if (chkPhoneNumber.Checked)
                    {
                        strMobilePhoneTemp = txtPhoneNumber.Text;
                    }

                    // Only the form values go into this temporary object. VerifyUserInfo receives
                    // it with the connection and returns the UserInfo that is saved.
                    var userInfoTemp = new UserInfo
                    {
                        MobilePhone = strMobilePhoneTemp,
                        PrivateMobilePhone = txtPrivateMobileNumber.Text,
                        WorkMobilePhone = txtWorkMobilePhone.Text,
                        WorkPhoneNumber = txtWorkPhoneNumber.Text,
                        PhoneNumber = txtPhoneNumber.Text,
                        PrivateMail = txtPrivateMail.Text,
                    };

                    Dallefen.Common.UserInfo userInfo = new();
                    try
                    {
                        userInfo = Global_asax.VerifyUserInfo(localSQLDBConnection, UserVariablesObject.UserName, userInfoTemp, UserVariablesObject);
                    }
                    catch (UMSException UMSEx)
                    {
                        // Every UMSException code, including the two phone-validation codes, ends
                        // the same way: its message goes into the bad-number dialog and nothing is
                        // saved.
                        if (UMSEx.ExceptionCode == UMSExceptionCode.AutoBlueOnePhoneValidationException)
                        {
                            BadNumberTextLbl.Text = UMSEx.Message;
                            BadNumberDialog.Show();
                            return;
                        }

                        if (UMSEx.ExceptionCode == UMSExceptionCode.EasyTextPhoneValidationException)
                        {
                            BadNumberTextLbl.Text = UMSEx.Message;
                            BadNumberDialog.Show();
                            return;
                        }

                        BadNumberTextLbl.Text = UMSEx.Message;
                        BadNumberDialog.Show();
                        return;
                    }
                    catch (Exception ex)
                    {
                        // Any other exception also aborts the save and shows its message.
                        BadNumberTextLbl.Text = ex.Message;
                    BadNumberDialog.Show();
                    return;
                }
                // Identity, language and the opt-out come from the session and the form, not from
                // VerifyUserInfo's result. Any user type other than employee, for example teacher,
                // is saved as student.
                userInfo.Username = UserVariablesObject.UserName;
                userInfo.Domain = UserVariablesObject.Domain;
                userInfo.NeverReceiveSMS = chkDontAllowSms.Checked;
                userInfo.LanguageID = UserVariablesObject.LanguageID;
                userInfo.UserType = UserVariablesObject.UserType == "employee" ? UserTypes.employee : UserTypes.student;

                // Stored only when the setting is shown. Otherwise PicturePrivacySetting keeps the
                // value VerifyUserInfo returned.
                if (UserVariablesObject.ShowPicturePrivacySetting)
                {
                    userInfo.PicturePrivacySetting = Convert.ToInt32(ddlStudentPicturePrivacy.SelectedValue);
                }

                // Export starts from the site license. It is turned off again when the user has
                // none of the Toptimizer, Userinfo and SOLTENIAAdmin admin systems, and without
                // the license it stays false.
                var ExportUserInfoToAdminSystem = Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].ExportUserInfoToAdminSystemLicense;
                if (Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].ExportUserInfoToAdminSystemLicense)
                {
                    List<AdminSystems> AdminSystemIDs = await Global_asax.userManagement.GetAdminSystems(UserVariablesObject.UserName);

                    if (!AdminSystemIDs.Contains(AdminSystems.Toptimizer)
                        && !AdminSystemIDs.Contains(AdminSystems.Userinfo)
                        && !AdminSystemIDs.Contains(AdminSystems.SOLTENIAAdmin))
                    {
                        ExportUserInfoToAdminSystem = false;
                    }
                }

                // The number in use before the save, taken from GetPhoneNumbers. A missing record
                // or number counts as "".
                var OldUserDetails = (await Global_asax.GetPhoneNumbers(new() { UserVariablesObject.UserName })).FirstOrDefault();
                string oldMobilePhone = OldUserDetails?.MobilePhone ?? "";
                // An unchanged number is cleared to null before saving, which also keeps the
                // welcome SMS below from being sent. With an old number of "12345678", a new value
                // of "12345678" becomes null and sends nothing. A new value of "87654321" is kept
                // and triggers the SMS unless the opt-out is ticked.
                if (oldMobilePhone == userInfo.MobilePhone)
                {
                    userInfo.MobilePhone = null;
                }

                await userInfo.SaveInfo(userInfo, localSQLDBConnection, ExportUserInfoToAdminSystem);

                // Sent only for a non-blank number that differs from the old one, and only when
                // the user has not opted out of SMS.
                if (!string.IsNullOrWhiteSpace(userInfo.MobilePhone) && oldMobilePhone != userInfo.MobilePhone && !chkDontAllowSms.Checked)
                {
                    // The US welcome text is the default; Danish users get the DK text.
                    var SMSMessage = Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].SMSWelComeMessageUS;

                    if (UserVariablesObject.LanguageID == LanguageTypes.Danish)
                    {
                        SMSMessage = Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].SMSWelComeMessageDK;
                    }

                    // The SMS is addressed from and to the user's own name and domain and tied to
                    // the site's general settings id.
                    ELDANOR.Common.SMS.SMS sms = new ELDANOR.Common.SMS.SMS()
                    {
                        SendToPhone = userInfo.PrivateMobilePhone,
                        Message = SMSMessage,
                        ModemType = Global_asax.SMSSettings.ModemType,

                        SendToUserName = UserVariablesObject.UserName,
                        SendToDomain = UserVariablesObject.Domain,

                        SendFromUserName = UserVariablesObject.UserName,
                        SendFromDomain = UserVariablesObject.Domain,

                        WhenSubmitted = DateTime.Now,
                        AllowAnswerBack = false,
                        Confidential = false,
                        EntryType = ELDANOR.Common.SMS.EntryTypes.Normal_SMSEntry,

                        UMSWebGeneralSettings_ID = Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].UMSWebGeneralSettings_ID
                    };
                    // On success, the gateway's id, the SentToSMSGateway status and the send time
                    // are written to the SMS log.
                    try
                    {
                        var SMS_ID = await Global_asax.SMS.SendSMS2User(Global_asax.SMSSettings, sms);
                        sms.SMS_ID = SMS_ID;
                        sms.Status = ELDANOR.Common.SMS.SMSStatus.SentToSMSGateway;
                        sms.WhenSent = DateTime.Now;
                        await Global_asax.SMS.WriteSMS2Log(Global_asax.SMSSettings, sms);
                    }

                    // Should there be a failed to send SMS
                    catch (UMSException UMSEx)
                    {
                        // A send failure never aborts the save. An unknown number is logged as
                        // FailedToSendSMS, and a number blocked in the modem is not logged again
                        // here. Every other error is logged as NotSubmittedToDatabase.
                        if (UMSEx.ExceptionCode == UMSExceptionCode.SMS_NumberDoesntExist)
                        {
                            sms.Status = ELDANOR.Common.SMS.SMSStatus.FailedToSendSMS;
                            await Global_asax.SMS.WriteSMS2Log(Global_asax.SMSSettings, sms);
                        }
                        else if (UMSEx.ExceptionCode == UMSExceptionCode.SMS_NumberIsBlockedInModem)
                        { //Do nothing as it is already logged
                        }
                        else
                        {
                            sms.Status = ELDANOR.Common.SMS.SMSStatus.NotSubmittedToDatabase;
                            await Global_asax.SMS.WriteSMS2Log(Global_asax.SMSSettings, sms);
                        }
                    }
                    catch (Exception)
                    {
                        sms.Status = ELDANOR.Common.SMS.SMSStatus.NotSubmittedToDatabase;
                        await Global_asax.SMS.WriteSMS2Log(Global_asax.SMSSettings, sms);
                    }
                }

                // Forwarding rows are written only when the setting is at least 0, a private mail
                // is present and the checkbox differs from UserinfoMailContactExists, so an
                // unchanged checkbox writes nothing. The SQL always starts by deleting the
                // MailForwardings rows for this user name and domain.
                if (UserVariablesObject.UserinfoMailSetting >= 0 && !string.IsNullOrWhiteSpace(userInfo.PrivateMail) && (chkForwardEmail.Checked != UserVariablesObject.UserinfoMailContactExists))
                {
                    string strForwardMailSql = "DELETE FROM MailForwardings WHERE UserName = @UserName AND Domain = @Domain" + @"
";
                    // A ticked box or a setting of 0 means forwarding should exist.
                    if (chkForwardEmail.Checked || UserVariablesObject.UserinfoMailSetting == 0)
                    {
                        // The checkbox must differ from the existing state, so this branch is
                        // reached only with a setting of 0 and an unticked box. It queues removal
                        // of the old address and creation of the new one.
                        if (UserVariablesObject.UserinfoMailContactExists)
                        {
                            strForwardMailSql += @"
INSERT INTO MailForwardings (UserName, Domain, Email, CreateForwarding, DeleteForwarding)
VALUES (@UserName, @Domain, @OldEmail, 'false', 'true')

INSERT INTO MailForwardings (UserName, Domain, Email, CreateForwarding, DeleteForwarding)
VALUES (@UserName, @Domain, @NewEmail, 'true', 'false')
";
                        }
                        else if (!string.IsNullOrWhiteSpace(userInfo.PrivateMail))
                        {
                            // With no existing contact, only a creation row for the new address is
                            // queued.
                            strForwardMailSql += @"
INSERT INTO MailForwardings (UserName, Domain, Email, CreateForwarding, DeleteForwarding)
VALUES (@UserName, @Domain, @NewEmail, 'true', 'false')
";
                        }
                    }
                    else
                    {
                        // Forwarding is being turned off. A removal row for the loaded address is
                        // queued when one was loaded; otherwise only the delete runs.
                        if (Session["OldEmailAddress"].ToString() != "" && !string.IsNullOrWhiteSpace(userInfo.PrivateMail))
                        {
                            strForwardMailSql += @"
INSERT INTO MailForwardings (UserName, Domain, Email, CreateForwarding, DeleteForwarding)
VALUES (@UserName, @Domain, @OldEmail, 'false', 'true')
";
                        }
                    }

                    // All four parameters are added whatever text was built. OldEmail is the
                    // address stored in Session at load time, and NewEmail is the saved private
                    // mail.
                    SqlCommand sqlCmd = new SqlCommand(strForwardMailSql, localSQLDBConnection);
                    sqlCmd.Parameters.AddWithValue("UserName", UserVariablesObject.UserName ?? "");
                    sqlCmd.Parameters.AddWithValue("Domain", UserVariablesObject.Domain ?? "");
                    sqlCmd.Parameters.AddWithValue("OldEmail", Convert.ToString(Session["OldEmailAddress"]));
                    sqlCmd.Parameters.AddWithValue("NewEmail", userInfo.PrivateMail);
                    await sqlCmd.ExecuteNonQueryAsync();

                    // The session's UserVariables flag is set to the state just requested, so a
                    // later save compares against it.
                    if (chkForwardEmail.Checked || UserVariablesObject.UserinfoMailSetting == 0)
                    {
                        UserVariablesObject.UserinfoMailContactExists = true;
                    }
                    else
                    {
                        UserVariablesObject.UserinfoMailContactExists = false;
                    }
                }

                // A fresh load resets JegHaderSessions to false. After an upload handler sets it
                // to true, saves stay on this response instead of redirecting to EditUserInfo=0,
                // until the page is loaded fresh again.
                if (!(bool)Session["JegHaderSessions"])
                {
                    Response.Redirect("StudentInfo.aspx?EditUserInfo=0", false);
                    Context.ApplicationInstance.CompleteRequest();
                }
            }
            }
        }

        protected void OKWarning_Click(object sender, EventArgs e)
        {
            useraccept.Checked = true;
        }

        /// <summary>
        /// EditUserInfo=0 parses to 0, so the page loads again in view mode without the unsaved
        /// edits.
        /// </summary>
        protected void CancelEditUserInfoButton_Click(object sender, EventArgs e)
        {
            Response.Redirect("StudentInfo.aspx?EditUserInfo=0", false);
            Context.ApplicationInstance.CompleteRequest();
        }



        /// <summary>
        /// Selects the pane with the given ID in the InfoHolder accordion. Hidden panes are skipped
        /// when counting, so the index is the pane's position among visible panes. With panes A, B
        /// (hidden) and ParkingPanel, it selects index 1. A missing or hidden pane leaves the
        /// selection unchanged.
        /// </summary>
        private void SetActiveAccordian(string PaneID)
        {
            int activeIndex = 0;
            foreach (AjaxControlToolkit.AccordionPane item in InfoHolder.Panes)
            {
                if (!item.Visible)
                {
                    continue;
                }
                // The ?? "" lets a null ID compare as an empty string instead of failing.
                if ((item.ID ?? "") == (PaneID ?? ""))
                {
                    InfoHolder.SelectedIndex = activeIndex;
                    break;
                }
                activeIndex++;
            }
        }
        /// <summary>
        /// Fills lblErrorDescription for a parking error and shows the error window in place of the
        /// registration dialog. The exception's message is the default. Most codes replace it with
        /// an English sentence, then with a Danish, German, Norwegian or Faroese one when that is
        /// the user's language.
        /// </summary>
        private void ShowErrorHandlerParking(UMSException umsException)
        {
            var UserVariablesObject = (UserVariables)Session["UserVariables"];
            // The parking place name from the exception's Data, or "" when there is none.
            string parkingplace = Convert.ToString(umsException.Data["parkingPlace"]);
            lblErrorDescription.Text = "Unknown error";

            lblErrorDescription.Text = umsException.Message;
            switch (umsException.ExceptionCode)
            {
                // This case ends with the exception's own message.
                case UMSExceptionCode.YouHaveNoRole:
                    lblErrorDescription.Text = "Access denied.";
                    lblErrorDescription.Text = umsException.Message;
                    break;
                case UMSExceptionCode.ParkingAlreadyCreated:
                    lblErrorDescription.Text = "The reg number is already in use.";

                    switch (GlobalUMSVariables.Convert_LanguageTypes_To_LanguageCodes(UserVariablesObject.LanguageID))
                    {
                        case ELDANOR.Common.LanguageCodes.Danish_Denmark:
                            lblErrorDescription.Text = "Nummerpladen findes allerede i systemet.";
                            break;
                        case ELDANOR.Common.LanguageCodes.German_Germany:
                            lblErrorDescription.Text = "Die Registrierungsnummer wird bereits verwendet.";
                            break;
                        case ELDANOR.Common.LanguageCodes.Norwegian_Norway:
                        case ELDANOR.Common.LanguageCodes.Norwegian_Bokmål_Norway:
                            lblErrorDescription.Text = "Reg-nummeret er allerede i bruk.";
                            break;
                        case ELDANOR.Common.LanguageCodes.Faroese_FaroeIslands:
                            lblErrorDescription.Text = "Reg-nummarið er longu í nýtslu.";
                            break;
                    }
                    break;
                case UMSExceptionCode.FailedToCreateLicensePlate:
                    lblErrorDescription.Text = "Parkingpermit could not be created.";
                    switch (GlobalUMSVariables.Convert_LanguageTypes_To_LanguageCodes(UserVariablesObject.LanguageID))
                    {
                        case ELDANOR.Common.LanguageCodes.Danish_Denmark:
                            lblErrorDescription.Text = "Nummerpladen kunne ikke oprettes.";
                            break;
                        case ELDANOR.Common.LanguageCodes.German_Germany:
                            lblErrorDescription.Text = "Die Parkerlaubnis konnte nicht erstellt werden.";
                            break;
                        case ELDANOR.Common.LanguageCodes.Norwegian_Norway:
                        case ELDANOR.Common.LanguageCodes.Norwegian_Bokmål_Norway:
                            lblErrorDescription.Text = "Parkeringstillatelsen kunne ikke opprettes.";
                            break;
                        case ELDANOR.Common.LanguageCodes.Faroese_FaroeIslands:
                            lblErrorDescription.Text = "Parkeringsloyvið kundi ikki gerast.";
                            break;
                    }
                    break;
                // This case keeps the exception's message after the translated sentence, separated
                // by two line breaks.
                case UMSExceptionCode.ParkingRegNumberIssue:
                    lblErrorDescription.Text = "Parkingpermit could not be created.";
                    switch (GlobalUMSVariables.Convert_LanguageTypes_To_LanguageCodes(UserVariablesObject.LanguageID))
                    {
                        case ELDANOR.Common.LanguageCodes.Danish_Denmark:
                            lblErrorDescription.Text = "Nummerpladen kunne ikke oprettes.";
                            break;
                        case ELDANOR.Common.LanguageCodes.German_Germany:
                            lblErrorDescription.Text = "Die Parkerlaubnis konnte nicht erstellt werden.";
                            break;
                        case ELDANOR.Common.LanguageCodes.Norwegian_Norway:
                        case ELDANOR.Common.LanguageCodes.Norwegian_Bokmål_Norway:
                            lblErrorDescription.Text = "Parkeringstillatelsen kunne ikke opprettes.";
                            break;
                        case ELDANOR.Common.LanguageCodes.Faroese_FaroeIslands:
                            lblErrorDescription.Text = "Parkeringsloyvið kundi ikki gerast.";
                            break;
                    }
                    lblErrorDescription.Text += "<br><br>" + umsException.Message;
                    break;
                case UMSExceptionCode.YouHaveReachedMax_x_Parkinglicenses:
                    lblErrorDescription.Text = "The reg number could not be created as you already have entered the maximum of parkingpermits.";
                    switch (GlobalUMSVariables.Convert_LanguageTypes_To_LanguageCodes(UserVariablesObject.LanguageID))
                    {
                        case ELDANOR.Common.LanguageCodes.Danish_Denmark:
                            lblErrorDescription.Text = "Nummerpladen kunne ikke oprettes da du allerede har nået dit tilladt antal nummerplader.";
                            break;
                        case ELDANOR.Common.LanguageCodes.German_Germany:
                            lblErrorDescription.Text = "Die Registrierungsnummer konnte nicht erstellt werden, da Sie bereits die maximale Anzahl an Parkerlaubnissen eingegeben haben.";
                            break;
                        case ELDANOR.Common.LanguageCodes.Norwegian_Norway:
                        case ELDANOR.Common.LanguageCodes.Norwegian_Bokmål_Norway:
                            lblErrorDescription.Text = "Reg-nummeret kunne ikke opprettes da du allerede har angitt maksimalt antall parkeringstillatelser.";
                            break;
                        case ELDANOR.Common.LanguageCodes.Faroese_FaroeIslands:
                            lblErrorDescription.Text = "Reg nummarið kundi ikki gerast, tí tú longu hevur skrivað hámarkið av parkeringsloyvum.";
                            break;
                    }
                    break;
                // Here the texts are appended to the exception's message instead of replacing it,
                // and they name the place when Data has a parkingPlace entry.
                case UMSExceptionCode.parkingRegNumberNotUniqueException:
                    if (umsException.Data.Contains("parkingPlace"))
                    {
                        lblErrorDescription.Text += $"The reg number is already assigned to: {parkingplace}.";
                    }
                    else
                    {
                        lblErrorDescription.Text += "The reg number is already assigned one or more systems.";
                    }
                    switch (GlobalUMSVariables.Convert_LanguageTypes_To_LanguageCodes(UserVariablesObject.LanguageID))
                    {
                        case ELDANOR.Common.LanguageCodes.Danish_Denmark:
                            if (umsException.Data.Contains("parkingPlace"))
                            {
                                lblErrorDescription.Text += $"Nummerpladen eksister allerede på parkeringspladsen: {parkingplace}.";
                            }
                            else
                            {
                                lblErrorDescription.Text += "Nummerpladen eksister allerede på én eller flere parkeringspladser.";
                            }
                            break;
                        case ELDANOR.Common.LanguageCodes.German_Germany:
                            if (umsException.Data.Contains("parkingPlace"))
                            {
                                lblErrorDescription.Text += $"Die Registrierungsnummer ist bereits zugewiesen an: {parkingplace}.";
                            }
                            else
                            {
                                lblErrorDescription.Text += "Die Registrierungsnummer ist bereits einem oder mehreren Systemen zugewiesen.";
                            }
                            break;
                        case ELDANOR.Common.LanguageCodes.Norwegian_Norway:
                        case ELDANOR.Common.LanguageCodes.Norwegian_Bokmål_Norway:
                            if (umsException.Data.Contains("parkingPlace"))
                            {
                                lblErrorDescription.Text += $"Reg-nummeret er allerede tildelt: {parkingplace}.";
                            }
                            else
                            {
                                lblErrorDescription.Text += "Reg-nummeret er allerede tildelt ett eller flere systemer.";
                            }
                            break;
                        case ELDANOR.Common.LanguageCodes.Faroese_FaroeIslands:
                            if (umsException.Data.Contains("parkingPlace"))
                            {
                                lblErrorDescription.Text += $"Reg-nummarið er longu tilskilað: {parkingplace}.";
                            }
                            else
                            {
                                lblErrorDescription.Text += "Reg-nummarið er longu tilskilað einari ella fleiri skipanum.";
                            }
                            break;
                    }

                    lblErrorDescription.Text += Environment.NewLine;
                    break;
                case UMSExceptionCode.emptyParkingListException:
                    lblErrorDescription.Text = "No system selected.";
                    switch (GlobalUMSVariables.Convert_LanguageTypes_To_LanguageCodes(UserVariablesObject.LanguageID))
                    {
                        case ELDANOR.Common.LanguageCodes.Danish_Denmark:
                            lblErrorDescription.Text = "Der blev ikke valgt et system";
                            break;
                        case ELDANOR.Common.LanguageCodes.German_Germany:
                            lblErrorDescription.Text = "Kein System ausgewählt.";
                            break;
                        case ELDANOR.Common.LanguageCodes.Norwegian_Norway:
                        case ELDANOR.Common.LanguageCodes.Norwegian_Bokmål_Norway:
                            lblErrorDescription.Text = "Ingen system valgt.";
                            break;
                        case ELDANOR.Common.LanguageCodes.Faroese_FaroeIslands:
                            lblErrorDescription.Text = "Eingin skipan er vald.";
                            break;
                    }
                    break;
                // NoLicensePlateException keeps the exception's message as set above.
                case UMSExceptionCode.NoLicensePlateException:
                    break;
            }
            // RegNoDialog is hidden first, so the error window takes its place.
            RegNoDialog.Hide();
            ShowError.Show();
        }
        /// <summary>
        /// Fills the parking pane. The place dropdown lists only places with room for another
        /// plate, and the table lists every plate the user has. CanCreateModernParking runs first,
        /// which refreshes the plate count in Session and sets the create link's visibility.
        /// </summary>
        private async Task LoadParkingInfo()
        {
            // The link is reset before CanCreateModernParking decides whether it shows again.
            // Clearing the list keeps places from being added twice.
            createNewParkingLink.Visible = false;
            ddlSystem.Items.Clear();

            var ableToCreate = await CanCreateModernParking();
            var parkingPlaces = ableToCreate.Item2;
            var UserVariablesObject = (UserVariables)Session["UserVariables"];
            using var connection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("");
            var parking = new ELDANOR.Data.Controllers.Parking.ModernParking.ModernParking(connection);
            var plates = await parking.GetParkingPlates((int)UserVariablesObject.SLI_ID);

            // load parking systems
            foreach (var place in parkingPlaces)
            {
                // A place is offered while the user has fewer plates on it than its
                // MaxLicensePlates. With a maximum of 2, one plate there keeps the place in the
                // list, and two plates remove it.
                if (place.MaxLicensePlates > plates.Count(x => x.PlaceID == place.ID))
                {
                    ddlSystem.Items.Add(new ListItem()
                    {
                        Value = place.ID.ToString(),
                        Text = place.Description
                    });
                }
            }

            foreach (var data in plates)
            {
                TableCell col1 = new TableCell()
                {
                    Text = data.LicensePlate,
                    CssClass = "ActivityTableCell padding-bottom"
                };

                // A plate not yet created shows the translated waiting text.
                TableCell col2 = new TableCell()
                {
                    CssClass = "ActivityTableCell padding-bottom",
                    Text = data.WhenCreated?.ToString() ?? Global_asax.GetTranslationText("Waiting_for_creation")
                };
                TableCell col3 = new TableCell()
                {
                    CssClass = "ActivityTableCell padding-bottom"
                };
                // A pending update shows the waiting text, a plain update shows its time, and a
                // plate never updated gets an empty cell.
                if (data.WhenUpdated != null && data.NeedToBeUpdated)
                {
                    col3.Text = Global_asax.GetTranslationText("Waiting_for_update");
                }
                else if (data.WhenUpdated != null)
                {
                    col3.Text = data.WhenUpdated.ToString();
                }

                TableCell col4 = new TableCell()
                {
                    Text = data.ParkingPlaceDescription,
                    CssClass = "ActivityTableCell padding-bottom"
                };

                // The delete link reloads this page with the plate's id in DeleteParking, which
                // Page_Load turns into the confirmation dialog.
                TableCell col5 = new TableCell()
                {
                    CssClass = "ActivityTableCell center padding-bottom",
                    Text = $"<a class='parking-link' href='StudentInfo.aspx?DeleteParking={data.ID}'>{Global_asax.GetTranslationText("delete")}</a>"
                };

                TableRow row = new TableRow();
                row.Cells.Add(col1);
                row.Cells.Add(col2);
                row.Cells.Add(col3);
                row.Cells.Add(col4);
                row.Cells.Add(col5);
                ParkingTable.Rows.Add(row);
            }
        }

        /// <summary>
        /// Carries out a delete queued by Page_Load, and only when Session action is "delete". It
        /// looks the stored id up among the plates of this user's SLI_ID and throws
        /// RecordNotFoundError when the id is not there, so only the user's own plates reach
        /// DeleteLicensePlate. A non-numeric id throws FormatException from Convert.ToInt32.
        /// </summary>
        protected async void btnConfirmAccept_Click(object sender, EventArgs e)
        {

            if (Session["action"] != null && Session["action"].ToString() == "delete")
            {
                string id = Convert.ToString(Session["actionid"]);
                if (!string.IsNullOrWhiteSpace(id))
                {
                    var UserVariablesObject = (UserVariables)Session["UserVariables"];
                    using (var connection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync(""))
                    {
                        var sys = new ELDANOR.Data.Controllers.Parking.ModernParking.ModernParking(connection);
                        var plate = (await sys.GetParkingPlates((int)UserVariablesObject.SLI_ID)).FirstOrDefault(p => p.ID == Convert.ToInt32(id));
                        if (plate == null)
                        {
                            throw new UMSException("License plate not found", UMSExceptionCode.RecordNotFoundError);
                        }
                        await sys.DeleteLicensePlate(Global_asax.userManagement.Encryption, Global_asax.userManagement.LoginSaltBytes, (int)UserVariablesObject.SLI_ID, plate);
                    }
                }
                // actionid is cleared, so a repeated confirm finds nothing to delete, and the
                // plate count is refreshed. The redirect drops DeleteParking from the URL, so the
                // dialog does not open again.
                Session["actionid"] = "";
                await UpdateModernLicensesForUser();
                Response.Redirect("StudentInfo.aspx?y=n", false);
                Context.ApplicationInstance.CompleteRequest();
            }
        }
        /// <summary>
        /// Creates a plate from txtRegNo on the chosen place. A blank entry shows the
        /// NoLicensePlateException error without trying. Users without HasParking fall through with
        /// nothing saved and are still redirected. Errors are logged and shown through
        /// ShowErrorHandlerParking, and the finally block refreshes the plate count and re-enables
        /// the save button on every path.
        /// </summary>
        protected async void btnSaveRegNo_Click(object sender, EventArgs e)
        {
            if (string.IsNullOrWhiteSpace(txtRegNo.Text))
            {
                ShowErrorHandlerParking(new UMSException()
                {
                    ExceptionCode = UMSExceptionCode.NoLicensePlateException
                });
                return;
            }

            try
            {

                var UserVariablesObject = (UserVariables)Session["UserVariables"];
                if (UserVariablesObject.HasParking)
                {
                    // CanCreateModernParking refreshes the count first, so the limit is checked
                    // against the current number of plates.
                    var ableToCreate = (await CanCreateModernParking());
                    if (!ableToCreate.Item1)
                    {
                        throw new UMSException("You have reached the maximum available parking registrations", UMSExceptionCode.YouHaveReachedMax_x_Parkinglicenses);
                    }
                    // With an empty dropdown, SelectedItem is null and the resulting exception is
                    // reported as UnknownError by the general catch. An id missing from the user's
                    // places fails the same way when place is dereferenced.
                    int ParkingPlace_ID = Convert.ToInt32(ddlSystem.SelectedItem.Value);
                    using (var connection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync(""))
                    {
                        var sys = new ELDANOR.Data.Controllers.Parking.ModernParking.ModernParking(connection);
                        var place = (await sys.GetParkingPlaces((int)UserVariablesObject.SLI_ID)).FirstOrDefault(x => x.ID == ParkingPlace_ID);
                        // The plate takes System and ExternalParkingPlaceID from the chosen place
                        // and its mail address from GetMailForParking.
                        var plate = new ELDANOR.Data.Models.Parking.ParkingPlate()
                        {

                            System = place.System,
                            PlaceID = ParkingPlace_ID,
                            LicensePlate = txtRegNo.Text,
                            ExternalParkingPlaceID = place.ExternalParkingPlaceID,
                            Mail = await Global_asax.GetMailForParking((int)UserVariablesObject.SLI_ID, ParkingPlace_ID)
                        };
                        await sys.CreateLicensePlate(Global_asax.userManagement.Encryption, Global_asax.userManagement.LoginSaltBytes, (int)UserVariablesObject.SLI_ID, plate);
                    }
                }
            }
            catch (UMSException UMSEx)
            {
                Global_asax.objEventLog.WriteEntry($"({Global_asax.userManagement.GetActualAsyncMethodName(nameof(btnSaveRegNo_Click))}) Error = {UMSEx.Message}", System.Diagnostics.EventLogEntryType.Error);
                ShowErrorHandlerParking(UMSEx);
                return;
            }
            catch (Exception ex)
            {
                Global_asax.objEventLog.WriteEntry($"({Global_asax.userManagement.GetActualAsyncMethodName(nameof(btnSaveRegNo_Click))}) Error = {ex.Message}", System.Diagnostics.EventLogEntryType.Error);
                ShowErrorHandlerParking(new UMSException(ex.Message, UMSExceptionCode.UnknownError));
                return;
            }
            finally
            {
                // Runs before either catch's return completes, and before the success redirect.
                await UpdateModernLicensesForUser();
                btnSaveRegNo.Enabled = true;
            }
            Response.Redirect("StudentInfo.aspx?y=n", false);
            Context.ApplicationInstance.CompleteRequest();
        }

        /// <summary>
        /// Reloads with ShowParking, so the parking pane stays selected without reopening the
        /// dialog.
        /// </summary>
        protected void btnRegNoCancel_Click(object sender, EventArgs e)
        {
            Response.Redirect("StudentInfo.aspx?ShowParking=true", false);
            Context.ApplicationInstance.CompleteRequest();
        }

        /// <summary>
        /// Returns whether the user may add any plate, together with all places for the user's
        /// SLI_ID, and shows or hides the create link to match. The test compares each place's
        /// MaxLicensePlates with the user's total NumberOfParkingLicenses. With maxima of 1 and 3
        /// and two plates, 3 &gt; 2 makes the result true.
        /// </summary>
        private async Task<(bool, List<ELDANOR.Data.Models.Parking.ParkingPlace>)> CanCreateModernParking()
        {
            await UpdateModernLicensesForUser();

            var UserVariablesObject = (UserVariables)Session["UserVariables"];
            using var connection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("");

            var places = await new ELDANOR.Data.Controllers.Parking.ModernParking.ModernParking(connection).GetParkingPlaces((int)UserVariablesObject.SLI_ID);
            var show = places.Any(p => p.MaxLicensePlates > UserVariablesObject.NumberOfParkingLicenses);

            createNewParkingLink.Visible = show;
            return (show, places);
        }

        /// <summary>
        /// Recalculates the parking numbers on the session's UserVariables through
        /// CalculateNumberParkingPlates on a new Login page object, then stores the object in
        /// Session again.
        /// </summary>
        private async Task UpdateModernLicensesForUser()
        {
            var UserVariablesObject = (UserVariables)Session["UserVariables"];
            var loginPage = new FenvoRo.Login();
            using (var connection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync(""))
            {
                await loginPage.CalculateNumberParkingPlates(connection, UserVariablesObject);
            }
            Session["UserVariables"] = UserVariablesObject;
        }


        /// <summary>
        /// Saves the file from the async upload control under the selfie account. The file goes to
        /// TargetFolder, named by the CPR value or the user name plus .jpg, and SaveAs is told to
        /// overwrite an earlier picture. Impersonation ends in the finally block even when saving
        /// fails.
        /// </summary>
        protected void radUploadForm_FileUploaded(object sender, FileUploadedEventArgs e)
        {

            var UserVariablesObject = (UserVariables)Session["UserVariables"];
            var SelfieImageDomainAccount = Global_asax.userManagement.GetDomainAccount(Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].AppSelfieDomainAccounts_ID) ?? new DomainAccount();

            UserManagement.ImpersonateUser SelfieImageImpersonateUser = new UserManagement.ImpersonateUser(
            SelfieImageDomainAccount.Username,
            SelfieImageDomainAccount.Password,
            SelfieImageDomainAccount.Domain,
            ELDANOR.Common.Impersonation.LogonType.LOGON32_LOGON_NEW_CREDENTIALS
            );
            if (SelfieImageImpersonateUser != null)
            {

                try
                {
                if (Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].SavePicturesWithSSN)
                {
                    // The handler is synchronous, so GetCPR runs on the thread pool and is waited
                    // for. Its continuation then does not need the request context that this
                    // thread is blocking.
                    string cpr = Task.Run(async () => await Global_asax.GetCPR(UserVariablesObject.UserName)).GetAwaiter().GetResult();
                    e.File.SaveAs(radUploadForm.TargetFolder + cpr + ".jpg", true);
                }
                else
                {
                    e.File.SaveAs(radUploadForm.TargetFolder + UserVariablesObject.UserName + ".jpg", true);
                }
                }
                finally
                {
                SelfieImageImpersonateUser.Dispose();
                }
            }

            // Without auto-approval, a notification says the picture awaits approval.
            // JegHaderSessions is set, so later saves on this page skip their redirect.
            if (!Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].AppSelfieAutoApprovePictures)
            {
                // Danish users get the Danish text, and both other branches give the same English
                // text.
                RadNotification.Text = UserVariablesObject.LanguageID == LanguageTypes.Danish
                ? "Dit billede er blevet uploadet. Billedet bliver først aktivt, når det er blevet godkendt."
                : UserVariablesObject.LanguageID == LanguageTypes.English | UserVariablesObject.LanguageID == LanguageTypes.English_United_States
                ? "Your photo has been uploaded. The image will only become active once it has been approved."
                : "Your photo has been uploaded. The image will only become active once it has been approved.";
                RadNotification.VisibleTitlebar = false;
                RadNotification.ContentIcon = "";
                RadNotification.TitleIcon = "";
                Session["JegHaderSessions"] = true;
                RadNotification.Show();
            }
        }

        /// <summary>
        /// Saves a camera snapshot posted in aspPhoto as a data URL. A value equal to the fixed
        /// string below returns without saving. Otherwise the rest after the PNG prefix is decoded
        /// from base64 and passed to SaveSelfieImage with the user name and site id.
        /// </summary>
        protected void btnUsePhoto_Click(object sender, EventArgs e)
        {
            var UserVariablesObject = (UserVariables)Session["UserVariables"];
            //Check if camera is even available 
            if (aspPhoto.Value == "data:image/png;base64,iVBORw0KGgoAAAANSUhEUgAAASwAAACWCAYAAABkW7XSAAAEaUlEQVR4Xu3UAQkAMAwDwdW/k5rcYC4ergrCpWR29x5HgACBgMAYrEBLIhIg8AUMlkcgQCAjYLAyVQlKgIDB8gMECGQEDFamKkEJEDBYfoAAgYyAwcpUJSgBAgbLDxAgkBEwWJmqBCVAwGD5AQIEMgIGK1OVoAQIGCw/QIBARsBgZaoSlAABg+UHCBDICBisTFWCEiBgsPwAAQIZAYOVqUpQAgQMlh8gQCAjYLAyVQlKgIDB8gMECGQEDFamKkEJEDBYfoAAgYyAwcpUJSgBAgbLDxAgkBEwWJmqBCVAwGD5AQIEMgIGK1OVoAQIGCw/QIBARsBgZaoSlAABg+UHCBDICBisTFWCEiBgsPwAAQIZAYOVqUpQAgQMlh8gQCAjYLAyVQlKgIDB8gMECGQEDFamKkEJEDBYfoAAgYyAwcpUJSgBAgbLDxAgkBEwWJmqBCVAwGD5AQIEMgIGK1OVoAQIGCw/QIBARsBgZaoSlAABg+UHCBDICBisTFWCEiBgsPwAAQIZAYOVqUpQAgQMlh8gQCAjYLAyVQlKgIDB8gMECGQEDFamKkEJEDBYfoAAgYyAwcpUJSgBAgbLDxAgkBEwWJmqBCVAwGD5AQIEMgIGK1OVoAQIGCw/QIBARsBgZaoSlAABg+UHCBDICBisTFWCEiBgsPwAAQIZAYOVqUpQAgQMlh8gQCAjYLAyVQlKgIDB8gMECGQEDFamKkEJEDBYfoAAgYyAwcpUJSgBAgbLDxAgkBEwWJmqBCVAwGD5AQIEMgIGK1OVoAQIGCw/QIBARsBgZaoSlAABg+UHCBDICBisTFWCEiBgsPwAAQIZAYOVqUpQAgQMlh8gQCAjYLAyVQlKgIDB8gMECGQEDFamKkEJEDBYfoAAgYyAwcpUJSgBAgbLDxAgkBEwWJmqBCVAwGD5AQIEMgIGK1OVoAQIGCw/QIBARsBgZaoSlAABg+UHCBDICBisTFWCEiBgsPwAAQIZAYOVqUpQAgQMlh8gQCAjYLAyVQlKgIDB8gMECGQEDFamKkEJEDBYfoAAgYyAwcpUJSgBAgbLDxAgkBEwWJmqBCVAwGD5AQIEMgIGK1OVoAQIGCw/QIBARsBgZaoSlAABg+UHCBDICBisTFWCEiBgsPwAAQIZAYOVqUpQAgQMlh8gQCAjYLAyVQlKgIDB8gMECGQEDFamKkEJEDBYfoAAgYyAwcpUJSgBAgbLDxAgkBEwWJmqBCVAwGD5AQIEMgIGK1OVoAQIGCw/QIBARsBgZaoSlAABg+UHCBDICBisTFWCEiBgsPwAAQIZAYOVqUpQAgQMlh8gQCAjYLAyVQlKgIDB8gMECGQEDFamKkEJEDBYfoAAgYyAwcpUJSgBAgbLDxAgkBEwWJmqBCVAwGD5AQIEMgIGK1OVoAQIGCw/QIBARsBgZaoSlAABg+UHCBDICBisTFWCEiBgsPwAAQIZAYOVqUpQAgQMlh8gQCAjYLAyVQlKgIDB8gMECGQEDFamKkEJEHjr+8DkBQk1VgAAAABJRU5ErkJggg==")
            {
                //No photo is found. Camera is not available!
                return;
            }
            //Create image from canvas
            string _base64 = aspPhoto.Value.Replace("data:image/png;base64,", "");
            // Only the PNG prefix is removed, so a value with any other prefix makes
            // Convert.FromBase64String throw FormatException.
            byte[] binaryData = Convert.FromBase64String(_base64);
            // Waited for synchronously through the thread pool, as GetCPR is in the upload
            // handlers.
            Task.Run(async () => await Global_asax.SaveSelfieImage(binaryData, UserVariablesObject.UserName, UserVariablesObject.WebSiteID)).GetAwaiter().GetResult();

            if (!Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].AppSelfieAutoApprovePictures)
            {
                RadNotification1.Text = UserVariablesObject.LanguageID == LanguageTypes.Danish
                ? "Dit billede er blevet uploadet. Billedet bliver først aktivt, når det er blevet godkendt."
                : UserVariablesObject.LanguageID == LanguageTypes.English | UserVariablesObject.LanguageID == LanguageTypes.English_United_States
                ? "Your photo has been uploaded. The image will only become active once it has been approved."
                : "Your photo has been uploaded. The image will only become active once it has been approved.";
                RadNotification1.VisibleTitlebar = false;
                RadNotification1.ContentIcon = "";
                RadNotification1.TitleIcon = "";
                RadNotification1.Show();
            }
        }

        protected void btnTakePhoto_Click(object sender, EventArgs e)
        {
            // Opens the camera window in the browser by adding a call to the page's openWindow
            // script, with RadTakePhoto's client id, to the AJAX response.
            RadAjaxManager.GetCurrent(Page).ResponseScripts.Add("openWindow('" + RadTakePhoto.ClientID + "');");
        }


        /// <summary>
        /// Saves a picture picked in the plain FileUpload1 control to TargetFolder under the selfie
        /// account, keeping the uploaded extension. Any extension other than .jpg and .jpeg ends
        /// the handler after the impersonation is disposed.
        /// </summary>
        protected void uploadImageNew_Click(object sender, EventArgs e)
        {
            var UserVariablesObject = (UserVariables)Session["UserVariables"];
            if (FileUpload1.HasFile)
            {
                var SelfieImageDomainAccount = Global_asax.userManagement.GetDomainAccount(Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].AppSelfieDomainAccounts_ID) ?? new DomainAccount();

                UserManagement.ImpersonateUser SelfieImageImpersonateUser = new UserManagement.ImpersonateUser(
                SelfieImageDomainAccount.Username,
                SelfieImageDomainAccount.Password,
                SelfieImageDomainAccount.Domain,
                ELDANOR.Common.Impersonation.LogonType.LOGON32_LOGON_NEW_CREDENTIALS
                );
                if (SelfieImageImpersonateUser != null)
                {

                    string fileExtension = Path.GetExtension(FileUpload1.FileName);
                    // The extension check ignores case, so "PHOTO.JPG" passes and is saved as the
                    // name plus ".JPG".
                    if (!fileExtension.Equals(".jpg", StringComparison.OrdinalIgnoreCase) && !fileExtension.Equals(".jpeg", StringComparison.OrdinalIgnoreCase))
                    {
                        SelfieImageImpersonateUser.Dispose();
                        return;
                    }
                    if (Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].SavePicturesWithSSN)
                    {
                        string cpr = Task.Run(async () => await Global_asax.GetCPR(UserVariablesObject.UserName)).GetAwaiter().GetResult();
                        FileUpload1.SaveAs(radUploadForm.TargetFolder + cpr + fileExtension);
                    }
                    else
                    {
                        FileUpload1.SaveAs(radUploadForm.TargetFolder + UserVariablesObject.UserName + fileExtension);
                    }

                    SelfieImageImpersonateUser.Dispose();
                }
            }
            if (!Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].AppSelfieAutoApprovePictures)
            {
                RadNotification.Text = UserVariablesObject.LanguageID == LanguageTypes.Danish
                ? "Dit billede er blevet uploadet. Billedet bliver først aktivt, når det er blevet godkendt."
                : UserVariablesObject.LanguageID == LanguageTypes.English | UserVariablesObject.LanguageID == LanguageTypes.English_United_States
                ? "Your photo has been uploaded. The image will only become active once it has been approved."
                : "Your photo has been uploaded. The image will only become active once it has been approved.";
                RadNotification.VisibleTitlebar = false;
                RadNotification.ContentIcon = "";
                RadNotification.TitleIcon = "";
                Session["JegHaderSessions"] = true;
                RadNotification.Show();
            }
        }

        /// <summary>
        /// The label holds encoded text, so it is decoded before editing; otherwise "&amp;lt;"
        /// would appear in the text box instead of "&lt;".
        /// </summary>
        protected void btnCreateEmployeeNote_Click(object sender, EventArgs e)
        {
            txtEmployeeNote.Text = System.Web.HttpUtility.HtmlDecode(lblEmployeeNote.Text);
            EmployeeNoteDialog.Show();
        }

        /// <summary>
        /// Stores the note in UserInfo_Note1 of ActivitiesSMSPhoneNumbers. The UPDATE runs first,
        /// and when it changed no row a new row is inserted for the user, so one batch handles both
        /// new and existing users.
        /// </summary>
        protected void btnSaveEmployeeNote_Click(object sender, EventArgs e)
        {
            UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];
            string sql = @"
Update ActivitiesSMSPhoneNumbers Set UserInfo_Note1 = @Note1
Where UserName = @UserName
IF @@ROWCOUNT = 0
INSERT INTO ActivitiesSMSPhoneNumbers (UserName, UserInfo_Note1) Values (@UserName, @Note1)
";
            using (SqlConnection localSQLDBConnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling(""))
            {
                using (SqlCommand sqlCmd = new SqlCommand(sql, localSQLDBConnection))
                {
                    sqlCmd.Parameters.AddWithValue("UserName", UserVariablesObject.UserName);
                    sqlCmd.Parameters.AddWithValue("Note1", txtEmployeeNote.Text);
                    sqlCmd.ExecuteNonQuery();
                }
            }
            // The label is refreshed from the text box and encoded the same way LoadEmployeeNote
            // encodes it.
            lblEmployeeNote.Text = System.Web.HttpUtility.HtmlEncode(txtEmployeeNote.Text);
        }

        /// <summary>
        /// Reads the first UserInfo_Note1 for the user name, giving "" when there is no row or the
        /// column is NULL, and HTML-encodes it for the label. A stored "a&lt;b" becomes
        /// "a&amp;lt;b", which btnCreateEmployeeNote_Click decodes back.
        /// </summary>
        private async Task<string> LoadEmployeeNote()
        {
            UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];
            string sql = @"
Select UserInfo_Note1 from ActivitiesSMSPhoneNumbers
where UserName = @UserName
";
            string EmployeeNoteString = "";
            using (SqlConnection localSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync(""))
            {
                using (SqlCommand sqlCmd = new SqlCommand(sql, localSQLDBConnection))
                {
                    sqlCmd.Parameters.AddWithValue("UserName", UserVariablesObject.UserName);
                    using (SqlDataReader dr = await sqlCmd.ExecuteReaderAsync())
                    {
                        if (dr.HasRows)
                        {
                            dr.Read();
                            EmployeeNoteString = Convert.ToString(dr["UserInfo_Note1"]);
                        }
                    }
                }
            }
            return System.Web.HttpUtility.HtmlEncode(EmployeeNoteString);
        }
    }
}
