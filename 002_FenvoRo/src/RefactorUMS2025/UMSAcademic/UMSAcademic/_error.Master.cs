/*
 * Bare master page that only binds a head placeholder, a form and one content placeholder, with a
 * load handler that does nothing.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

using ELDANOR.Common;
using static ELDANOR.Common.Enums;
using ELDANOR.Data.Models;

namespace FenvoRo
{
	public class _error : System.Web.UI.MasterPage
	{
        #region Global variables
        protected System.Web.UI.WebControls.ContentPlaceHolder head;
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected System.Web.UI.WebControls.ContentPlaceHolder ContentPlaceHolder1;
        #endregion

        /// <summary>
        /// Load is wired to an empty Page_Load, so the master adds no per-request logic.
        /// </summary>
        public _error()
        {
            this.Load += new EventHandler(this.Page_Load);
        }

        #region Page Load
        protected void Page_Load(object sender, EventArgs e)
		{
        }
        #endregion
    }
}
