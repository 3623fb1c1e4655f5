/*
 * Serves the absence card registration admin page. On the first request it sends users who are not
 * logged in to the login page, and stops users whose site lacks either absence license or who are
 * not absence administrators. It then sets up the search result grid for card users. On postbacks
 * it only restores the grid settings from session.
 */
using System;
using System.Web;
using System.Web.UI;
using ELDANOR.Data.Models;


namespace FenvoRo.Absence_Admin
{
    public partial class CardAdmin : UMSPage
    {
        /// <summary>
        /// Page_Load runs through this explicit subscription to the Load event.
        /// </summary>
        public CardAdmin() : base(needsAuthentication: true)
        {
            Load += new EventHandler(Page_Load);
        }

        protected void Page_Load(Object sender, EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                if (Session["UserName"] == null)
                {
                    // Stores the requested path before handing over to the login page; a logged-in
                    // user reaching this page clears it again.
                    Session["FromHTTP"] = HttpContext.Current.Request.Url.AbsolutePath;
                    Server.Transfer("/Login/Default.aspx");
                    return;
                }
                Session["FromHTTP"] = "";

                UserVariables uv = (UserVariables)Session["UserVariables"];

                //Check to see if Absence 2010 license exist, if not then return error target
                if (!Global_asax.WebSiteSettings[uv.WebSiteID].AbsenceLicense ||
                    !Global_asax.WebSiteSettings[uv.WebSiteID].AbsenceCardsLicense)
                {
                    Session["ErrorMessage"] = Global_asax.SetErrorMessage(6);
                    // Redirecting without ending the response and then completing the request
                    // skips the rest of the pipeline without aborting the thread. The return is
                    // still needed so the grid setup below does not run.
                    Response.Redirect("/ErrorMessage.aspx", endResponse: false);
                    Context.ApplicationInstance.CompleteRequest();
                    return;
                }

                //Check to see if user is using this sysyem
                if (!uv.AbsenceAdminGroup)
                {
                    Session["ErrorMessage"] = Global_asax.SetErrorMessage(23);
                    Response.Redirect("/ErrorMessage.aspx", endResponse: false);
                    Context.ApplicationInstance.CompleteRequest();
                    return;
                }

                SearchResultCtl.dataBindGrid = new Global_asax.dataBindGridCls(Global_asax.PageIDs.Absence)
                    {TypeOfUser = "Absence_Card", SearchType = "Start", InitSearchType = "Start", SubPageID = Global_asax.PageIDs.AbsenceCardAdmin, ShowActiveTimetable = false};

                Master.FindControl("back_button").Visible = true;

                //Set labels to correct language
                ChangeLanguage();
            }

            // On postbacks the grid settings are not rebuilt above, so they are read from the
            // session entry whose key becomes "dataBindGrid9".
            if (SearchResultCtl.dataBindGrid == null)
            {
                SearchResultCtl.dataBindGrid = (Global_asax.dataBindGridCls) Session["dataBindGrid" + 9];
            }
        }


        //Set labels to correct language
        private void ChangeLanguage()
        {
            module_header.Text = Global_asax.GetTranslationText("card_registrations");
            module_text.Text = "<p>" + Global_asax.GetTranslationText("overview_of_todays_card_registrations") + "</p>";
        }
    }
}
