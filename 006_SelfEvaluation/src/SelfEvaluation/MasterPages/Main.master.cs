/*
 * Code-behind for the main master page. Each load sets the logout link from system settings and
 * hides the link on the login page.
 */
using System;
using SelfEvaluation.Configuration;
using SelfEvaluation.Domain.Entities;
using SelfEvaluation.Helpers;

namespace SelfEvaluation.MasterPages
{
    public partial class Main : System.Web.UI.MasterPage
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            hlLogout.NavigateUrl = SystemSettings.Current.LogoutPageUrl;

            // This is an exact, case-sensitive string comparison, so any other spelling keeps the
            // link visible.
            if (this.PageName() == "Login.aspx")
            {
                hlLogout.Visible = false;
            }
        }
    }
}
