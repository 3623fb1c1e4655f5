/*
 * A master page that registers its own Load handler in the constructor and, on each load, sets the
 * hosting page's title to a fixed string.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace FenvoRo
{
    public class UMSDashboard_Master : System.Web.UI.MasterPage
    {
        public UMSDashboard_Master()
        {
            this.Load += new EventHandler(Page_Load);
        }
        protected void Page_Load(object sender, EventArgs e)
        {
            ChangeLanguage();
        }
        void ChangeLanguage()
        {
            this.Page.Title = "UMS Dashboard";
        }

    }
}
