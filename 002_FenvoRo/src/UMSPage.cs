using System;
using System.Web;
using System.Web.Security;

namespace FenvoRo
{
    public partial class Global_asax
    {
        /// <summary>
        /// The base of the site's pages. A page built with needsAuthentication = true is shown only in a session
        /// where a user has logged in (Session["UserVariables"]) to a request that carries his log-in (the forms
        /// authentication ticket, which log-out signs out of); anyone else is sent to the log-in page and back afterwards.
        /// </summary>
        public partial class UMSPage : System.Web.UI.Page
        {
            private readonly bool needsAuthentication;

            public UMSPage(bool needsAuthentication)
            {
                this.needsAuthentication = needsAuthentication;
            }

            protected override void OnPreInit(EventArgs e)
            {
                if (needsAuthentication && (Session["UserVariables"] == null || !Request.IsAuthenticated))
                {
                    Response.Redirect(FormsAuthentication.LoginUrl + "?ReturnUrl=" + HttpUtility.UrlEncode(Request.RawUrl), true);
                    return;
                }
                base.OnPreInit(e);
            }
        }
    }
}
