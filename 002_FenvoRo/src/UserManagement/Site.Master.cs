/*
 * This master page sets the request culture from the stored language. On first load it fills the
 * shared header and footer: the logo, name and address come from the per-site settings entry
 * chosen by Session["WebSiteID"], along with translated link texts and tooltips, the visible
 * language flags and the one drawn larger. It registers a client script that reloads the page when
 * the session timeout elapses, and on every pre-render a script exposing the autocomplete setting.
 * A flag click stores the new language in the session and, when present, in the user's variables,
 * then redirects to the same path so the page is rebuilt in that language.
 */
using System;
using System.Diagnostics;
using System.Web;
using ELDANOR.Common;
using ELDANOR.Data.Models;
using System.Threading.Tasks;
using HtmlAgilityPack;
using ELDANOR.Data.XmlConversionModels;
using Telerik.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace FenvoRo
{
    public partial class Site : System.Web.UI.MasterPage
    {
        /// <summary>
        /// The lifecycle handlers are attached here by hand, so Page_Load, Page_PreRender and
        /// Page_Unload run through these subscriptions.
        /// </summary>
        public Site()
        {
            this.Load += new EventHandler(Page_Load);
            this.PreRender += new EventHandler(Page_PreRender);
            this.Unload += new EventHandler(Page_Unload);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // The culture is set on every request, postbacks included, before the IsPostBack
            // check, so translated text fetched later in this request uses the stored language.
            Global_asax.SetCulture(Global_asax.GetLanguageID().Convert_LanguageTypes_To_LanguageCodes());
            if (!Page.IsPostBack)
            {
                try
                {
                    // Session.Timeout is in minutes, and multiplying by 60000 gives milliseconds;
                    // a 20-minute timeout yields 1200000, so the page reloads itself every 20
                    // minutes.
                    string script = "<script language=javascript type='text/javascript'> window.setInterval('window.location.reload();', " + Session.Timeout * 60000 + "); </script> ";
                    // ClientScriptManager registers a script once per type and key, so repeated
                    // registration of "SessionTimeout" in the same request has no further effect.
                    Page.ClientScript.RegisterStartupScript(GetType(), "SessionTimeout", script);

                    // The value kept in Session["showedNotify"] is restored into the text box on
                    // each fresh load; without that key the box keeps its markup value.
                    if (Session["showedNotify"] != null)
                    {
                        showedIncompBrowserStatus.Text = Convert.ToString(Session["showedNotify"]);
                    }

                    int LanguageID = (int)Global_asax.GetLanguageID();
                    // The site index falls back to 0 in several cases: there are no settings,
                    // there is no site id in the session, the first entry is null, or the id
                    // passes IsNumber and converts to -1. In that case the else branch is skipped,
                    // so this request sets none of the header values below.
                    if ((Global_asax.WebSiteSettings == null) || (Session["WebSiteID"] == null) || (Global_asax.WebSiteSettings[0] == null) || ((Global_asax.userManagement.IsNumber(Session["WebSiteID"].ToString(), true)) && (Convert.ToInt32(Session["WebSiteID"]) == -1)))
                    {
                        Session["WebSiteID"] = 0;
                    }
                    else
                    {
                        // Session["WebSiteID"] must be a valid index into WebSiteSettings; an
                        // out-of-range value throws, and the catch below logs it.
                        logo.ImageUrl = Global_asax.WebSiteSettings[Convert.ToInt32(Session["WebSiteID"])].LogoFileName;
                        // The redirect to the error page happens only when ErrorMessage is
                        // non-empty, numeric and above 5, and LicenseError is empty. For example,
                        // "7" with no license error redirects, while "3" or "1" falls through. The
                        // direct (int) casts here require the session value to be a boxed int
                        // rather than a string.
                        if (!String.IsNullOrEmpty(Global_asax.WebSiteSettings[Convert.ToInt32(Session["WebSiteID"])].ErrorMessage) && (Global_asax.userManagement.IsNumeric(Global_asax.WebSiteSettings[(int)Session["WebSiteID"]].ErrorMessage) && (Convert.ToInt32(Global_asax.WebSiteSettings[(int)Session["WebSiteID"]].ErrorMessage) > 5) && (String.IsNullOrEmpty(Global_asax.WebSiteSettings[Convert.ToInt32(Session["WebSiteID"])].LicenseError))))
                        {
                            // Passing false keeps the thread alive, and CompleteRequest skips the
                            // remaining pipeline events; nothing further in this method runs
                            // because the branch ends here.
                            Response.Redirect("/ErrorMessage.aspx", false);
                            Context.ApplicationInstance.CompleteRequest();
                        }
                        else
                        {
                            // An ErrorMessage of exactly "1" stops here. The header texts, flag
                            // visibility and flag sizes are then left as the markup defines them.
                            if (Global_asax.WebSiteSettings[Convert.ToInt32(Session["WebSiteID"])].ErrorMessage == "1")
                            {
                                return;
                            }
                            else
                            {
                                // The application-wide autocomplete flag is copied into the
                                // session at this point, once per fresh load.
                                Session["SearchAutoComplete"] = Global_asax.SearchAutoComplete;
                                login_button.ToolTip = Global_asax.GetTranslationText("log_on_to_access_your_features");
                                RadNotifyBrowserIncomp.Text = Global_asax.GetTranslationText("your_operating_system_or_browser_is_not_completely_supported_so_some_functions_may_not_be_operational");
                                LogOutLink.Text = Global_asax.GetTranslationText("log_out");
                                LogOutLink.ToolTip = Global_asax.GetTranslationText("log_out_from_ums");
                                LogInLink.Text = Global_asax.GetTranslationText("log_in");
                                LogInLink.ToolTip = Global_asax.GetTranslationText("log_in_to_ums");
                                Language_danish.ToolTip = Global_asax.GetTranslationText("vælg_dansk");
                                Language_english.ToolTip = Global_asax.GetTranslationText("select_english");
                                Help_button.ToolTip = Global_asax.GetTranslationText("help");
                                // The help button gets its tooltip but is then hidden
                                // unconditionally.
                                Help_button.Visible = false;
                                lblDisplaySchoolName.Text = Global_asax.WebSiteSettings[Convert.ToInt32(Session["WebSiteID"])].DisplayName;
                                lblSchoolAddress.Text = Global_asax.WebSiteSettings[Convert.ToInt32(Session["WebSiteID"])].Address;
                                // The version number is shown as a hover title on the footer logo.
                                UMSLogo.Attributes["title"] = "Version " + Global_asax.UMSVersionNumber;
                                FooterTextLbl.Text = "User Management System from";
                                // The request thread blocks until the allowed languages are loaded
                                // and the flag visibility is set, so both are complete before the
                                // sizing below.
                                Task.Run(async () => await CheckAllowedLanguages()).GetAwaiter().GetResult();

                                // The flag for the current language is drawn at 32px with a 3px
                                // top margin, and the others at 16px with an 8px bottom margin.
                                // English and UK_English both enlarge the English flag, and a
                                // language with no case here leaves the markup styles unchanged.
                                switch (LanguageID)
                                {
                                    case ((int)ELDANOR.Common.LanguageTypes.Danish):
                                        Language_danish.Style.Value = "border-style:none; height:32px;margin-top:3px;";
                                        Language_english.Style.Value = "border-style:none; height:16px; margin-bottom:8px;";
                                        Language_No.Style.Value = "border-style:none; height:16px; margin-bottom:8px;";
                                        Language_Fo.Style.Value = "border-style:none; height:16px; margin-bottom:8px;";
                                        Language_Gl.Style.Value = "border-style:none; height:16px; margin-bottom:8px;";
                                        Language_De.Style.Value = "border-style:none; height:16px; margin-bottom:8px;";
                                        break;
                                    case ((int)ELDANOR.Common.LanguageTypes.English):
                                    case ((int)ELDANOR.Common.LanguageTypes.UK_English):
                                        Language_english.Style.Value = "border-style:none; height:32px;margin-top:3px;";
                                        Language_danish.Style.Value = "border-style:none; height:16px; margin-bottom:8px;";
                                        Language_No.Style.Value = "border-style:none; height:16px; margin-bottom:8px;";
                                        Language_Fo.Style.Value = "border-style:none; height:16px; margin-bottom:8px;";
                                        Language_Gl.Style.Value = "border-style:none; height:16px; margin-bottom:8px;";
                                        Language_De.Style.Value = "border-style:none; height:16px; margin-bottom:8px;";
                                        break;
                                    case ((int)ELDANOR.Common.LanguageTypes.Norwegian):
                                        Language_english.Style.Value = "border-style:none; height:16px; margin-bottom:8px;";
                                        Language_danish.Style.Value = "border-style:none; height:16px; margin-bottom:8px;";
                                        Language_No.Style.Value = "border-style:none; height:32px;margin-top:3px;";
                                        Language_Fo.Style.Value = "border-style:none; height:16px; margin-bottom:8px;";
                                        Language_Gl.Style.Value = "border-style:none; height:16px; margin-bottom:8px;";
                                        Language_De.Style.Value = "border-style:none; height:16px; margin-bottom:8px;";
                                        break;
                                    case ((int)ELDANOR.Common.LanguageTypes.Faroese):
                                        Language_english.Style.Value = "border-style:none; height:16px; margin-bottom:8px;";
                                        Language_danish.Style.Value = "border-style:none; height:16px; margin-bottom:8px;";
                                        Language_No.Style.Value = "border-style:none; height:16px; margin-bottom:8px;";
                                        Language_Fo.Style.Value = "border-style:none; height:32px;margin-top:3px;";
                                        Language_Gl.Style.Value = "border-style:none; height:16px; margin-bottom:8px;";
                                        Language_De.Style.Value = "border-style:none; height:16px; margin-bottom:8px;";
                                        break;
                                    case ((int)ELDANOR.Common.LanguageTypes.Greenlandic):
                                        Language_english.Style.Value = "border-style:none; height:16px; margin-bottom:8px;";
                                        Language_danish.Style.Value = "border-style:none; height:16px; margin-bottom:8px;";
                                        Language_No.Style.Value = "border-style:none; height:16px; margin-bottom:8px;";
                                        Language_Fo.Style.Value = "border-style:none; height:16px; margin-bottom:8px;";
                                        Language_Gl.Style.Value = "border-style:none; height:32px;margin-top:3px;";
                                        Language_De.Style.Value = "border-style:none; height:16px; margin-bottom:8px;";
                                        break;
                                    case ((int)ELDANOR.Common.LanguageTypes.German):
                                        Language_english.Style.Value = "border-style:none; height:16px; margin-bottom:8px;";
                                        Language_danish.Style.Value = "border-style:none; height:16px; margin-bottom:8px;";
                                        Language_No.Style.Value = "border-style:none; height:16px; margin-bottom:8px;";
                                        Language_Fo.Style.Value = "border-style:none; height:16px; margin-bottom:8px;";
                                        Language_Gl.Style.Value = "border-style:none; height:16px; margin-bottom:8px;";
                                        Language_De.Style.Value = "border-style:none; height:32px;margin-top:3px;";
                                        break;
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The log entry holds the request path, the method name, the message and the
                    // stack trace. The exception is swallowed, so the page still renders with
                    // whatever was set before the failure.
                    Global_asax.objEventLog.WriteEntry("(" + HttpContext.Current.Request.Url.AbsolutePath + ")(" + Global_asax.userManagement.GetActualAsyncMethodName() + ")" + ex.Message + "\r\n" + ex.StackTrace, EventLogEntryType.Error);
                }
            }
        }

        /// <summary>
        /// Only flags whose language appears in Global_asax.AllowedLanguages stay visible, and the
        /// list is reloaded before any check runs.
        /// </summary>
        private async Task CheckAllowedLanguages()
        {
            await Global_asax.LoadAllowLanguages();
            Language_danish.Visible = Global_asax.AllowedLanguages.Contains(LanguageTypes.Danish);
            Language_english.Visible = Global_asax.AllowedLanguages.Contains(LanguageTypes.English);
            Language_No.Visible = Global_asax.AllowedLanguages.Contains(LanguageTypes.Norwegian);
            Language_Gl.Visible = Global_asax.AllowedLanguages.Contains(LanguageTypes.Greenlandic);
            Language_Fo.Visible = Global_asax.AllowedLanguages.Contains(LanguageTypes.Faroese);
            Language_De.Visible = Global_asax.AllowedLanguages.Contains(LanguageTypes.German);
        }

        /// <summary>
        /// This handler is attached in the constructor and has an empty body.
        /// </summary>
        private void Page_Unload(Object sender, EventArgs e)
        {
        }

        private void Page_PreRender(object sender, EventArgs e)
        {
            // This runs on every request, postbacks included, and writes 1 or 0 into a global
            // client variable named autocomplete. It reads the application setting directly, not
            // the session copy made in Page_Load.
            string script = String.Format("<script language=javascript type='text/javascript'> var autocomplete={0}; </script>", Global_asax.SearchAutoComplete ? 1 : 0);
            Page.ClientScript.RegisterStartupScript(GetType(), "SessionAutoComplete", script);
        }

        /// <summary>
        /// The user's stored variables are updated and saved first, then the culture and
        /// Session["LanguageID"] are set. The redirect to the current path arrives as a fresh GET,
        /// so Page_Load runs its !IsPostBack branch and rebuilds the header in the new language.
        /// </summary>
        private async Task SetLanguageID(LanguageTypes LanguageID)
        {
            // Without UserVariables in the session, only the session and the culture change, and
            // nothing is saved for a user.
            if (Session["UserVariables"] != null)
            {
                ELDANOR.Data.Models.UserVariables UserVariablesObject = (ELDANOR.Data.Models.UserVariables)Session["UserVariables"];
                UserVariablesObject.LanguageID = LanguageID;
                // The schema is set from the updated object before the user language is stored.
                await Global_asax.SetSchemaAsync(UserVariablesObject);
                await Global_asax.SetUserLanguage(UserVariablesObject);
            }
            Global_asax.SetCulture(LanguageID.Convert_LanguageTypes_To_LanguageCodes());
            Session["LanguageID"] = LanguageID;
            // The URL server variable gives the path of the current request. Passing false
            // together with CompleteRequest ends the request without aborting the thread.
            Page.Response.Redirect(Request.ServerVariables["URL"], false);
            Context.ApplicationInstance.CompleteRequest();
        }

        /// <summary>
        /// Each flag's click handler passes its own language to SetLanguageID, and the handlers
        /// below follow the same pattern.
        /// </summary>
        protected async void Language_danish_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            await SetLanguageID(LanguageTypes.Danish);
        }

        protected async void Language_english_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            await SetLanguageID(LanguageTypes.English);
        }

        protected async void Language_No_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            await SetLanguageID(LanguageTypes.Norwegian);
        }

        protected async void Language_Fo_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            await SetLanguageID(LanguageTypes.Faroese);
        }

        protected async void Language_Gl_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            await SetLanguageID(LanguageTypes.Greenlandic);
        }

        protected async void Language_De_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            // The German flag maps to LanguageTypes.German, matching the Language_De style case in
            // Page_Load.
            await SetLanguageID(LanguageTypes.German);
        }
    }
}
