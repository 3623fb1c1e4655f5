/*
 * Shows an error page for the signed-in user: on the first request it copies the application
 * language ID into the session's user variables, fills the fixed English labels and displays the
 * first entry of the string array stored in Session["ErrorMessage"]. Other pages, such as the
 * SharePoint overview, store that array in session and then redirect here. A numeric first entry
 * is treated as an error code and replaced by the text that SetErrorMessageUS returns for it.
 */
using System;
using Microsoft.Data.SqlClient;
using System.Web.UI;
using Telerik.Web.UI;
using Telerik.Web.UI.GridExcelBuilder;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using static FenvoRo.Global_asax;
using UserManagement;
using ELDANOR.Common;
using System.Diagnostics.Eventing.Reader;

namespace FenvoRo
{
    public class ErrorMessage : Global_asax.UMSPage
    {
        protected System.Web.UI.WebControls.Label module_header;
        protected System.Web.UI.ScriptManager ToolkitScriptManager1;
        protected System.Web.UI.WebControls.Label LblBugHeader;
        protected System.Web.UI.WebControls.Label LblSorryText;
        protected System.Web.UI.WebControls.Label ErrorMessageBox;
        protected System.Web.UI.WebControls.Label LblBackText;
        protected System.Web.UI.WebControls.Label LblLinkText;
        protected System.Web.UI.WebControls.Label LblBugExplain;

        public ErrorMessage() : base(true)
        {
            Load += Page_Load;
        }

        public void ChangeLanguage()
        {
            module_header.Text = "ErrorPage";

            LblBugHeader.Text = "UPS - You have discovered a BUG in our system";

            // The sorry text is picked from whatever ErrorMessageBox holds when this runs;
            // Page_Load calls this before it copies the session message into that box.
            if (!string.IsNullOrEmpty(ErrorMessageBox.Text))
            {
                LblSorryText.Text = "Please inform our developers about the below error message, and we will take action regarding the isssue ASAP.";
            }
            else
            {
                LblSorryText.Text = "Please inform our developers about this BUG, and we will take action regarding the isssue ASAP.";
            }
            LblBackText.Text = "Do you want to return to the frontpage? ";
            LblLinkText.Text = "Then click here";
            LblBugExplain.Text = "Why is it called a BUG?";
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Only the first request sets the language and message; a postback changes nothing
            // here.
            if (!this.IsPostBack)
            {
                ((ELDANOR.Data.Models.UserVariables)Session["UserVariables"]).LanguageID = Global_asax.LanguageID;

                ChangeLanguage();
                ErrorMessageBox.Text = System.Convert.ToString(((string[])Session["ErrorMessage"])[0]);
                // A numeric entry such as "6" is parsed with Convert.ToInt32, and the first string
                // returned by SetErrorMessageUS for that code replaces the raw number.
                if (Global_asax.userManagement.IsNumeric(((string[])Session["ErrorMessage"])[0]))
                    ErrorMessageBox.Text = Global_asax.SetErrorMessageUS(Convert.ToInt32(((string[])Session["ErrorMessage"])[0]))[0];
            }
        }
    }
}
