/*
 * Lets a global admin on a site with the ITRules license find a user's row in ITRulesHistory by
 * user name and delete it. The search handler stores the found id in the hidden field hfvID and
 * swaps the search box for the result panel. The reset handler deletes the row with that id and
 * reports the outcome in a modal dialog. Close and cancel actions write a script that reloads the
 * top-level window.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Collections.Generic;
using Microsoft.Data.SqlClient;

namespace FenvoRo
{
    /// <summary>
    /// Summary description for ResetITRules.
    /// </summary>
    public class ResetITRules : UMSPage
    {
        protected Telerik.Web.UI.RadCodeBlock rcbCssHandler;
        protected HtmlForm form1;
        protected ScriptManager ToolkitScriptManager1;
        protected HtmlGenericControl ContentHolder;
        protected ImageButton CloseButton;
        protected Label lblHeadline;
        protected Label lblHelpline;
        protected HtmlTableRow searchbox;
        protected Label lblChooseType;
        protected TextBox txtUsername;
        protected Button btnSearchUser;
        protected HtmlTableRow errorresult;
        protected Label lblError;
        protected HtmlTableRow searchboxresult;
        protected Label Label1;
        protected Label lblSearchedUser;
        protected Button btnResetITRules;
        protected Button btnCancel;
        protected Button ChangeConfirmOK;
        protected Panel ChangeConfirmPopup;
        protected Label ConfirmHeaderText;
        protected Label ConfirmText;
        protected Button ChangeConfirm_Close;
        protected AjaxControlToolkit.ModalPopupExtender ChangeConfirmDialog;
        protected HiddenField hfvID;
        protected CheckBox CloseConfirm;
        protected Button CloseWindow;

        public ResetITRules():
            base(true)
        {
            Load += new EventHandler(Page_Load);
        }
        #region links

        protected void CloseButton_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            CloseThisWindow();
        }

        protected void CloseWindow_Click(object sender, EventArgs e)
        {
            // The window closes only when the confirmation box is ticked; otherwise the click does
            // nothing.
            if (CloseConfirm.Checked)
                CloseThisWindow();
        }
        protected void Page_Load(object sender, System.EventArgs e)
        {
            // Login is detected by the UserName session key, but the next lines cast
            // UserVariables, so both keys are expected to be set together.
            if (Session["UserName"] == null)
            {
                //Go to login page
                Session["FromHTTP"] = System.Web.HttpContext.Current.Request.Url.AbsolutePath;
                Server.Transfer("/Login/Default.aspx");
                return;
            }

            var UserVariablesObject = (ELDANOR.Data.Models.UserVariables)Session["UserVariables"];
            // Users who are not global admins, and sites without the ITRules license, are sent to
            // the login page.
            if (!UserVariablesObject.GlobalAdmin | !Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].ITRulesLicense)
            {
                Server.Transfer("/Login/Default.aspx");
                return;
            }

            if (!Page.IsPostBack)  // First time loaded
            {
                Session["FromHTTP"] = "";

                
                ChangeLanguage();

                // Make sure the panel with the result is hidden
                searchboxresult.Visible = false;
                searchbox.Visible = true;
            }
        }
        protected void btnCancel_Click(object sender, System.EventArgs e)
        {
            CloseThisWindow();
        }
        protected void btnResetITRules_Click(object sender, System.EventArgs e)
        {
            SqlConnection localSQLDBConnection;
            localSQLDBConnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web");

            // Delete last saved options
            SqlCommand localSQLDBCommand = new SqlCommand("Delete ITRulesHistory where id = @ID", localSQLDBConnection);
            // hfvID must hold the id from a successful search. After a reset it is emptied, and
            // Convert.ToInt32 would throw on the empty string.
            localSQLDBCommand.Parameters.AddWithValue("@ID", Convert.ToInt32(hfvID.Value));
            // A count of zero means no row had that id, for example because it was already
            // deleted, and the error dialog is shown.
            if (localSQLDBCommand.ExecuteNonQuery() > 0)
            {
                ConfirmHeaderText.Text = Global_asax.GetTranslationText("resetitrules_success_header");
                // The user name typed in the search box is passed as the single argument to the
                // success message.
                ConfirmText.Text = Global_asax.GetTranslationText("resetitrules_success_text", new List<string> { txtUsername.Text });
                btnResetITRules.Visible = false;
                hfvID.Value = "";
                ChangeConfirmDialog.Show();
            }
            else
            {
                ConfirmHeaderText.Text = Global_asax.GetTranslationText("resetitrules_error_header");
                ConfirmText.Text = Global_asax.GetTranslationText("resetitrules_error_text");
                ChangeConfirmDialog.Show();

            }
            localSQLDBConnection.Close();
        }
        #endregion

        protected void btnSearchUser_Click(object sender, System.EventArgs e)
        {

            // Check if the search string IS empty
            if (!string.IsNullOrWhiteSpace(txtUsername.Text))
            {
                errorresult.Visible = false;

                // Prepare and execute the query
                SqlConnection localSQLDBConnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web");
                // A user with several history rows returns several ids, but only the first one
                // read is stored, so each search and reset removes one row.
                SqlCommand localSQLDBCommand = new SqlCommand("select distinct id from ITRulesHistory where UserName = @Username", localSQLDBConnection);
                localSQLDBCommand.Parameters.AddWithValue("@Username", txtUsername.Text);
                SqlDataReader localSQLDBDataReader = localSQLDBCommand.ExecuteReader();

                // Did we find the record
                if (localSQLDBDataReader.HasRows)
                {
                    localSQLDBDataReader.Read();

                    hfvID.Value = Convert.ToString(localSQLDBDataReader["id"]);

                    lblSearchedUser.Text = txtUsername.Text;

                    searchboxresult.Visible = true;

                    btnResetITRules.Visible = true;

                    searchbox.Visible = false;
                }
                else
                {
                    errorresult.Visible = true;

                    lblError.Text = Global_asax.GetTranslationText("resetitrules_user_not_found");
                }

                localSQLDBDataReader.Close();
                localSQLDBConnection.Close();
            }
        }

        #region Misc/Utility Subroutines
        private void ChangeLanguage()
        {

        }
        private void CloseThisWindow()
        {
            // location.replace reloads the top-level window at its current address without adding
            // a history entry.
            Response.Write("<script>top.location.replace(top.location.href);</script>");
        }
        #endregion

    }
}
