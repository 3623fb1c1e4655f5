/*
 * Shows one of three error panels chosen by the errorKey query value: "userConfigError" and
 * "permissionError" pick their own panels, and any other or missing key shows the general one.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelfEvaluation
{
    public class Error : Page
    {
        protected Panel pnlGeneralError;
        protected Panel pnlUserConfigError;
        protected Panel pnlPermissionsError;
        protected override void OnInit(EventArgs e)
        {
            string errorKey = Request.QueryString["errorKey"];
            if (errorKey == "userConfigError")
            {
                pnlUserConfigError.Visible = true;
            } else if (errorKey == "permissionError")
            {
                pnlPermissionsError.Visible = true;
            } else
            {
                pnlGeneralError.Visible = true;
            }
        }
    }
}
