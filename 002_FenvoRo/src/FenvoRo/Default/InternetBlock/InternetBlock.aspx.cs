 /*
  * Code-behind for the internet block page. On the first load it sends users with no session user
  * name to the login page, and stops with an error when the site lacks the licence or the user has
  * no internet block groups. Otherwise it sets texts, master page buttons and the search grid
  * settings. On postbacks it restores the grid settings from session when the control has none.
  */
 using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using ELDANOR.Data.Models;



namespace FenvoRo 
{
    public partial class InternetBlock : UMSPage 
    {
        #region Constructor & page events
        public InternetBlock()
            : base(true)
        {
            this.Load += new System.EventHandler(this.Page_Load);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                if (Session["UserName"] == null)
                {
                    // The current path is stored before the transfer, and it is cleared below once
                    // a user name is present.
                    Session["FromHTTP"] = HttpContext.Current.Request.Url.AbsolutePath;
                    Server.Transfer("/Login/Default.aspx");
                    return;
                }
                Session["FromHTTP"] = "";

                //Kan siden ses i LicensModulerne
                if (!Global_asax.WebSiteSettings[Convert.ToInt32(Session["WebSiteID"])].InternetBlockLicense)
                {
                    Session["ErrorMessage"] = Global_asax.SetErrorMessage(6);
                    // The script replaces the top window's location, so the error page takes over
                    // even when this page is shown inside a frame.
                    Response.Write("<script>top.location.replace('/ErrorMessage.aspx');</script>");
                    return;
                }
                //Has user access to Internet block Jobs
                if (((UserVariables)Session["UserVariables"]).Internet_Block_Groups == null)
                {
                    Session["ErrorMessage"] = Global_asax.SetErrorMessage(23);
                    Response.Redirect("/ErrorMessage.aspx", false);
                    // Redirect is called with false and the request is completed explicitly, which
                    // ends processing without the thread abort that a true redirect raises.
                    Context.ApplicationInstance.CompleteRequest();
                    return;
                }
                ChangeLanguage();
                //Set MasterPage button options

                Master.FindControl("home_button").Visible = true;
                Master.FindControl("back_button").Visible = true;


                SearchResultCtl.dataBindGrid = new Global_asax.dataBindGridCls(Global_asax.PageIDs.InternetBlock) { TypeOfUser = "Block", SearchType = "INIT", InitSearchType = "INIT", ShowActiveTimetable = false };
            }

            // On postbacks the grid settings are read back from session under a key made of
            // "dataBindGrid" followed by this page's id.
            if (SearchResultCtl.dataBindGrid == null) SearchResultCtl.dataBindGrid = (Global_asax.dataBindGridCls)Session["dataBindGrid" + ((int)Global_asax.PageIDs.InternetBlock).ToString()];

        }
        #endregion Constructor & page events
        #region private procedures

        #region ChangeLanguage
        private void ChangeLanguage()
        {

            module_header.Text = Global_asax.GetTranslationText("internet_block");
            module_text.Text = "<p>" + Global_asax.GetTranslationText("block_one_of_your_lessons_directly_or_create_a_block_manually") + "</p>";

        }
        #endregion ChangeLanguage

        #endregion private procedures

    }
}
