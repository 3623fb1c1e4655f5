/*
 * Serves the print page, where employees pick records to merge into letters or export as CSV.
 * Page_Load first sends anonymous visitors to the login page. It then sends users to the error
 * page if the site lacks the merge-list licence or they are not employees. Only after both checks
 * does it show the navigation buttons, set translated texts and give the search result control a
 * fresh grid settings object for this page. On postbacks the control's settings are read back from
 * session under "dataBindGrid" plus the numeric PrintPage id.
 */
using System;
using Microsoft.Data.SqlClient;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;

namespace FenvoRo
{
    /// <summary>
    /// Summary description for PrintPage.
    /// </summary>
    public class PrintPage : UMSPage
    {
        protected System.Web.UI.WebControls.Label module_header;
        protected System.Web.UI.WebControls.Label module_text;
        protected SearchControls searchcontrol;
        protected SearchResultControl SearchResultCtl;

        public PrintPage() : base(true)
        {
            Page.Load += new System.EventHandler(this.Page_Load);
        }

        protected void Page_Load(System.Object sender, System.EventArgs e)
        {
            // The login, licence and grid setup run only on the first request; postbacks rely on
            // the grid settings restored at the end of Page_Load.
            if (!Page.IsPostBack)
            {
                if (Session["UserName"] == null)
                {
                    // The requested path is kept in session before the transfer; a logged-in
                    // request resets it to empty.
                    Session["FromHTTP"] = HttpContext.Current.Request.Url.AbsolutePath;
                    Server.Transfer("/Login/Default.aspx");
                    return;
                }
                else
                    Session["FromHTTP"] = "";

                if (!Global_asax.WebSiteSettings[Convert.ToInt32(Session["WebSiteID"])].MergeListLicense ||
                    ((ELDANOR.Data.Models.UserVariables) Session["UserVariables"]).UserType != "employee")
                {
                    Session["ErrorMessage"] = Global_asax.SetErrorMessage(6);
                    // Passing false and then completing the request ends the response without
                    // aborting the thread; the return keeps the rest of the setup from running.
                    Response.Redirect("/ErrorMessage.aspx", false);
                    Context.ApplicationInstance.CompleteRequest();
                    return;
                }

                Master.FindControl("home_button").Visible = true;
                Master.FindControl("back_button").Visible = true;

                ChangeLanguage();

                SearchResultCtl.dataBindGrid = new Global_asax.dataBindGridCls(Global_asax.PageIDs.PrintPage);
                SearchResultCtl.dataBindGrid.TypeOfUser = "Search";
                SearchResultCtl.dataBindGrid.AllowShoppingCart = true;
            }

            // recover persistent data in view or session / re-create dynamic controls
            if (SearchResultCtl.dataBindGrid == null)
                SearchResultCtl.dataBindGrid =
                    (Global_asax.dataBindGridCls)Session["dataBindGrid" + ((int) Global_asax.PageIDs.PrintPage).ToString()];
        }

        public void ChangeLanguage()
        {
            Master.Page.Title = Global_asax.GetTranslationText("print");
            module_header.Text = Global_asax.GetTranslationText("print");
            module_text.Text = "<p>" + Global_asax.GetTranslationText("print_merge_letters_or_export_to_csv_files") +
                               "</p>";
        }
    }
}
