/*
 * Guards and sets up a PaperCut management page built around a search-result control. On a first
 * (non-postback) load, Page_Load checks three things in order: that a user name is in session,
 * that the session's user variables exist with a user type that is neither empty nor "student",
 * and that the user's website has a PaperCut license. Each failure records state in session and
 * leaves for the login page or the error page. Only after all checks pass are the texts set and
 * the grid settings built; on postbacks the settings are taken from session instead.
 */
using System;
using System.Web;
using static FenvoRo.Global_asax;
using static FenvoRo.HttpHandlers;
using System.Web.UI;
using Telerik.Web.UI;
using Telerik.Web.UI.GridExcelBuilder;
using System.Web.UI.WebControls;
using static UserManagement.UserManagementRoutines;
using static ELDANOR.Common.Utilities;
using static ELDANOR.Common.Enums;
using static ELDANOR.Data.Controllers.Account;
using System.Web.UI.HtmlControls;

namespace FenvoRo
{
    public class PaperCut : UMSPage
    {
        protected System.Web.UI.WebControls.Label module_header;
        protected System.Web.UI.WebControls.Label module_text;
        protected SearchControls searchcontrol;
        protected SearchResultControl SearchResultCtl;

        public PaperCut() : base(true)
        {
            // Page_Load is attached here, so it runs on every request's Load event, postbacks
            // included.
            Load += Page_Load;
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!this.Page.IsPostBack)
            {
                if (Session["UserName"] == null)
                {
                    // Stores the requested path so the login page can return here; it is reset to
                    // empty once a user name is found.
                    Session["FromHTTP"] = HttpContext.Current.Request.Url.AbsolutePath;
                    Server.Transfer("/Login/Default.aspx");
                    return;
                }
                else
                {
                    Session["FromHTTP"] = "";
                }

                ELDANOR.Data.Models.UserVariables uv = (ELDANOR.Data.Models.UserVariables)Session["UserVariables"];

                // A session with a user name is still sent to login when it has no user variables
                // or user type, or when the user is a student.
                if (uv == null || string.IsNullOrEmpty(uv.UserType) || uv.UserType == "student")
                {
                    Session["FromHTTP"] = HttpContext.Current.Request.Url.AbsolutePath;
                    Response.Redirect("/Login/Default.aspx", false);
                    Context.ApplicationInstance.CompleteRequest();
                    return;
                }

                if (!Global_asax.WebSiteSettings[uv.WebSiteID].PaperCutLicense)
                {
                    // Error code 6 is put in session for the error page to read.
                    Session["ErrorMessage"] = Global_asax.SetErrorMessage(6);
                    Response.Redirect("/ErrorMessage.aspx", false);
                    Context.ApplicationInstance.CompleteRequest();
                    return;
                }

                Master.FindControl("home_button").Visible = true;
                Master.FindControl("back_button").Visible = true;

                ChangeLanguage();

                // The grid settings are built only on the first load; both search types start as
                // "Start" and the active timetable is hidden.
                SearchResultCtl.dataBindGrid = new Global_asax.dataBindGridCls(Global_asax.PageIDs.PaperCut);
                SearchResultCtl.dataBindGrid.TypeOfUser = "papercut";
                SearchResultCtl.dataBindGrid.SearchType = "Start";
                SearchResultCtl.dataBindGrid.InitSearchType = "Start";
                SearchResultCtl.dataBindGrid.ShowActiveTimetable = false;
            }


            // Postbacks skip the block above, so when the control has no settings, the object
            // stored in session under "dataBindGrid10" is used.
            if (SearchResultCtl.dataBindGrid == null)
            {
                SearchResultCtl.dataBindGrid = (Global_asax.dataBindGridCls)Session["dataBindGrid" + (10).ToString()];
            }
        }


        private void ChangeLanguage()
        {
            module_header.Text = "PaperCut";
            module_text.Text = "<p>" + GetTranslationText("management_of_papercut") + "</p>";
    
        }
    }
}
