/*
 * Guards the reports landing page by sending anyone without a logged-in user to the login page,
 * passing the current path and query.
 */
using System;
using System.Security.Cryptography;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using SelfEvaluation.Domain.Entities;
using SelfEvaluation.Domain.Repositories;
using SelfEvaluation.Helpers;

namespace SelfEvaluation.Admin.Reports
{
    public partial class Home : System.Web.UI.Page
    {
        private User currentUser = null;
        /// <summary>
        /// Unlike the custom report, no user-type check follows here.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            // interrupt if not logged in
            currentUser = UserSession.Current.LoginUser;
            if (currentUser == null)
            {
                Response.Redirect(string.Format("~/Login.aspx?redirect={0}", Request.Url.PathAndQuery));
            }
        }

    }
}
