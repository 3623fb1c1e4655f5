/*
 * Serves the absence administration start page. On the first request it checks the login, the
 * site's absence license and membership of the absence admin group. It then sets the translated
 * header and text and gives the embedded search-result control a fresh start-search setup. On
 * postbacks the control takes its dataBindGrid from the session if it has none, and the master
 * page's home button is shown on every request.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Web.UI;
using System.Web.UI.WebControls;
using ELDANOR;
using ELDANOR.Data.Models;
using UserManagement;
using Utilities;
using Telerik.Web.UI;
using ELDANOR.Common;

namespace FenvoRo
{
    /// <summary>
    /// UMS-AVD-ID: ADM-0064
    /// Administration shows a page, where the search result (UMS-AVD-ID: PWE-0188) is displayed.
    /// The search result contains
    /// - module header
    /// - module text (UMS-AVD-ID: PMO-0098 or UMS-AVD-ID: PMO-0099, dependending on which DataSet
    ///                the Headertext is retrieved from)
    /// - context menu fields (Modalbox and MainMenu),
    /// - timestamp
    /// - time of day
    /// </summary>
    public class Admin : UMSPage
    {
        protected Label module_header;
        protected Label module_text;
        protected global::System.Web.UI.ScriptManager ToolkitScriptManager1;
        protected global::FenvoRo.SearchResultControl SearchResultCtl;

        public Admin() : base(true)
        {
            Load += new global::System.EventHandler(Page_Load);
        }
        protected void Page_Load(object sender, System.EventArgs e)
        {
            #region Session forbidden page block
            if (!Page.IsPostBack)
            {
                if (Session["UserName"] == null)
                {
                    Session["FromHTTP"] = System.Web.HttpContext.Current.Request.Url.AbsolutePath;
                    Server.Transfer("/Login/Default.aspx");
                    return;
                }
                Session["FromHTTP"] = "";
                // UserVariables is read only after the login check, because its WebSiteID and
                // AbsenceAdminGroup drive the next two checks.
                UserVariables UserVariables = (UserVariables)Session["UserVariables"];

                if (!Global_asax.WebSiteSettings[UserVariables.WebSiteID].AbsenceLicense)
                {
                    Session["ErrorMessage"] = Global_asax.SetErrorMessage(ErrorMessageBox.AbsenceLicence);
                    // endResponse false plus CompleteRequest ends the request without a thread
                    // abort; the return keeps the rest of this method from running.
                    Response.Redirect("/ErrorMessage.aspx", false);
                    Context.ApplicationInstance.CompleteRequest();
                    return;
                }

                if (!UserVariables.AbsenceAdminGroup)
                {
                    Session["ErrorMessage"] = Global_asax.SetErrorMessage(ErrorMessageBox.AbsenceAdminGroupErrorMessage);
                    Response.Redirect("/ErrorMessage.aspx", false);
                    Context.ApplicationInstance.CompleteRequest();
                    return;
                }

                ChangeLanguage();

                // Every first load builds a new setup: TypeOfUser 'AbsenceAdmin', SearchType and
                // InitSearchType 'Start', and the Absence page id with AbsenceAdmin as sub-page,
                // with the active timetable hidden.
                SearchResultCtl.dataBindGrid = new Global_asax.dataBindGridCls(Global_asax.PageIDs.Absence)
                {
                    TypeOfUser = "AbsenceAdmin",
                    SearchType = "Start",
                    InitSearchType = "Start",
                    SubPageID = Global_asax.PageIDs.AbsenceAdmin,
                    ShowActiveTimetable = false
                };
            }

            if(SearchResultCtl.dataBindGrid == null)
            {
                // The session key is 'dataBindGrid' followed by the numeric Absence page id; the
                // cast yields null if nothing is stored under that key.
                SearchResultCtl.dataBindGrid = (Global_asax.dataBindGridCls)Session["dataBindGrid" + (int)Global_asax.PageIDs.Absence];
            }

            ((Control)Master.FindControl("home_button")).Visible = true;

            #endregion Session forbidden page block


        }

        private void ChangeLanguage()
        {
            UserVariables UserVariables = (UserVariables)Session["UserVariables"];

            module_header.Text = Global_asax.GetTranslationText("administration_of_absence_registrations");
            // Label.Text is written out without HTML encoding, so the paragraph tags render as
            // markup.
            module_text.Text = "<p>" + Global_asax.GetTranslationText("available_functions_for_administration") + "</p>";
        }
    }
}
