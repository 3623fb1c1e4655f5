/*
 * Serves a branded page that needs no login. It resolves the website from the request's host
 * header, checks it, and styles the page with that website's logo and a background image. An
 * unknown host (-1) is logged and redirected to the error page with code 33. A known host whose
 * settings carry a license error is logged and raises an exception. Otherwise the website ID goes
 * into session and drives the logo lookup.
 */
using System;
using System.IO;
using Microsoft.Data.SqlClient;
using System.Web;
using System.Web.UI;
using Telerik.Web.UI;
using Telerik.Web.UI.GridExcelBuilder;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using static FenvoRo.Global_asax;
using ComponentSpace.SAML2;
using System.Diagnostics;

namespace FenvoRo
{
    public class no_logout : Global_asax.UMSPage
    {
        protected Telerik.Web.UI.RadCodeBlock rcbCssHandler;
        protected System.Web.UI.HtmlControls.HtmlGenericControl myBody;
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected System.Web.UI.WebControls.Image imgLogo;

        public no_logout() : base(true)
        {
            Load += Page_Load;
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            int websiteID = Global_asax.GetWebSiteIDFromHostHeaderName(HttpContext.Current.Request.ServerVariables["HTTP_HOST"]);
            int webSettingID = websiteID;
            // -1 means no website matched the host; settings index 0 is used in its place so the
            // license error can still be read for the log entry.
            if (websiteID == -1)
            {
                webSettingID = 0;
            }

            // The non-short-circuit | evaluates both sides, so the settings lookup runs even when
            // the host is unknown.
            if (websiteID == -1 | !string.IsNullOrEmpty(Global_asax.WebSiteSettings[webSettingID].LicenseError))
            {
                if (websiteID == -1)
                {
                    Global_asax.objEventLog.WriteEntry("(" + HttpContext.Current.Request.Url.AbsolutePath + ")" + " - (WebSiteID) - " + websiteID + "\r\n" + HttpContext.Current.Request.ServerVariables["HTTP_HOST"] + "\r\n" + Global_asax.WebSiteSettings[webSettingID].LicenseError, EventLogEntryType.Error);
                    Session["ErrorMessage"] = Global_asax.SetErrorMessage(33);
                    Response.Redirect("/ErrorMessage.aspx", false);
                    Context.ApplicationInstance.CompleteRequest();
                    return;
                }
                else
                {
                    if(!string.IsNullOrEmpty(Global_asax.WebSiteSettings[webSettingID].LicenseError))
                    {
                        Global_asax.objEventLog.WriteEntry("(" + HttpContext.Current.Request.Url.AbsolutePath + ")" + " - (LicenseError) - " + websiteID + "\r\n" + HttpContext.Current.Request.ServerVariables["HTTP_HOST"] + "\r\n" + Global_asax.WebSiteSettings[webSettingID].LicenseError, EventLogEntryType.Error);

                        // The exception ends page processing, with the license error text as its
                        // message.
                        throw new Exception(Global_asax.WebSiteSettings[webSettingID].LicenseError);
                    }
                    
                }
            }

            // Only reached for a known host, so the stored value is never -1 here.
            Session["websiteID"] = websiteID;

            if (Global_asax.WebSiteSettings[Convert.ToInt32(Session["websiteID"])].ShowLogoOnLogin)
            {
                imgLogo.ImageUrl = Global_asax.WebSiteSettings[Convert.ToInt32(Session["websiteID"])].LogoFileName;
            }
            else
            {
                imgLogo.Visible = false;
            }

            setBackgroudImage();
        }

        private void setBackgroudImage()
        {
            string imagePath = "UMSLogin/images/cover-background-custom.jpg";
            // A custom background found in the UMSLogin folder one level above the private bin
            // path takes precedence over the default image.
            if (!File.Exists(AppDomain.CurrentDomain.SetupInformation.PrivateBinPath + "\\..\\UMSLogin\\" + imagePath))
            {
                imagePath = "UMSLogin/images/cover-background.jpg";
            }

            // The relative path string is written directly as the background-image style value.
            myBody.Style["background-image"] = imagePath;
        }
    }
}
