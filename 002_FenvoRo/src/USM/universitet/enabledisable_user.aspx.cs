/*
 * Code-behind for the page that enables and disables users. On the first load it sends a visitor
 * without a user name to the login page and remembers the address in Session["FromHTTP"]. It stops
 * with an error redirect when the site lacks the DisableEnableLicense flag or the user has no
 * DisableEnable_Groups. Otherwise it shows the navigation buttons, sets the texts, and gives
 * SearchResultCtl a new grid binding object. On later requests, where the control has no binding,
 * it takes it from the session key "dataBindGrid" plus the numeric EnableDisable page ID.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using ELDANOR.Data.Models;
using ELDANOR.Common;


namespace FenvoRo
{
    public partial class EnableDisable : UMSPage
    {
        public EnableDisable() : base(true)
        {
           
            this.Load += new EventHandler(Page_Load);
        }


        protected void Page_Load(object sender, EventArgs e)
        {

            if (!Page.IsPostBack)
            {
                if (Session["UserName"] == null)
                {
                    Session["FromHTTP"] = HttpContext.Current.Request.Url.AbsolutePath;
                    // Server.Transfer ends processing of this page, so the code below does not run
                    // for a visitor without a user name.
                    Server.Transfer("/Login/Default.aspx");
                }
                else
                {
                    Session["FromHTTP"] = "";
                    if (!Global_asax.WebSiteSettings[Convert.ToInt32(Session["WebSiteID"])].DisableEnableLicense)
                    {
                        Session["ErrorMessage"] = Global_asax.SetErrorMessage(6);
                        Response.Redirect("/ErrorMessage.aspx", false);
                        Context.ApplicationInstance.CompleteRequest();
                        return;
                    }


                    // Assumes a session with a user name also holds UserVariables, because the
                    // cast result is used without a null check.
                    if (((UserVariables) Session["UserVariables"]).DisableEnable_Groups == null)
                    {
                        Session["ErrorMessage"] = Global_asax.SetErrorMessage(23);
                        Response.Redirect("/ErrorMessage.aspx", false);
                        Context.ApplicationInstance.CompleteRequest();
                        return;
                    }
                    else
                    {
                        Master.FindControl("home_button").Visible = true;
                        Master.FindControl("back_button").Visible = true;

                        ChangeLanguage();

                        SearchResultCtl.dataBindGrid = new Global_asax.dataBindGridCls(Global_asax.PageIDs.EnableDisable) { TypeOfUser = "enabledisable" };
                    }
                }
            }
            // On postbacks the binding is not rebuilt above, so it is restored from the session
            // slot for this page ID.
            if (SearchResultCtl.dataBindGrid == null)
                SearchResultCtl.dataBindGrid = (Global_asax.dataBindGridCls)Session["dataBindGrid" + ((int)Global_asax.PageIDs.EnableDisable).ToString()];
        }

        private void ChangeLanguage()
        {
            Master.Page.Title = Global_asax.GetTranslationText("enabledisable_user");
            module_header.Text = Global_asax.GetTranslationText("lock_user");
            module_text.Text = "<p>" +   Global_asax.GetTranslationText("enable_and_disable_users") +  "</p>";
        }
    }
}
