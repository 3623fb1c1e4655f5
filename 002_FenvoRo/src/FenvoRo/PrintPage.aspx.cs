/*
 * Shows HTML kept in the session as a print page, with a startup script that opens the browser's
 * print dialog unless the PreView query value is 1; visitors without a user name in the session
 * are redirected to the site root instead.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;


using ELDANOR.Data.Models;
using HtmlAgilityPack;
using ELDANOR.Common;

namespace FenvoRo
{
    public partial class PrintPagePrint : UMSPage
    {
        public PrintPagePrint() : base(true)
        {
            this.Load += new System.EventHandler(this.Page_Load);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            string Temp;
            Temp = "<script language=\"JavaScript\">";
            // A missing PreView value converts to 0, so printing is the default.
            if (Convert.ToDouble(Request.QueryString["PreView"]) != 1) { Temp = Temp + " window.print(); "; }
            Temp = Temp + " </script>";
            this.Page.ClientScript.RegisterStartupScript(typeof(System.Web.UI.Page), "Print", Temp);

            if (Session["Username"] == null || Session["Username"].ToString() == "") { Response.Redirect("/Default.aspx", false); HttpContext.Current.ApplicationInstance.CompleteRequest(); return; }
            
            Form.InnerHtml = Convert.ToString(Session["HTML"]);
        }
    }
}
