/*
 * Lets an employee create, edit and delete news items in the AppNews table, choose their
 * recipients, and upload a JPEG that is resized into a large and a small copy. On the first
 * request it checks the login, the user type and the site's app licence, and creates the picture
 * folders if they are missing. It then purges blank drafts, expired news and orphaned pictures,
 * and inserts a blank draft row so that an ID exists before any upload. Session["CurrentNewsID"]
 * is the shared state: selection, save, delete, picture and recipient code all read it, and 0
 * means there is no current row. The PreRender stages refresh the picture and the recipient list
 * after the event handlers have changed that ID.
 */
using CookComputing.XmlRpc;
using System;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Drawing;
using Microsoft.Data.SqlClient;
using Telerik.Web.UI;
using FenvoRo.WS_SchoolAdmin;
using ELDANOR.Common;

namespace FenvoRo
{
    /// <summary>
    /// Page code-behind for the news editor; the constructor passes true to the base page.
    /// </summary>
    public class APPNews_new : UMSPage
    {
        /// <summary>
        /// Protected control fields are bound by ASP.NET to the markup controls with the same IDs,
        /// so renaming one requires renaming the markup control too.
        /// </summary>
        protected System.Web.UI.HtmlControls.HtmlHead Head1;
        protected Telerik.Web.UI.RadCodeBlock rcbCssHandler;
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected System.Web.UI.ScriptManager ToolkitScriptManager1;
        protected System.Web.UI.WebControls.ImageButton CloseButton;
        protected System.Web.UI.WebControls.Label APPNewsPopupHeaderLbl;
        protected System.Web.UI.WebControls.Label APPNewsPopupPopupHelpLbl;
        protected System.Web.UI.WebControls.Label NewsSelectLbl;
        protected System.Web.UI.WebControls.DropDownList NewsDropDown;
        protected System.Web.UI.WebControls.Label lblPictureHeader;
        protected System.Web.UI.WebControls.Image imgNewUpload;
        protected Telerik.Web.UI.RadAsyncUpload RadAsyncUpload1;
        protected System.Web.UI.WebControls.Label AppNewsTitelLbl;
        protected System.Web.UI.WebControls.TextBox NewsTitel;
        protected System.Web.UI.WebControls.Label NewsSendLbl;
        protected System.Web.UI.WebControls.TextBox StartDate;
        protected System.Web.UI.WebControls.Image Image2;
        protected System.Web.UI.WebControls.Label PeriodLbl;
        protected System.Web.UI.WebControls.TextBox EndDate;
        protected System.Web.UI.WebControls.Image Image1;
        protected System.Web.UI.WebControls.Label NewsLbl;
        protected System.Web.UI.WebControls.Label AppNumberOfCharsLabel;
        /// <summary>
        /// The client script registered in Page_Load finds this label by its ID and writes the
        /// remaining character count into it.
        /// </summary>
        protected System.Web.UI.WebControls.Label AppNumberOfCharsLeftTextBox;
        protected System.Web.UI.WebControls.TextBox MessageText;
        protected System.Web.UI.WebControls.Label NewsSelectRecLbl;
        protected System.Web.UI.WebControls.ListBox RecipientsListbox;
        protected System.Web.UI.WebControls.Button AddGroupBtn;
        protected System.Web.UI.WebControls.Button DeleteGroupBtn;
        protected System.Web.UI.WebControls.Label lblPushSettingsHeadline;
        protected System.Web.UI.WebControls.CheckBox chkSendPushNotification;
        protected System.Web.UI.WebControls.Button APPNewsDeleteButton;
        protected System.Web.UI.WebControls.Button APPNewsUpdateButton;
        protected System.Web.UI.WebControls.Button AppNewsCancelButton;
        protected System.Web.UI.WebControls.Button Upload;
        protected System.Web.UI.WebControls.Button ValidationFailed;
        /// <summary>
        /// Holds the name of the uploaded file, which FileUploaded looks for inside the
        /// NewsPictures folder.
        /// </summary>
        protected System.Web.UI.WebControls.TextBox txtFilename;
        protected System.Web.UI.WebControls.Panel AddGroupPopup;
        protected System.Web.UI.WebControls.ImageButton CancelAddUserButton;
        protected System.Web.UI.HtmlControls.HtmlIframe IframeHolder_UserPickerPage;
        protected System.Web.UI.WebControls.GridView GridView1;
        protected System.Web.UI.WebControls.Button CloseAddUserButton;
        protected AjaxControlToolkit.ModalPopupExtender AddGroupPopupDialog;
        protected System.Web.UI.WebControls.Button ShowErrorOK;
        protected System.Web.UI.WebControls.Panel ShowErrorPopup;
        protected System.Web.UI.WebControls.Label lblErrorHeader;
        protected System.Web.UI.WebControls.Label lblErrorMessage;
        protected System.Web.UI.WebControls.Button ShowError_Close;
        protected AjaxControlToolkit.ModalPopupExtender ShowErrorDialog;
        protected System.Web.UI.WebControls.Button CloseWindow;

        #region EVENT

