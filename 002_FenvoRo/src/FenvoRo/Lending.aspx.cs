/*
 * Shows the signed-in user's lending items in a list view, binding them only on the first request
 * and only for users who have a session and whose web site has BossLicense set. Without a UserName
 * in the session, the current path is kept in FromHTTP and the request is transferred to the login
 * page. Without the license, an error message is stored and the browser is redirected to the error
 * page.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Telerik.Web.UI;
using ELDANOR.Data.Controllers;
using ELDANOR.Data.Models;
using ELDANOR.Data.Models.Lending;

namespace FenvoRo
{
    public class Lending : UMSPage
    {
        protected Label lblHeaderTitle;
        protected Label lblHeaderDescription;
        protected RadScriptManager radScriptManager;
        protected RadAjaxManager RadAjaxManager1;
        protected RadAjaxLoadingPanel RadAjaxLoadingPanel1;
        protected System.Web.UI.WebControls.Image imgLoading;
        protected RadListView GridListView;

        public Lending() : base(true)
        {
            this.Load += new EventHandler(Page_Load);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // On postbacks none of the checks or the binding run; only the master page buttons at
            // the end are set.
            if (!Page.IsPostBack)
            {
                if (Session["UserName"] == null)
                {
                    Session["FromHTTP"] = HttpContext.Current.Request.Url.AbsolutePath;
                    Server.Transfer("/Login/Default.aspx");
                }
                else
                {
                    Session["FromHTTP"] = "";

                    if (!Global_asax.WebSiteSettings[Convert.ToInt32(Session["WebSiteID"])].BossLicense)
                    {
                        Session["ErrorMessage"] = Global_asax.SetErrorMessage(6);
                        // Passing false and then calling CompleteRequest ends the request without
                        // aborting the thread, so the button lines at the end of Page_Load still
                        // run.
                        Response.Redirect("/ErrorMessage.aspx", false);
                        Context.ApplicationInstance.CompleteRequest();
                    }
                    else
                    {
                        ChangeLanguage();
                        BindDataToView();
                    }
                }
            }

            Master.FindControl("home_button").Visible = true;
            Master.FindControl("back_button").Visible = true;
        }

        private void BindDataToView()
        {
            var userVariables = (UserVariables)Session["UserVariables"];
            using (var connection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
            {
                // Items are sorted with the highest Recalled value first; OrderByDescending is
                // deferred, so the sort runs during DataBind while the connection is still open.
                GridListView.DataSource = ELDANOR.Data.Controllers.Lending.GetLendingItems(connection, userVariables.UserName).OrderByDescending(x => x.Recalled);
                GridListView.DataBind();
            }
        }

        private void ChangeLanguage()
        {
        }
    }
}
