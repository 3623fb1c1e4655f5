using System;
using System.Web.UI.WebControls;
using ELDANOR.Common;
using ELDANOR.Data.Models;

namespace FenvoRo.LoggedIn
{
    /// <summary>
    /// The logged-in start page (/LoggedIn/Default.aspx): where the log-in's default address, the front page and the end of the
    /// welcome portal send a logged-in user, and where the pages he has no rights to pass him on. Shows the site's headline in
    /// the user's language and the user's name, with the master page's log-out link.
    /// </summary>
    public class Default : UMSPage
    {
        protected Label module_header;
        protected Label user_info;

        public Default() : base(true)
        {
            Load += Page_Load;
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            var userVariables = (UserVariables)Session["UserVariables"];
            WebSettings site = Global_asax.WebSiteSettings[userVariables.WebSiteID];

            module_header.Text = userVariables.LanguageID == LanguageTypes.Danish ? site.HeadLineDK : site.HeadLineUS;
            user_info.Text = userVariables.FullName;

            Master.FindControl("LogOutLink").Visible = true;
            Master.FindControl("LogInLink").Visible = false;
        }
    }
}