        /// <summary>
        /// Handlers run in page lifecycle order: Load first, then the button and dropdown events,
        /// then PreRender, then PreRenderComplete.
        /// </summary>
        public APPNews_new()
            : base(true)
        {
            Load += Page_Load;
            PreRender += APPNews_new_PreRender;
            this.PreRenderComplete += APPNews_PreRenderComplete;
        }

        /// <summary>
        /// The character limit and the client script are set on every request; session checks,
        /// folder setup, cleanup and draft creation happen only on the first GET.
        /// </summary>
        protected void Page_Load(object sender, System.EventArgs e)
        {
            // Read before the login check, and later used for the user type and language.
            ELDANOR.Data.Models.UserVariables uservariables = (ELDANOR.Data.Models.UserVariables)Session["UserVariables"];

            // Set validation for length of msg.
            AppNumberOfCharsLeftTextBox.Text = "900";
            // Both events call the script registered at the end of this method, which trims the
            // text to 900 characters and updates the counter label.
            MessageText.Attributes.Add("onKeyUp", "textboxMultilineMaxNumber(this, 900);");
            MessageText.Attributes.Add("onchange", "textboxMultilineMaxNumber(this, 900);");

            if (!IsPostBack)
            {
                // Stores the requested path in FromHTTP before transferring to the login page;
                // return stops the rest of the setup.
                if (Session["UserName"] == null)
                {
                    Session["FromHTTP"] = HttpContext.Current.Request.Url.AbsolutePath;
                    Server.Transfer("/Login/Default.aspx");
                    return;
                }
                else
                {
                    Session["FromHTTP"] = "";
                }

                // make sure the user is in the right group before displaying the content
                if (uservariables.UserType != "employee")
                {
                    Session["ErrorMessage"] = Global_asax.SetErrorMessage(23);
                    // Passing false and then calling CompleteRequest ends the request without the
                    // thread abort that a plain Redirect(url) would raise; return keeps the rest
                    // of Page_Load from running.
                    Response.Redirect("/ErrorMessage.aspx", false);
                    Context.ApplicationInstance.CompleteRequest();
                    return;
                }

                // Site settings are indexed by the WebSiteID held in the session; a site without
                // AppBasicLicense gets the error page.
                if (!Global_asax.WebSiteSettings[Convert.ToInt32(Session["WebSiteID"])].AppBasicLicense)
                {
                    Session["ErrorMessage"] = Global_asax.SetErrorMessage(6);
                    Response.Redirect("/ErrorMessage.aspx", false);
                    Context.ApplicationInstance.CompleteRequest();
                    return;
                }

                // Prepare a folder for NewsPictures
                var directory = new DirectoryInfo((Request.PhysicalApplicationPath + @"App\NewsPictures\").Replace('\\', Path.DirectorySeparatorChar));
                if (!directory.Exists)
                {
                    directory.Create();
                    directory.Attributes = FileAttributes.Normal;
                }
                // The tmp subfolder is created alongside; CleanUp only scans the top level of
                // NewsPictures, so files in tmp are never removed by it.
                var dirTmp = new DirectoryInfo((Request.PhysicalApplicationPath + @"App\NewsPictures\tmp").Replace('\\', Path.DirectorySeparatorChar));
                if (!dirTmp.Exists)
                {
                    dirTmp.Create();
                    dirTmp.Attributes = FileAttributes.Normal;
                }

                // Reset session
                Session["CurrentNewsID"] = 0;

                // Because the ID was just set to 0, this check and the next both pass on every
                // first load, so cleanup always runs before a fresh draft row is inserted.
                if ((int)Session["CurrentNewsID"] == 0)
                {
                    CleanUp();
                }

                if ((int)Session["CurrentNewsID"] == 0)
                {
                    GetNewNewsID();
                }

                // ChangeLanguage resets the picture to the placeholder before FillNews builds the
                // dropdown.
                ChangeLanguage();
                FillNews();
            }
            // Upload control labels are re-translated on every request, postbacks included.
            RadAsyncUpload1.Localization.Select = Global_asax.GetTranslationText("select", null, null);
            RadAsyncUpload1.Localization.Remove = Global_asax.GetTranslationText("remove", null, null);
            // The script cuts the text to maxlength and alerts with the translated words around
            // the limit; for example, 905 typed characters are cut to 900 and the counter shows 0.
            string js = "<script language=javascript type='text/javascript'> function textboxMultilineMaxNumber(txt, long){  var maxlength = new Number(long); if (txt.value.length > maxlength){ txt.value = txt.value.substring(0,maxlength); alert('" + Global_asax.GetTranslationText("only", null, null) + "' + long + '" + Global_asax.GetTranslationText("characters", null, null) + "');} document.getElementById('AppNumberOfCharsLeftTextBox').innerHTML = maxlength - txt.value.length; }  </script>";

            // Registered under a fixed key, so the script is emitted once per response.
            ClientScript.RegisterStartupScript(GetType(), "ReturnSelectedValue", js);
        }

        #endregion
        #region METHOD

        /// <summary>
        /// Deletes the current user's blank-title drafts and every news row whose end date is 30 or
        /// more days old, then deletes JPEG files in NewsPictures that do not belong to a remaining
        /// row.
        /// </summary>
        private void CleanUp()
        {
            var dsIDs = new System.Data.DataSet();
            var uservariables = (ELDANOR.Data.Models.UserVariables)Session["UserVariables"];
            using (SqlConnection oCon = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
            {
                // A row matches if its title is empty and it was created by this user and domain,
                // or if its PublishEndDate is at least 30 days before now.
                var objCmd = new SqlCommand("Delete From AppNews Where (Title = '' AND createdbyusername = @Username AND createdbydomain = @Domain) OR PublishEndDate <= DATEADD(day, -30, GETDATE())", oCon);
                objCmd.Parameters.AddWithValue("Username", uservariables.UserName ?? string.Empty);
                objCmd.Parameters.AddWithValue("Domain", uservariables.Domain ?? string.Empty);
                objCmd.ExecuteNonQuery();

                // Loads the IDs that survived the delete, so their picture files are kept.
                objCmd = new SqlCommand("Select ID From AppNews", oCon);
                var objDa = new SqlDataAdapter(objCmd);
                objDa.Fill(dsIDs);
            }

            //Clean up pictures
            var directory = new DirectoryInfo((Request.PhysicalApplicationPath + @"App\NewsPictures\").Replace('\\', Path.DirectorySeparatorChar));
            // EnumerateFiles with a pattern searches only the top directory, so only .jpg files
            // directly inside NewsPictures are examined.
            foreach (var fi in directory.EnumerateFiles("*.jpg"))
            {
                // Names are lowercased so that "12-Small.jpg" as written by FileUploaded matches
                // "12-small.jpg" built from the ID.
                string fileName = fi.Name.ToLower();
                bool shouldFileBeDeleted = false;

                if (fileName.ToLower().Contains("-small.jpg") | fileName.ToLower().Contains("-large.jpg"))
                {
                    // The flag becomes true for each row that does not match and false with a
                    // break on a match, so it ends true only when no ID matches. For example,
                    // "7-large.jpg" with IDs 3 and 7 is set true by 3, then false by 7, and is
                    // kept. With no rows the loop does not run and the file is kept.
                    foreach (System.Data.DataRow dr in dsIDs.Tables[0].Rows)
                    {
                        // dr["ID"] is concatenated as a string, so ID 7 gives "7-small.jpg" and
                        // "7-large.jpg".
                        if ((fileName.ToLower() == dr["ID"] + "-small.jpg") | (fileName.ToLower() == dr["ID"] + "-large.jpg"))
                        {
                            shouldFileBeDeleted = false;
                            break;
                        }
                        else
                        {
                            shouldFileBeDeleted = true;
                        }
                    }
                    if (shouldFileBeDeleted)
                    {
                        fi.Delete();
                    }
                }
                else
                {
                    // Any .jpg without the -small or -large suffix is deleted, such as an uploaded
                    // source file left behind after a failed resize.
                    fi.Delete();
                }
            } //Fore each file
        }

        /// <summary>
        /// Lists the recipients stored for the current news; when there are none, it shows a single
        /// "all users" entry instead.
        /// </summary>
        private void FillRecipients()
        {
            // first fill from the database...
            bool recipientsSet = false;
            // Only a real row (ID > 0) can have stored recipients.
            if ((int)Session["CurrentNewsID"] > 0)
            {
                RecipientsListbox.Items.Clear();
                RecipientsListbox.Items.Clear();

                // fetch the details...
                using (SqlConnection oCon = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
                {
                    var objCom = new SqlCommand("Select ID, Activity From AppNews_Recipients Where AppNews_ID = @ID", oCon);
                    objCom.Parameters.AddWithValue("ID", Session["CurrentNewsID"]);
                    SqlDataReader objDr = objCom.ExecuteReader();

                    while (objDr.Read())
                    {
                        // The text is the Activity column, and the value is the recipient row's
                        // own ID, which DeleteGroupBtn_Click uses as the delete key.
                        var r = new ListItem {Text = Convert.ToString(objDr["Activity"]), Value = Convert.ToString(objDr["ID"])};

                        RecipientsListbox.Items.Add(r);
                        recipientsSet = true;
                    }
                    objDr.Close();
                }
            }

            // Now based on what we got
            if (!recipientsSet)
            {
                RecipientsListbox.Items.Clear();
            }

            // Default to allusers if we have now recipients.
            if (RecipientsListbox.Items.Count == 0)
            {
                // Value -1 marks the "all users" entry; DeleteGroupBtn_Click skips negative
                // values, so this entry never reaches the database.
                var r = new ListItem {Text = Global_asax.GetTranslationText("all_users"), Value = "-1"};

                RecipientsListbox.Items.Add(r);
            }
        }

        /// <summary>
        /// Rebuilds the news dropdown from every titled row and, when a row's ID equals the current
        /// ID, loads that row into the form fields.
        /// </summary>
        private void FillNews()
        {
            if (string.IsNullOrEmpty(StartDate.Text))
            {
                // Default dates use the same dd-MM-yyyy format that the save code parses; for
                // example, today plus 30 days for the end date.
                StartDate.Text = DateTime.Now.ToString("dd-MM-yyyy");
                EndDate.Text = DateTime.Now.AddDays(30).ToString("dd-MM-yyyy");
            }

            NewsDropDown.Items.Clear();
            // Value "0" is the "create new" entry; the selection handler treats 0 as "no current
            // news".
            NewsDropDown.Items.Add(new ListItem {Value = 0.ToString(), Text = Global_asax.GetTranslationText("create_new") });

            using (SqlConnection oCon = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
            {
                // Title <> '' hides blank drafts, including the one GetNewNewsID inserts on first
                // load.
                SqlCommand objCmd = new SqlCommand("Select * From AppNews Where Title <> '' Order By Title ", oCon);
                SqlDataReader objDr = objCmd.ExecuteReader();

                while (objDr.Read())
                {
                    NewsDropDown.Items.Add(new ListItem { Value = Convert.ToString(objDr["ID"]), Text = Convert.ToString(objDr["Title"]) });

                    // The (int) casts require both the column and the session value to hold int,
                    // which is why the insert code converts SCOPE_IDENTITY to int.
                    if ((int)Session["CurrentNewsID"] > 0 && (int)objDr["ID"] == (int)Session["CurrentNewsID"])
                    {
                        imgNewUpload.ImageUrl = @"..\App\NewsPictures\" + objDr["ID"].ToString() + "-Small.jpg";
                        NewsTitel.Text = Convert.ToString(objDr["Title"]);
                        StartDate.Text = Convert.ToDateTime(objDr["PublishStartDate"]).ToString("dd-MM-yyyy");
                        EndDate.Text = Convert.ToDateTime(objDr["PublishEndDate"]).ToString("dd-MM-yyyy");
                        // Passing false turns the stored "<br />" tags back into newlines for the
                        // text box.
                        MessageText.Text = Convert.ToString(ReplaceWithBreaks(Convert.ToString(objDr["Description"]), false));
                        chkSendPushNotification.Checked = Convert.ToBoolean(objDr["SendNotification"]);
                    }
                }
                objDr.Close();
            }

            // Check if wee need to clear out the textboxes
            if (Convert.ToDouble(NewsDropDown.SelectedValue) == 0 && (int)Session["CurrentNewsID"] != 0)
            {
                NewsTitel.Text = "";
                StartDate.Text = DateTime.Now.ToString("dd-MM-yyyy");
                EndDate.Text = DateTime.Now.AddMonths(1).ToString("dd-MM-yyyy");
                MessageText.Text = "";
            }
        }

        /// <summary>
        /// Value 0 clears the form and the current ID; any other value loads that row and makes it
        /// current.
        /// </summary>
        protected void NewsDropDown_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (Convert.ToDouble(NewsDropDown.SelectedValue) == 0)
            {
                NewsTitel.Text = "";
                StartDate.Text = DateTime.Now.ToString("dd-MM-yyyy");
                EndDate.Text = DateTime.Now.AddDays(30).ToString("dd-MM-yyyy");
                MessageText.Text = "";
                Session["CurrentNewsID"] = 0;
                Session["Title"] = NewsTitel.Text;
            }
            else
            {
                // Loads the selected row by ID; Read is called once and assumes the row exists.
                using (SqlConnection oCon = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
                {
                    SqlCommand objCmd = new SqlCommand("Select * From AppNews Where ID = @ID", oCon);
                    objCmd.Parameters.AddWithValue("ID", NewsDropDown.SelectedValue);
                    SqlDataReader objDr = objCmd.ExecuteReader();
                    objDr.Read();
                    imgNewUpload.ImageUrl = @"..\App\NewsPictures\" + objDr["ID"].ToString() + "-Small.jpg";
                    NewsTitel.Text = Convert.ToString(objDr["Title"]);
                    StartDate.Text = Convert.ToDateTime(objDr["PublishStartDate"]).ToString("dd-MM-yyyy");
                    EndDate.Text = Convert.ToDateTime(objDr["PublishEndDate"]).ToString("dd-MM-yyyy");
                    MessageText.Text = Convert.ToString(ReplaceWithBreaks(Convert.ToString(objDr["Description"]), false));
                    chkSendPushNotification.Checked = Convert.ToBoolean(objDr["SendNotification"]);
                    // Stores the column value as read, so later (int) casts depend on the column
                    // being int.
                    Session["CurrentNewsID"] = objDr["ID"];
                    // Keeps the loaded title in the session beside the current ID.
                    Session["Title"] = NewsTitel.Text;
                    objDr.Close();
                }
            }
        }

        /// <summary>
        /// Applies translated texts to the labels and buttons, and resets the picture to the
        /// placeholder until ChangePicture runs in PreRender.
        /// </summary>
        protected void ChangeLanguage()
        {
            ELDANOR.Data.Models.UserVariables uservariables = (ELDANOR.Data.Models.UserVariables)Session["UserVariables"];

            CloseButton.ToolTip = Global_asax.GetTranslationText("close_this_window");
            APPNewsPopupHeaderLbl.Text = Global_asax.GetTranslationText("app_news");
            APPNewsPopupPopupHelpLbl.Text = Global_asax.GetTranslationText("maintain_the_schools_app_news");
            imgNewUpload.ImageUrl = "~/images/app_nopict.png";
            NewsSelectLbl.Text = Global_asax.GetTranslationText("single_news");
            NewsSelectLbl.Text = Global_asax.GetTranslationText("select_news");
            NewsSelectRecLbl.Text = Global_asax.GetTranslationText("recipients");

            AddGroupBtn.Text = Global_asax.GetTranslationText("add");
            DeleteGroupBtn.Text = Global_asax.GetTranslationText("remove");

            AppNewsTitelLbl.Text = Global_asax.GetTranslationText("title");
            lblPictureHeader.Text = Global_asax.GetTranslationText("picture");
            NewsSendLbl.Text = Global_asax.GetTranslationText("valid");
            NewsLbl.Text = Global_asax.GetTranslationText("content");
            PeriodLbl.Text = Global_asax.GetTranslationText("to");

            APPNewsUpdateButton.Text = Global_asax.GetTranslationText("save");
            AppNewsCancelButton.Text = Global_asax.GetTranslationText("cancel");
            APPNewsDeleteButton.Text = Global_asax.GetTranslationText("delete");

            // Only German gets its own counter label; every other language, including the default,
            // uses the English text.
            switch (uservariables.LanguageID)
            {
                case ELDANOR.Common.LanguageTypes.Danish:
                    AppNumberOfCharsLabel.Text = "Characters left ";
                    break;
                case ELDANOR.Common.LanguageTypes.Swedish:
                case ELDANOR.Common.LanguageTypes.English:
                    AppNumberOfCharsLabel.Text = "Characters left ";
                    break;
                case ELDANOR.Common.LanguageTypes.Germany:
                    AppNumberOfCharsLabel.Text = "Verbleibende Zeichen ";
                    break;
                default:
                    AppNumberOfCharsLabel.Text = "Characters left ";
                    break;
            }
        }

        /// <summary>
        /// Writes a script that replaces the top-level window's location with /default.aspx, which
        /// leaves this page even when it is shown inside a frame.
        /// </summary>
        private void CloseThisWindow()
        {
            // redirect back to the default page...
            Response.Write("<script>\r\n");
            Response.Write("top.location.replace('/default.aspx');");
            Response.Write("\r\n</script>");
        }

        #endregion

        protected void CloseButton_Click(object sender, ImageClickEventArgs e)
        {
            CloseThisWindow();
        }

        /// <summary>
        /// Inserts a news row from the current form values, which are blank on first load, and
        /// makes its new ID current. The empty title keeps it hidden in FillNews and lets CleanUp
        /// delete it later.
        /// </summary>
        public void GetNewNewsID()
        {
            var uservariables = (ELDANOR.Data.Models.UserVariables)Session["UserVariables"];


            string title = NewsTitel.Text.Replace("'", "''");
            string message = ReplaceWithBreaks(MessageText.Text, true).Replace("'", "''");

            // Used when a date box is empty: today and one month ahead.
            DateTime startDate = DateTime.Now;
            DateTime endDate = DateTime.Now.AddMonths(1);

            if (!string.IsNullOrEmpty(StartDate.Text))
            {
                // ParseExact throws FormatException if the text is not exactly dd-MM-yyyy.
                startDate = DateTime.ParseExact(StartDate.Text, "dd-MM-yyyy", System.Globalization.CultureInfo.InvariantCulture);
            }
            if (!string.IsNullOrEmpty(EndDate.Text))
            {
                endDate = DateTime.ParseExact(EndDate.Text, "dd-MM-yyyy", System.Globalization.CultureInfo.InvariantCulture);
            }

            using (SqlConnection oCon = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
            {
                // Dates are embedded as dd-MM-yyyy and read with SQL Server style 105, which is
                // the same day-month-year order. SCOPE_IDENTITY returns this insert's ID,
                // converted to int so later (int) casts succeed.
                var objCmd = new SqlCommand($@"
INSERT INTO AppNews (Title, PublishStartDate, PublishEndDate, Description, createdbyusername, createdbydomain, editedbyusername, editedbydomain, HostHeaderName)
VALUES(@Title, Convert(Date, '{startDate:dd-MM-yyyy}', 105), Convert(Date, '{endDate:dd-MM-yyyy}', 105),
@Description, @Username, @Domain, @Username, @Domain, '')

Select Convert(int, SCOPE_IDENTITY()) As ID
", oCon);
                objCmd.Parameters.AddWithValue("Title", title ?? string.Empty);
                objCmd.Parameters.AddWithValue("Description", message ?? string.Empty);
                objCmd.Parameters.AddWithValue("Username", uservariables.UserName ?? string.Empty);
                objCmd.Parameters.AddWithValue("Domain", uservariables.Domain ?? string.Empty);
                SqlDataReader objDr = objCmd.ExecuteReader();
                objDr.Read();

                // Read assumes the trailing SELECT returned its single row.
                Session["CurrentNewsID"] = objDr["ID"];
                objDr.Close();
            }

           
        }

        /// <summary>
        /// Validates the dates and required fields, then either updates the current row or inserts
        /// a new one, refreshes the lists, and writes the script that leaves the page.
        /// </summary>
        protected void APPNewsUpdateButton_Click(object sender, EventArgs e)
        {
            DateTime dt;
            try
            {
                // dt only serves to test parsing; either date failing to parse shows the date
                // error and stops.
                dt = DateTime.ParseExact(StartDate.Text, "dd-MM-yyyy", System.Globalization.CultureInfo.InvariantCulture);
                dt = DateTime.ParseExact(EndDate.Text, "dd-MM-yyyy", System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                lblErrorHeader.Text = "Wrong date format";
                lblErrorMessage.Text = "There was a problem converting date to data!";
                ShowErrorDialog.Show();
                return;
            }

            string title = NewsTitel.Text;
            string msg = MessageText.Text;

            // Check for title and some text
            if (string.IsNullOrEmpty(title) | string.IsNullOrEmpty(StartDate.Text) | (string.IsNullOrEmpty(EndDate.Text)) | (string.IsNullOrEmpty(msg)))
            {
                lblErrorHeader.Text = Global_asax.GetTranslationText("save");
                lblErrorMessage.Text = Global_asax.GetTranslationText("all_fields_must_completed");

                ShowErrorDialog.Show();
                return;
            }

            using (SqlConnection oCon = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
            {
                // The draft created on first load has an ID > 0, so a normal save goes down this
                // update path, setting a title and Published and thereby taking the row out of
                // draft state.
                if ((int)Session["CurrentNewsID"] > 0)
                {
                    SqlCommand objCom = new SqlCommand(@"
UPDATE AppNews SET Title = @Title
, PublishStartDate = Convert(Date, '" + DateTime.ParseExact(StartDate.Text, "dd-MM-yyyy", System.Globalization.CultureInfo.InvariantCulture).ToString("dd-MM-yyyy") + "', 105)" +
", PublishEndDate = Convert(Date, '" + DateTime.ParseExact(EndDate.Text, "dd-MM-yyyy", System.Globalization.CultureInfo.InvariantCulture).ToString("dd-MM-yyyy") + "', 105)" +
@", Description = @Description
, EditedByUserName = @Username
, EditedByDomain = @Domain
, Published = 'True'
, SendNotification = @SendNotification
WHERE
ID = @ID", oCon);

                    objCom.Parameters.AddWithValue("Title", title);
                    // Newlines are stored as "<br />", the reverse of the conversion done in
                    // FillNews.
                    objCom.Parameters.AddWithValue("Description", ReplaceWithBreaks(msg, true));
                    // The editor identity here comes from Session["UserName"] and
                    // Session["Domain"], not from the UserVariables object used elsewhere.
                    objCom.Parameters.AddWithValue("Username", Session["UserName"]);
                    objCom.Parameters.AddWithValue("Domain", Session["Domain"]);
                    objCom.Parameters.AddWithValue("ID", Session["CurrentNewsID"]);
                    objCom.Parameters.AddWithValue("SendNotification", chkSendPushNotification.Checked);
                    objCom.ExecuteNonQuery();
                }
                else
                {
                    // The start date is checked against today only when inserting; for example, a
                    // start of yesterday is rejected here, while the update branch accepts it.
                    if (DateTime.ParseExact(StartDate.Text, "dd-MM-yyyy", System.Globalization.CultureInfo.InvariantCulture) < DateTime.Today)
                    {
                        lblErrorHeader.Text = Global_asax.GetTranslationText("save");
                        lblErrorMessage.Text = Global_asax.GetTranslationText("the_end_date_of_the_news_must_be_a_future_date");

                        ShowErrorDialog.Show();
                        return;
                    }

                    SqlCommand objCmd = new SqlCommand(@"
INSERT INTO AppNews (Title, PublishStartDate, PublishEndDate, Description, createdbyusername, createdbydomain, editedbyusername, editedbydomain, HostHeaderName, Published, SendNotification)
VALUES(@Title, Convert(Date, '" + DateTime.ParseExact(StartDate.Text, "dd-MM-yyyy", System.Globalization.CultureInfo.InvariantCulture).ToString("dd-MM-yyyy") + "', 105), Convert(Date, '" + DateTime.ParseExact(EndDate.Text, "dd-MM-yyyy", System.Globalization.CultureInfo.InvariantCulture).ToString("dd-MM-yyyy") + "', 105)" +
@", @Description, @Username, @Domain, @Username, @Domain, '', 'True', @SendNotification)

Select Convert(int, SCOPE_IDENTITY()) As ID
", oCon);
                    objCmd.Parameters.AddWithValue("Title", title);
                    objCmd.Parameters.AddWithValue("Description", ReplaceWithBreaks(msg, true));
                    objCmd.Parameters.AddWithValue("Username", Session["UserName"]);
                    objCmd.Parameters.AddWithValue("Domain", Session["Domain"]);
                    objCmd.Parameters.AddWithValue("SendNotification", chkSendPushNotification.Checked);

                    SqlDataReader objDr = objCmd.ExecuteReader();
                    objDr.Read();
                    // Cast to int so the session value matches the (int) reads elsewhere.
                    Session["CurrentNewsID"] = (int)objDr["ID"];
                    objDr.Close();
                }
            }

            // The lists are refreshed before the close script is written to the response.
            FillNews();
            FillRecipients();
            CloseThisWindow();
        }

        /// <summary>
        /// Runs after the event handlers, so the picture and recipient list reflect any ID that a
        /// save, selection or delete has just changed.
        /// </summary>
        private void APPNews_new_PreRender(object sender, EventArgs e)
        {
            ChangePicture();
            FillRecipients();
        }

        /// <summary>
        /// Repeats the refresh at the last stage before rendering.
        /// </summary>
        private void APPNews_PreRenderComplete(object sender, EventArgs e)
        {
            ChangePicture();
            FillRecipients();
        }


        /// <summary>
        /// Shows the current news item's small picture if the file exists, and the placeholder
        /// otherwise.
        /// </summary>
        private void ChangePicture()
        {
            var r = new Random();
            if ((int)Session["CurrentNewsID"] > 0)
            {
                string tempFile = "~\\App\\NewsPictures\\" + Session["CurrentNewsID"] + "-Small.jpg";
                // MapPath is given forward slashes, for example "~/App/NewsPictures/12-Small.jpg".
                tempFile = Server.MapPath(tempFile.Replace('\\', '/'));
                if (File.Exists(tempFile))
                {
                    // The random query value changes the URL on each render, so the browser
                    // fetches a freshly uploaded picture instead of a cached one.
                    imgNewUpload.ImageUrl = "~\\App\\NewsPictures\\" + Session["CurrentNewsID"] + "-Small.jpg?random=" + r.Next();
                }
                else
                {
                    imgNewUpload.ImageUrl = "~/images/app_nopict.png";
                }
            }
            else
            {
                imgNewUpload.ImageUrl = "~/images/app_nopict.png";
            }
        }

        /// <summary>
        /// Deletes the current row, shows an info dialog, resets the form, and inserts a new draft
        /// so the page again has an ID for uploads. Its picture files stay until CleanUp finds them
        /// orphaned.
        /// </summary>
        protected void APPNewsDeleteButton_Click(object sender, EventArgs e)
        {
            if ((int)Session["CurrentNewsID"] > 0)
            {
                using (SqlConnection oCon = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
                {
                    SqlCommand objCmd = new SqlCommand("DELETE FROM AppNews WHERE ID = @ID", oCon);
                    objCmd.Parameters.AddWithValue("ID", Session["CurrentNewsID"]);
                    objCmd.ExecuteNonQuery();
                }
                lblErrorHeader.Text = Global_asax.GetTranslationText("info");
                lblErrorMessage.Text = Global_asax.GetTranslationText("the_news_has_been_deleted");

                // Reset session and UI
                Session["CurrentNewsID"] = 0;
                NewsTitel.Text = "";
                MessageText.Text = "";

                ShowErrorDialog.Show();

                FillNews();
                // Called after FillNews, and the new draft has an empty title, so it does not
                // appear in the dropdown.
                GetNewNewsID();
            }
        }

        protected void AppNewsCancelButton_Click(object sender, EventArgs e)
        {
            CloseThisWindow();
        }

        /// <summary>
        /// Removes the selected recipient row by its ID; the "all users" entry (-1) fails the &gt;=
        /// 0 test and is left alone. The list is rebuilt from the database in PreRender.
        /// </summary>
        protected void DeleteGroupBtn_Click(object sender, EventArgs e)
        {
            if ((RecipientsListbox.SelectedIndex >= 0) && (Convert.ToDouble(RecipientsListbox.SelectedValue) >= 0))
            {
                using (SqlConnection oCon = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
                {
                    var objCmd = new SqlCommand("Delete from AppNews_Recipients where ID = @ID", oCon);
                    objCmd.Parameters.AddWithValue("ID", RecipientsListbox.SelectedValue);
                    objCmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Takes the uploaded JPEG from NewsPictures and writes "&lt;ID&gt;-Large.jpg", at most 640
        /// px on its longer side, and "&lt;ID&gt;-Small.jpg", at most 100 px, keeping the aspect
        /// ratio. It then deletes the source file.
        /// </summary>
        public void FileUploaded()
        {
            // GetFileName drops any directory part, so only the bare name is looked up in the
            // folder.
            string fileName = Path.GetFileName(txtFilename.Text.Trim());

            string mapPath = (Request.PhysicalApplicationPath + @"App\NewsPictures\").Replace('\\', Path.DirectorySeparatorChar);

            try
            {
                if (fileName.ToLower().EndsWith(".jpeg") || fileName.ToLower().EndsWith(".jpg"))
                {
                    // Both old copies are removed only when the small one exists.
                    if (File.Exists(mapPath + Session["CurrentNewsID"] + "-Small.jpg"))
                    {
                        File.Delete(mapPath + Session["CurrentNewsID"] + "-Small.jpg");
                        File.Delete(mapPath + Session["CurrentNewsID"] + "-Large.jpg");
                    }

                    decimal FixLarge = 640;
                    decimal FixSmall = 100;

                    int width;
                    int height;
                    decimal ratio;
                    int WorkingWidth;
                    int WorkingHeight;

                    using (var sourceImageInitial = System.Drawing.Image.FromFile(mapPath + fileName))
                    {
                        WorkingWidth = sourceImageInitial.Width;
                        WorkingHeight = sourceImageInitial.Height;
                        // Decimal division keeps the fraction; for example, 1200x1600 gives a
                        // ratio of 0.75.
                        ratio = Convert.ToDecimal(sourceImageInitial.Width) / Convert.ToDecimal(sourceImageInitial.Height);
                    }

                    // Portrait images fix the height: 1200x1600 becomes 480x640. Landscape or
                    // square images fix the width: 1600x1200 gives ratio 1.333…, which becomes
                    // 640x480.
                    if (ratio < 1)
                    {
                        width = Convert.ToInt32(FixLarge * ratio);
                        height = Convert.ToInt32(FixLarge);
                    }
                    else
                    {
                        width = Convert.ToInt32(FixLarge);
                        height = Convert.ToInt32(FixLarge / ratio);
                    }

                    try
                    {
                        Global_asax.userManagement.ResizeImageFromFileToFile(mapPath + fileName, mapPath + Session["CurrentNewsID"] + "-Large.jpg", System.Drawing.Imaging.ImageFormat.Jpeg, width, height);
                    }
                    catch(Exception resizeError)
                    {
                        // Logs the source size, the ratio and the target size with the exception,
                        // shows an error, and returns, leaving the source file in place for
                        // CleanUp.
                        Global_asax.objEventLog.WriteEntry($"({Global_asax.userManagement.GetActualAsyncMethodName("FileUploaded")})\nRatio = {ratio}\nFixLarge = {FixLarge}\nWidth = {WorkingWidth}\nHeight = {WorkingHeight}\nNew width = {width}\nNew height = {height}\n{string.Join("\r\n", resizeError)}", System.Diagnostics.EventLogEntryType.Error);
                        this.lblErrorHeader.Text = Global_asax.GetTranslationText("error");
                        this.lblErrorMessage.Text = Global_asax.GetTranslationText("unable_to_save_picture");
                        ShowErrorDialog.Show();
                        return;
                    }

                    // The same rule at 100 px: ratio 0.75 gives 75x100, and ratio 1.333… gives
                    // 100x75.
                    if (ratio < 1)
                    {
                        width = Convert.ToInt32(FixSmall * ratio);
                        height = Convert.ToInt32(FixSmall);
                    }
                    else
                    {
                        width = Convert.ToInt32(FixSmall);
                        height = Convert.ToInt32(FixSmall / ratio);
                    }
                    
                    try
                    {
                        Global_asax.userManagement.ResizeImageFromFileToFile(mapPath + fileName, mapPath + Session["CurrentNewsID"] + "-Small.jpg", System.Drawing.Imaging.ImageFormat.Jpeg, Convert.ToInt32(width), Convert.ToInt32(height));
                    }
                    catch (Exception resizeError)
                    {
                        Global_asax.objEventLog.WriteEntry($"({Global_asax.userManagement.GetActualAsyncMethodName("FileUploaded")})\nRatio = {ratio}\nFixLarge = {FixLarge}\nWidth = {WorkingWidth}\nHeight = {WorkingHeight}\nNew width = {width}\nNew height = {height}\n{string.Join("\r\n", resizeError)}", System.Diagnostics.EventLogEntryType.Error);
                        this.lblErrorHeader.Text = Global_asax.GetTranslationText("error");
                        this.lblErrorMessage.Text = Global_asax.GetTranslationText("unable_to_save_picture");
                        ShowErrorDialog.Show();
                        return;
                    }

                    // The source is removed only after both copies were written.
                    if (File.Exists(mapPath + fileName))
                    {
                        File.Delete(mapPath + fileName);
                    }
                }
                else
                {
                    // Any other extension gets an error, and that file stays in the folder.
                    this.lblErrorHeader.Text = Global_asax.GetTranslationText("error");
                    this.lblErrorMessage.Text = Global_asax.GetTranslationText("the_file_needs_to_be_in_the_following_format") + " .jpg, .jpeg";
                    ShowErrorDialog.Show();
                }
            }
            catch (Exception exc)
            {
                // Rethrows with the original message only.
                throw new Exception(exc.Message);
            }
        }

        protected void Upload_Click(object sender, EventArgs e)
        {
            FileUploaded();
        }

        /// <summary>
        /// Shows a fixed, untranslated message.
        /// </summary>
        protected void ValidationFailed_Click(object sender, EventArgs e)
        {
            this.lblErrorHeader.Text = Global_asax.GetTranslationText("error");
            this.lblErrorMessage.Text = "Kunne ikke uploade billedet, da det ikke er i .jpg, .jpeg eller .png format";
            ShowErrorDialog.Show();
        }

        /// <summary>
        /// true turns each "\n" into "&lt;br /&gt;" for storage; false turns each "&lt;br /&gt;"
        /// back into "\n" for editing. For example, "a\nb" and "a&lt;br /&gt;b" map to each other.
        /// A null string throws.
        /// </summary>
        public string ReplaceWithBreaks(string replaceString, bool shouldApplyBreaks)
        {
            if (shouldApplyBreaks)
            {
                replaceString = replaceString.Replace("\n", "<br />");
                return replaceString;
            }
            else
            {
                replaceString = replaceString.Replace("<br />", "\n");
                return replaceString;
            }
        }
    }
}
