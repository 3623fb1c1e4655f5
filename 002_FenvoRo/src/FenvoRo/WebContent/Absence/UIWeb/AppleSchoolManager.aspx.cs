/*
 * Serves the Apple School Manager activity page: LicensCheck runs on every request, sending
 * missing or student users to the login page and redirecting when the website lacks the
 * AppleSchoolManager setting. On first load the page fills its labels and hidden message fields
 * with translations and writes a one-day absence token into localStorage for client script. The
 * add button is hidden for users whose SLI_ID is 0.
 */
using System;
using ELDANOR.Common;
using ELDANOR.Data.Models;

namespace FenvoRo
{
    public partial class AppleSchoolManager : UMSPage
    {
        public AppleSchoolManager() : base(true)
        {
            this.Load += new System.EventHandler(this.Page_Load);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Read before LicensCheck; both use the same session UserVariables.
            var uservar = (UserVariables)Session["UserVariables"];
            LicensCheck();

            if (!Page.IsPostBack)
            {
                ChangeLanguage();
                var script = new System.Web.UI.HtmlControls.HtmlGenericControl("script");
                script.Attributes.Add("type", "text/javascript");
                script.Attributes.Add("language", "javascript");
                int accessLevel = (int)AbsenceAccess.GetAccessLevel(uservar);
                var urlConstruct = "https://" + Request.ServerVariables["HTTP_HOST"];
                // Valid for one day from now, issued for the current host over https, with the
                // user's absence access level and no extra claims.
                var token = AbsenceTokenManager.GenerateToken(uservar.UserName, uservar.Domain, accessLevel, DateTime.Now, DateTime.Now.AddDays(1), urlConstruct);
                script.InnerHtml = $"localStorage.setItem('token','{token}')";
                this.Page.Header.Controls.Add(script);
            }

            // Checked on every request, postbacks included.
            if (uservar.SLI_ID == 0)
            {
                btnAdd.Visible = false;
            }
        }

        private void ChangeLanguage()
        {
            lblModuleHeader.Text = Global_asax.GetTranslationText("apple_school_manager");
            lblWelcomeText.Text = "<p>" + Global_asax.GetTranslationText("manage_your_apple_school") + "</p>";

            lblMyActivities.Text = Global_asax.GetTranslationText("my_activities");
            lblAddActivity.Text = Global_asax.GetTranslationText("add_activity");
            // The translated text becomes the dropdown's title tooltip.
            dpActivities.Attributes.Add("title", Global_asax.GetTranslationText("select_activity"));

            // Hidden fields carry translated messages to client script for the delete, add and
            // duplicate cases.
            hdnDeleteConfirmationMsg.Value = Global_asax.GetTranslationText("are_you_sure_you_want_to_delete");
            hdnDeleteMsg.Value = Global_asax.GetTranslationText("activity_has_been_removed_successfully");
            hdnSuccessMsg.Value = Global_asax.GetTranslationText("activity_has_been_added_successfully");
            hdnAlreadyAddedMsg.Value = Global_asax.GetTranslationText("activity_is_already_added");
            hdnRemoveActivityTitle.Value = Global_asax.GetTranslationText("remove_activity");

            lblLoading.Text = Global_asax.GetTranslationText("loading");

            lblTblActivity.Text = Global_asax.GetTranslationText("activity");
            lblTblActivityDescription.Text = Global_asax.GetTranslationText("activity_description");
        }

        private void LicensCheck()
        {
            UserVariables uservar = (UserVariables)Session["UserVariables"];

            // Server.Transfer ends the current request, so Page_Load does not continue past
            // LicensCheck in this case.
            if (uservar == null)
            {
                Session["FromHTTP"] = System.Web.HttpContext.Current.Request.Url.AbsolutePath;
                Server.Transfer("/Login/Default.aspx");
                return;
            }

            if (!IsPostBack)
            {
                // Checked only on first load; a missing UserName or a user type of "student" in
                // any letter case sends the user to login.
                if ((Session["UserName"] == null) | (((UserVariablesCore)((UserVariables)Session["UserVariables"])).UserType.ToLower() == "student"))
                {
                    Session["FromHTTP"] = System.Web.HttpContext.Current.Request.Url.AbsolutePath;
                    Server.Transfer("/Login/Default.aspx");
                    return;
                }

                Session["FromHTTP"] = "";

            }


            // Checked on every request: the website's AppleSchoolManager setting, looked up by
            // WebSiteID, must be on, otherwise the error message is stored and the browser is
            // redirected.
            if (!Global_asax.WebSiteSettings[uservar.WebSiteID].AppleSchoolManager)
            {
                Session["ErrorMessage"] = Global_asax.SetErrorMessage((int)Global_asax.ErrorMessages.APPLE_SCHOOL_MANAGER_NO_ACCESS);
                Response.Redirect("/ErrorMessage.aspx", false);
                Context.ApplicationInstance.CompleteRequest();
                return;
            }
        }
    }
}
