/*
 * Shows the welcome settings a signed-in user may choose from. Page_Load sends users without a
 * session to the login page. On first load it calls FindAllIds, which builds a query from the
 * user's accepted welcome IDs and the website's configured welcome setting ID. It then branches on
 * how many rows come back: none closes the window, one sends the parent window straight to that
 * setting, and more render one clickable tile each. CloseThisWindow and RedirectIfOne work by
 * writing script into the response that acts on the top or parent window.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Text;
using System.Linq;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.Common;

using Telerik.Web.UI;
using ELDANOR.Data.Models;
using TimeTableDLL;
using UserManagement;
using Utilities;

namespace FenvoRo
{
	public class SelectWelcomeModule : UMSPage
	{        
        public SelectWelcomeModule() : base(true)
        {
            // Hooking Load in the constructor makes Page_Load run on every request.
            Load += Page_Load;
        }

		protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
		protected global::Telerik.Web.UI.RadCodeBlock rcbCssHandler;
		protected global::System.Web.UI.HtmlControls.HtmlForm form1;
		protected global::System.Web.UI.WebControls.ImageButton CloseButton;
		protected global::System.Web.UI.WebControls.Label lblHeadline;
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl container;
		protected global::System.Web.UI.WebControls.Button btnClose;
		protected global::System.Web.UI.WebControls.TextBox DisplayLanguage;

        protected void Page_Load(object sender, EventArgs e)
		{
            // Session lost: send the user to the login page.
            if (Session["UserVariables"] == null)
            {
                // Stores the requested path in FromHTTP before redirecting; it is reset to empty
                // below once the session holds user variables.
                Session["FromHTTP"] = HttpContext.Current.Request.Url.AbsolutePath;
                Response.Redirect("/Login/Default.aspx", false);
                // Redirect with false does not abort the thread, so CompleteRequest skips the
                // remaining pipeline events and the return stops the rest of Page_Load.
                Context.ApplicationInstance.CompleteRequest();
                return;
            }
            Session["FromHTTP"] = "";

            ChangeLanguage();
            
            // The query and tiles are built only on first load, so a postback from the close
            // button does not rebuild them.
            if (!Page.IsPostBack)
			{
                FindAllIds();
			}
		}


		private void ChangeLanguage()
		{
		}




		#region CloseWindow
		private void CloseThisWindow()
		{
            // Reloads the topmost window at its own address, replacing the whole frame set rather
            // than only this page.
            Response.Write("<script>top.location.replace(top.location.href);</script>");
        }

		protected void CloseButton_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			CloseThisWindow();
		}

        #endregion CloseWindow

        private void RedirectIfOne(int id)
        {
            // Writes a standalone HTML document whose script moves the parent window to the
            // welcome module; for example, id 7 gives ../welcomeModule/default.aspx?id=7.
            Response.Write("<html><head><title></title></head><body>" + "\n" +
                    "<Script>" + "\n" +
                    "window.parent.location.href ='../welcomeModule/default.aspx?id=" + id + "'" + ";" + "\n" +
                    "</script>" + "\n" +
                    "</body></html>");
        }

        private string GenerateLink(string title, int id)
        {
            StringBuilder sb = new StringBuilder();
            // Each tile calls a client-side onClick with the row ID, and the title goes between
            // the preview image and the closing div.
            sb.AppendLine("<div class='itemHolder' onclick='onClick(" + id + ")'>");
            sb.AppendLine("<img src='../images/nopreview.png' class='ImageStyle'/>");
            sb.AppendLine("<br/><br/>");
            sb.AppendLine(title);
            sb.AppendLine("</div>");
            return sb.ToString();
        }

        protected void btnClose_Click(object sender, EventArgs e)
        {
            CloseThisWindow();
        }

        private void FindAllIds()
        {
            UserVariables uservariables = (UserVariables)Session["UserVariables"];


            Microsoft.Data.SqlClient.SqlConnection connection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web");
            System.Data.DataSet dsSchools = new System.Data.DataSet();

            string sql = string.Empty;
            // Accepted IDs are joined with the site's ID, so accepted {3, 5} and site ID 9 give
            // "in (3, 5, 9)"; the site ID is added even when it is 0.
            if (uservariables.WelcomeAccepted_IDs.Count > 0)
            {
                sql = string.Format(@"
Select ID, Description from WelcomeSettings
Where ID in ({0}, {1})
", string.Join(", ", uservariables.WelcomeAccepted_IDs), Global_asax.WebSiteSettings[uservariables.WebSiteID].WelcomeSettings_ID);
            }
            else if (Global_asax.WebSiteSettings[uservariables.WebSiteID].WelcomeSettings_ID != 0)
            {
                // With no accepted IDs, only the site's ID is queried, and only when it is
                // non-zero.
                sql = string.Format(@"
Select ID, Description from WelcomeSettings
Where ID in ({0})
", Global_asax.WebSiteSettings[uservariables.WebSiteID].WelcomeSettings_ID);
            }
            else
            {
				// With neither source there is nothing to query, so the connection is closed
				// before the window is.
				Global_asax.objEventLog.WriteEntry("Close window because websitesetting is not found.");
				connection.Close();
				CloseThisWindow();
				return;
            }


            Microsoft.Data.SqlClient.SqlDataAdapter adSchoolsHeader = new Microsoft.Data.SqlClient.SqlDataAdapter(new Microsoft.Data.SqlClient.SqlCommand(sql, connection));
            try
            {
                adSchoolsHeader.Fill(dsSchools);
            }
            finally
            {
                // The finally block closes the connection even if Fill throws.
                connection.Close();
            }
            if (dsSchools.Tables[0].Rows.Count == 0)
            {
                CloseThisWindow();
            }
            else if (dsSchools.Tables[0].Rows.Count == 1)
            {
                RedirectIfOne(Convert.ToInt32(dsSchools.Tables[0].Rows[0]["ID"]));
            }
            else
            {
                // Tiles are appended in the order the rows come back, and the query sets no ORDER
                // BY.
                for (int i = 0; i <= dsSchools.Tables[0].Rows.Count - 1; i++)
                {
                    container.InnerHtml += GenerateLink(Convert.ToString(dsSchools.Tables[0].Rows[i]["Description"]), Convert.ToInt32(dsSchools.Tables[0].Rows[i]["ID"]));
                }
            }
        }
    }
}
