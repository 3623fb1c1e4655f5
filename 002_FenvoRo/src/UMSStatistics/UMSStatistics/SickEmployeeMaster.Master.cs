/*
 * Lays out the common page frame. Page_Load registers a client reload timed to the session
 * timeout, gives the session a default language when there is no UserVariables object, and then
 * fills the logo, school name, address and translated login, logout and help texts from the
 * WebSiteSettings entry that Session["WebSiteID"] selects. Setup can stop early on an invalid site
 * ID or an ErrorMessage setting. Page_PreRender runs later and writes the client autocomplete
 * flag.
 */
using System;
using System.Web.UI.HtmlControls;
using Telerik.Web.UI;

using ELDANOR.Common;
using static ELDANOR.Common.Enums;
using ELDANOR.Data.Models;
using ELDANOR.Data.Controllers;

namespace FenvoRo
{
    public class SickEmployeeMaster : System.Web.UI.MasterPage
    {
        #region Global variables
        /// <summary>
        /// ASP.NET fills these protected fields with the markup controls whose IDs match their
        /// names.
        /// </summary>
        protected System.Web.UI.HtmlControls.HtmlHead Head1;
        protected System.Web.UI.HtmlControls.HtmlTitle PageTitle;
        protected Telerik.Web.UI.RadCodeBlock rcbCssHandler;
        protected System.Web.UI.HtmlControls.HtmlForm MasterForm;
        protected System.Web.UI.HtmlControls.HtmlGenericControl IncompBrowserBanner;
        protected System.Web.UI.WebControls.Image BrowserWarningIcon;
        protected System.Web.UI.WebControls.Label BrowserWarningTextLbl;
        protected System.Web.UI.HtmlControls.HtmlImage Logo;
        protected System.Web.UI.WebControls.Label lblDisplaySchoolName;
        protected System.Web.UI.WebControls.Label lblSchoolAddress;
        protected System.Web.UI.WebControls.HyperLink LogOutLink;
        protected System.Web.UI.WebControls.HyperLink LogInLink;
        protected System.Web.UI.WebControls.ImageButton Help_button;
        protected System.Web.UI.WebControls.ContentPlaceHolder FunctionMenu;
        protected System.Web.UI.WebControls.ContentPlaceHolder HelpContent;
        protected System.Web.UI.WebControls.ImageButton login_button;
        protected System.Web.UI.HtmlControls.HtmlGenericControl back_button;
        protected System.Web.UI.HtmlControls.HtmlGenericControl home_button;
        protected System.Web.UI.HtmlControls.HtmlTableCell contentCell;
        protected System.Web.UI.HtmlControls.HtmlGenericControl contentDiv;
        protected System.Web.UI.WebControls.ContentPlaceHolder DisplayResult;
        protected Telerik.Web.UI.RadCodeBlock rcbScripts;
        #endregion

        public SickEmployeeMaster()
        {
            this.Load += new EventHandler(this.Page_Load);
            this.PreRender += new EventHandler(this.Page_PreRender);
        }

        #region Page Load

        protected void Page_Load(object sender, EventArgs e)
        {
            // Window timeout
            string JSTimeout = "<script language=javascript type='text/javascript'> window.setInterval('window.location.reload();', " + ((this.Session.Timeout) * 60000).ToString() + "); </script> ";
            // Session.Timeout counts minutes, so a 20-minute timeout becomes 1,200,000 ms between
            // reloads. Repeating the same type and key in one request registers nothing new.
            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "SessionTimeout", JSTimeout);

            int langID;
            if (Session["UserVariables"] == null)
            {
                // The application default LanguageID is stored only when the session has neither
                // UserVariables nor a LanguageID.
                if (Session["LanguageID"] == null)
                {
                    Session["LanguageID"] = Global_asax.LanguageID;
                }
                langID = Convert.ToInt32(Session["LanguageID"]);
            }
            else
            {
                langID = (int)((UserVariablesCore)(UserVariables)(Session["UserVariables"])).LanguageID;
            }

            // A missing WebSiteID converts to 0 and passes this test. Only -1, or a null entry 0,
            // resets the ID to 0 and ends setup.
            if (Global_asax.WebSiteSettings[0] == null || Convert.ToInt32(Session["WebSiteID"]) == -1)
            {
                Session["WebSiteID"] = 0;
                return;
            }

            // This runs after the ID check, so entry 0 is known to exist when the ID is 0.
            Logo.Src = Global_asax.WebSiteSettings[Convert.ToInt32(Session["WebSiteID"])].LogoFileName;

            // ErrorMessage must be non-empty and pass CheckIfStringIsNumberAndLargerThanValue with
            // 5, and LicenseError must be empty, before the error page is used.
            if (!String.IsNullOrEmpty(Global_asax.WebSiteSettings[Convert.ToInt32(Session["WebSiteID"])].ErrorMessage)
                && Global_asax.CheckIfStringIsNumberAndLargerThanValue(Global_asax.WebSiteSettings[Convert.ToInt32(Session["WebSiteID"])].ErrorMessage, 5)
                && String.IsNullOrEmpty(Global_asax.WebSiteSettings[Convert.ToInt32(Session["WebSiteID"])].LicenseError))
            {
                // Redirecting with false avoids a thread abort. CompleteRequest and the return
                // then skip the rest of the pipeline and of this method.
                Response.Redirect("/ErrorMessage.aspx", false);
                Context.ApplicationInstance.CompleteRequest();
                return;
            }
            else if (Global_asax.WebSiteSettings[Convert.ToInt32(Session["WebSiteID"])].ErrorMessage == "1")
            {
                // An ErrorMessage of "1" ends Page_Load quietly, so the labels below keep their
                // markup text.
                return;
            }
            Session["SearchAutoComplete"] = Global_asax.SearchAutoComplete;

            BrowserWarningTextLbl.Text = Global_asax.GetTranslationText("your_operating_system_or_browser_is_not_completely_supported_so_some_functions_may_not_be_operational");
            LogOutLink.Text = Global_asax.GetTranslationText("log_out");
            LogOutLink.ToolTip = Global_asax.GetTranslationText("log_out_from_ums");
            LogInLink.Text = Global_asax.GetTranslationText("log_in");
            LogInLink.ToolTip = Global_asax.GetTranslationText("log_in_to_ums");
            Help_button.ToolTip = Global_asax.GetTranslationText("help");
            // The help tooltip is translated while the button stays hidden.
            Help_button.Visible = false;

            lblDisplaySchoolName.Text = Global_asax.WebSiteSettings[Convert.ToInt32(Session["WebSiteID"])].DisplayName;

            lblSchoolAddress.Text = Global_asax.WebSiteSettings[Convert.ToInt32(Session["WebSiteID"])].Address;
        }
        #endregion

        #region pagePreRender

        private void Page_PreRender(object sender, EventArgs e)
        {
            string JSAutoComplete;
            // The application-wide setting is read here, so the flag is emitted even when
            // Page_Load stopped early.
            if (Global_asax.SearchAutoComplete)
            {
                JSAutoComplete = "<script language=javascript type='text/javascript'> var autocomplete=1; </script> ";
            }
            else
            {
                JSAutoComplete = "<script language=javascript type='text/javascript'> var autocomplete=0; </script> ";
            }
            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "SessionAutoComplete", JSAutoComplete);
        }
        #endregion
    }
}
