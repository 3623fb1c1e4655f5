/*
 * Shows the notice that the school's IT rules must be accepted, and ends the user's session
 * identity. On every request, Page_Load fills the translated texts, shows the home button, hides
 * the login button, and clears the session's user variables and user name.
 */
using System;
using System.Web.UI;
using Telerik.Web.UI;
using Telerik.Web.UI.GridExcelBuilder;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using static FenvoRo.Global_asax;
using ELDANOR.Common;
using UserManagement;
using Microsoft.Data.SqlClient;

namespace FenvoRo
{
    public class NoAccept : Global_asax.UMSPage
    {
        protected System.Web.UI.WebControls.Label module_header;
        protected System.Web.UI.WebControls.Label module_text;
        protected System.Web.UI.ScriptManager ToolkitScriptManager1;
        protected System.Web.UI.HtmlControls.HtmlGenericControl SearchResults;

        public NoAccept() : base(true)
        {
            Load += Page_Load;
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            ChangeLanguage();

            Master.FindControl("home_button").Visible = true;
            Master.FindControl("login_button").Visible = false;

            // Once these are cleared, pages that check Session["UserName"] send the user back to
            // login.
            Session["UserVariables"] = null;
            Session["UserName"] = null;
        }

        private void ChangeLanguage()
        {
            module_header.Text = GetTranslationText("it_rules");
            module_text.Text = "<p>" + GetTranslationText("to_use_the_schools_it_equipment_you_mustaccept_the_schools_it_rules") + "</p>";

            string tempStr;

            // The centered block holds the translated heading, a 500px gray rule and the
            // explanatory text, and is set as raw inner HTML.
            tempStr = "<div style='text-align:center; width:100%;'>";
            tempStr = tempStr + "<span class='HeaderText'>" + GetTranslationText("it_rules") + "</span><br/>";
            tempStr = tempStr + "<hr style='width:500px; color: gray'/>";
            tempStr = tempStr + "<span>" + GetTranslationText("these_rules_help_to_ensure_that_it_facilities_are_used_according_to_the_schools_guidelines") + "</span>";
            tempStr = tempStr + "</div>";

            SearchResults.InnerHtml = tempStr;
        }
    }
}
