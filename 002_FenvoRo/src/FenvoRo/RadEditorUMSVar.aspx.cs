/*
 * Shows the sickemployeediv element only when the query string carries a non-empty "sickemployee"
 * value. The check runs on every load, postbacks included, so the visibility is recomputed each
 * time.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using ELDANOR.Data.Models;

namespace FenvoRo
{
    public class RadEditorUMSVar : UMSPage
    {
        protected HtmlForm mainForm;
        protected HtmlGenericControl sickemployeediv;

        public RadEditorUMSVar() : base(true)
        {
            this.Load += new EventHandler(Page_Load);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!String.IsNullOrEmpty(Request.QueryString["sickemployee"]))
            {
                sickemployeediv.Visible = true;
            }
            else
            {
                sickemployeediv.Visible = false;
            }
        }

    }
}
