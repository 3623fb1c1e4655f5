/*
 * Shows the search page to a logged-in user. On the first GET it sends anonymous users to the
 * login page, remembering their path, and sends users without groups to the error page. It then
 * shows the master's navigation buttons, sets the translated texts and gives the result control a
 * new grid-binding object for the Search page. On postbacks the control gets its binding object
 * back from session when it has none.
 */
using System;
using System.Web;
using System.Web.Http;
using System.Web.UI;
using System.Web.UI.WebControls;
using ELDANOR.Data.Models.Models;

namespace FenvoRo
{
    public class SearchPage : ELDANORPage
    {
        protected System.Web.UI.WebControls.Label module_header;
        protected System.Web.UI.WebControls.Label module_text;
        protected SearchControls searchcontrol;
        protected SearchResultControl SearchResultCtl;

        /// <summary>
        /// Typed access to the master page; the cast throws if the master is not a Site.
        /// </summary>
        public new Site Master
        {
            get
            {
                return (Site)base.Master;
            }
        }

        public SearchPage() : base(true)
        {
            this.Load += Page_Load;
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                if (Session["UserName"] == null)
                {
                    // FromHTTP records the requested path for the login page. Server.Transfer
                    // keeps the browser's URL unchanged.
                    Session["FromHTTP"] = HttpContext.Current.Request.Url.AbsolutePath;
                    Server.Transfer("/Login/Default.aspx");
                    return;
                }
                Session["FromHTTP"] = "";
                if (((ELDANOR.Data.Models.UserVariables)Session["UserVariables"]).AL_Groups == null)
                {
                    Session["ErrorMessage"] = Global_asax.SetErrorMessage(34);
                    // Redirect with false plus CompleteRequest ends the request without a thread
                    // abort.
                    Response.Redirect("/ErrorMessage.aspx", false);
                    Context.ApplicationInstance.CompleteRequest();
                    return;
                }
                Master.FindControl("home_button").Visible = true;
                Master.FindControl("back_button").Visible = true;
                ChangeLanguage();
                SearchResultCtl.dataBindGrid =
                    new Global_asax.dataBindGridCls(Global_asax.PageIDs.Search)
                    {
                        TypeOfUser = "Search",
                        AllowShoppingCart = true
                    };
            }
            // "dataBindGrid" + 0 builds the session key dataBindGrid0.
            if (SearchResultCtl.dataBindGrid == null)
            {
                SearchResultCtl.dataBindGrid = (Global_asax.dataBindGridCls)Session["dataBindGrid" + 0];
            }
        }

        private void ChangeLanguage()
        {
            Master.Page.Title = Global_asax.GetTranslationText("search");

            module_header.Text = Global_asax.GetTranslationText("search_function");
            // The text is wrapped in a paragraph tag, so the label renders it as HTML.
            module_text.Text = "<p>" + Global_asax.GetTranslationText("select_one_of_the_available_features_or_perform_a_search") + "</p>";
        }
    }
}
