/*
 * Runs a popup page where an employee picks a merge-letter template and prints, previews, exports
 * as CSV, mails or sends by digital post the merged output for a recipient table kept in session.
 * On first load, Page_Load checks login, licence and user type, then builds the sort list. It then
 * creates the session table under "dt" plus the page path, has MakeRecipientList fill it, binds
 * the grid, loads the templates the user's groups may see, and localizes the labels. Every button
 * handler later reads that same session table. Rows of Type "A" are treated one activity at a
 * time, and all other rows are collected as usernames. SendMessage resolves an address for each
 * student and gathers every failure into a popup instead of closing the window.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using ELDANOR.Common;
using ELDANOR.Common.SSO;
using ELDANOR.Data.Models;
using UserManagement;
using ELDANOR.Data.Database;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.Data.SqlClient;
using ELDANOR.Data.Utilities;
using System.Linq;
using System.Text.Json;

namespace FenvoRo
{
    public partial class Print : UMSPage
    {
        /// <summary>
        /// Attaches Page_Load to the Load event here, so the handler runs on every request. It acts
        /// only when the request is not a postback.
        /// </summary>
        public Print()
            : base(true)
        {
            this.Load += new EventHandler(Page_Load);
        }

        /// <summary>
        /// Performs first-request setup only. Postbacks rely on the session table and view state
        /// that this method prepares.
        /// </summary>
        protected async void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                if (Session["UserName"] == null)
                {
                    // Keeps the requested path in FromHTTP before handing the request to the login
                    // page. Once a user is known, the value is cleared just below.
                    Session["FromHTTP"] = HttpContext.Current.Request.Url.AbsolutePath;
                    Server.Transfer("/Login/Default.aspx");
                    return;
                }
                Session["FromHTTP"] = "";

                UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];
                var ws = Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID];
                // Access needs at least one of the two licences and the "employee" user type. For
                // example, with no merge-list licence, a CSV licence and user type "employee", the
                // page is allowed.
                if ((!ws.MergeListLicense && !ws.CSVExportLicense) || UserVariablesObject.UserType != "employee")
                {
                    Session["ErrorMessage"] = Global_asax.SetErrorMessage(6);
                    // Uses top.location so that the whole browser window goes to the error page,
                    // not just the iframe popup this page runs in.
                    Response.Write("<script>top.location.replace('/ErrorMessage.aspx');</script>");
                    return;
                }

                btnSendToDigitalPost.Visible = UserVariablesObject.DigitalPostAllowed;

                // Defaults to 0 because later code casts Session["EntryType"] straight to int and
                // would fail on null.
                if (Session["EntryType"] == null)
                    Session["EntryType"] = 0;

                // Only 0 (merge list) and 2 (CSV export) are handled. Any other value leaves both
                // buttons as the markup declares them.
                switch ((int)Session["EntryType"])
                {
                    case 0: // webmergelist
                        MailUsersButton.Visible = true;
                        CSVButton.Visible = false;
                        break;

                    case 2: // csv-export
                        MailUsersButton.Visible = false;
                        CSVButton.Visible = true;
                        break;
                }

                // Clears the cached table first, so that a stale recipient list from an earlier
                // visit to the same page is never shown. Init_ResultView then stores a fresh table
                // under this key.
                Session["dt" + HttpContext.Current.Request.Url.AbsolutePath] = null;

                // The Values "1" to "5" are what GetSortOrder parses into a SortOrder.
                ListItem item = new ListItem
                {
                    Text = Global_asax.GetTranslationText("name"),
                    Value = "1"
                };
                ListItem item2 = new ListItem
                {
                    Text = Global_asax.GetTranslationText("first_name"),
                    Value = "2"
                };
                ListItem item3 = new ListItem
                {
                    Text = Global_asax.GetTranslationText("last_name"),
                    Value = "3"
                };
                ListItem item4 = new ListItem
                {
                    Text = Global_asax.GetTranslationText("username"),
                    Value = "4"
                };
                // This option's text is fixed and is not passed through the translation lookup.
                ListItem item5 = new ListItem
                {
                    Text = "ID fra adminsystem",
                    Value = "5"
                };
                ddlSortView.Items.Add(item);
                ddlSortView.Items.Add(item2);
                ddlSortView.Items.Add(item3);
                ddlSortView.Items.Add(item4);
                ddlSortView.Items.Add(item5);
                // The order matters: the table must exist in session before MakeRecipientList
                // fills it, and it must be filled before UpdateDatabind binds the grid.
                Init_ResultView();
                await MakeRecipientList();

                UpdateDatabind();
                await LoadActivitiesWebMergeList();

                // Runs last so the localized texts replace the markup defaults.
                ChangeLanguage();
            }
        }

        /// <summary>
        /// Sets texts in three passes: translated texts first, then fixed strings for four
        /// languages, then the preview, close and wait texts again. A later pass wins over an
        /// earlier one for the same control.
        /// </summary>
        public void ChangeLanguage()
        {
            UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];
            // The four languages in the switch below overwrite this header. The "CSV" header
            // therefore stays only for other languages.
            if ((int)Session["EntryType"] == 0) // webmergelist
                HeaderLbl.Text = Global_asax.GetTranslationText("print");
            else
                HeaderLbl.Text = "CSV";
            HelpLbl.Text = Global_asax.GetTranslationText("choose_between_available_templates");
            IncludeFuture.Text = Global_asax.GetTranslationText("include_future_participants");
            PrintPreviewbox.Attributes.Add("title", Global_asax.GetTranslationText("preview"));
            // Translations may contain "<br>". Button text and tooltips are plain text, so the tag
            // is turned into a line break here.
            PrintButton.Text = Global_asax.GetTranslationText("print").Replace("<br>", "\r\n");
            PrintButton.ToolTip = Global_asax.GetTranslationText("the_merge_letter_will_be_printed_on_the_selected_printer");
            CSVButton.Text = Global_asax.GetTranslationText("save_as_csv");
            CSVButton.ToolTip = Global_asax.GetTranslationText("save_the_selected_template_as_a_csv_file").Replace("<br>", "\r\n");
            MailButton.Text = Global_asax.GetTranslationText("send_as_email");
            MailButton.ToolTip = Global_asax.GetTranslationText("the_merge_letter_will_be_sent_to_the_user_currently_logged_on").Replace("<br>", "\r\n");
            MailUsersButton.Text = Global_asax.GetTranslationText("send_to_users");
            btnSendToDigitalPost.Text = Global_asax.GetTranslationText("digitalpost_send_to_users");
            btnSendToDigitalPost.ToolTip = Global_asax.GetTranslationText("digitalpost_send_to_users_tooltip");
            lblNotSentHeader.Text = Global_asax.GetTranslationText("no_messages_were_sent_to_these_people");

            // Languages not listed keep the translated texts set above, and controls not set there
            // keep their markup defaults.
            switch (GlobalUMSVariables.Convert_LanguageTypes_To_LanguageCodes(UserVariablesObject.LanguageID))
            {
                case LanguageCodes.Danish:
                    btnMailToUsersPrivateMail.Text = "Send til privat";
                    btnMailToUsersPrivateMail.ToolTip = "Send som mail til brugernes private mail fra database";
                    MailUsersButton.ToolTip = "Send som mail til brugernes arbejdsmail";
                    lblSendToSelf.Text = "Til dig selv";
                    lblSendToUsers.Text = "Til brugere";
                    txbCustomSubject.Text = "Velkomstbrev";
                    lblCustomSubject.Text = "Brugerdefineret titel";
                    MailButton.Text = "Send som mail";
                    CSVButton.Text = "Gem som CSV";
                    PreviewButton.Text = "Vis udskrift";
                    PrintButton.Text = "Udskriv";
                    HeaderLbl.Text = "Udskriv";
                    IncludeFuture.Text = "Medtag fremtidige tilmeldinger";
                    lblSortView.Text = "Udskriv sortering:";
                    break;

                case LanguageCodes.German:
                    btnMailToUsersPrivateMail.Text = "An Privat senden";
                    btnMailToUsersPrivateMail.ToolTip = "Als E-Mail an die private E-Mail-Adresse des Benutzers aus der Datenbank senden";
                    MailUsersButton.ToolTip = "Senden Sie diese E-Mail an die geschäftliche E-Mail-Adresse des Benutzers";
                    lblSendToSelf.Text = "Sich";
                    lblSendToUsers.Text = "An Benutzer";
                    txbCustomSubject.Text = "Willkommensbrief";
                    lblCustomSubject.Text = "Benutzerdefinierter Titel";
                    MailButton.Text = "Als E-Mail senden";
                    CSVButton.Text = "Als CSV speichern";
                    PreviewButton.Text = "Ausdruck anzeigen";
                    PrintButton.Text = "Drucken";
                    HeaderLbl.Text = "Drucken";
                    IncludeFuture.Text = "Berücksichtigen Sie zukünftige Anmeldungen";
                    lblSortView.Text = "Sortierung drucken:";
                    break;

                case LanguageCodes.Norwegian_Bokmål:
                    btnMailToUsersPrivateMail.Text = "Send to privat";
                    btnMailToUsersPrivateMail.ToolTip = "Send som en e-post til brukernes private e-post fra databasen";
                    MailUsersButton.ToolTip = "Send som en e-post til brukernes jobb-e-post";
                    lblSendToSelf.Text = "Til deg selv";
                    lblSendToUsers.Text = "Til brukere";
                    txbCustomSubject.Text = "Velkomstbrev";
                    lblCustomSubject.Text = "Egendefinert tittel";
                    MailButton.Text = "Send som e-post";
                    CSVButton.Text = "Lagre som CSV";
                    PreviewButton.Text = "Vis utskrift";
                    PrintButton.Text = "Trykk";
                    HeaderLbl.Text = "Trykk";
                    IncludeFuture.Text = "Inkluder fremtidige registreringer";
                    lblSortView.Text = "Skriv ut sortering:";
                    break;

                // Faroese
                case LanguageCodes.Faroese:
                    btnMailToUsersPrivateMail.Text = "An Privat senden";
                    btnMailToUsersPrivateMail.ToolTip = "Send sum teldupost til privata teldupostin hjá brúkarunum úr dátugrunninum";
                    MailUsersButton.ToolTip = "Send sum teldupost til arbeiðsteldupostin hjá brúkarunum";
                    lblSendToSelf.Text = "Til teg sjálvan";
                    lblSendToUsers.Text = "Til brúkarar";
                    txbCustomSubject.Text = "Vælkominbræv";
                    lblCustomSubject.Text = "Sersniðgivin heiti";
                    MailButton.Text = "Send sum teldupostur";
                    CSVButton.Text = "Goym sum CSV";
                    PreviewButton.Text = "Vís útskrift";
                    PrintButton.Text = "Prenta";
                    HeaderLbl.Text = "Prenta";
                    IncludeFuture.Text = "Hav framtíðar tilmeldingar við";
                    lblSortView.Text = "Prentsortera:";
                    break;
            }
            // Runs after the switch, so these translated preview texts apply for every language,
            // including the four handled above.
            PreviewButton.Text = Global_asax.GetTranslationText("preview_print");
            PreviewButton.ToolTip = Global_asax.GetTranslationText("a_preview_of_the_merge_letter_will_appear_in_a_new_window").Replace("<br>", "\r\n");
            CloseButton.ToolTip = Global_asax.GetTranslationText("cancel_all_changes_and_close_window").Replace("<br>", "\r\n");
            WaitTextLbl.Text = Global_asax.GetTranslationText("please_wait");
        }

        /// <summary>
        /// Closes the popup from the server side by writing script to the response. It loads
        /// FunctionPages.js with the version number as a query string, so a new release is fetched
        /// rather than taken from cache. It then calls CloseIframePopup with the popup's control
        /// id. CompleteRequest skips the rest of the pipeline.
        /// </summary>
        private void CloseThisWindow()
        {
            Response.Write("<script src='../include/FunctionPages.js?version=" + Global_asax.UMSVersionNumber + "' type='text/javascript'></script>");
            Response.Write("<script>CloseIframePopup('DisplayResult_SearchResultCtl_PrintPopupDialog');</script>");
            this.Context.ApplicationInstance.CompleteRequest();
        }

        public void ShowPreviewImage(string template)
        {
            // The preview image is produced by ReadPreviewImage.aspx from the template description
            // and the current EntryType.
            PrintPreviewbox.ImageUrl = string.Format("../print/ReadPreviewImage.aspx?Template={0}&EntryType={1}", template, Session["EntryType"]);
        }

        protected void MergeLetter_SelectedIndexChanged(object sender, EventArgs e)
        {
            ShowPreviewImage(MergeLetter.SelectedValue);
        }

        public void UpdateDatabind()
        {
            // Binds whatever object is stored under the page key. A null entry gives an empty
            // grid.
            ResultGridView.DataSource = Session["dt" + HttpContext.Current.Request.Url.AbsolutePath];
            ResultGridView.DataBind();
        }

        /// <summary>
        /// Lists the templates for the current EntryType that are marked ShowOnWeb, in Description
        /// order, and keeps only those the user may see. A template is shown when its ADGroup is
        /// blank or equals, ignoring case, the first line of any of the user's groups. For example,
        /// a group string "Teachers\r\nmore" is compared as "teachers". When the user has no
        /// groups, the inner loop never runs, so even templates with a blank ADGroup are left out.
        /// </summary>
        public async Task LoadActivitiesWebMergeList()
        {
            UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];
            string[] Groups = UserVariablesObject.ADGroups;

            MergeLetter.Items.Clear();

            using (SqlConnection localSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync(""))
            {
                // EntryType comes from session as an int, so only a number is formatted into the
                // query.
                string SQLStr = string.Format("Select * From ActivitiesWebMergeLists Where (ShowOnWeb = 'True') and (EntryType = {0}) Order By Description", Session["EntryType"]);

                using (SqlDataReader myReader = await new SqlCommand(SQLStr, localSQLDBConnection).ExecuteReaderAsync())
                {
                    while (myReader.Read())
                    {
                        string ADGroup = myReader["ADGroup"].ToString();

                        foreach (string Group in Groups)
                        {
                            // Splitting on CRLF and taking element 0 compares only the first line
                            // of each group entry.
                            if (string.IsNullOrWhiteSpace(ADGroup) || ADGroup.ToLower() == Group.Split(new[] { "\r\n" }, StringSplitOptions.None)[0].ToLower())
                            {
                                // The description is both the text and the value of the item.
                                // Handlers later turn it back into an ID through
                                // GetActivitiesWebMergeListID.
                                MergeLetter.Items.Add(myReader["Description"].ToString());
                                // Stops after the first matching group, so a template is added
                                // once even when several groups match.
                                break;
                            }
                        }
                    }
                }
            }

            // With no visible template every output action is disabled and the preview is hidden.
            // Otherwise the first template is selected, so SelectedValue is never empty while
            // items exist.
            if (MergeLetter.Items.Count == 0)
            {
                PrintButton.Enabled = false;
                PreviewButton.Enabled = false;
                MailButton.Enabled = false;
                MailUsersButton.Enabled = false;
                btnMailToUsersPrivateMail.Enabled = false;
                CSVButton.Enabled = false;
                PrintPreviewbox.Visible = false;
            }
            else
                MergeLetter.SelectedIndex = 0;
        }

        /// <summary>
        /// Contains Student information for display at the end of SendMessage task.
        /// </summary>
        private class StudentsInformation
        {
            public string FullName { get; set; }
            /// <summary>
            /// Shown in parentheses before the name in the not-sent list. For plain user rows it
            /// holds the username and FullName is empty.
            /// </summary>
            public string StudieNr { get; set; }
            public string ErrorMessage { get; set; }
        }

        /// <summary>
        /// Builds the recipient table from the shared base layout and adds Domain and PrivateMail
        /// string columns. SendMessage reads those columns directly for non-activity rows. The
        /// table is stored under "dt" plus the page path, so each page keeps its own table in the
        /// same session.
        /// </summary>
        public void Init_ResultView()
        {
            DataTable t = Global_asax.Init_ResultView();
            DataColumn c = new DataColumn
            {
                ColumnName = "Domain",
                DataType = Type.GetType("System.String")
            };
            t.Columns.Add(c);

            c = new DataColumn
            {
                ColumnName = "PrivateMail",
                DataType = Type.GetType("System.String")
            };
            t.Columns.Add(c);

            ResultGridView.DataSource = t;
            Session["dt" + HttpContext.Current.Request.Url.AbsolutePath] = ResultGridView.DataSource;
        }

        private async Task MakeRecipientList()
        {
            // Hands over the same DataTable object that is held in session, so whatever
            // MakeRecipientList puts in it is what UpdateDatabind and the handlers later read.
            await Global_asax.MakeRecipientList((UserVariables)Session["UserVariables"], (DataTable)Session["SelectedObjects"], (DataTable)Session["dt" + HttpContext.Current.Request.Url.AbsolutePath], IncludeFuture);
        }

        /// <summary>
        /// Returns "" when no template is selected or the table is empty. Each activity row is
        /// rendered on its own call, with the activity name taken from the UserName column. All
        /// other rows are rendered together in one call, and the activity output is placed before
        /// the user output. The CSV conversion is chosen by Session["EntryType"], not by the
        /// CSVExport argument.
        /// </summary>
        public async Task<string> GenerateHTMLString(bool CSVExport, int EntryType)
        {
            string ActivityStr = "";
            string HTML = "";

            if (string.IsNullOrEmpty(MergeLetter.SelectedValue))
                return HTML;

            DataTable dt = (DataTable)Session["dt" + HttpContext.Current.Request.Url.AbsolutePath];
            if (dt == null || dt.Rows.Count == 0)
                return HTML;

            List<string> UserNames = new List<string> { };

            UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];

            UserManagement.UserManagement.MergeLetterOptions Options = new UserManagement.UserManagement.MergeLetterOptions();
            // CSV output must not contain page-break markup, so page breaks are turned off for the
            // merge engine as well.
            if (CSVExport)
                Options.IncludePageBreaks = false;

            foreach (DataRow Datarw in dt.Rows)
            {
                if (Datarw["Type"].ToString() == "A")
                {
                    // Inserts a separator only between activity outputs, never before the first.
                    // For example, three activities give two page breaks.
                    if (!string.IsNullOrWhiteSpace(ActivityStr) && !CSVExport)
                        ActivityStr += Global_asax.userManagement.PageBreakStr;

                    // For an activity row no usernames are passed, and the activity itself is the
                    // subject. The IncludeFuture checkbox decides whether future participants are
                    // included. The template ID is looked up again for each row.
                    ActivityStr += await Global_asax.PrintMergeList(
                        UserVariablesObject,
                        this.Page,
                        null,
                        await Global_asax.GetActivitiesWebMergeListID(MergeLetter.SelectedValue, EntryType),
                        Convert.ToString(Datarw["UserName"]),
                        false,
                        IncludeFuture.Checked,
                        CSVExport,
                        GetSortOrder(),
                        Options);
                }
                else
                    UserNames.Add(Convert.ToString(Datarw["UserName"]));
            }

            // Usernames are rendered only if at least one non-activity row exists.
            if (UserNames.Count != 0)
            {
                string Activity = "";

                // An activity context is passed only for a precise search scoped to "course"
                // (ignoring case). Short-circuiting means SearchScope is read only when Precise is
                // 1.
                if (Session["Precise"] != null && (int)Session["Precise"] == 1 && Session["SearchScope"].ToString().ToLower() == "course")
                    Activity = Convert.ToString(Session["SearchObject"]);

                HTML = await Global_asax.PrintMergeList(
                    UserVariablesObject,
                    this.Page,
                    UserNames.ToArray(),
                    await Global_asax.GetActivitiesWebMergeListID(MergeLetter.SelectedValue, EntryType),
                    Activity,
                    false,
                    true,
                    CSVExport,
                    GetSortOrder(),
                    Options);
            }
            HTML = ActivityStr + HTML;

            if ((int)Session["EntryType"] == 2)
                HTML = Global_asax.Convert2CSVExport(HTML);

            return HTML;
        }

        /// <summary>
        /// Builds the output and passes it to PrintPage.aspx through Session["HTML"], since the new
        /// tab is a separate request. A startup script registered on this response opens that tab
        /// through GetNewTab.
        /// </summary>
        protected async void PrintButton_Click(object sender, EventArgs e)
        {
            WaitPopup.Visible = true;
            WaitPopupDialog.Show();

            string HTML = "";
            switch ((int)Session["EntryType"])
            {
                case 0: // merge-letter
                    HTML = await GenerateHTMLString(false, Convert.ToInt32(Session["EntryType"]));
                    break;

                case 2: // csv-export
                    HTML = await GenerateHTMLString(true, Convert.ToInt32(Session["EntryType"]));
                    // CSV lines are separated by CRLF. They are turned into <br> so each record
                    // shows on its own line when displayed as HTML.
                    HTML = HTML.Replace("\r\n", "<br>");
                    break;
            }

            WaitPopupDialog.Hide();

            Session["HTML"] = HTML;

            string NewPopupStr = "/PrintPage.aspx";
            ScriptManager.RegisterStartupScript(this, this.GetType(), "GetNewTab", "GetNewTab('" + NewPopupStr + "');", true);
            this.Context.ApplicationInstance.CompleteRequest();
        }

        /// <summary>
        /// Does the same as PrintButton_Click, but opens PrintPage.aspx with PreView=1.
        /// </summary>
        protected async void PreviewButton_Click(object sender, EventArgs e)
        {
            WaitPopup.Visible = true;
            WaitPopupDialog.Show();

            string HTML = "";
            switch ((int)Session["EntryType"])
            {
                case 0: // merge-letter
                    HTML = await GenerateHTMLString(false, Convert.ToInt32(Session["EntryType"]));
                    break;

                case 2: // csv-export
                    HTML = await GenerateHTMLString(true, Convert.ToInt32(Session["EntryType"]));
                    HTML = HTML.Replace("\r\n", "<br>");
                    break;
            }

            WaitPopupDialog.Hide();

            Session["HTML"] = HTML;

            string NewPopupStr = "/PrintPage.aspx?PreView=1";
            ScriptManager.RegisterStartupScript(this, this.GetType(), "GetNewTab", "GetNewTab('" + NewPopupStr + "');", true);
            this.Context.ApplicationInstance.CompleteRequest();
        }

        /// <summary>
        /// Mails the merged output with an empty address argument, unlike SendMessage, which passes
        /// a resolved address. Each activity row is mailed on its own call. Usernames are collected
        /// into an array sized to the whole table, with Counter tracking the filled slots, and then
        /// mailed in one call. The popup closes afterwards.
        /// </summary>
        protected async void MailButton_Click(object sender, EventArgs e)
        {
            int Counter = 0;
#pragma warning disable IDE0059 // Unnecessary assignment of a value
            bool CSVExport = false;
#pragma warning restore IDE0059 // Unnecessary assignment of a value

            if ((int)Session["EntryType"] == 2) // csv-export
                CSVExport = true;

            if (string.IsNullOrEmpty(MergeLetter.SelectedValue))
                return;

            DataTable dt = (DataTable)Session["dt" + HttpContext.Current.Request.Url.AbsolutePath];
            if (dt == null || dt.Rows.Count == 0)
                return;

            UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];

            // Mail output keeps images and drops page breaks, so these options differ from print
            // output.
            bool includeImagesInMails = true;

            string[] UserNames = new string[dt.Rows.Count];

            UserManagement.UserManagement.MergeLetterOptions Options = new UserManagement.UserManagement.MergeLetterOptions
            {
                includeImagesInMails = includeImagesInMails,
                IncludePageBreaks = false
            };

            // The subject is the template description unless the custom-subject box is enabled, in
            // which case the box's text is used.
            string titel = MergeLetter.SelectedValue;

            if (txbCustomSubject.Enabled)
            {
                titel = txbCustomSubject.Text;
            }

            foreach (DataRow Datarw in dt.Rows)
            {
                // For Type "A" rows the UserName column holds the activity name, so the same value
                // serves as the activity or the username depending on the row type.
                string Activity = Convert.ToString(Datarw["UserName"]);

                if (Datarw["Type"].ToString() == "A")
                {
                    await Global_asax.MailMergeList(
                        HttpContext.Current.Request.Url.AbsolutePath,
                        UserVariablesObject,
                        null,
                        await Global_asax.GetActivitiesWebMergeListID(MergeLetter.SelectedValue, Convert.ToInt32(Session["EntryType"])),
                        titel,
                        Activity,
                        "",
                        IncludeFuture.Checked,
                        CSVExport,
                        GetSortOrder(),
                        Options);
                }
                else
                {
                    UserNames[Counter] = Activity;
                    Counter += 1;
                }

            }
            // Sends the collected usernames in one call. The activity context follows the same
            // precise-course rule as GenerateHTMLString.
            if (Counter != 0)
            {
                string Activity = "";

                if (Session["Precise"] != null && (int)Session["Precise"] == 1 && Session["SearchScope"].ToString().ToLower() == "course")
                    Activity = Convert.ToString(Session["SearchObject"]);

                await Global_asax.MailMergeList(
                    HttpContext.Current.Request.Url.AbsolutePath,
                    UserVariablesObject,
                    UserNames,
                    await Global_asax.GetActivitiesWebMergeListID(MergeLetter.SelectedValue, Convert.ToInt32(Session["EntryType"])),
                    titel,
                    Activity,
                    "",
                    true,
                    CSVExport,
                    GetSortOrder(),
                    Options);
            }
            CloseThisWindow();
        }

        /// <summary>
        /// Sends by digital post. The work-mail flag is ignored on this path.
        /// </summary>
        protected async void DigitalPostUsersButton_Click(object sender, EventArgs e)
        {
            await SendMessage(false, true);
        }

        /// <summary>
        /// Sends to each student's work mail, resolved through AD or the Microsoft UPN.
        /// </summary>
        protected async void MailUsersButton_Click(object sender, EventArgs e)
        {
            await SendMessage(true, false);
        }

        /// <summary>
        /// Sends to the private mail address stored in the database.
        /// </summary>
        protected async void MailToUsersPrivate(object sender, EventArgs e)
        {
            await SendMessage(false, false);
        }

        /// <summary>
        /// Sends one message per student, either as a digital post memo or as a mail to a work or
        /// private address. Activity rows are expanded into their students by a query. Plain user
        /// rows take their address from the session table itself, except in the digital-post
        /// branch, which queries them by StudieNr. Anyone who gets nothing is added to
        /// listOfNoSentToUsers with a reason, and the list is shown in a popup. The window closes
        /// only when everyone was reached.
        /// </summary>
        private async Task SendMessage(bool sendToADMail, bool DigitalPost)
        {
            string SQLStr = "";

            bool CSVExport = false;
            List<StudentsInformation> listOfNoSentToUsers = new();
            string AbsolutePath = HttpContext.Current.Request.Url.AbsolutePath;

            if ((int)Session["EntryType"] == 2) // csv-export
                CSVExport = true;

            if (string.IsNullOrEmpty(MergeLetter.SelectedValue))
            {
                // Both early exits only write to the event log and return, leaving the popup open
                // with no message to the user.
                Global_asax.objEventLog.WriteEntry("(" + AbsolutePath + ")(" + Global_asax.userManagement.GetActualAsyncMethodName("SendMessage") + ") No mergeletter selected - " + MergeLetter.SelectedValue, EventLogEntryType.Error);
                return;
            }

            DataTable dt = (DataTable)Session["dt" + AbsolutePath];
            if (dt == null || dt.Rows.Count == 0)
            {
                Global_asax.objEventLog.WriteEntry("(" + AbsolutePath + ")(" + Global_asax.userManagement.GetActualAsyncMethodName("SendMessage") + ") Could not find any recipients - Session DT is null or Count = 0", EventLogEntryType.Error);
                return;
            }

            UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];

            if (UserVariablesObject == null)
            {
                // Maybe session got lost due to waitpopup, Login again.
                Response.Redirect("/Login/Default.aspx", false);
                Context.ApplicationInstance.CompleteRequest();
                return;
            }

            // The template ID is resolved once here and reused for every recipient in both
            // branches.
            int MergeLetterID = await Global_asax.GetActivitiesWebMergeListID(MergeLetter.SelectedValue, Convert.ToInt32(Session["EntryType"]));

            UserManagement.UserManagement.MergeLetterOptions Options = new UserManagement.UserManagement.MergeLetterOptions
            {
                includeImagesInMails = true,
                IncludePageBreaks = false,
                PrivateBinPath = AppDomain.CurrentDomain.SetupInformation.PrivateBinPath // For image mail
            };

            string titel = MergeLetter.SelectedValue;

            if (txbCustomSubject.Enabled)
            {
                titel = txbCustomSubject.Text;
            }

            // One connection serves every per-row query and the digital post log writes. Each
            // reader is closed before the next row's command runs on the same connection.
            using (SqlConnection localSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync(""))
            {
                SqlDataReader myReader;
                // Send Digital Post
                if (DigitalPost)
                {
                    foreach (DataRow Datarw in dt.Rows)
                    {
                        // Activity rows match students by Aktivitet and other rows by StudieNr.
                        // The access-group SQL is appended after that condition, so it must be
                        // empty or begin with its own connector.
                        SQLStr = "\nSelect Distinct Fullname As Name, StudieNr, SLI_ID, CPR\n" +
                                $"FROM Students\n" +
                                $"Join ConfigurationTable On (Students.TemplateNumber = ConfigurationTable.Number)\n" +
                                $"WHERE \n" +
                                (Datarw["Type"].ToString().Equals("A", StringComparison.OrdinalIgnoreCase) ? "(Students.Aktivitet = @UserName)" : "(Students.StudieNr = @UserName)") + "\n" +
                                $"{UserVariablesObject.SearchAccessGroupsSQL}\n" +
                                $"Order By Name\n";

                        SqlCommand command = new SqlCommand(SQLStr, localSQLDBConnection);
                        command.Parameters.AddWithValue("@UserName", Convert.ToString(Datarw["UserName"]));

                        using (myReader = await command.ExecuteReaderAsync())
                        {
                            while (myReader.Read())
                            {
                                // Renders a separate letter for each student, with the sort order
                                // fixed to Username. The IncludeFuture checkbox is not used here.
                                string HTML = await Global_asax.userManagement.GenerateWelcomeLetterV2(
                                    new string[] { myReader["StudieNr"].ToString() },
                                    MergeLetterID,
                                    "",
                                    false,
                                    false,
                                    false,
                                    false,
                                    false,
                                    1,
                                    "",
                                    "",
                                    SortOrder.Username,
                                    Options);

                                // A blank letter is not sent. It is listed as "blank_message", and
                                // the loop moves on to the next student.
                                if (string.IsNullOrWhiteSpace(HTML))
                                {
                                    listOfNoSentToUsers.Add(new StudentsInformation
                                    {
                                        StudieNr = myReader["StudieNr"].ToString(),
                                        FullName = myReader["Name"].ToString(),
                                        ErrorMessage = Global_asax.GetTranslationText("blank_message")
                                    });

                                    continue;
                                }

                                HTML = Global_asax.ReplaceCidPictureTagsInHTMLWithBase64(HTML, new List<string> { myReader["StudieNr"].ToString() });

                                // Creates the memo as new (Status 0) for the student's CPR and
                                // SLI_ID. The cast means the SLI_ID column must be read as an int.
                                ELDANOR.Data.Models.DigitalPost.Memo memo = new()
                                {
                                    SLI_ID = (int)myReader["SLI_ID"],
                                    Label = titel,
                                    Message = HTML,
                                    WhenSubmitted = DateTime.Now,
                                    SenderSystem = ELDANOR.Common.DigitalPost.SenderSystem.UMS2Academic,
                                    Confidential = false,
                                    Status = 0, // New
                                    DigitalPostSettings_ID = Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].DigitalPostSettings_ID,
                                    CPR = myReader["CPR"].ToString()
                                };

                                // Only after SendMemo returns is the memo marked SentToServer,
                                // stamped with the time and sender, and written to the log. Any
                                // exception in this block, including one from Write2Log, lists the
                                // student as not sent with a pointer to the server log.
                                try
                                {
                                    await ELDANOR.API.DigitalPost.SendMemo(Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].DigitalPostDownloadOptions, memo);
                                    memo.StatusMessage = "";
                                    memo.DigitalPostStatusMessage = memo.StatusMessage;
                                    memo.WhenSent = DateTimeOffset.Now;
                                    memo.Status = ELDANOR.Common.DigitalPost.Status.SentToServer;
                                    memo.SenderSLI_ID = Convert.ToInt32(UserVariablesObject.SLI_ID);
                                    await ELDANOR.API.DigitalPost.Write2Log(localSQLDBConnection, memo);
                                }
                                catch (Exception e)
                                {
                                    Global_asax.objEventLog.WriteEntry($"({AbsolutePath})({Global_asax.userManagement.GetActualAsyncMethodName("SendMessage")}) {UserVariablesObject.UserName} Sending Digital Post failed\r\n" +
                                        $"Merge letter = {MergeLetter.SelectedValue}\r\n" +
                                        $"Merge letter ID = {MergeLetterID}\r\n" +
                                        $"{e.Message}", EventLogEntryType.Error);

                                    listOfNoSentToUsers.Add(new StudentsInformation
                                    {
                                        StudieNr = myReader["StudieNr"].ToString(),
                                        FullName = myReader["Name"].ToString(),
                                        ErrorMessage = Global_asax.GetTranslationText("see_server_log_for_errors")
                                    });
                                }
                            }
                            myReader.Close();
                        }
                    }
                }
                // Send Mails
                else
                {
                    // Check user email and send mail
                    foreach (DataRow Datarw in dt.Rows)
                    {
                        string UserName = Convert.ToString(Datarw["UserName"]);

                        if (Datarw["Type"].ToString() == "A")
                        {
                            // The site's login source decides the query. AD reads the domain so
                            // the address can be looked up in AD, and Microsoft reads the UPN
                            // through left joins, which gives "" when there is no match. The
                            // PrivateMail column is selected only when sending to private mail.
                            LoginFrom LoginFrom = Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].UseLoginFrom;
                            switch (LoginFrom)
                            {
                                case LoginFrom.AD:
                                    SQLStr = "\nSelect Distinct Fullname As Name, StudieNr, FQDNAddUser As Domain, SLI_ID\n" +
                                        $"{(!sendToADMail ? ", IsNull(Students.PrivateMail, '') as PrivateMail" : "")}\n" +
                                        $"FROM Students\n" +
                                        $"Join ConfigurationTable On (Students.TemplateNumber = ConfigurationTable.Number)\n" +
                                        $"WHERE \n" +
                                        $"(Students.Aktivitet = @UserName) \n" +
                                        $"{UserVariablesObject.SearchAccessGroupsSQL}\n" +
                                        $"Order By Name\n";
                                    break;

                                case LoginFrom.Microsoft:
                                    SQLStr = "\nSelect Distinct Fullname As Name, StudieNr, IsNull(LiveAtEdu_Users.UPN, '') As ExternalMail, SLI_ID\n" +
                                        $"{(!sendToADMail ? ", IsNull(Students.PrivateMail, '') as PrivateMail" : "")}\n" +
                                        $"FROM Students\n" +
                                        $"Join ConfigurationTable On (Students.TemplateNumber = ConfigurationTable.Number)\n" +
                                        $"Left Join Office365Settings On Office365Settings.ID = ConfigurationTable.LiveAtEdu_ID\n" +
                                        $"Left Join Office365TenantSettings On Office365TenantSettings.ID = Office365Settings.Office365TenantSettings_ID\n" +
                                        $"Left Join LiveAtEdu_Users On LiveAtEdu_Users.UserName = Students.StudieNr\n" +
                                        $"WHERE \n" +
                                        $"(Students.Aktivitet = @UserName) \n" +
                                        $"{UserVariablesObject.SearchAccessGroupsSQL}\n" +
                                        $"Order By Name\n";
                                    break;
                            }

                            SqlCommand command = new SqlCommand(SQLStr, localSQLDBConnection);
                            command.Parameters.AddWithValue("@UserName", UserName ?? "");

                            using (myReader = await command.ExecuteReaderAsync())
                            {
                                while (myReader.Read())
                                {
                                    // With work mail, an AD lookup happens only when a domain is
                                    // present, and Microsoft uses the UPN. Otherwise the stored
                                    // private mail is used. An address that stays blank sends
                                    // nothing and lists the student as not sent.
                                    string MailAddress = "";

                                    if (sendToADMail)
                                    {
                                        switch (LoginFrom)
                                        {
                                            case LoginFrom.AD:
                                                if (myReader["Domain"] != DBNull.Value && !string.IsNullOrWhiteSpace(myReader["Domain"].ToString()))
                                                    MailAddress = Global_asax.GetEMailFromAD(AbsolutePath, UserVariablesObject, myReader["StudieNr"].ToString(), myReader["Domain"].ToString());
                                                break;

                                            case LoginFrom.Microsoft:
                                                MailAddress = myReader["ExternalMail"].ToString();
                                                break;
                                        }
                                    }
                                    else
                                        MailAddress = myReader["PrivateMail"].ToString();

                                    if (!string.IsNullOrWhiteSpace(MailAddress))
                                    {
                                        // Mails each student on their own, with the activity as
                                        // context and the IncludeFuture checkbox deciding about
                                        // future participants.
                                        await Global_asax.MailMergeList(
                                            AbsolutePath,
                                            UserVariablesObject,
                                            [Convert.ToString(myReader["StudieNr"])],
                                            MergeLetterID,
                                            titel,
                                            UserName,
                                            MailAddress,
                                            IncludeFuture.Checked,
                                            CSVExport,
                                            GetSortOrder(),
                                            Options);
                                    }
                                    else
                                    {
                                        listOfNoSentToUsers.Add(new StudentsInformation
                                        {
                                            StudieNr = myReader["StudieNr"].ToString(),
                                            FullName = myReader["Name"].ToString(),
                                            ErrorMessage = "Ingen mail adresse fundet"
                                        });
                                    }
                                }
                                myReader.Close();
                            }
                        }
                        else
                        {
                            // Plain user rows are not queried. Domain, ExternalMail and
                            // PrivateMail are read from the session table's own columns, and the
                            // username is passed as the student.
                            string MailAddress = "";
                            if (sendToADMail)
                            {
                                LoginFrom LoginFrom = Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].UseLoginFrom;
                                switch (LoginFrom)
                                {
                                    case LoginFrom.AD:
                                        if (Datarw["Domain"] != DBNull.Value && !string.IsNullOrWhiteSpace(Datarw["Domain"].ToString()))
                                            MailAddress = Global_asax.GetEMailFromAD(AbsolutePath, UserVariablesObject, UserName, Datarw["Domain"].ToString());
                                        break;

                                    case LoginFrom.Microsoft:
                                        MailAddress = Convert.ToString(Datarw["ExternalMail"]);
                                        break;
                                }
                            }
                            else
                                MailAddress = Datarw["PrivateMail"].ToString();

                            if (!string.IsNullOrWhiteSpace(MailAddress))
                            {
                                await Global_asax.MailMergeList(
                                    AbsolutePath,
                                    UserVariablesObject,
                                    [UserName],
                                    MergeLetterID,
                                    titel,
                                    "",
                                    MailAddress,
                                    true,
                                    CSVExport,
                                    GetSortOrder(),
                                    Options);
                            }
                            else
                            {
                                listOfNoSentToUsers.Add(new StudentsInformation
                                {
                                    StudieNr = UserName,
                                    FullName = "",
                                    ErrorMessage = "Ingen mail adresse fundet"
                                });
                            }
                        }
                    }
                }
            }

            // Show list of people that received nothing
            if (listOfNoSentToUsers.Count > 0)
            {
                // StudieNr and FullName are HTML-encoded because they come from data, and
                // ErrorMessage is appended as is. For example, a user row "s123" with no address
                // gives "(s123)  - Ingen mail adresse fundet<br />".
                string noSent = "";

                foreach (StudentsInformation studentsInformation in listOfNoSentToUsers)
                {
                    noSent += "(" + HttpUtility.HtmlEncode(studentsInformation.StudieNr) + ") " + HttpUtility.HtmlEncode(studentsInformation.FullName) + " - " + studentsInformation.ErrorMessage + "<br />";
                }

                lblNotSentContent.Text = noSent;
                // Shows the list instead of closing, so the employee can see who was missed. The
                // window closes only when the list is empty.
                ShowNotSentPopup.Show();
            }
            else
            {
                CloseThisWindow();
            }
        }

        /// <summary>
        /// Writes the CSV as a UTF-8 attachment named CSVExport.csv. The button is only made
        /// visible for EntryType 2, which is also the condition under which GenerateHTMLString
        /// converts to CSV. Flush, then SuppressContent, then CompleteRequest keep the page markup
        /// out of the download.
        /// </summary>
        protected async void CSVButton_Click(object sender, EventArgs e)
        {
            string HTML;

            HTML = await GenerateHTMLString(true, Convert.ToInt32(Session["EntryType"]));

            Response.ContentType = "application/CSV";
            Response.ContentEncoding = System.Text.Encoding.UTF8;
            Response.AppendHeader("Content-Disposition", "attachment; filename=\"CSVExport.csv\"");
            Response.Write(Global_asax.ConvertStringToUtf8Bom(HTML));
            Response.Flush();
            Response.SuppressContent = true;
            HttpContext.Current.ApplicationInstance.CompleteRequest();
        }

        /// <summary>
        /// Turns the sort dropdown value into a SortOrder. Values 1 and 2 both give UMSNumber, 3
        /// gives StudieNr, 4 Username and 5 AdminSystemID. Any other number falls back to
        /// UMSNumber.
        /// </summary>
        private SortOrder GetSortOrder()
        {
            if (Convert.ToInt32(ddlSortView.SelectedValue) == 1 | Convert.ToInt32(ddlSortView.SelectedValue) == 2)
                return SortOrder.UMSNumber;
            else if (Convert.ToInt32(ddlSortView.SelectedValue) == 3)
                return SortOrder.StudieNr;
            else if (Convert.ToInt32(ddlSortView.SelectedValue) == 4)
                return SortOrder.Username;
            else if (Convert.ToInt32(ddlSortView.SelectedValue) == 5)
                return SortOrder.AdminSystemID;
            else
                return SortOrder.UMSNumber;
        }

        /// <summary>
        /// The box's Enabled state also acts as the flag that MailButton_Click and SendMessage
        /// check before using the custom subject.
        /// </summary>
        protected void cbEnableCustomSubject_CheckedChanged(object sender, EventArgs e)
        {
            txbCustomSubject.Enabled = cbEnableCustomSubject.Checked;
        }
    }
}
