/*
 * Code-behind for an admin page where welcome-portal administrators build welcome portals. Each
 * portal is a WelcomeSettings row with an ordered set of WelcomePages linked through
 * WelcomeSettingsPages, a WelcomeStyles style, and headlines and slogans in Danish, English and
 * German. On the first request Page_Load checks the session user and fills the portal dropdown,
 * which puts the chosen portal ID in Session["SelectedSetting"]; most other handlers read that
 * value and return early when it is missing. Pages move between ActiveList and InactiveList on the
 * client, and btnSaveOrder_Click turns the lists into one SQL batch. Deletes first store a word in
 * Session["action"] for btnYesNoOk_Click, and every dialog is opened by registering a client
 * startup script.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Data.SqlClient;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Telerik.Web.UI;
using System.IO;
using System.Net.Mail;
using ELDANOR.Common.Impersonation;
using System.DirectoryServices.AccountManagement;
using ELDANOR.Common;
using System.DirectoryServices;
using UserManagement;
using ELDANOR.Data.Models;
using ELDANOR.Data.Models.Common;

namespace FenvoRo.WelcomeModule
{
    public partial class WelcomeModule : ELDANORPage
    {
        /// <summary>
        /// Attaches Page_Load to the Load event, so it runs on every request, the first load and
        /// each postback alike.
        /// </summary>
        public WelcomeModule() : base(true)
        {
            this.Load += new EventHandler(Page_Load);
        }

        /// <summary>
        /// Sets editor modes and the default button on every request, but does the access checks
        /// and all loading from the database only on the first, non-postback request; on postbacks
        /// the handlers below refresh whatever they change themselves.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            // Pressing Enter in the form submits btnSaveOrder, the save-order button, rather than
            // whichever button the browser would pick.
            Page.Form.DefaultButton = this.btnSaveOrder.UniqueID;

            // The Danish, English and German editors allow only design and HTML source modes, set
            // on every request rather than only the first.
            RadEditorDK.EditModes = EditModes.Design | EditModes.Html;
            RadEditorENG.EditModes = EditModes.Design | EditModes.Html;
            RadEditorDE.EditModes = EditModes.Design | EditModes.Html;

            if (!(IsPostBack))
            {
                // Without Session["UserName"] the request goes to the login page; with it, the
                // stored return path is emptied so a later login does not jump back here.
                if (Session["UserName"] == null)
                {
                    // Gem returside i session
                    Session["FromHTTP"] = HttpContext.Current.Request.Url.AbsolutePath;
                    Server.Transfer("/Login/Default.aspx");
                    return;
                }
                else
                {
                    // Rens http
                    Session["FromHTTP"] = "";
                }

                // UserVariables is expected in the session once UserName is set. Three gates
                // follow, each sending the user to the login page: an empty or "student" user
                // type, a website without the welcome license, and a user who is neither welcome
                // admin nor global admin. The single | and & evaluate both operands, which gives
                // the same outcome here as || and &&.
                UserVariables sUserVariables = (UserVariables)Session["UserVariables"];

                if (string.IsNullOrEmpty(sUserVariables.UserType) | sUserVariables.UserType == "student")
                {
                    Server.Transfer("/Login/Default.aspx");
                }


                if (Global_asax.WebSiteSettings[sUserVariables.WebSiteID].WelcomeLicense == false)
                {
                    Server.Transfer("/Login/Default.aspx");
                }

                if (sUserVariables.WelcomeAdmin == false & sUserVariables.GlobalAdmin == false)
                {
                    Server.Transfer("/Login/Default.aspx");
                }

                // Only LanguageID 0 and LanguageTypes.English set the session language word; any
                // other LanguageID leaves Session["Language"] as it was.
                switch (((UserVariables)Session["UserVariables"]).LanguageID)
                {
                    // Dansk
                    case 0:
                        Session["Language"] = "danish";
                        break;
                    // Engelsk
                    case LanguageTypes.English:
                        Session["Language"] = "english";
                        break;
                }

                ChangeLanguage();

                initFoldersForRadUpload();

                Master.FindControl("home_button").Visible = true;
                Master.FindControl("back_button").Visible = true;

                // Order matters here. The three Disable calls with false must run before
                // PopulateSettingsDropDown, which may disable the controls again when no portal
                // exists and which sets or removes Session["SelectedSetting"].
                // PopulateStyleDropDown, PopulatePages and PopulatePortalSettings must come after
                // it, because each returns early without a current portal, and
                // PopulateStyleDropDown also reads the StyleID attribute of the selected portal
                // item.
                DisableLists(false);
                DisableStyles(false);
                DisableSettings(false);
                PopulateSettingsDropDown();
                PopulateStyleDropDown();
                PopulatePages();
                PopulatePortalSettings();
                // Font names are added only on this first request; postbacks do not call
                // LoadCustomFonts.
                LoadCustomFonts();
            }
        }

        /// <summary>
        /// Fills every label, tooltip, button and window title from Global_asax.GetTranslationText
        /// keys; a few texts stay hard-coded in English or Danish.
        /// </summary>
        private void ChangeLanguage()
        {
            UserVariables userVariables = (UserVariables)Session["UserVariables"];

            module_header.Text = Global_asax.GetTranslationText("admin_page__eldanor_welcome");
            module_text.Text = "<br /><span style='color:white;'>" + Global_asax.GetTranslationText("here_you_can_build_and_edit_your_welcome_module") + "</span>";

            lblFunctionHeader.Text = Global_asax.GetTranslationText("your_features");

            // These English defaults are replaced further down by translated texts for the same
            // controls; btnErrorOK, btnAddStyle and lblStyleDescription keep the hard-coded texts
            // because nothing later sets them.
            lblAddBtn.ToolTip = "Add page";
            lblEditBtn.ToolTip = "Edit page";
            lblDeleteBtn.ToolTip = "Delete page";
            lblPreviewBtn.ToolTip = "Preview page";
            lblChangeStyleBtn.ToolTip = "Change style";
            lblSettingsButton.ToolTip = "Settings";

            lblWebsiteSettingsHeadline.Text = "Settings";
            btnCreateNewSetting.Text = "Create";

            btnErrorOK.Text = "OK";
            btnAddStyle.Text = "Create";

            lblStyleDescription.Text = "Name:";

            lblAddBtn.ToolTip = Global_asax.GetTranslationText("create_page");
            lblEditBtn.ToolTip = Global_asax.GetTranslationText("edit_page");
            lblDeleteBtn.ToolTip = Global_asax.GetTranslationText("delete_page");
            lblPreviewBtn.ToolTip = Global_asax.GetTranslationText("page_preview");
            lblChangeStyleBtn.ToolTip = Global_asax.GetTranslationText("style_and_design");
            lblSettingsButton.ToolTip = Global_asax.GetTranslationText("settings");


            lblWebsiteSettingsHeadline.Text = Global_asax.GetTranslationText("portal_eldanor_welcome_portal");
            lblSettingsHelpline.Text = Global_asax.GetTranslationText("set_up_new_welcome_portal_this_portal_must_be_named_differently_from_existing_portals");
            btnCreateNewSetting.Text = Global_asax.GetTranslationText("create_new_portal");
            btnDeleteSettings.Text = Global_asax.GetTranslationText("delete_portal");

            ((Label)ActiveList.Header.FindControl("lblActiveListHeader")).Text = Global_asax.GetTranslationText("active_pages");
            ((Label)InactiveList.Header.FindControl("lblInactiveListHeader")).Text = Global_asax.GetTranslationText("inactive_pages");

            btnSaveOrder.Text = Global_asax.GetTranslationText("save");

            createNewPageWindow.Title = Global_asax.GetTranslationText("create_new_page");
            lblNewPageHeadline.Text = Global_asax.GetTranslationText("create_new_page");
            lblNewPageType.Text = "Type";
            lblNewPageDescription.Text = Global_asax.GetTranslationText("description");

            btnAddOK.Text = Global_asax.GetTranslationText("create");

            createNewPortalWindow.Title = Global_asax.GetTranslationText("create_new_portal");
            lblNewPortalHeadline.Text = Global_asax.GetTranslationText("create_new_portal");
            lblNewPortalDescription.Text = Global_asax.GetTranslationText("description");

            btnAddPortal.Text = Global_asax.GetTranslationText("create");
            btnPortalCancel.Text = Global_asax.GetTranslationText("cancel");


            previewWindow.Title = Global_asax.GetTranslationText("preview");


            RadWindowWithEditor.Title = Global_asax.GetTranslationText("edit_page");
            // Tabs are found by the values "0", "1" and "2" for the Danish, English and German
            // editors. The German tab has no translation key, so the switch below chooses its
            // text: LanguageID 0 gets the Danish wording, every other language the English one.
            RadTab tabDK = RadTabStrip1.FindTabByValue(0.ToString());
            RadTab tabUS = RadTabStrip1.FindTabByValue(1.ToString());
            RadTab tabDE = RadTabStrip1.FindTabByValue(2.ToString());

            (tabDK).Text = Global_asax.GetTranslationText("danish_dk");
            (tabUS).Text = Global_asax.GetTranslationText("english_eng");
            switch (userVariables.LanguageID)
            {
                // dansk
                case 0:
                    (tabDE).Text = "Tysk (DE)";
                    break;
                default:
                    (tabDE).Text = "German (DE)";
                    break;
            }

            btnEditorCancel.Text = Global_asax.GetTranslationText("cancel");
            btnEditorSave.Text = Global_asax.GetTranslationText("save");

            ibtnShowFullErrorDescription.ToolTip = Global_asax.GetTranslationText("click_here_to_see_the_full_error_description");


            YesNoWindow.Title = Global_asax.GetTranslationText("are_you_sure");
            btnYesNoOk.Text = "Ja";
            btnYesNoCancel.Text = Global_asax.GetTranslationText("cancel");

            // Style and Design
            ChangeStyleWindow.Title = Global_asax.GetTranslationText("style_and_design");
            lblNewStyleHelpline.Text = (Global_asax.GetTranslationText("here_you_can_style_your_welcome_portal_to_align_it_with_the_school_design_and_branding"));
            btnCreateNewStyle.Text = Global_asax.GetTranslationText("create_new_design");
            radUploadCSS.Localization.Select = Global_asax.GetTranslationText("select");
            radUploadCSS.Localization.Remove = Global_asax.GetTranslationText("remove");
            lblBackgroundImageHelpline.Text = (Global_asax.GetTranslationText("to_function_optimally_the_picture_must_be_770520_px"));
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
            // The German field labels reuse the English translation with "(ENG)" replaced by
            // "(DE)"; a translated text without that marker leaves the German label identical to
            // the English one.
            lblPortalTitleDE.Text = Global_asax.GetTranslationText("type_welcome_header_eng").Replace("(ENG)", "(DE)");
            lblSloganDK.Text = Global_asax.GetTranslationText("type_subheader_dk");
            lblSloganUS.Text = Global_asax.GetTranslationText("type_subheader_eng");
            lblSloganDE.Text = Global_asax.GetTranslationText("type_subheader_eng").Replace("(ENG)", "(DE)");
            btnSaveSettings.Text = Global_asax.GetTranslationText("save");
            RadSettingsWindow.Title = Global_asax.GetTranslationText("settings");
        }

        /// <summary>
        /// Opens the create-page window after filling its page-type dropdown; returns without a
        /// current portal.
        /// </summary>
        protected void btnAdd_Click(object sender, EventArgs e)
        {
            if (Session["SelectedSetting"] == null)
            {
                return;
            }

            try
            {
                PopulateNewPageDropDown();
            }
            catch (Exception ex)
            {
                // String.Join with one exception argument formats it through ToString, so the log
                // line holds the full exception text and stack trace. The exception is then
                // rethrown, so the window never opens after a failure.
                Global_asax.objEventLog.WriteEntry("Error: " + String.Join(",", ex));
                throw;
            }

            // Script shape used throughout the page: f runs on the next ASP.NET AJAX client load,
            // shows the window and removes itself, so a later partial postback does not reopen it.
            // RegisterStartupScript ignores a second script with the same type and key within one
            // request, which is why ShowError takes a key argument.
            String script = "function f(){$find(\"" + createNewPageWindow.ClientID + "\").show(); Sys.Application.remove_load(f);}Sys.Application.add_load(f);";
            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "key", script, true);
        }

        /// <summary>
        /// Only prepares the deletion: after the checks it stores "deletePage" in Session["action"]
        /// and opens the yes/no window, and btnYesNoOk_Click performs the delete.
        /// </summary>
        protected void btnDelete_Click(object sender, EventArgs e)
        {

            if (Session["SelectedSetting"] == null)
            {
                return;
            }

            // The error appears only when neither list has exactly one selected item. The
            // SelectedIndexChanged handlers clear the other list, so normally at most one list
            // holds a selection.
            if (ActiveList.SelectedItems.Count != 1 & InactiveList.SelectedItems.Count != 1)
            {
                ShowError("Intet valgt", "Du skal vælge en side for at slette den.", "", false, "error", false);
                return;
            }

            // IsSystem is the "True"/"False" attribute PopulatePages copied from the database; a
            // system page selected in either list blocks the delete.
            bool IsSystem = false;

            if ((ActiveList.SelectedItem) != null)
            {
                if (ActiveList.SelectedItem.Attributes["IsSystem"] == "True")
                {
                    IsSystem = true;
                }

            }
            if ((InactiveList.SelectedItem) != null)
            {
                if (InactiveList.SelectedItem.Attributes["IsSystem"] == "True")
                {
                    IsSystem = true;
                }
            }

            if (IsSystem)
            {

                ShowError("Der skete en fejl", "Du kan ikke slette system sider", "", false, "error", false);
                return;
            }


            Session["action"] = "deletePage";
            lblYesNoHeadline.Text = "Er du sikker?";
            lblYesNoDescription.Text = ("Er du sikker på at du vil slette den valgte side?");
            ScriptManager.RegisterStartupScript(Page, Page.GetType(), "key", "openWindow('" + YesNoWindow.ClientID + "')", true);
        }

        /// <summary>
        /// Fills the preview window with the selected page's Danish and English HTML, the portal's
        /// headlines and slogans, and its style, then opens it. System pages are refused.
        /// </summary>
        protected void btnShowPreview_Click(object sender, EventArgs e)
        {

            StringBuilder sbSql = new StringBuilder();

            if (Session["SelectedSetting"] == null)
            {
                return;
            }

            UserVariables sUserVariables = (UserVariables)Session["UserVariables"];

            // The site logo goes on all three language images only when a logo file name is set;
            // otherwise the images keep their previous URL.
            if (!string.IsNullOrWhiteSpace(Global_asax.WebSiteSettings[sUserVariables.WebSiteID].LogoFileName))
            {
                SchoolLogoDK.ImageUrl = Global_asax.WebSiteSettings[sUserVariables.WebSiteID].LogoFileName;
                SchoolImageUK.ImageUrl = Global_asax.WebSiteSettings[sUserVariables.WebSiteID].LogoFileName;
                SchoolImageDE.ImageUrl = Global_asax.WebSiteSettings[sUserVariables.WebSiteID].LogoFileName;
            }

            sbSql.AppendLine($@"
SELECT HTML_DK, HTML_US, HTML_DE, PageType, Description FROM WelcomePages
WHERE
");


            // The active list wins when both lists have one selection. The same priority picks the
            // parameter below, so the WHERE clause and the parameter name match.
            if (ActiveList.SelectedItems.Count == 1)
            {
                sbSql.AppendLine("ID = @ActiveListItem");
            }
            else if (InactiveList.SelectedItems.Count == 1)
            {
                sbSql.AppendLine("ID = @InactiveListItem");
            }
            else
            {
                lblErrorHeadline.Text = "Intet valgt";
                lblErrorDescription.Text = ($@"Du skal vælge en side først...");

                ScriptManager.RegisterStartupScript(Page, Page.GetType(), "key", "openWindow('" + ErrorWindow.ClientID + "')", true);

                return;
            }

            // Both reads below share this connection; each reader is disposed before the next
            // command runs on it.
            using (SqlConnection conn = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("ELDANOR Web"))
            {
                SqlCommand sqlCommand = new SqlCommand(sbSql.ToString(), conn);
                if (ActiveList.SelectedItems.Count == 1)
                {
                    sbSql.AppendLine("ID = @ActiveListItem");
                    sqlCommand.Parameters.AddWithValue("@ActiveListItem", ActiveList.SelectedItem.Value);
                }
                else
                {
                    sqlCommand.Parameters.AddWithValue("@InactiveListItem", InactiveList.SelectedItem.Value);
                    sbSql.AppendLine("ID = @InactiveListItem");
                }

                using (SqlDataReader dr = sqlCommand.ExecuteReader())
                {
                    dr.Read();
                    // Any PageType above 0 marks a page built by the system. Its description fills
                    // both preview labels and the error window, and the method returns before the
                    // preview opens. For example, a row with PageType 2 stops here, while PageType
                    // 0 goes on to the HTML.
                    if ((int)dr["PageType"] > 0)
                    {
                        lblPreviewDK.Text = dr["Description"] + " er en system side, så den kan ikke vises som preview.";
                        lblPreviewUS.Text = dr["Description"] + " er en system side, så den kan ikke vises som preview.";

                        ShowError("Preview af systemsider", dr["Description"] + " er en system side, så den kan ikke vises som preview.", "", false, "error", false);
                        return;
                    }

                    lblPreviewDK.Text = Convert.ToString(dr["HTML_DK"]);
                    lblPreviewUS.Text = Convert.ToString(dr["HTML_US"]);

                }

                // A system style comes back with empty CSS and BackgroundImage, which sends the
                // check below into the else branch and strips any stylesheet and background left
                // from an earlier preview.
                WelcomeStyles welcomeStyles = GetSelectedStyleSetting();

                if (welcomeStyles.CSS != "")
                {
                    // With a CSS file set, both preview areas also get the style's background
                    // image, even if its file name is empty.
                    SelectedCSS.Attributes.Add("href", "../WelcomeModule/Styles/" + welcomeStyles.CSS);
                    CustomContent.Style.Add("background-image", "url('../WelcomeModule/Images/" + welcomeStyles.BackgroundImage + "')");
                    CustomContent2.Style.Add("background-image", "url('../WelcomeModule/Images/" + welcomeStyles.BackgroundImage + "')");
                }
                else
                {
                    CustomContent.Style.Remove("background-image");
                    CustomContent2.Style.Remove("background-image");
                    SelectedCSS.Attributes.Remove("href");
                }

                // Reuses the builder and replaces the command to read the portal's texts; the
                // first reader is already closed at this point.
                sbSql.Clear();
                sbSql.Append($@"Select HeadLineDK, HeadLineUS, HeadLineDE, SloganDK, SloganUS, SloganDE from WelcomeSettings where WelcomeSettings.ID = @WelcomeSettingsID");

                sqlCommand = new SqlCommand(sbSql.ToString(), conn);
                sqlCommand.Parameters.AddWithValue($"WelcomeSettingsID", Session["SelectedSetting"]);

                using (SqlDataReader dr = sqlCommand.ExecuteReader())
                {
                    dr.Read();

                    lblHeaderPreviewDK.Text = Convert.ToString(dr["HeadLineDK"]);
                    lblSublinePreviewDK.Text = Convert.ToString(dr["SloganDK"]);
                    lblHeaderPreviewUS.Text = Convert.ToString(dr["HeadLineUS"]);
                    lblSublinePreviewUS.Text = Convert.ToString(dr["SloganUS"]);
                    lblHeaderPreviewDE.Text = Convert.ToString(dr["HeadLineDE"]);
                    lblSublinePreviewDE.Text = Convert.ToString(dr["SloganDE"]);
                }


                String script = "function f(){$find(\"" + previewWindow.ClientID + "\").show(); Sys.Application.remove_load(f);}Sys.Application.add_load(f);";
                ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "key", script, true);
            }
        }

        /// <summary>
        /// Returns the CSS and background file names of the style linked to the current portal
        /// through WelcomeStyles_ID. For a system style both fields stay at their empty defaults,
        /// so callers treat system styles as having no custom files.
        /// </summary>
        private WelcomeStyles GetSelectedStyleSetting()
        {

            StringBuilder sbSql = new StringBuilder();
            WelcomeStyles ws = new WelcomeStyles();

            sbSql.AppendLine(@"
Select CSS, BackgroundImage, IsSystem
From WelcomeSettings
Join WelcomeStyles ON WelcomeStyles_ID = WelcomeStyles.id
WHERE
WelcomeSettings.ID = @WelcomeSettingsID
");

            using (SqlConnection conn = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("ELDANOR Web"))
            {
                SqlCommand sqlCommand = new SqlCommand(sbSql.ToString(), conn);
                sqlCommand.Parameters.AddWithValue($"WelcomeSettingsID", Session["SelectedSetting"]);

                using (SqlDataReader dr = sqlCommand.ExecuteReader())
                {
                    dr.Read();

                    if ((bool)dr["IsSystem"] == false)
                    {
                        ws.CSS = Convert.ToString(dr["CSS"]);
                        ws.BackgroundImage = Convert.ToString(dr["BackgroundImage"]);
                    }
                }
                return ws;
            }
        }

        /// <summary>
        /// Loads the selected page's three HTML versions into the editors, records its ID for
        /// btnEditorSave_Click and opens the editor window.
        /// </summary>
        protected void btnEdit_Click(object sender, EventArgs e)

        {

            if (Session["SelectedSetting"] == null)
            {
                return;
            }

            StringBuilder sbSql = new StringBuilder();
            // The command exists before the connection so each branch below can add its parameter
            // next to the WHERE clause it picks; connection and text are attached once the branch
            // is known.
            SqlCommand sqlCommand = new SqlCommand();

            sbSql.AppendLine($@"
SELECT ID, HTML_DK, HTML_US, HTML_DE, PageType, IsSystem FROM WelcomePages
WHERE
");
            if (ActiveList.SelectedItems.Count == 1)
            {
                sbSql.AppendLine($"id = @ActiveSelectedItem");
                sqlCommand.Parameters.AddWithValue("@ActiveSelectedItem", ActiveList.SelectedItem.Value);
            }
            else if (InactiveList.SelectedItems.Count == 1)
            {
                sbSql.AppendLine($"id = @InactiveSelectedItem");
                sqlCommand.Parameters.AddWithValue("@InactiveSelectedItem", InactiveList.SelectedItem.Value);
            }
            else
            {
                lblErrorHeadline.Text = "Intet valgt";
                lblErrorDescription.Text = ("Du skal vælge en side først... ");
                String scriptErrorWindow = "function f(){$find(\"" + ErrorWindow.ClientID + "\").show(); Sys.Application.remove_load(f);}Sys.Application.add_load(f);";
                ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "key", scriptErrorWindow, true);
                return;
            }

            using (SqlConnection conn = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("ELDANOR Web"))
            {
                sqlCommand.Connection = conn;
                sqlCommand.CommandText = sbSql.ToString();

                using (SqlDataReader dr = sqlCommand.ExecuteReader())
                {
                    if (dr.HasRows)
                    {
                        dr.Read();

                        // Only system pages of type UpdatePhoto are refused; other system pages
                        // open in the editor.
                        if ((bool)dr["IsSystem"] && (Global_asax.WelcomePagesTypes)dr["PageType"] == Global_asax.WelcomePagesTypes.UpdatePhoto)
                        {
                            lblErrorHeadline.Text = $@"Du kan ikke redigere i en system side.";
                            lblErrorDescription.Text = $@"Du kan ikke redigere i en system side, da disse bliver lavet af systemet. <br /> nogle af siderne kan oprettes via opret side.";
                            String scriptErrorWindow = "function f(){$find(\"" + ErrorWindow.ClientID + "\").show(); Sys.Application.remove_load(f);}Sys.Application.add_load(f);";
                            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "key", scriptErrorWindow, true);
                            return;
                        }

                        RadEditorDK.Content = Convert.ToString(dr["HTML_DK"]);
                        RadEditorENG.Content = Convert.ToString(dr["HTML_US"]);
                        RadEditorDE.Content = Convert.ToString(dr["HTML_DE"]);
                        // Kept in session because the save arrives on a later postback; nothing in
                        // this class removes it, so it holds the last page opened for editing.
                        Session["editPageID"] = dr["ID"];
                    }
                }
            }
            String scriptOpenEditor = "function f(){$find(\"" + RadWindowWithEditor.ClientID + "\").show(); Sys.Application.remove_load(f);}Sys.Application.add_load(f);";
            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "key", scriptOpenEditor, true);
        }

        /// <summary>
        /// Clearing the other list keeps at most one page selected across both lists, which the
        /// Count == 1 checks in the preview, edit and delete handlers rely on.
        /// </summary>
        protected void ActiveList_SelectedIndexChanged(object sender, EventArgs e)
        {
            InactiveList.SelectedIndex = -1;
        }

        /// <summary>
        /// Mirror of ActiveList_SelectedIndexChanged for the inactive list.
        /// </summary>
        protected void InactiveList_SelectedIndexChanged(object sender, EventArgs e)
        {
            ActiveList.SelectedIndex = -1;
        }

        /// <summary>
        /// Writes the editors back to the page recorded by btnEdit_Click: RadEditorDK to HTML_DK,
        /// RadEditorENG to HTML_US and RadEditorDE to HTML_DE. With no recorded page nothing
        /// happens; zero updated rows, such as for a page deleted in the meantime, shows an error.
        /// </summary>
        protected void btnEditorSave_Click(object sender, EventArgs e)
        {
            if (Session["editPageID"] != null)
            {
                StringBuilder sbSql = new StringBuilder();
                sbSql.AppendLine(@"
UPDATE WelcomePages SET HTML_DK = @HTML_DK, HTML_US = @HTML_US, HTML_DE = @HTML_DE
WHERE
id = @ID
");

                using (SqlConnection conn = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("ELDANOR Web"))
                {
                    SqlCommand sqlCommand = new SqlCommand(sbSql.ToString(), conn);

                    sqlCommand.Parameters.AddWithValue("HTML_DK", RadEditorDK.Content);
                    sqlCommand.Parameters.AddWithValue("HTML_US", RadEditorENG.Content);
                    sqlCommand.Parameters.AddWithValue("HTML_DE", RadEditorDE.Content);
                    sqlCommand.Parameters.AddWithValue("ID", Convert.ToInt32(Session["editPageID"]));

                    if (sqlCommand.ExecuteNonQuery() == 0)
                    {
                        ShowError("fejl", "Siden blev ikke gemt, prøv igen.", "", true, "error", false);
                    }
                }
            }
        }

        /// <summary>
        /// Creates a page owned by the current site from the create-page window. The headline must
        /// be non-empty, and the page is either blank ("Custom HTML") or a copy of the chosen
        /// template's HTML and PageType.
        /// </summary>
        protected void btnAddOK_Click(object sender, EventArgs e)
        {
            StringBuilder sbSql = new StringBuilder();
            UserVariables userVariables = (UserVariables)Session["UserVariables"];

            // num is the site's general-settings ID. Being an int, it goes into the SQL text as a
            // plain number literal and becomes the new page's owner.
            int num = Global_asax.WebSiteSettings[userVariables.WebSiteID].ELDANORWebGeneralSettings_ID;
            if (Session["SelectedSetting"] != null && this.ddlNewPages.SelectedItem != null)
            {
                if (string.IsNullOrEmpty(this.txtHeadline.Text))
                {
                    this.ShowError("Manglende overskrift", "Du skal indtaste en overskrift til siden, ellers kan vi ikke finde den igen...", "", false, "error", true);
                    return;
                }
                using (SqlConnection sqlConnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("ELDANOR Web"))
                {
                    // The choice is made on the item text "Custom HTML", which
                    // PopulateNewPageDropDown adds first with value 0.
                    if (this.ddlNewPages.SelectedItem.Text == "Custom HTML")
                    {
                        // Blank page: empty HTML in all three languages, not a system page,
                        // PageType 0 and copyable.
                        sbSql.AppendLine($@"
Insert Into WelcomePages(Description, HTML_DK, HTML_US, HTML_DE, IsSystem, ELDANORWebGeneralSettings_ID, PageType, AllowCopy)
Values (@Description, '', '', '', 'false', {num.ToString()}, '0', 'True')
");
                    }
                    else
                    {
                        // Copy: HTML and PageType come from the template row with the selected ID.
                        // IsSystem is forced false and AllowCopy true, so a copy of a system
                        // template becomes an ordinary, copyable page owned by this site.
                        sbSql.AppendLine($@"
Insert Into WelcomePages (Description, html_DK, HTML_US, HTML_DE, IsSystem, ELDANORWebGeneralSettings_ID, PageType, AllowCopy)
Select @Description, HTML_DK, HTML_US, HTML_DE, 'false', {num.ToString()}, PageType, 'True'
From WelcomePages
Where
id = @SelectedNewPage
");
                    }
                    try
                    {
                        SqlCommand sqlCommand = new SqlCommand(sbSql.ToString(), sqlConnection);
                        // The headline is HTML-encoded before storing, so a headline typed as a<b
                        // is stored as a&lt;b and displays as typed wherever it is rendered as
                        // markup.
                        sqlCommand.Parameters.AddWithValue("@Description", Server.HtmlEncode(this.txtHeadline.Text));
                        // @SelectedNewPage is always passed; the Custom HTML statement simply does
                        // not refer to it.
                        sqlCommand.Parameters.AddWithValue("@SelectedNewPage", this.ddlNewPages.SelectedItem.Value);
                        sqlCommand.ExecuteNonQuery();
                    }
                    catch (Exception ex)
                    {
                        // A unique-key violation, recognised by its message text, is taken to mean
                        // the headline already exists. It gets a readable message plus the raw
                        // message behind the expand button; every other exception is rethrown.
                        if (ex.Message.Contains("Violation of UNIQUE KEY constraint"))
                        {
                            this.lblErrorHeadline.Text = "Der er sket en fejl";
                            this.lblErrorDescription.Text = "Der findes allerede en side med den overskrift.";
                        }
                        else
                        {
                            throw;
                        }
                        this.lblFullErrorDescription.Text = ex.Message;
                        this.ibtnShowFullErrorDescription.Visible = true;
                        string script = "function f(){$find(\"" + this.ErrorWindow.ClientID + "\").show(); Sys.Application.remove_load(f);}Sys.Application.add_load(f);";
                        ScriptManager.RegisterStartupScript(Page, Page.GetType(), "key", script, true);
                        return;
                    }
                }
                // The new page has no WelcomeSettingsPages row yet, so PopulatePages can list it
                // only among inactive pages; it appears in the portal only after being moved to
                // the active list and saved.
                PopulatePages();
                txtHeadline.Text = "";
            }
        }

        /// <summary>
        /// Fills the page-type dropdown of the create-page window: "Custom HTML" first, then every
        /// copyable page the site's licenses allow.
        /// </summary>
        private void PopulateNewPageDropDown()
        {

            StringBuilder sbSql = new StringBuilder();
            UserVariables userVariables = (UserVariables)Session["UserVariables"];

            ddlNewPages.Items.Clear();

            // A NULL owning general-settings ID is turned into 0 by the query, so the int cast
            // below works and 0 stands for a page with no owning site.
            sbSql.AppendLine(@"
SELECT WelcomePages.ID as id, Description, IsSystem, PageType, AllowCopy, Convert(int, IsNull(ELDANORWebGeneralSettings_ID, 0)) as ELDANORWebGeneralSettings_ID
FROM WelcomePages
WHERE
AllowCopy = 'True'
");

            using (SqlConnection conn = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("ELDANOR Web"))
            {

                // The blank-page entry is built by hand with value "0" and is never subject to the
                // license filter.
                DropDownListItem customHtml = new DropDownListItem();

                customHtml.Text = "Custom HTML";
                customHtml.Value = "0";
                customHtml.Attributes.Add("IsSystem", "False");
                customHtml.Attributes.Add("AllowCopy", "True");

                ddlNewPages.Items.Add(customHtml);

                SqlCommand sqlCommand = new SqlCommand(sbSql.ToString(), conn);
                using (SqlDataReader dr = sqlCommand.ExecuteReader())
                {
                    if (dr.HasRows)
                    {


                        while (dr.Read())
                        {
                            DropDownListItem li = new DropDownListItem();

                            li.Text = Convert.ToString(dr["Description"]);
                            li.Value = Convert.ToString(dr["ID"]);
                            li.Attributes.Add("IsSystem", Convert.ToString(dr["IsSystem"]));
                            li.Attributes.Add("AllowCopy", Convert.ToString(dr["AllowCopy"]));

                            // PageType 1 needs the SMS subscription license and PageType 2 the
                            // user-info license. PageType 0 is listed when the site has the basic
                            // app license, when the page has no owner (0), or when this site owns
                            // it. Any other PageType is never listed. Example: a PageType 0 page
                            // owned by ID 7, seen from a site with ID 3 and no basic app license,
                            // is skipped.
                            if (((int)dr["PageType"] == 1 && Global_asax.WebSiteSettings[userVariables.WebSiteID].SMSSubscriptionLicense)
                                | ((int)dr["PageType"] == 2 && Global_asax.WebSiteSettings[userVariables.WebSiteID].UserInfoLicense)
                                | ((int)dr["PageType"] == 0 && Global_asax.WebSiteSettings[userVariables.WebSiteID].AppBasicLicense
                                  | ((int)dr["PageType"] == 0 && (int)dr["ELDANORWebGeneralSettings_ID"] == 0
                                  | ((int)dr["PageType"] == 0 && (int)dr["ELDANORWebGeneralSettings_ID"] == Global_asax.WebSiteSettings[userVariables.WebSiteID].ELDANORWebGeneralSettings_ID))))
                            {
                                ddlNewPages.Items.Add(li);
                            }


                        }
                    }
                }
            }
        }

        /// <summary>
        /// Lists every portal and makes the dropdown's selected value the current portal in
        /// Session["SelectedSetting"]; each item carries its style ID in a StyleID attribute. With
        /// no portals the session value is removed and the list, style and settings controls are
        /// disabled, so the other Populate methods and most handlers return early.
        /// </summary>
        private void PopulateSettingsDropDown()
        {
            StringBuilder sbSql = new StringBuilder();

            ddlSettings.Items.Clear();
            sbSql.AppendLine("Select ID, Description, WelcomeStyles_ID from WelcomeSettings");

            using (SqlConnection conn = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("ELDANOR Web"))
            {

                SqlCommand sqlCommand = new SqlCommand(sbSql.ToString(), conn);
                using (SqlDataReader dr = sqlCommand.ExecuteReader())
                {
                    if (dr.HasRows)
                    {
                        DisableLists(false);
                        DisableStyles(false);
                        DisableSettings(false);
                        while (dr.Read())
                        {
                            DropDownListItem li = new DropDownListItem();
                            li.Text = Convert.ToString(dr["Description"]);
                            li.Value = Convert.ToString(dr["ID"]);
                            li.Attributes.Add("StyleID", Convert.ToString(dr["WelcomeStyles_ID"]));
                            ddlSettings.Items.Add(li);
                        }

                        // Read after the list is refilled, so the current portal becomes whatever
                        // item the dropdown reports as selected then; callers that refill the list
                        // after a create or delete therefore reset the current portal.
                        Session["SelectedSetting"] = ddlSettings.SelectedValue;

                        // The test link opens the portal's Default.aspx with its ID in a new tab;
                        // the portal name is HTML-encoded because the label renders its text as
                        // markup.
                        lblLinkToTestPortal.Text = "<p><a href='..\\WelcomeModule\\Default.aspx?id=" + Session["SelectedSetting"].ToString() + "' target='_blank'>Test portal: " + Server.HtmlEncode(ddlSettings.SelectedText) + "</a></p>";

                    }
                    else
                    {
                        Session.Remove("SelectedSetting");
                        DisableLists(true);
                        DisableStyles(true);
                        DisableSettings(true);

                    }
                }
            }
        }

        /// <summary>
        /// Lists every style, selects the one linked to the current portal, and shows the extended
        /// style editor (background and CSS) only for a non-system style.
        /// </summary>
        private void PopulateStyleDropDown()
        {
            if (Session["SelectedSetting"] == null)
            {
                return;
            }
            StringBuilder sbSql = new StringBuilder();

            ddlStyleSheet.Items.Clear();
            sbSql.AppendLine("Select ID, Description, IsSystem, CSS, BackGroundImage FROM WelcomeStyles");

            using (SqlConnection conn = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("ELDANOR Web"))
            {

                SqlCommand sqlCommand = new SqlCommand(sbSql.ToString(), conn);
                using (SqlDataReader dr = sqlCommand.ExecuteReader())
                {
                    if (dr.HasRows)
                    {
                        while (dr.Read())
                        {
                            DropDownListItem li = new DropDownListItem();
                            li.Text = Convert.ToString(dr["Description"]);
                            li.Value = Convert.ToString(dr["ID"]);
                            li.Attributes.Add("IsSystem", Convert.ToString(dr["IsSystem"]));
                            ddlStyleSheet.Items.Add(li);
                        }
                        // The StyleID attribute comes from PopulateSettingsDropDown, and
                        // btnSelectStyle_Click updates it whenever the portal's style changes.
                        ddlStyleSheet.SelectedValue = (ddlSettings.SelectedItem.Attributes["StyleID"]);

                        // The attribute holds "True" or "False" from the database, which
                        // Convert.ToBoolean reads directly.
                        if (Convert.ToBoolean(ddlStyleSheet.SelectedItem.Attributes["IsSystem"]))
                        {
                            ExtendedStyleSetting.Visible = false;
                        }
                        else
                        {
                            sbSql.Clear();
                            // For a non-system style, a second query reloads that style by ID to
                            // fill the background preview and the CSS label.
                            sbSql.AppendLine("Select BackGroundImage, CSS, IsSystem FROM WelcomeStyles WHERE ID = @ID");

                            try
                            {
                                SqlCommand styleSqlCommand = new SqlCommand(sbSql.ToString(), conn);
                                styleSqlCommand.Parameters.AddWithValue("@ID", ddlStyleSheet.SelectedItem.Value);
                                using (SqlDataReader styleDr = styleSqlCommand.ExecuteReader())
                                {
                                    if (styleDr.HasRows)
                                    {
                                        styleDr.Read();

                                        if ((bool)styleDr["IsSystem"])
                                        {
                                            ExtendedStyleSetting.Visible = false;
                                            // Returns before the final line that would show the
                                            // extended settings.
                                            return;
                                        }
                                        else
                                        {
                                            ExtendedStyleSetting.Visible = true;
                                            // A NULL background leaves imgBackground on its
                                            // previous URL.
                                            if (styleDr["BackGroundImage"] != System.DBNull.Value)
                                            {
                                                imgBackground.ImageUrl = "../WelcomeModule/Images/" + styleDr["BackGroundImage"].ToString();
                                            }

                                            lblSelectedCSS.Text = Convert.ToString(styleDr["CSS"]);
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // A failure here is shown in the error window with the raw message
                                // behind the expand button, and the method carries on.
                                ShowError("Der er sket en fejl", "Kunne ikke hente styles fra SQL databasen, prøv igen.", ex.Message, true, "error", true);
                            }

                            // Every path that has not returned ends with the extended settings
                            // visible.
                            ExtendedStyleSetting.Visible = true;
                        }
                    }
                    else
                    {
                        ExtendedStyleSetting.Visible = false;
                    }
                }
            }
        }

        /// <summary>
        /// Splits pages into the two list boxes for the current portal. Pages linked to it through
        /// WelcomeSettingsPages go to ActiveList in saved order; all other pages go to
        /// InactiveList. Non-global admins see only pages owned by their site, unowned pages and
        /// system pages, and a license filter in the loop hides further page types.
        /// </summary>
        private void PopulatePages()
        {
            StringBuilder sbSql = new StringBuilder();
            UserVariables userVariables = (UserVariables)Session["UserVariables"];

            int num = Global_asax.WebSiteSettings[userVariables.WebSiteID].ELDANORWebGeneralSettings_ID;

            if (Session["SelectedSetting"] == null)
            {
                return;
            }

            ActiveList.Items.Clear();
            InactiveList.Items.Clear();

            // First half: linked pages with their OrderNumber and Present 'True'. Second half:
            // pages not linked to this portal and not CopyOnly, with a NULL OrderNumber and
            // Present 'False'. UNION also drops duplicate rows.
            sbSql.AppendLine($@"
SELECT WelcomePages.ID as id, Description, IsSystem, OrderNumber, AllowCopy, PageType, 'True' As Present
FROM WelcomePages
Join WelcomeSettingsPages on WelcomePages.ID = WelcomeSettingsPages.WelcomePages_ID
Where
(WelcomeSettings_ID = @SelectedSetting) 
");

            if (!userVariables.GlobalAdmin)
            {
                // The same owner filter is appended to both halves for non-global admins; num is
                // an int, so it appears as a plain number.
                sbSql.AppendLine(@"And ((ELDANORWebGeneralSettings_ID = " + num.ToString() + ") or ((ELDANORWebGeneralSettings_ID is null) Or (IsSystem = 'True')))");
            }

            sbSql.AppendLine($@"

Union 

SELECT WelcomePages.ID as id, Description, IsSystem, Null As OrderNumber, AllowCopy, PageType, 'False' As Present
FROM WelcomePages
Where
(ID Not In (Select WelcomePages_ID From WelcomeSettingsPages Where (WelcomeSettings_ID = @SelectedSetting) ))
And (CopyOnly = 'False')
");

            if (!userVariables.GlobalAdmin)
            {
                sbSql.AppendLine(@"And ((ELDANORWebGeneralSettings_ID = " + num.ToString() + ") or ((ELDANORWebGeneralSettings_ID is null) Or (IsSystem = 'True')))");
            }


            // SQL Server sorts NULL first, so inactive rows arrive before active ones, but they go
            // to separate lists; ActiveList ends up in OrderNumber order and InactiveList in
            // Description order.
            sbSql.AppendLine($@"
Order by OrderNumber, Description
");

            using (SqlConnection conn = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("ELDANOR Web"))
            {

                SqlCommand sqlCommand = new SqlCommand(sbSql.ToString(), conn);
                sqlCommand.Parameters.AddWithValue("@SelectedSetting", Session["SelectedSetting"].ToString());

                using (SqlDataReader dr = sqlCommand.ExecuteReader())
                {
                    if (dr.HasRows)
                    {
                        while (dr.Read())
                        {
                            // Kept page types: SMS only with the SMS subscription license,
                            // UserInfo and ITRules always, ChangePassword only with the CP
                            // license, UpdatePhoto only with the user-info license, and PageType 0
                            // always. The single | binds tighter than && and ||, so the grouping
                            // is (SMS && license) || (UserInfo | ITRules | the parenthesised
                            // rest). Any other type appears in neither list.
                            if (((Global_asax.WelcomePagesTypes)dr["PageType"] == Global_asax.WelcomePagesTypes.SMS) && (Global_asax.WebSiteSettings[userVariables.WebSiteID].SMSSubscriptionLicense == true) ||
                                (Global_asax.WelcomePagesTypes)dr["PageType"] == Global_asax.WelcomePagesTypes.UserInfo
                                | (Global_asax.WelcomePagesTypes)dr["PageType"] == Global_asax.WelcomePagesTypes.ITRules
                                |
                                (((Global_asax.WelcomePagesTypes)dr["PageType"] == Global_asax.WelcomePagesTypes.ChangePassword) && (Global_asax.WebSiteSettings[userVariables.WebSiteID].CPLicense == true) ||
                                ((Global_asax.WelcomePagesTypes)dr["PageType"] == Global_asax.WelcomePagesTypes.UpdatePhoto) && (Global_asax.WebSiteSettings[userVariables.WebSiteID].UserInfoLicense == true) ||
                                (Global_asax.WelcomePagesTypes)dr["PageType"] == 0))
                            {
                                RadListBoxItem li = new RadListBoxItem();
                                li.Text = Convert.ToString(dr["Description"]);
                                li.Value = Convert.ToString(dr["ID"]);
                                // The changed, deleted and inserted flags start false on every
                                // load; ActiveList_Transferred and btnSaveOrder_Click use deleted
                                // and inserted to decide which links to remove.
                                li.Attributes.Add("changed", "false");
                                li.Attributes.Add("deleted", "false");
                                li.Attributes.Add("inserted", "false");
                                li.Attributes.Add("PageType", Convert.ToString(dr["PageType"]));
                                li.Attributes.Add("IsSystem", Convert.ToString(dr["IsSystem"]));
                                // Present is the string column 'True' or 'False' from the query,
                                // compared as text.
                                if (dr["Present"].ToString() == "True")
                                {
                                    ActiveList.Items.Add(li);
                                }
                                else
                                {
                                    InactiveList.Items.Add(li);
                                }

                            }


                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies the current portal's headlines and slogans into the settings text boxes; IsNull
        /// in the query turns NULL columns into empty strings. With no matching row the boxes keep
        /// their previous text.
        /// </summary>
        private void PopulatePortalSettings()
        {
            if (Session["SelectedSetting"] == null)
            {
                return;
            }

            StringBuilder sbSql = new StringBuilder();
            sbSql.AppendLine(@"
SELECT IsNull(HeadLineDK, '') as HeadLineDK, IsNull(HeadLineUS, '') as HeadLineUS, IsNull(HeadLineDE, '') as HeadLineDE, IsNull(SloganDK, '') as SloganDK, IsNull(SloganUS, '') as SloganUS, IsNull(SloganDE, '') as SloganDE
FROM WelcomeSettings
WHERE
id = @ID
");

            using (SqlConnection conn = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("ELDANOR Web"))
            {
                SqlCommand sqlCommand = new SqlCommand(sbSql.ToString(), conn);
                sqlCommand.Parameters.AddWithValue("ID", Session["SelectedSetting"]);
                using (SqlDataReader dr = sqlCommand.ExecuteReader())
                {
                    if (dr.HasRows)
                    {
                        dr.Read();

                        txtPortalTitleDK.Text = Convert.ToString(dr["HeadLineDK"]);
                        txtPortalTitleUS.Text = Convert.ToString(dr["HeadLineUS"]);
                        txtPortalTitleDE.Text = Convert.ToString(dr["HeadLineDE"]);
                        txtSloganDK.Text = Convert.ToString(dr["SloganDK"]);
                        txtSloganUS.Text = Convert.ToString(dr["SloganUS"]);
                        txtSloganDE.Text = Convert.ToString(dr["SloganDE"]);
                    }
                }
            }
        }

        /// <summary>
        /// Saves the six text boxes to the current portal. On success it closes the settings window
        /// and shows a success message; the two scripts use the keys "close" and "success", so both
        /// are registered in the same request.
        /// </summary>
        protected void btnSaveSettings_Click(object sender, EventArgs e)
        {
            if (Session["SelectedSetting"] == null)
            {
                return;
            }

            StringBuilder sbSql = new StringBuilder();
            sbSql.AppendLine(@"
UPDATE WelcomeSettings SET HeadLineDK = @HeadlineDK, HeadLineUS = @HeadlineUS, HeadLineDE = @HeadlineDE, SloganDK = @SloganDK, SloganUS = @SloganUS, SloganDE = @SloganDE
WHERE
ID = @ID
");

            using (SqlConnection conn = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("ELDANOR Web"))
            {

                SqlCommand sqlCommand = new SqlCommand(sbSql.ToString(), conn);

                sqlCommand.Parameters.AddWithValue("@HeadlineDK", this.txtPortalTitleDK.Text);
                sqlCommand.Parameters.AddWithValue("@HeadlineUS", this.txtPortalTitleUS.Text);
                sqlCommand.Parameters.AddWithValue("@HeadlineDE", this.txtPortalTitleDE.Text);
                sqlCommand.Parameters.AddWithValue("@SloganDK", this.txtSloganDK.Text);
                sqlCommand.Parameters.AddWithValue("@SloganUS", this.txtSloganUS.Text);
                sqlCommand.Parameters.AddWithValue("@SloganDE", this.txtSloganDE.Text);
                sqlCommand.Parameters.AddWithValue("@ID", Session["SelectedSetting"]);

                if (sqlCommand.ExecuteNonQuery() == 0)
                {
                    ShowError("Der er sket en fejl", "Siden blev ikke gemt, prøv igen.", "", false, "error", true);

                }
                else
                {
                    String script = "function f(){$find(\"" + RadSettingsWindow.ClientID + "\").close(); Sys.Application.remove_load(f);}Sys.Application.add_load(f);";
                    ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "close", script, true);
                    ShowError("Gemt", "Dine indstillingere er blevet gemt.", "", false, "success", true);
                }
            }
        }

        /// <summary>
        /// Runs the delete confirmed in the yes/no window, choosing by the word btnDelete_Click or
        /// btnDeleteSettings_Click stored in Session["action"], then refreshes pages and portals
        /// and clears the action.
        /// </summary>
        protected void btnYesNoOk_Click(object sender, EventArgs e)
        {
            StringBuilder sbSql = new StringBuilder();
            UserVariables userVariables = (UserVariables)Session["UserVariables"];

            int num = Global_asax.WebSiteSettings[userVariables.WebSiteID].ELDANORWebGeneralSettings_ID;


            using (SqlConnection conn = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("ELDANOR Web"))
            {
                SqlCommand sqlCommand = new SqlCommand
                {
                    Connection = conn
                };
                if (Session["action"].ToString() == "deletePage")
                {
                    // A page is deleted only if this site's general-settings ID owns it and it is
                    // not a system page; otherwise zero rows change and no message appears. The ID
                    // comes from whichever list has a selection, active list first.
                    sbSql.AppendLine("DELETE FROM WelcomePages WHERE ELDANORWebGeneralSettings_ID = " + num.ToString() + " And (IsSystem = 'False') AND id = @ID");

                    if (ActiveList.SelectedItems.Count != 0)
                    {
                        sqlCommand.Parameters.AddWithValue("ID", ActiveList.SelectedItem.Value);
                    }
                    else if (InactiveList.SelectedItems.Count != 0)
                    {
                        sqlCommand.Parameters.AddWithValue("ID", InactiveList.SelectedItem.Value);
                    }
                }
                else if (Session["action"].ToString() == "deleteSetting")
                {
                    // Deletes the portal currently selected in the dropdown;
                    // ddlSettings_SelectedIndexChanged keeps that in step with
                    // Session["SelectedSetting"].
                    sbSql.AppendLine($@"DELETE FROM WelcomeSettings WHERE id = @ID");
                    sqlCommand.Parameters.AddWithValue($"@ID", ddlSettings.SelectedItem.Value);
                }
                sqlCommand.CommandText = sbSql.ToString();

                try
                {
                    sqlCommand.ExecuteNonQuery();
                    // After a portal delete, PopulateSettingsDropDown picks a new current portal
                    // from the remaining ones, or disables the editing controls when none are
                    // left.
                    PopulatePages();
                    PopulateSettingsDropDown();
                }
                catch (Exception ex)
                {
                    ShowError("Der er sket en fejl", "Kunne ikke slette den valgte side, prøv igen.", String.Join("\r\n", ex), true, "error", true);
                }
            }
            // Removed whether or not the delete worked, so the confirm window needs a fresh action
            // from one of the delete buttons.
            Session.Remove("action");
        }

        /// <summary>
        /// Writes the list boxes back to WelcomeSettingsPages for the current portal in one SQL
        /// batch. Each active page gets its position, with a link row inserted if none exists, and
        /// each inactive page flagged deleted loses its link.
        /// </summary>
        protected void btnSaveOrder_Click(object sender, EventArgs e)
        {
            StringBuilder sbSql = new StringBuilder();

            using (SqlConnection conn = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("ELDANOR Web"))
            {
                SqlCommand sqlCommand = new SqlCommand();
                sqlCommand.Connection = conn;
                // Shared by every statement in the batch; each page adds its own numbered
                // parameters so names never clash.
                sqlCommand.Parameters.AddWithValue("SelectedSettings", Convert.ToInt32(Session["SelectedSetting"]));

                for (int i = 0; i <= ActiveList.Items.Count - 1; i++)
                {
                    RadListBoxItem li = ActiveList.Items[i];
                    // Update-then-insert: @@ROWCOUNT after the UPDATE is 0 when the page has no
                    // link row yet, so a newly activated page gets one. OrderNumber is the list
                    // index, so the first active page gets 0, the second 1, and so on.
                    sbSql.AppendLine($@"
Update WelcomeSettingsPages SET ShowOnWeb = 'True', OrderNumber = @OrderNumber_{i} 
WHERE 
WelcomeSettingsPages.WelcomeSettings_ID = @SelectedSettings
AND WelcomeSettingsPages.WelcomePages_ID = @WelcomePagesID_{i}

IF @@ROWCOUNT = 0
    INSERT INTO WelcomeSettingsPages (WelcomeSettings_ID, WelcomePages_ID, ShowOnWeb, OrderNumber)
    VALUES (@SelectedSettings, @WelcomePagesID_{i}, 'True', @OrderNumber_{i})
");
                    // The flags are reset because the page now has a saved link; moving it out
                    // again later marks it deleted.
                    li.Attributes[$"deleted"] = Convert.ToString(false);
                    li.Attributes[$"inserted"] = Convert.ToString(false);
                    sqlCommand.Parameters.AddWithValue($"WelcomePagesID_{i}", Convert.ToInt32(li.Value));
                    sqlCommand.Parameters.AddWithValue($"OrderNumber_{i}", i);
                }
                // A marker of 10 characters plus a line break, which stays under the length check
                // below when nothing else is added.
                sbSql.AppendLine($"-- deleted");
                for (int i = 0; i <= InactiveList.Items.Count - 1; i++)
                {
                    RadListBoxItem li = InactiveList.Items[i];

                    // Only pages moved out of the active list after being saved there carry
                    // deleted = True; other inactive pages need no statement.
                    if (Convert.ToBoolean(li.Attributes["deleted"]))
                    {
                        // Parameter numbers continue after the active ones: with 3 active pages
                        // using 0 to 2, inactive item 1 uses @WelcomePagesID_4.
                        sbSql.AppendLine($@"
Delete WelcomeSettingsPages
Where
WelcomeSettingsPages.WelcomeSettings_ID = @SelectedSettings
And WelcomeSettingsPages.WelcomePages_ID = @WelcomePagesID_{i + ActiveList.Items.Count}
");
                        sqlCommand.Parameters.AddWithValue($"WelcomePagesID_{i + ActiveList.Items.Count}", li.Value);
                        sbSql.AppendLine("");
                        li.Attributes["deleted"] = Convert.ToString(false);
                        li.Attributes["inserted"] = Convert.ToString(false);
                    }

                }

                // The batch runs only when statements were added; with an empty active list and no
                // deletions only the marker is present and nothing is sent.
                if (sbSql.Length >= 15)
                {
                    sqlCommand.CommandText = sbSql.ToString();
                    try
                    {
                        sqlCommand.ExecuteNonQuery();
                        // Reloading rebuilds both lists and their flags from the database, so the
                        // user sees the order as stored.
                        PopulatePages();
                    }
                    catch (Exception ex)
                    {
                        ShowError("Der er sket en fejl", "Kunne ikke gemme order, prøv igen.", String.Join("\r\n", ex), true, "error", true);
                    }
                }
            }
        }

        /// <summary>
        /// true disables and false enables the portal dropdown and its delete button; DisableStyles
        /// and DisableLists follow the same rule for their own controls.
        /// </summary>
        private void DisableSettings(bool b)
        {
            if (b)
            {
                ddlSettings.Enabled = false;
                btnDeleteSettings.Enabled = false;
            }
            else
            {
                ddlSettings.Enabled = true;
                btnDeleteSettings.Enabled = true;
            }
        }

        /// <summary>
        /// Covers the style dropdown, its save button and both upload controls.
        /// </summary>
        private void DisableStyles(bool b)
        {
            if (b)
            {
                ddlStyleSheet.Enabled = false;
                btnSaveStyle.Enabled = false;
                radUploadBackground.Enabled = false;
                radUploadCSS.Enabled = false;
            }
            else
            {
                ddlStyleSheet.Enabled = true;
                btnSaveStyle.Enabled = true;
                radUploadBackground.Enabled = true;
                radUploadCSS.Enabled = true;
            }
        }

        /// <summary>
        /// Covers both page lists and the save-order button.
        /// </summary>
        private void DisableLists(bool b)
        {
            if (b)
            {
                ActiveList.Enabled = false;
                InactiveList.Enabled = false;
                btnSaveOrder.Enabled = false;
            }
            else
            {
                ActiveList.Enabled = true;
                InactiveList.Enabled = true;
                btnSaveOrder.Enabled = true;
            }
        }

        /// <summary>
        /// Opens the create-portal window through the client function openWindow and moves focus to
        /// its description box.
        /// </summary>
        protected void btnCreateNewSetting_Click(object sender, EventArgs e)
        {
            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "key", "openWindow('" + createNewPortalWindow.ClientID + "')", true);
            txtPortalDescription.Focus();
        }

        /// <summary>
        /// Creates a portal named by txtPortalDescription and linked to the style with the lowest
        /// id, then reloads the portal, page and style controls.
        /// </summary>
        protected void btnAddSetting_Click(object sender, EventArgs e)
        {
            if (String.IsNullOrEmpty(txtPortalDescription.Text))
            {
                ShowError("Manglende overskrift", "Du skal indtaste en overskrift til siden, ellers kan vi ikke finde den igen...", "", false, "error", true);
                return;
            }

            using (SqlConnection conn = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("ELDANOR Web"))
            {

                StringBuilder sbSql = new StringBuilder();

                // If WelcomeStyles is empty the SELECT yields no row, nothing is inserted, and the
                // zero-row branch shows an error.
                sbSql.AppendLine($@"
Insert into WelcomeSettings(Description, WelcomeStyles_ID)
Select Top 1 @Description as Description, id From WelcomeStyles Order By id
");

                try
                {
                    SqlCommand sqlCommand = new SqlCommand(sbSql.ToString(), conn);

                    sqlCommand.Parameters.AddWithValue("@Description", txtPortalDescription.Text);

                    if (sqlCommand.ExecuteNonQuery() == 0)
                    {
                        ShowError("fejl", "Portalen blev ikke gemt...", "", false, "error", true);
                    }
                    else
                    {
                        string script = "function f(){$find(\"" + createNewPortalWindow.ClientID + "\").close(); Sys.Application.remove_load(f);}Sys.Application.add_load(f);";
                        ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "Close", script, true);

                        // Shown with the key "error" while the close script uses "Close", so both
                        // scripts are registered.
                        ShowError("Gemt", "Din portal er blevet gemt...", "", false, "error", true);
                    }
                }
                catch (Exception ex)
                {
                    // A duplicate name gets its own message and anything else a general one;
                    // unlike btnAddOK_Click nothing is rethrown, and the return skips the refresh
                    // below.
                    if (ex.Message.Contains("Violation of UNIQUE KEY constraint"))
                    {
                        lblErrorHeadline.Text = "Der er sket en fejl";
                        lblErrorDescription.Text = "Der findes allerede en setting med den overskrift.";
                    }
                    else
                    {
                        lblErrorHeadline.Text = "Der er sket en fejl";
                        lblErrorDescription.Text = "Kunne ikke oprette setting i SQL databasen, prøv igen.";
                    }

                    lblFullErrorDescription.Text = ex.Message;
                    ibtnShowFullErrorDescription.Visible = true;
                    // Update re-renders the error panel in this partial postback before the window
                    // is shown.
                    ErrorUpdatePanel.Update();
                    String script = "function f(){$find(\"" + ErrorWindow.ClientID + "\").show(); Sys.Application.remove_load(f);}Sys.Application.add_load(f);";
                    ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "key", script, true);
                    return;
                }
            }
            // PopulateSettingsDropDown runs first because it resets Session["SelectedSetting"],
            // which PopulatePages and PopulateStyleDropDown then read.
            PopulateSettingsDropDown();
            PopulatePages();
            PopulateStyleDropDown();
            txtHeadline.Text = "";
        }

        /// <summary>
        /// Stores "deleteSetting" for btnYesNoOk_Click and opens the confirm window.
        /// </summary>
        protected void btnDeleteSettings_Click(object sender, EventArgs e)
        {
            Session["action"] = "deleteSetting";
            lblYesNoHeadline.Text = "Er du sikker?";
            lblYesNoDescription.Text = ("Er du sikker på at du vil slette den valgte setting?");
            String script = "function f(){$find(\"" + YesNoWindow.ClientID + "\").show(); Sys.Application.remove_load(f);}Sys.Application.add_load(f);";
            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "key", script, true);
        }

        protected void ddlStyleSheet_SelectedIndexChanged(object sender, DropDownListEventArgs e)
        {
            LoadStyle();
        }

        /// <summary>
        /// Shows or hides the extended style editor for the style selected in ddlStyleSheet and,
        /// for a non-system style, fills the background preview and the CSS label. A NULL column
        /// leaves the previous image or label unchanged. Called when the style dropdown changes,
        /// when the style window opens and after a style is saved.
        /// </summary>
        private void LoadStyle()
        {

            StringBuilder sbSql = new StringBuilder();
            sbSql.AppendLine("Select BackGroundImage, CSS, IsSystem FROM WelcomeStyles WHERE ID = @ID");

            using (SqlConnection conn = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("ELDANOR Web"))
            {
                SqlCommand sqlCommand = new SqlCommand(sbSql.ToString(), conn);
                sqlCommand.Parameters.AddWithValue("@ID", ddlStyleSheet.SelectedItem.Value);
                using (SqlDataReader dr = sqlCommand.ExecuteReader())
                {
                    if (dr.HasRows)
                    {
                        dr.Read();

                        if ((bool)dr["IsSystem"])
                        {
                            ExtendedStyleSetting.Visible = false;
                        }
                        else
                        {
                            ExtendedStyleSetting.Visible = true;
                            if (dr["BackGroundImage"] != System.DBNull.Value)
                            {
                                imgBackground.ImageUrl = "../WelcomeModule/Images/" + dr["BackGroundImage"].ToString();
                            }

                            if (dr["CSS"] != System.DBNull.Value)
                            {
                                lblSelectedCSS.Text = Convert.ToString(dr["CSS"]);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Refreshes the style editor before opening the style window; returns without a current
        /// portal.
        /// </summary>
        protected void btnChangeStyle_Click(object sender, EventArgs e)
        {

            if (Session["SelectedSetting"] == null)
            {
                return;
            }
            LoadStyle();

            String script = "function f(){$find(\"" + ChangeStyleWindow.ClientID + "\").show(); Sys.Application.remove_load(f);}Sys.Application.add_load(f);";
            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "key", script, true);
        }

        /// <summary>
        /// Makes the newly chosen portal current, then reloads pages, style and texts for it;
        /// PopulateStyleDropDown needs the new item's StyleID attribute.
        /// </summary>
        protected void ddlSettings_SelectedIndexChanged(object sender, DropDownListEventArgs e)
        {
            Session["SelectedSetting"] = ddlSettings.SelectedValue;
            PopulatePages();
            PopulateStyleDropDown();
            PopulatePortalSettings();

            lblLinkToTestPortal.Text = "<p><a href='..\\WelcomeModule\\Default.aspx?id=" + Session["SelectedSetting"].ToString() + "' target='_blank'>Test portal: " + Server.HtmlEncode(ddlSettings.SelectedText) + "</a></p>";
        }

        /// <summary>
        /// Tracks moves between the lists for btnSaveOrder_Click. Moving into ActiveList sets
        /// inserted = True and deleted = False. Moving out sets deleted = True only when the item
        /// was not inserted since the last save, because only then does a link row exist. Example:
        /// a page moved in and back out before saving keeps inserted = True and never gets a
        /// DELETE.
        /// </summary>
        protected void ActiveList_Transferred(object sender, RadListBoxTransferredEventArgs e)
        {
            foreach (RadListBoxItem li in e.Items)
            {
                if ((e.DestinationListBox.ID ?? "") == (ActiveList.ID ?? ""))
                {
                    li.Attributes[$"inserted"] = Convert.ToString(true);
                    li.Attributes[$"deleted"] = Convert.ToString(false);
                }
                else
                {
                    if (!Convert.ToBoolean(li.Attributes[$"inserted"]))
                    {
                        li.Attributes[$"deleted"] = Convert.ToString(true);
                        li.Attributes[$"inserted"] = Convert.ToString(false);
                    }
                }
            }
        }

        /// <summary>
        /// The headline box is disabled for an entry whose AllowCopy attribute is "False" and
        /// enabled otherwise.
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
        /// Toggles the full error text and swaps the arrow image to match its state.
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
        /// Registers a client call to close() under its own key, closeScript.
        /// </summary>
        protected void btnErrorOK_Click(object sender, EventArgs e)
        {
            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "closeScript", "close();", true);
        }

        /// <summary>
        /// Saves the CSS and background file names of the selected style; a value of 0 counts as no
        /// style selected.
        /// </summary>
        protected void btnSaveStyle_Click(object sender, EventArgs e)
        {

            if (Convert.ToDouble(ddlStyleSheet.SelectedItem.Value) == 0)
            {
                ShowError("Der er sket en fejl", "Du skal vælge et stylesheet for at gemme", "", false, "error", true);
                return;
            }

            StringBuilder sbSql = new StringBuilder();
            SqlCommand sqlCommand = new SqlCommand();

            sbSql.AppendLine("UPDATE WelcomeStyles SET CSS = @CSS, BackGroundImage = @BackGroundImage WHERE ID = @ID");
            // RadAsyncUpload and ViewState don't work together, so uploaded file names are kept in session variables

            if (Session["cssFile"] == null)
            {
                // Without a new upload the file name in the text box is saved; the same rule
                // applies to the background below.
                sqlCommand.Parameters.AddWithValue("CSS", txtCssFile.Text);
            }
            else
            {
                sqlCommand.Parameters.AddWithValue("CSS", Session["cssFile"].ToString());
            }

            if (Session["backgroundFile"] == null)
            {
                sqlCommand.Parameters.AddWithValue("BackGroundImage", txtBackgroundImage.Text);
            }
            else
            {
                sqlCommand.Parameters.AddWithValue("BackGroundImage", Session["backgroundFile"].ToString());
            }

            sqlCommand.Parameters.AddWithValue("ID", Convert.ToInt32(ddlStyleSheet.SelectedItem.Value));

            using (SqlConnection conn = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("ELDANOR Web"))
            {
                sqlCommand.Connection = conn;
                sqlCommand.CommandText = sbSql.ToString();
                sqlCommand.ExecuteNonQuery();
            }

            // LoadStyle re-reads the row so the editor shows what was stored. Clearing the session
            // names afterwards makes the next save fall back to the text boxes.
            LoadStyle();
            ShowError("Gemt", "Din style er blevet gemt.", "", false, "myError", true);
            Session.Remove("cssFile");
            Session.Remove("backgroundFile");
        }

        /// <summary>
        /// Reloads the portal texts before opening the settings window; returns without a current
        /// portal.
        /// </summary>
        protected void btnSettings_Click(object sender, EventArgs e)
        {
            if (Session["SelectedSetting"] == null)
            {
                return;
            }

            PopulatePortalSettings();

            String script = "function f(){$find(\"" + RadSettingsWindow.ClientID + "\").show(); Sys.Application.remove_load(f);}Sys.Application.add_load(f);";
            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "key", script, true);
        }

        /// <summary>
        /// Links the current portal to the style chosen in ddlStyleSheet. The portal item's StyleID
        /// attribute is updated first, so PopulateStyleDropDown, called after the UPDATE, selects
        /// the new style.
        /// </summary>
        protected void btnSelectStyle_Click(object sender, EventArgs e)
        {
            if (Session["SelectedSetting"] == null)
            {
                return;
            }

            if (Convert.ToDouble(ddlStyleSheet.SelectedItem.Value) == 0)
            {
                ShowError("Der er sket en fejl", "Du skal vælge et stylesheet for at gemme.", "", false, "error", true);
                return;
            }

            ddlSettings.SelectedItem.Attributes["StyleID"] = ddlStyleSheet.SelectedItem.Value;

            StringBuilder sbSql = new StringBuilder();
            sbSql.AppendLine("UPDATE WelcomeSettings SET WelcomeStyles_ID = @WelcomeStyles_ID WHERE ID = @ID");

            using (SqlConnection conn = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("ELDANOR Web"))
            {

                SqlCommand sqlCommand = new SqlCommand(sbSql.ToString(), conn);
                sqlCommand.Parameters.AddWithValue("WelcomeStyles_ID", ddlStyleSheet.SelectedItem.Value);
                sqlCommand.Parameters.AddWithValue("ID", Session["SelectedSetting"]);

                try
                {
                    sqlCommand.ExecuteNonQuery();
                    PopulateStyleDropDown();
                    ShowError("Gemt", "Der er nu lagt en ny style på velkomsten", "", false, "myError", true);
                }
                catch (Exception ex)
                {
                    ShowError("Der er sket en fejl", "Kunne ikke gemme style, prøv igen.", String.Join("\r\n", ex), true, "error", true);
                }

            }
        }

        /// <summary>
        /// Saves each uploaded stylesheet into the control's target folder while impersonating the
        /// first configured domain account, and records the file name in Session["cssFile"] for
        /// btnSaveStyle_Click.
        /// </summary>
        protected void radUploadCSS_FileUploaded(object sender, FileUploadedEventArgs e)
        {
            DomainAccount domain = Global_asax.domainAccounts.FirstOrDefault();
            ImpersonateUser impersonate = new UserManagement.ImpersonateUser(domain.Username, domain.Password, domain.Domain, LogonType.NewCredentials);

            if (impersonate != null)
            {
                foreach (UploadedFile file in radUploadCSS.UploadedFiles)
                {
                    string targetFolder = Server.MapPath(radUploadCSS.TargetFolder);
                    // GetFileName drops any directory part of the client's file name, and
                    // IsInFolder then skips any path that resolves outside the target folder.
                    // Example: sub\site.css becomes site.css inside the target folder.
                    string fileName = Path.GetFileName(file.FileName);
                    string filePath = Path.GetFullPath(Path.Combine(targetFolder, fileName));

                    if (!IsInFolder(targetFolder, filePath))
                    {
                        continue;
                    }

                    FileInfo fileInfo = new FileInfo(filePath);

                    // An existing file of the same name is deleted first, so the upload replaces
                    // it.
                    if (fileInfo.Exists)
                    {
                        fileInfo.Delete();
                    }
                    e.File.SaveAs(filePath);
                    // With several files, the session keeps the name of the last one.
                    Session["cssFile"] = fileName;
                }
                // Disposing ends the impersonation once every file has been written.
                impersonate.Dispose();
            }

        }

        /// <summary>
        /// Same steps as radUploadCSS_FileUploaded for background images, recording the name in
        /// Session["backgroundFile"].
        /// </summary>
        protected void radUploadBackground_FileUploaded(object sender, FileUploadedEventArgs e)
        {
            DomainAccount domain = Global_asax.domainAccounts.FirstOrDefault();
            ImpersonateUser impersonate = new UserManagement.ImpersonateUser(domain.Username, domain.Password, domain.Domain, LogonType.NewCredentials);

            if (impersonate != null)
            {

                foreach (UploadedFile file in radUploadBackground.UploadedFiles)
                {

                    string targetFolder = Server.MapPath(this.radUploadBackground.TargetFolder);
                    string fileName = Path.GetFileName(file.FileName);
                    string filePath = Path.GetFullPath(Path.Combine(targetFolder, fileName));

                    if (!IsInFolder(targetFolder, filePath))
                    {
                        continue;
                    }

                    FileInfo fileInfo = new FileInfo(filePath);

                    if (fileInfo.Exists)
                    {
                        fileInfo.Delete();
                    }
                    e.File.SaveAs(filePath);
                    Session["backgroundFile"] = fileName;
                }
                impersonate.Dispose();
            }
        }

        /// <summary>
        /// Checks that a path lies inside a folder by comparing full paths, case-insensitively,
        /// against the folder plus one trailing separator. Example: folder C:\site\Styles gives
        /// root C:\site\Styles\, so C:\site\Styles\a.css passes, while C:\site\StylesOld\a.css and
        /// the folder itself fail.
        /// </summary>
        private static bool IsInFolder(string folder, string path)
        {
            string root = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Deletes the selected style after moving every portal that uses it to another style, so
        /// no portal keeps pointing at the removed row.
        /// </summary>
        protected void btnDeleteStyle_Click(object sender, EventArgs e)
        {
            StringBuilder sbSql = new StringBuilder();

            if (Convert.ToDouble(ddlStyleSheet.SelectedItem.Value) == 0)
            {
                ShowError("Der er sket en fejl", "Du skal vælge et stylesheet for at slette.", "", false, "error", true);
                return;
            }

            sbSql.AppendLine(@"
UPDATE WelcomeSettings SET WelcomeStyles_ID = (SELECT TOP 1 id FROM WelcomeStyles) WHERE WelcomeStyles_ID = @WelcomeStylesID

DELETE FROM WelcomeStyles WHERE ID = @WelcomeStylesID
");

            using (SqlConnection conn = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("ELDANOR Web"))
            {
                SqlCommand sqlCommand = new SqlCommand(sbSql.ToString(), conn);
                sqlCommand.Parameters.AddWithValue("@WelcomeStylesID", ddlStyleSheet.SelectedItem.Value);

                // ExecuteNonQuery returns the rows changed by both statements together; for
                // example, two portals moved plus one style deleted gives 3. Any positive count
                // refreshes the dropdown.
                if (sqlCommand.ExecuteNonQuery() > 0)
                {
                    PopulateStyleDropDown();
                }
            }
        }

        /// <summary>
        /// Opens the small window where a new style is named.
        /// </summary>
        protected void btnCreateNewStyle_Click(object sender, EventArgs e)
        {
            String script = "function f(){$find(\"" + newStyleWindow.ClientID + "\").show(); Sys.Application.remove_load(f);}Sys.Application.add_load(f);";
            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "key", script, true);
        }

        /// <summary>
        /// Inserts a non-system style with empty CSS and background, named by txtStyleDescription;
        /// its files are set later through the upload controls and btnSaveStyle_Click.
        /// </summary>
        protected void btnAddStyle_Click(object sender, EventArgs e)
        {

            StringBuilder sbSql = new StringBuilder();

            if (string.IsNullOrEmpty(txtStyleDescription.Text))
            {
                ShowError("Der er sket en fejl", "Du skal skrive en overskrift...", "", false, "error", true);
                return;
            }

            sbSql.AppendLine($@"
INSERT INTO WelcomeStyles (Description, IsSystem, CSS, BackGroundImage)
VALUES (@Description, 'false', '', '')
");


            try
            {
                using (SqlConnection conn = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("ELDANOR Web"))
                {

                    SqlCommand sqlCommand = new SqlCommand(sbSql.ToString(), conn);

                    sqlCommand.Parameters.AddWithValue("@Description", txtStyleDescription.Text);
                    if (sqlCommand.ExecuteNonQuery() > 0)
                    {
                        PopulateStyleDropDown();
                    }
                }

                // Refreshes the style window's panel so the new entry appears, then closes the
                // naming window under the key "CloseScript".
                ChangeStyleUpdatePanel.Update();

                String script = "function f(){$find(\"" + newStyleWindow.ClientID + "\").close(); Sys.Application.remove_load(f);}Sys.Application.add_load(f);";
                ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "CloseScript", script, true);
            }
            catch (Exception ex)
            {
                // Only a duplicate name is reported; any other exception is rethrown.
                if (ex.Message.Contains("Violation of UNIQUE KEY constraint"))
                {
                    ShowError("Der er sket en fejl", "Der findes allerede en style med det navn, prøv igen.", "", true, "error", true);
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Fills and opens the shared error window, which also carries success messages.
        /// showFullError shows the expand button for fullMessage, shouldUpdate re-renders
        /// ErrorUpdatePanel, and key names the startup script so it does not collide with another
        /// script registered in the same request.
        /// </summary>
        private void ShowError(string headline, string shortMessage, string fullMessage, bool showFullError, string key, bool shouldUpdate)
        {
            lblErrorHeadline.Text = headline;
            lblErrorDescription.Text = shortMessage;
            lblFullErrorDescription.Text = fullMessage;
            ibtnShowFullErrorDescription.Visible = showFullError;

            if (shouldUpdate == true)
            {
                ErrorUpdatePanel.Update();
            }

            String script = "function f(){$find(\"" + ErrorWindow.ClientID + "\").show(); Sys.Application.remove_load(f);}Sys.Application.add_load(f);";
            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), key, script, true);
        }

        /// <summary>
        /// Adds the same ten font names, in the same order, to each of the three language editors.
        /// </summary>
        private void LoadCustomFonts()
        {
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

            RadEditorDE.FontNames.Add("DaxCondensedRegular");
            RadEditorDE.FontNames.Add("Arial");
            RadEditorDE.FontNames.Add("Courier New");
            RadEditorDE.FontNames.Add("Garamond");
            RadEditorDE.FontNames.Add("Georgia");
            RadEditorDE.FontNames.Add("MS Sans Serif");
            RadEditorDE.FontNames.Add("Segoe UI");
            RadEditorDE.FontNames.Add("Tahoma");
            RadEditorDE.FontNames.Add("Times New Roman");
            RadEditorDE.FontNames.Add("Verdana");


        }

        /// <summary>
        /// Makes sure the temporary upload folders for background images and stylesheets exist and
        /// assigns them to the two upload controls. When a domain account is configured, the
        /// folders are created while impersonating the first one.
        /// </summary>
        private void initFoldersForRadUpload()
        {
            if (Global_asax.domainAccounts.Count > 0)
            {
                DomainAccount domain = Global_asax.domainAccounts.First();
                ImpersonateUser deleteTempFolder = new UserManagement.ImpersonateUser(domain.Username, domain.Password, domain.Domain, LogonType.NewCredentials);

                if (deleteTempFolder != null)
                {
                    // Built from PrivateBinPath plus a relative path written with backslashes;
                    // each backslash is then replaced by the platform separator, so the path also
                    // works where the separator is '/'.
                    string path = (AppDomain.CurrentDomain.SetupInformation.PrivateBinPath + @"\..\WelcomeModule\Images\temp").Replace('\\', Path.DirectorySeparatorChar);

                    if (!Directory.Exists(path))
                        Directory.CreateDirectory(path);
                    radUploadBackground.TemporaryFolder = path;

                    path = (AppDomain.CurrentDomain.SetupInformation.PrivateBinPath + @"\..\WelcomeModule\Styles\temp").Replace('\\', Path.DirectorySeparatorChar);

                    if (!Directory.Exists(path))
                        Directory.CreateDirectory(path);
                    radUploadCSS.TemporaryFolder = path;

                    deleteTempFolder.Dispose();
                }
            }
            else
            {
                // Without domain accounts the temp folders must still exist, otherwise RadAsyncUpload won't work

                string path1 = (AppDomain.CurrentDomain.SetupInformation.PrivateBinPath + @"\..\WelcomeModule\Images\temp").Replace('\\', Path.DirectorySeparatorChar);

                if (!Directory.Exists(path1))
                    Directory.CreateDirectory(path1);
                radUploadBackground.TemporaryFolder = path1;

                path1 = (AppDomain.CurrentDomain.SetupInformation.PrivateBinPath + @"\..\WelcomeModule\Styles\temp").Replace('\\', Path.DirectorySeparatorChar);

                if (!Directory.Exists(path1))
                    Directory.CreateDirectory(path1);
                radUploadCSS.TemporaryFolder = path1;
            }

        }

        /// <summary>
        /// Result holder for GetSelectedStyleSetting; the empty-string defaults are what the
        /// preview's CSS != "" check sees for a system style.
        /// </summary>
        private class WelcomeStyles
        {
            public string CSS = "";
            public string BackgroundImage = "";
        }
    }

}
