/*
 * Handles single logout: it removes the forms-authentication cookie and redirects to
 * no_logout.aspx, ending the request without a thread abort.
 */
using System;

namespace FenvoRo
{
    public partial class SLOService : UMSPage
    {
        public SLOService() : base(false)
        {
            Load += Page_Load;
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            System.Web.Security.FormsAuthentication.SignOut();

            Response.Redirect("../no_logout.aspx", false);
            this.Context.ApplicationInstance.CompleteRequest();
        }
    }
}
