/*
 * Accepts a SAML sign-in response for the UniLogin single sign-on type and completes the login.
 * First it resolves the website from the Host header and checks the license, storing an error
 * message and stopping on failure. It then loads the site's SAML configuration and switches to its
 * enabled UniLogin setting before ComponentSpace receives the response. Unlike the WAYF handler,
 * it uses the user name that ReceiveSSO returns directly. It logs the received attributes when
 * that name is empty, and hands success to Global_asax.CompleteSSOLogin and exceptions to
 * Global_asax.CheckSSOError.
 */
using ComponentSpace.SAML2;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;

namespace FenvoRo
{
    public partial class AssertionConsumerServiceUniLogin : UMSPage
    {
        public const string AttributesSessionKey = "";
        public AssertionConsumerServiceUniLogin() : base (false)
        {
            Load += Page_Load;
        }

        protected async void Page_Load(object sender, EventArgs e)
        {
            bool isPassive = false;
            string partnerIdpName = null;
            string username = null;
            IDictionary<string, string> userAttributes = null;
            string relayState = null;
            string sessionIndex = null;

            try
            {
                //Check if there is an error to show due to empty/incorrect license or other errors
                //Check first that we could get website id, if not return -1 otherwise 0 
                var web_site_id = Global_asax.GetWebSiteIDFromHostHeaderName(System.Web.HttpContext.Current.Request.ServerVariables["HTTP_HOST"]);
                // A host that matches no website yields -1. The copy falls back to entry 0 so the
                // error branch can still read settings for logging.
                int websiteInt = web_site_id;

                if (web_site_id == -1)
                {
                    websiteInt = 0;
                }

                if (web_site_id == -1 | !String.IsNullOrEmpty((string)Global_asax.WebSiteSettings[websiteInt].LicenseError))
                {
                    Global_asax.objEventLog.WriteEntry("(" + System.Web.HttpContext.Current.Request.Url.AbsolutePath + ") - (WebSiteID) - " + web_site_id + "\r\n" + Global_asax.WebSiteSettings[websiteInt].LicenseError, System.Diagnostics.EventLogEntryType.Error);
                    Session["ErrorMessage"] = Global_asax.SetErrorMessage(33);
                    // A real license error replaces the first element of the generic message 33
                    // array and is also saved as the site's ErrorMessage.
                    if (!String.IsNullOrEmpty((string)Global_asax.WebSiteSettings[websiteInt].LicenseError))
                    {
                        ((string[])Session["ErrorMessage"])[0] = Global_asax.WebSiteSettings[websiteInt].LicenseError;
                        Global_asax.WebSiteSettings[websiteInt].ErrorMessage = Global_asax.WebSiteSettings[websiteInt].LicenseError;
                    }
                    
                    return;
                }

                Global_asax.LoadSAMLConfigurationProgrammatically(web_site_id);
                // This must run before ReceiveSSO, which checks the response against whichever
                // configuration is current.
                Global_asax.ChangeCurrentSamlConfiguration(web_site_id, Global_asax.WebSiteSettings[web_site_id].ssoSettings.Where(x => x.SSOType == ELDANOR.Common.SSO.SSOTypes.unilogin && x.Enabled).FirstOrDefault());

                SAMLServiceProvider.ReceiveSSO(Request, out isPassive, out partnerIdpName, out sessionIndex, out username, out userAttributes, out relayState);
                if (String.IsNullOrWhiteSpace(username))
                {
                    // String.Join over the dictionary writes one "[key, value]" pair per line, so
                    // the log shows every attribute the identity provider sent.
                    Global_asax.objEventLog.WriteEntry("(SSO) a user tried to login with no username using a SSO service: " + Global_asax.GetCurrentSamlConfiguration() + "; PartnerIDP: " + partnerIdpName + "\r\nAttributeList: \r\n" + String.Join("\r\n", userAttributes), System.Diagnostics.EventLogEntryType.Error);
                    Response.Write("Error when logging into UMS...");
                    Response.Flush();
                    // After the message is flushed, later page output is suppressed and the
                    // request is ended, so nothing else renders.
                    Response.SuppressContent = true;
                    System.Web.HttpContext.Current.ApplicationInstance.CompleteRequest();
                    return;
                }
            }
            catch (Exception x)
            {
                Global_asax.CheckSSOError(x, Request, Response, Context, username, partnerIdpName);
                return;
            }

            // Only reached when no return or exception happened above, so username is non-empty
            // here.
            await Global_asax.CompleteSSOLogin(Response, Context, username, relayState);
        }

    }
}
