/*
 * Code-behind for the admin master page. On every load it points the logout link at the configured
 * logout URL.
 */
using System;
using SelfEvaluation.Configuration;

namespace SelfEvaluation.MasterPages
{
    public partial class Admin : System.Web.UI.MasterPage
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            hlLogout.NavigateUrl = SystemSettings.Current.LogoutPageUrl;
        }
    }
}
