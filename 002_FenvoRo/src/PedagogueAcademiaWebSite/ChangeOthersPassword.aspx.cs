/*
 * Gates and prepares a page whose search result grid is bound for the COP page id. On first load,
 * a session without a user name is transferred to the login page with the requested path saved in
 * FromHTTP. A site without the CSP license, or a user without CSP groups, is redirected to the
 * error page. Otherwise navigation buttons are shown, texts are translated and the grid binder is
 * created. On postbacks the binder is read back from session when the control has none.
 */
using System;
using System.Data.SqlClient;
using System.Web;
using System.Web.Configuration;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using ELDANOR.Common;
using ELDANOR.Common.AppSettings;
using ComponentSpace.SAML2;
using ComponentSpace.SAML2.Protocols;
using ComponentSpace.SAML2.Schema.Metadata;
using ComponentSpace.SAML2.Assertions;
using Microsoft.IdentityModel.Tokens;
using System.IdentityModel.Tokens.Jwt;
using ELDANOR.Data.Models;

namespace FenvoRo
{
	public class ChangeOthersPassword : UMSPage
	{
		protected Label module_header;
		protected Label module_text;

		protected SearchControls searchcontrol;
		protected SearchResultControl SearchResultCtl;

		public ChangeOthersPassword()
			: base(true)
		{
			Load += Page_Load;
		}

		protected void Page_Load(Object sender, EventArgs e)
		{
			if (Page.IsPostBack == false)
			{
				#region Security

				if (Session["UserName"] == null || Session["UserName"] == null)
				{
					// The requested path is kept in FromHTTP before the transfer, and cleared in
					// the else branch once a user name is present.
					Session["FromHTTP"] = System.Web.HttpContext.Current.Request.Url.AbsolutePath;
					Server.Transfer("/Login/Default.aspx");
				}
				else
				{
					Session["FromHTTP"] = "";

					if (!Global_asax.WebSiteSettings[Convert.ToInt32(Session["WebSiteID"])].CSPLicense)
					{
						Session["ErrorMessage"] = Global_asax.SetErrorMessage(6);
						// Redirect with false plus CompleteRequest ends the request without
						// aborting the thread, so Page_Load keeps running; the page setup
						// therefore sits in the final else branch.
						Response.Redirect("/ErrorMessage.aspx", false);
						Context.ApplicationInstance.CompleteRequest();
					}
					else if (((UserVariables)Session["UserVariables"]).CSP_Groups == null)
					{
						Session["ErrorMessage"] = Global_asax.SetErrorMessage(23);
						Response.Redirect("/ErrorMessage.aspx", false);
						Context.ApplicationInstance.CompleteRequest();
					}
					else
					{
						Master.FindControl("home_button").Visible = true;
						Master.FindControl("back_button").Visible = true;
						ChangeLanguage();
						// Set only on first load; on postbacks the null check below reads it from
						// the session key "dataBindGrid2".
						SearchResultCtl.dataBindGrid = new Global_asax.dataBindGridCls(Global_asax.PageIDs.COP) { TypeOfUser = "Cop" };
					}
				}

				#endregion
			}

			//Make sure to be binded
			if (SearchResultCtl.dataBindGrid == null)
				SearchResultCtl.dataBindGrid = (Global_asax.dataBindGridCls)Session["dataBindGrid" + 2.ToString()];
		}

		protected void ChangeLanguage()
		{
			Master.Page.Title = Global_asax.GetTranslationText("reset_password");
			module_header.Text = Global_asax.GetTranslationText("change_password_for_other_users");
			module_text.Text = "<p>" + Global_asax.GetTranslationText("help_a_user_get_a_new_password") + "</p>";
		}
	}
}
