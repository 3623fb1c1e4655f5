/*
 * Sends every request for this page to the login page; the single-argument redirect ends the
 * response during Init.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace SelfEvaluation
{
    public class Default : System.Web.UI.Page
    {
        #region Events

        protected override void OnInit(EventArgs e)
        {
            Response.Redirect("~/Login.aspx");
        }

        #endregion
    }
}
