/*
 * Entry page for guest-user management. On a first load it sends anonymous visitors to the login
 * page, remembering the requested path. It then checks that the site has the guest-user license
 * and that the user belongs to at least one guest-user group, otherwise redirecting to the error
 * page with an error code. When access is allowed, it shows the home and back buttons, localizes
 * the headings and gives the search result control a fresh initial search setup. On later requests
 * the setup is taken from session if the control has none.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using ELDANOR.Data.Models;

namespace FenvoRo
{
    public partial class GuestUserPage : ELDANORPage
    {
        public GuestUserPage() : base(true)
        {
            Load += new EventHandler(this.Page_Load);
        }
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                #region Session handling
                if (Session["UserName"] == null)
                {
                    // The requested path is saved so the login page can return here afterwards.
                    Session["FromHTTP"] = HttpContext.Current.Request.Url.AbsolutePath;
                    Server.Transfer("/Login/Default.aspx");
                    return;
                }
                else
                {
                    // Clearing FromHTTP once logged in keeps an old return path from being reused.
                    Session["FromHTTP"] = "";
                    if (!Global_asax.WebSiteSettings[Convert.ToInt32(Session["WebSiteID"])].GULicense)
                    {
                        // Error code 6 is used when the site's settings lack the guest-user
                        // license.
                        Session["ErrorMessage"] = Global_asax.SetErrorMessage(6);
                        Response.Redirect("/ErrorMessage.aspx", false);
                        Context.ApplicationInstance.CompleteRequest();
                        return;
                    }
                    if (((UserVariables)Session["UserVariables"]).GU_Groups.Count == 0)
                    {
                        // Error code 23 is used when the user has no guest-user groups.
                        Session["ErrorMessage"] = Global_asax.SetErrorMessage(23);
                        Response.Redirect("/ErrorMessage.aspx", false);
                        Context.ApplicationInstance.CompleteRequest();
                        return;
                    }
                    (Master.FindControl("home_button")).Visible = true;
                    (Master.FindControl("back_button")).Visible = true;
                    this.ChangeLanguage();
                    // Both SearchType and InitSearchType are set to "INIT", and the active
                    // timetable is hidden in the grid.
                    SearchResultCtl.dataBindGrid = new Global_asax.dataBindGridCls(Global_asax.PageIDs.GuestUser) { TypeOfUser = "Guest", SearchType = "INIT", InitSearchType = "INIT", ShowActiveTimetable = false };
                }
                #endregion
            }

            // When the control holds no setup, as on a postback, it reads the one stored under
            // "dataBindGrid" followed by the numeric GuestUser page ID. The cast yields null if
            // that key is absent.
            if (SearchResultCtl.dataBindGrid == null)
            { 
                SearchResultCtl.dataBindGrid = (Global_asax.dataBindGridCls)Session["dataBindGrid" + ((int)Global_asax.PageIDs.GuestUser).ToString()]; 
            }

        }
        protected void ChangeLanguage()
        {
            Master.Page.Title = Global_asax.GetTranslationText("guest_users");
            module_header.Text = Global_asax.GetTranslationText("create_guest_user");
            module_text.Text = "<p>" + Global_asax.GetTranslationText("create_or_manage_guest_users") + "</p>";
        }

    }
}
