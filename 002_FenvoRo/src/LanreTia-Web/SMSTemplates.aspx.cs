/*
 * Code-behind for an admin page that lists, previews, creates, edits and deletes rows of the
 * SMSTemplates table. On the first request it checks the SMS license and the user's login and
 * role, then fills the language list and the template list filtered by the chosen LanguageID. The
 * hidden field txtID carries state between postbacks: empty means the editor will insert a new
 * template, otherwise it holds the id being edited or awaiting delete confirmation. Dialogs
 * (editor, confirm, info, error) are opened by queuing an openWindow client script on the
 * RadAjaxManager response. Template text goes through ReplaceStuff, which turns angle brackets
 * into /{ and /} and CRLF into <br />.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.DirectoryServices;
using System.Text;
using Telerik.Web.UI;
using Microsoft.Data.SqlClient;
using SMSFunctions;
using System.Net.Mail;
using System.Security.Cryptography.X509Certificates;
using FenvoRo;
using ELDANOR.Common;
using ELDANOR.Data.Models;
using ELDANOR.Data.Utilities;

namespace FenvoRo
{
    public partial class SMSTemplates : UMSPage
    {
        #region Public Constructors

        public SMSTemplates() : base(true)
        {
            Load += Page_Load;
        }

        #endregion Public Constructors

        #region Public Methods

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                LicensesCheckAndLogin();
                ChangeLanguage();
                PopulateLanguages();
                ddlSMSTemplates.Visible = true;
                // PopulateLanguages must run first, because the template query reads its filter
                // from ddlLanguage.SelectedItem.
                PopulateSmsTemplates(ddlSMSTemplates, Convert.ToInt32(ddlLanguage.SelectedItem.Value));
            }
        }
        #endregion Public Methods

        #region Protected Methods

        protected void btnCreateNewSMSTemplate_Click(object sender, EventArgs e)
        {
            // Clearing the id makes btnEditorSave_Click take its INSERT branch instead of updating
            // the last template edited or chosen for deletion.
            if (!String.IsNullOrEmpty(txtID.Value))
            {
                txtID.Value = "";
            }
            
            RadAjaxManager.GetCurrent(Page).ResponseScripts.Add("openWindow('" + RadSMSEditor.ClientID + "');");
        }

        protected void btnDeleteSMSTemplate_Click(object sender, EventArgs e)
        {
            if (ddlSMSTemplates.SelectedItem != null)
            {
                // The id is parked in txtID so btnYesNoOk_Click can read it on the confirmation
                // postback; nothing is deleted here.
                txtID.Value = ddlSMSTemplates.SelectedValue;

                lblYesNoHeadline.Text = "Er du sikker?";
                lblYesNoDescription.Text = "Du er igang med at slette en sms template, er du sikker på at du vil forsætte?";
                RadAjaxManager.GetCurrent(Page).ResponseScripts.Add("openWindow('" + ConfirmWindow.ClientID + "');");
            }
        }

        protected void btnEditorSave_Click(object sender, EventArgs e)
        {
            SqlCommand cmd;

            StringBuilder sqlSB = new StringBuilder();

            var sqlConnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web");

            cmd = new SqlCommand
            {
                Connection = sqlConnection
            };

            // A non-empty txtID (set by the edit button) means update that row; an empty one means
            // create a new row.
            if (!String.IsNullOrEmpty(txtID.Value))
            {
                sqlSB.AppendLine("UPDATE SMSTemplates SET Description = @Description, TemplateText = @TemplateText WHERE id = @ID");
                cmd.Parameters.AddWithValue("@ID", Convert.ToInt32(txtID.Value));
            }
            else
            {
                sqlSB.AppendLine("INSERT INTO SMSTemplates");
                sqlSB.AppendLine("(Description, TemplateText, EntryType, LanguageID, EntryID, DaysBeforeStart)");
                sqlSB.AppendLine("VALUES");
                // New rows always get EntryType 0, LanguageID 0 and DaysBeforeStart 0, so they
                // show up under the language whose value is 0. EntryID is one more than the
                // current highest; if the table has no rows, the subquery yields NULL.
                sqlSB.AppendLine("(@Description, @TemplateText, 0, 0, (SELECT distinct top 1 (EntryID + 1) as EntryID from SMSTemplates order by EntryID desc), 0)");
            }

            cmd.Parameters.AddWithValue("@Description", txtDescription.Text);
            // The editor content is stored after the forward conversion, e.g. "<b>Hi</b>\r\nX" is
            // saved as "/{b/}Hi/{/b/}<br />X".
            cmd.Parameters.AddWithValue("@TemplateText", ReplaceStuff(RadEditorDK.Content));
            cmd.CommandText = sqlSB.ToString();
            cmd.ExecuteNonQuery();

            sqlConnection.Close();

            lblInfoHeader.Text = "Gemt uden problemer";
            lblInfoText.Text = "SMS Skabalonen blev gemt uden problemer, og kan nu bruges i UMS.";
            RadAjaxManager.GetCurrent(Page).ResponseScripts.Add("openWindow('" + RadInfoWindow.ClientID + "');");
        }

        protected void btnEditSMSTemplate_Click(object sender, EventArgs e)
        {
            if (ddlSMSTemplates.SelectedItem != null)
            {
                // Storing the id before PopulateSmsEditor matters, because that method queries by
                // txtID.Value, and the save button later relies on it to choose the UPDATE branch.
                txtID.Value = ddlSMSTemplates.SelectedItem.Value;
                PopulateSmsEditor();
                RadAjaxManager.GetCurrent(Page).ResponseScripts.Add("openWindow('" + RadSMSEditor.ClientID + "');");
            }
            else
            {
                ShowError("Der skete en fejl", "Ingen skabelon valgt.", "", false, false);
            }
        }

        protected void btnYesNoOk_Click(object sender, EventArgs e)
        {
            StringBuilder sb = new StringBuilder();

            // An empty id means no delete was requested through btnDeleteSMSTemplate_Click, so the
            // confirmation does nothing.
            if (!String.IsNullOrEmpty(txtID.Value))
            {
                using (var sqlConnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
                {
                    sb.AppendLine("DELETE FROM SMSTemplates WHERE id = @ID");

                    SqlCommand cmd = new SqlCommand(sb.ToString(), sqlConnection);

                    cmd.Parameters.AddWithValue("@ID", Convert.ToInt32(txtID.Value));

                    cmd.ExecuteNonQuery();

                    sqlConnection.Close();
                }

                lblInfoHeader.Text = "Slettet";
                lblInfoText.Text = "SMS Skabalonen blev slettet uden problemer.";
                RadAjaxManager.GetCurrent(Page).ResponseScripts.Add("openWindow('" + RadInfoWindow.ClientID + "');");
                // Redirecting to the page's own path makes the next request a fresh GET, so
                // Page_Load reloads the template list without the deleted row. Passing false
                // together with CompleteRequest ends the request without aborting the thread.
                Response.Redirect(HttpContext.Current.Request.Url.AbsolutePath, false);
                Context.ApplicationInstance.CompleteRequest();
            }
        }
        #endregion Protected Methods

        #region Private Methods

        /// <summary>
        /// Sets fixed display texts and tooltips; none of them depend on the selected language.
        /// </summary>
        private void ChangeLanguage()
        {
            module_header.Text = "SMS Templates";
            module_text.Text = "Opret og vedligehold SMS Templates";
            lblHeader.Text = "SMS Templates";

            lblSMSHeader.Text = "SMS Templates";
            lblSMSHelpline.Text = "Her kan du oprette og vedligeholde SMS Templates i UMS. Vælg et sprog, og find en template for at rettet den. Du har også mulighed for at slette og opret nye, som kan bruges i UMS.";

            //Tooltips
            CreateSmsTemplateLbl.ToolTip = "Create template";
            EditSmsTemplateLbl.ToolTip = "Edit template";
            DeleteSmsTemplateLbl.ToolTip = "Delete template";
        }

        protected void btnErrorOK_Click(object sender, EventArgs e)
        {
            // Registers a client script that calls close() when the error dialog's OK button is
            // pressed.
            ScriptManager.RegisterStartupScript(Page, Page.GetType(), "closeScript", "close();", true);
        }


        /// <summary>
        /// Toggles the full error text, and switches the arrow image to match the visible state.
        /// </summary>
        protected void ibtnShowFullErrorDescription_Click(object sender, ImageClickEventArgs e)
        {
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

        private void LicensesCheckAndLogin()
        {
            // The site's settings are looked up by the session's WebSiteID; a missing session
            // value converts to 0. Without the SMS license the user is redirected to the error
            // page. The return only leaves this method, so the caller still runs its remaining
            // steps.
            if (!Global_asax.WebSiteSettings[Convert.ToInt32(Session["WebSiteID"])].SMSLicense)
            {
                Session["ErrorMessage"] = Global_asax.SetErrorMessage(6);
                Response.Redirect("/ErrorMessage.aspx", false);
                Context.ApplicationInstance.CompleteRequest();
                return;
            }
            
            if (!IsPostBack)
            {
                // Check for login
                if (Session["UserName"] == null)
                {
                    // The requested path is remembered so the login page can come back here; a
                    // logged-in user gets it reset to empty.
                    Session["FromHTTP"] = HttpContext.Current.Request.Url.AbsolutePath;
                    Server.Transfer("/Login/Default.aspx");
                }
                else
                {
                    Session["FromHTTP"] = "";
                }
            }

            // Only global administrators stay on the page: a missing UserVariables goes to login,
            // kiosk users go to the kiosk page, and every other user goes to the logged-in start
            // page.
            UserVariables UV = (UserVariables)Session["UserVariables"];
            if (UV == null)
            {
                Session["FromHTTP"] = HttpContext.Current.Request.Url.AbsolutePath;
                Server.Transfer("/Login/Default.aspx");
            }
            else if (UV.KioskMode)
            {
                Response.Redirect("/COP/kiosk.aspx", false);
            }
            else if (!UV.GlobalAdmin)
            {
                Server.Transfer("/LoggedIn/Default.aspx");
            }
        }

        /// <summary>
        /// Forward mode turns each CRLF into "&lt;br /&gt;". Reverse mode turns both "&lt;br /&gt;"
        /// and "&lt;br&gt;" back into CRLF, e.g. "a&lt;br&gt;b" becomes "a\r\nb". A lone "\n" is
        /// not matched in either direction.
        /// </summary>
        private string ReplaceBreaks(string content, bool reverse = false)
        {
            const string BREAK_IN = "\r\n";
            const string BREAK_OUT = "<br />";
            string replacedString;

            if (reverse)
            {
                replacedString = content.Replace(BREAK_OUT, BREAK_IN);
                replacedString = replacedString.Replace("<br>", BREAK_IN);
            }
            else
            {
                replacedString = content.Replace(BREAK_IN, BREAK_OUT);
            }

            return replacedString;
        }

        /// <summary>
        /// Forward mode turns "&lt;" into "/{" and "&gt;" into "/}", e.g. "&lt;name&gt;" becomes
        /// "/{name/}"; reverse mode undoes this.
        /// </summary>
        private string replaceCustomTags(string content, bool reverse = false)
        {
            const string CUSTOM_TAG_IN1 = "/{", CUSTOM_TAG_IN2 = "/}";
            const string CUSTOM_TAG_OUT1 = "<", CUSTOM_TAG_OUT2 = ">";

            string replacedString;

            if (!reverse)
            {
                replacedString = content.Replace(CUSTOM_TAG_OUT1, CUSTOM_TAG_IN1);
                replacedString = replacedString.Replace(CUSTOM_TAG_OUT2, CUSTOM_TAG_IN2);
            }
            else
            {
                replacedString = content.Replace(CUSTOM_TAG_IN1, CUSTOM_TAG_OUT1);
                replacedString = replacedString.Replace(CUSTOM_TAG_IN2, CUSTOM_TAG_OUT2);
            }

            return replacedString;
        }

        /// <summary>
        /// Tags are converted before line breaks, so in forward mode the "&lt;br /&gt;" inserted
        /// for each CRLF keeps its angle brackets instead of becoming "/{br //}".
        /// </summary>
        private string ReplaceStuff(string content, bool reverse = false)
        {
            content = replaceCustomTags(content, reverse);
            return ReplaceBreaks(content, reverse);
        }

        private void ShowError(string headline, string shortMessage, string fullMessage, bool showFullError, bool shouldUpdate)
        {
            lblErrorHeadline.Text = headline;
            lblErrorDescription.Text = shortMessage;
            lblFullErrorDescription.Text = fullMessage;
            ibtnShowFullErrorDescription.Visible = showFullError;

            // Only when shouldUpdate is true is the error panel refreshed explicitly, so that the
            // new label texts reach the browser.
            if (shouldUpdate)
            {
                ErrorUpdatePanel.Update();
            }

            RadAjaxManager.GetCurrent(Page).ResponseScripts.Add("openWindow('" + ErrorWindow.ClientID + "');");
        }

        #endregion Private Methods

        protected void ddlLanguage_SelectedIndexChanged(object sender, DropDownListEventArgs e)
        {
            // Rebuilds the template list for the newly chosen language value (0 or 1, from
            // PopulateLanguages).
            PopulateSmsTemplates(ddlSMSTemplates, Convert.ToInt32(ddlLanguage.SelectedItem.Value));
        }

        protected void ddlSMSTemplates_SelectedIndexChanged(object sender, DropDownListEventArgs e)
        {
            StringBuilder sb = new StringBuilder();

            var sqlConnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web");

            sb.AppendLine("SELECT Description, TemplateText, EntryType FROM SMSTemplates WHERE id = @ID");

            SqlCommand cmd = new SqlCommand(sb.ToString(), sqlConnection);

            // Looks up the row whose id is the value of the selected list item. The preview shows
            // TemplateText after the forward conversion; if no row matches, the previous preview
            // stays.
            cmd.Parameters.AddWithValue("@ID", Convert.ToInt32(ddlSMSTemplates.SelectedValue));

            var SQLReader = cmd.ExecuteReader();

            if (SQLReader.HasRows)
            {
                SQLReader.Read();
                lblPreview.Text = ReplaceStuff(SQLReader["TemplateText"].ToString());

                SQLReader.Close();
            }

            sqlConnection.Close();
        }

        private void PopulateLanguages()
        {
            var userVariables = (UserVariables)Session["UserVariables"];
            if (userVariables != null)
            {
                // Both branches add the same values, 0 and 1, which are the LanguageIDs used to
                // filter templates; only the labels follow the user's language. Without
                // UserVariables the list stays empty.
                if (userVariables.LanguageID == LanguageTypes.Danish)
                {
                    var danish = new DropDownListItem();
                    danish.Value = 0.ToString();
                    danish.Text = "Dansk";
                    ddlLanguage.Items.Add(danish);

                    var english = new DropDownListItem();
                    english.Value = 1.ToString();
                    english.Text = "Engelsk";
                    ddlLanguage.Items.Add(english);
                }
                else
                {
                    var danish = new DropDownListItem();
                    danish.Value = 0.ToString();
                    danish.Text = "Danish";
                    ddlLanguage.Items.Add(danish);

                    var english = new DropDownListItem();
                    english.Value = 1.ToString();
                    english.Text = "English";
                    ddlLanguage.Items.Add(english);
                }
            }
        }

        private void PopulateSmsEditor()
        {
            StringBuilder sb = new StringBuilder();

            var sqlConnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web");

            sb.AppendLine("SELECT Description, TemplateText, EntryType FROM SMSTemplates WHERE id = @ID");

            SqlCommand cmd = new SqlCommand(sb.ToString(), sqlConnection);

            // Reads the row chosen through txtID. Description goes to the text box, and
            // TemplateText is passed through the forward conversion before it is put into the
            // editor.
            cmd.Parameters.AddWithValue("@ID", Convert.ToInt32(txtID.Value));

            var SQLReader = cmd.ExecuteReader();

            if (SQLReader.HasRows)
            {
                SQLReader.Read();

                txtDescription.Text = SQLReader["Description"].ToString();
                RadEditorDK.Content = ReplaceStuff(SQLReader["TemplateText"].ToString());

                SQLReader.Close();
            }

            sqlConnection.Close();
        }

        private void PopulateSmsTemplates(RadDropDownList target, int language)
        {
            StringBuilder sb = new StringBuilder();

            var sqlConnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web");

            // The list is cleared first so that repeated calls on language change don't append
            // duplicates or keep a stale selection.
            target.Items.Clear();
            target.ClearSelection();

            sb.AppendLine("SELECT * FROM SMSTemplates where languageID = @Language");

            SqlCommand cmd = new SqlCommand(sb.ToString(), sqlConnection);

            cmd.Parameters.AddWithValue("@Language", language);

            var SQLReader = cmd.ExecuteReader();
            if (SQLReader.HasRows)
            {
                while (SQLReader.Read())
                {
                    var item = new DropDownListItem();
                    // Each item's value is the row id, which the edit, delete and preview handlers
                    // convert back to an int for their queries.
                    item.Value = SQLReader["id"].ToString();
                    item.Text = SQLReader["Description"].ToString();
                    target.Items.Add(item);
                }

                SQLReader.Close();
            }

            sqlConnection.Close();
        }
    }
}
