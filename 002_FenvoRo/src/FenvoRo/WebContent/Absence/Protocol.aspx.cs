/*
 * Guards and prepares the absence protocol page: on the first request it checks that a session
 * user exists, that the website has an absence license and that the user is in the absence
 * register group, then translates texts and configures SearchResultCtl for an absence start
 * search. On postbacks the control takes its grid settings from the session if it has none.
 * Session["CurrentDate"] is set to today whenever it is missing, on any request.
 */
using System;
using Telerik.Web.UI;
using ELDANOR.Common;
using ELDANOR.Data.Controllers.Absence;
using ELDANOR.Data.Controllers.Absence.Generators;
using ELDANOR.Data.Models;
using ELDANOR.Data.Models.Absence;

namespace FenvoRo
{
    public partial class Protocol : UMSPage
    {
        public Protocol() : base(true)
        {
            this.Load += new System.EventHandler(Page_Load);
        }

        protected void Page_Load(System.Object sender, System.EventArgs e)
        {
            if (Session["CurrentDate"] == null)
            {
                Session["CurrentDate"] = System.DateTime.Today;
            }

            if (!Page.IsPostBack)
            {
                UserVariables uservar = (UserVariables)Session["UserVariables"];

                // hvis Session["UserVariables"] ikke længere eksistere, så logges brugeren bare ud
                if (uservar == null)
                {
                    // Redirect with false plus CompleteRequest ends the request without a thread
                    // abort; return skips the remaining setup.
                    Response.Redirect("/Login/Default.aspx", false);
                    Context.ApplicationInstance.CompleteRequest();
                    return;
                }
                else
                {
                    // The license flag is looked up in WebSiteSettings by the user's WebSiteID.
                    if (!Global_asax.WebSiteSettings[uservar.WebSiteID].AbsenceLicense)
                    {
                        Session["ErrorMessage"] = Global_asax.SetErrorMessage((int)Global_asax.ErrorMessages.NOPAGEACCESS);
                        Response.Redirect("/ErrorMessage.aspx", false);
                        Context.ApplicationInstance.CompleteRequest();
                        return;
                    }

                    if (!uservar.AbsenceRegisterGroup)
                    {
                        Session["ErrorMessage"] = Global_asax.SetErrorMessage((int)Global_asax.ErrorMessages.ABSENCE_NO_ACCESS_AS_REGISTERER);
                        Response.Redirect("/ErrorMessage.aspx", false);
                        Context.ApplicationInstance.CompleteRequest();
                        return;
                    }
                }

                // Makes the master page's home and back buttons visible on this page.
                Master.FindControl("home_button").Visible = true;
                Master.FindControl("back_button").Visible = true;
                ChangeLanguage();

                // A new grid settings object tied to the Absence page, with the protocol as sub
                // page and SearchType "Start", is created only on first load.
                SearchResultCtl.dataBindGrid = new Global_asax.dataBindGridCls(Global_asax.PageIDs.Absence);
                SearchResultCtl.dataBindGrid.TypeOfUser = "Absence";
                SearchResultCtl.dataBindGrid.SearchType = "Start";
                SearchResultCtl.dataBindGrid.SubPageID = Global_asax.PageIDs.AbsenceProtocol;
            }

            if (SearchResultCtl.dataBindGrid == null)
            {
                // On postbacks the settings are read back from the session entry keyed by
                // "dataBindGrid" plus the integer value of PageIDs.Absence.
                SearchResultCtl.dataBindGrid = (Global_asax.dataBindGridCls)Session["dataBindGrid" + ((int)Global_asax.PageIDs.Absence).ToString()];
            }
        }

        private void ChangeLanguage()
        {
            module_header.Text = Global_asax.GetTranslationText("attendance_registrations");
            module_text.Text = "<p>" + Global_asax.GetTranslationText("register_attendanceabsence") + "</p>";
            // The intro text is translated but kept hidden.
            module_text.Visible = false;
            lblProgressWaiting.Text = Global_asax.GetTranslationText("please_wait");

        }
    }
}
