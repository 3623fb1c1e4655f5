using System;
using System.Web;
using System.Web.Security;
using ComponentSpace.SAML2;
using ComponentSpace.SAML2.Exceptions;
using System.Linq;

namespace FenvoRo
{
    public class SLOServiceWAYF : UMSPage
    {
        #region Global variables
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        #endregion

        #region Constructor
        public SLOServiceWAYF()
            : base(false)
        {
            this.Load += new EventHandler(this.Page_Load);
        }

        #endregion
        #region Page Load

        protected void Page_Load(object sender, EventArgs e)
        {
            //handle and process a SAML SLO message

            var reinit = false;
            string returnURL;
            string relayState;
            // Get school specific website settings based on host name
            int webSiteID = Global_asax.GetWebSiteIDFromHostHeaderName(this.Context.Request.ServerVariables["HTTP_HOST"]);

            var siteID = webSiteID;

            if (webSiteID == -1)
            {
                siteID = 0;
            }

            if (webSiteID == -1 | !string.IsNullOrEmpty(Global_asax.WebSiteSettings[siteID].LicenseError))
            {
                Global_asax.objEventLog.WriteEntry($"({HttpContext.Current.Request.Url.AbsolutePath}) - (WebSiteID) - {webSiteID}\r\n{Global_asax.WebSiteSettings[siteID].LicenseError}", System.Diagnostics.EventLogEntryType.Error);
                Session["ErrorMessage"] = Global_asax.SetErrorMessage(33);

                if (!string.IsNullOrEmpty(Global_asax.WebSiteSettings[siteID].LicenseError))
                {
                    ((string[])Session["ErrorMessage"])[0] = Global_asax.WebSiteSettings[siteID].LicenseError;
                    Global_asax.WebSiteSettings[siteID].ErrorMessage = Global_asax.WebSiteSettings[siteID].LicenseError;
                }

                return;
            }

            Global_asax.LoadSAMLConfigurationProgrammatically(webSiteID);

            // Activates the first Enabled SLO sso for the incoming SamlIdServiceProviderConfig loaded by Global_asax.LoadSAMLConfigurationProgrammatically(webSiteID); 
            Global_asax.ChangeCurrentSamlConfiguration(webSiteID, Global_asax.WebSiteSettings[webSiteID].ssoSettings.FirstOrDefault(x => x.SSOType == ELDANOR.Common.SSO.SSOTypes.ADFSExternal && x.Enabled));

            //Get current config
            var currentSsoSetting = Global_asax.WebSiteSettings[webSiteID].ssoSettings.FirstOrDefault(x => x.SSOType == ELDANOR.Common.SSO.SSOTypes.ADFSExternal && x.Enabled);
            try
            {
                //receive the logout message, validate the signature if present and check if the identity provider has initiated the SLO
                string configName = currentSsoSetting.Name;
                SAMLServiceProvider.ReceiveSLO(this.Request, out reinit, out returnURL, out configName, out relayState);
                currentSsoSetting.Name = configName;
            }
            catch (SAMLProtocolException)
            {
                throw;
            }
            //if identity provider initiated the SLO then SignOut locally, send a SAML LogoutResponse back to the identity provider and return to the identity provider login page
            if (reinit)
            {
                FormsAuthentication.SignOut();
                SAMLServiceProvider.SendSLO(this.Response, null);
            }
            else //else just return to the identity provider login page
            {
                FormsAuthentication.RedirectToLoginPage();
            }
        }
        #endregion
    }
}
