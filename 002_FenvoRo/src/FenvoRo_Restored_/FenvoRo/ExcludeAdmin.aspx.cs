/*
 * Serves the search page for absence exceptions, with the same first-load checks as Admin: login,
 * absence license and absence admin group. Only on the first request it shows the back button,
 * sets the title, header and text, and sets up the search-result control for exclude-rule
 * searches. On postbacks a missing dataBindGrid is taken from the session key built on the Absence
 * page id.
 */
using System;
using System.Data.Common;
using System.Data.SqlClient;
using System.Web.UI;
using System.Web.UI.WebControls;
using UserManagement;
using ELDANOR;
using ELDANOR.Data.Models;

namespace FenvoRo
{
	/// <summary>
	/// Summary description for ExcludeAdmin.
	/// </summary>
	public class ExcludeAdmin : UMSPage
	{
		protected Label module_header;
		protected Label module_text;
		protected SearchControls searchcontrol;
		protected SearchResultControl SearchResultCtl;

        public ExcludeAdmin(): base(true)
        {
            Load += new global::System.EventHandler(Page_Load);
        }
        protected void Page_Load(object sender, System.EventArgs e)
        {
			#region Session forbidden page block

           // The back button, the texts and the search setup are applied only inside this
           // first-load block.
           if(!Page.IsPostBack) {
               if (Session["UserName"] == null)
               {
                   Session["FromHTTP"] = System.Web.HttpContext.Current.Request.Url.AbsolutePath;
                   Server.Transfer("/Login/Default.aspx");
                   return;
               }

				Session["FromHTTP"] = "";

				#endregion Session forbidden page block
				UserVariables UserVariables = (UserVariables)Session["UserVariables"];

				if (!Global_asax.WebSiteSettings[UserVariables.WebSiteID].AbsenceLicense)
				{
					Session["ErrorMessage"] = Global_asax.SetErrorMessage(ErrorMessageBox.AbsenceLicence);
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
	
				// Show back arrow.
				((Control)Master.FindControl("back_button")).Visible = true;

                ChangeLanguage();

				// This setup differs from Admin's only in TypeOfUser 'Search_AbsenceExcludeRule'
				// and SubPageID AbsenceExcludeAdmin. It is still built on the Absence page id, so
				// the session fallback below reads the same key as Admin's.
				SearchResultCtl.dataBindGrid = new Global_asax.dataBindGridCls(Global_asax.PageIDs.Absence)
				{
					TypeOfUser = "Search_AbsenceExcludeRule",
					SearchType = "Start",
					InitSearchType = "Start",
					SubPageID = Global_asax.PageIDs.AbsenceExcludeAdmin,
					ShowActiveTimetable = false
				};
            }

            if(SearchResultCtl.dataBindGrid == null)
            {
                SearchResultCtl.dataBindGrid = (Global_asax.dataBindGridCls)Session["dataBindGrid" + (int)Global_asax.PageIDs.Absence];
            }
        }

        private void ChangeLanguage()
        {
			UserVariables UserVariables = (UserVariables)Session["UserVariables"];
			// The title is set through the master page's Page property, that is, on this page.
			Master.Page.Title = Global_asax.GetTranslationText("search");
			module_header.Text = Global_asax.GetTranslationText("exceptions");
			module_text.Text = "<p>" + Global_asax.GetTranslationText("create_manage_exceptions_in_relation_to_registration_of_absence") + "</p>";
		}
    }
}
