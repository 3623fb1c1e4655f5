/*
 * Produces SAML service provider metadata XML for the SSO setting chosen by the "id" query value.
 * It checks the site and license as the sign-in pages do, then finds the matching SAML
 * configuration and loads the setting's certificate. MetadataExporter builds the descriptor.
 * SaveMetadata then rewrites the single logout and assertion consumer locations to /SSO/ pages for
 * that SSO type, sets entityID to the site URL with the customer ID, and replaces the response
 * with the XML. Any failure is logged to the event log and shown as a red, HTML-encoded message
 * instead.
 */
using ComponentSpace.SAML2;
using ComponentSpace.SAML2.Configuration;
using ComponentSpace.SAML2.Metadata;
using HtmlAgilityPack;
using System;
using System.Linq;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Web;
using System.Xml;

namespace FenvoRo
{
    public partial class SSOMetadata : UMSPage
    {
        public SSOMetadata() : base(false)
        {
            Load += Page_Load;
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                int ssoID;
                //Check if there is an error to show due to empty/incorrect license or other errors
                //Check first that we could get website id, if not return -1 otherwise 0 
                var web_site_id = Global_asax.GetWebSiteIDFromHostHeaderName(System.Web.HttpContext.Current.Request.ServerVariables["HTTP_HOST"]);
                int websiteInt = web_site_id;

                if (web_site_id == -1)
                {
                    websiteInt = 0;
                }

                if (web_site_id == -1 | !String.IsNullOrEmpty((string)Global_asax.WebSiteSettings[websiteInt].LicenseError))
                {
                    Global_asax.objEventLog.WriteEntry("(" + System.Web.HttpContext.Current.Request.Url.AbsolutePath + ") - (WebSiteID) - " + web_site_id + "\r\n" + Global_asax.WebSiteSettings[websiteInt].LicenseError, System.Diagnostics.EventLogEntryType.Error);
                    Session["ErrorMessage"] = Global_asax.SetErrorMessage(33);
                    if (!String.IsNullOrEmpty((string)Global_asax.WebSiteSettings[websiteInt].LicenseError))
                    {
                        ((string[])Session["ErrorMessage"])[0] = Global_asax.WebSiteSettings[websiteInt].LicenseError;
                        Global_asax.WebSiteSettings[websiteInt].ErrorMessage = Global_asax.WebSiteSettings[websiteInt].LicenseError;
                    }

                    return;
                }

                Global_asax.LoadSAMLConfigurationProgrammatically(web_site_id);
                X509Certificate2 certificate = null;
                SAMLConfiguration samlConfiguration;
                string certFile = "";
                string pw = "";
                string sso_name = "";
                if (Global_asax.WebSiteSettings[web_site_id].ssoSettings.Count > 0)
                {
                    // A missing id converts to 0, which then matches a setting only if one has ID
                    // 0.
                    ssoID = Convert.ToInt32(Request.QueryString["id"]);

                    var ssoSetting = Global_asax.WebSiteSettings[web_site_id].ssoSettings.FirstOrDefault(x => x.ID == ssoID);
                    if (ssoSetting != null)
                    {
                        // Configuration IDs combine website and setting IDs. For example, website
                        // 3 with setting 12 is looked up as "3_12". The ?? "" makes configurations
                        // without an ID never match.
                        samlConfiguration = SAMLController.Configurations.Configurations.FirstOrDefault(x => (x.ID ?? "") == web_site_id.ToString() + "_" + ssoSetting.ID.ToString());
                        // A local certificate, with its password, takes precedence. Otherwise the
                        // partner certificate is used with the empty password set above.
                        if (!String.IsNullOrEmpty(ssoSetting.LocalCertificateFile))
                        {
                            certFile = ssoSetting.LocalCertificateFile;
                            pw = ssoSetting.LocalCertificatePassword;
                        }
                        else
                        {
                            certFile = ssoSetting.PartnerCertificateFile;
                        }            
                        sso_name = ssoSetting.Name;
                        // The certificate is loaded before the configuration null check, so a
                        // missing certificate file is reported even when the configuration is also
                        // missing.
                        certificate = LoadCertificate(certFile, pw);
                        if (samlConfiguration == null)
                        {
                            throw new Exception("samlConfiguration could not be resolved, make sure you have enabled you sso setting!", new Exception("samlConfiguration count: " + SAMLController.Configurations.Configurations.Count));
                        }

                        else
                        {
                            // The same certificate is given as both primary and secondary.
                            // SaveMetadata later overwrites the two service URLs passed here.
                            SaveMetadata(MetadataExporter.Export(samlConfiguration.LocalServiceProviderConfiguration, // service provider configuration
                                                    certificate, // primary certificate
                                                    certificate, // secondary certificate
                                                    samlConfiguration.LocalServiceProviderConfiguration.AssertionConsumerServiceUrl, // assertion comsumer service
                                                    samlConfiguration.LocalServiceProviderConfiguration.SingleLogoutServiceUrl, // single logout service
                                                    samlConfiguration.GetPartnerIdentityProvider(sso_name)), // partner identity provider configuration
                                        web_site_id,
                                        ssoSetting);
                        }
                    }
                    else
                    {
                        throw new Exception("Could not find any sso with the requested ID, please try again.");
                    }

                }
                else
                {
                    throw new Exception("Could not find any sso setting on this website, please try again.");
                }
            }
            catch (Exception ex)
            {
                Global_asax.objEventLog.WriteEntry("(" + System.Web.HttpContext.Current.Request.Url.AbsolutePath + ") - " + ex.ToString(), System.Diagnostics.EventLogEntryType.Error);
                Response.Write("<span style='color:red;'>" + HttpUtility.HtmlEncode(ex.Message) + "</span><br />");
            }
        }

        private static readonly string localFilePath = System.AppDomain.CurrentDomain.SetupInformation.PrivateBinPath;

        private static X509Certificate2 LoadCertificate(string certificateFileName, string password)
        {
            // This line goes into the response. On success SaveMetadata clears it, while on
            // failure it stays above the red error message.
            HttpContext.Current.Response.Write(string.Format("Loading X.509 certificate file {0}. <br />", certificateFileName));

            string certificateFilePath = Path.Combine(HttpRuntime.AppDomainAppPath, certificateFileName); // the site folder (bin\..), as the SAML configuration reads its certificates

            if (!File.Exists(certificateFilePath))
                throw new ArgumentException(string.Format("The X.509 certificate file {0} doesn't exist. <br />", certificateFilePath));

            // MachineKeySet keeps the private key in the machine key store instead of the worker
            // account's user profile.
            return new X509Certificate2(certificateFilePath, password, X509KeyStorageFlags.MachineKeySet);
        }

        /// <summary>
        /// Requires the request to arrive over HTTPS and throws otherwise. The endpoint URLs and
        /// entityID are rebuilt from the Host header, and the response is replaced with the
        /// resulting XML. The rewrite happens on an HtmlAgilityPack copy of the exported descriptor
        /// and is then reparsed as XML.
        /// </summary>
        private static void SaveMetadata(ComponentSpace.SAML2.Metadata.EntityDescriptor entityDescriptor, int websiteID, WebSettings.ssoSetting ssoSetting)
        {
            String scheme = "";
            var request = HttpContext.Current;
            if (request.Request.ServerVariables["HTTPS"].ToLower() == "on")
                scheme = "https://";
            else
                throw new Exception("SSO needs to run on HTTPS! Please try again after change settings.");

            string AssertionConsumerServiceName = "AssertionConsumerService.aspx";
            string SLOServiceName = "SLOService.aspx";
            // UniLogin, WAYF and AzureAd get their own consumer and logout pages. unic and adfs
            // keep the generic names, and any other type throws.
            switch (ssoSetting.SSOType)
            {
                case ELDANOR.Common.SSO.SSOTypes.unilogin:
                    AssertionConsumerServiceName = "AssertionConsumerServiceUnilogin.aspx";
                    SLOServiceName = "SLOServiceUnilogin.aspx";
                    break;
                case ELDANOR.Common.SSO.SSOTypes.wayf:
                    AssertionConsumerServiceName = "AssertionConsumerServiceWAYF.aspx";
                    SLOServiceName = "SLOServiceWAYF.aspx";
                    break;
                case ELDANOR.Common.SSO.SSOTypes.AzureAd:
                    AssertionConsumerServiceName = "AssertionConsumerServiceAzureAd.aspx";
                    SLOServiceName = "SLOServiceAzureAd.aspx";
                    break;
                case ELDANOR.Common.SSO.SSOTypes.unic:
                case ELDANOR.Common.SSO.SSOTypes.adfs:
                    break;
                default:
                    throw new Exception("No sso type found");
            }

            string fullName = scheme + request.Request.ServerVariables["HTTP_HOST"] + "/" + Global_asax.WebSiteSettings[websiteID].CustomerID.ToString();
            XmlDocument doc = new XmlDocument();
            HtmlDocument htmldoc = new HtmlAgilityPack.HtmlDocument();
            htmldoc.OptionOutputAsXml = false;
            // The HTML parser stores element names in lower case, so the XPath queries below use
            // lower-case name() values. OptionOutputOriginalCase writes the original casing back
            // when the markup is output.
            htmldoc.OptionOutputOriginalCase = true;
            htmldoc.LoadHtml(entityDescriptor.ToXml().OwnerDocument.OuterXml);

            AssertionConsumerServiceName = "https://" + HttpContext.Current.Request.ServerVariables["HTTP_HOST"] + "/SSO/" + AssertionConsumerServiceName;
            SLOServiceName = "https://" + HttpContext.Current.Request.ServerVariables["HTTP_HOST"] + "/SSO/" + SLOServiceName;

            // SelectNodes returns null when nothing matches, so metadata without logout services
            // skips this block.
            var SingleLogout = htmldoc.DocumentNode.SelectNodes("//*[name()='md:singlelogoutservice']");
            if (SingleLogout != null)
            {
                // When both bindings are present, they point to the same logout page.
                var sloHTTPPOST = SingleLogout.Where(t => t.Attributes["Binding"].Value.Contains("HTTP-POST")).FirstOrDefault();
                var sloHTTPRedirect = SingleLogout.Where(t => t.Attributes["Binding"].Value.Contains("HTTP-Redirect")).FirstOrDefault();

                if (sloHTTPRedirect != null)
                    sloHTTPRedirect.Attributes["Location"].Value = SLOServiceName;
                
                if (sloHTTPPOST != null)
                    sloHTTPPOST.Attributes["Location"].Value = SLOServiceName;
            }

            // These two nodes are expected in every exported descriptor. A missing one gives a
            // null reference that ends in Page_Load's catch.
            htmldoc.DocumentNode.SelectSingleNode("//*[name()='md:assertionconsumerservice']").Attributes["Location"].Value = AssertionConsumerServiceName;
            htmldoc.DocumentNode.SelectSingleNode("//*[name()='md:entitydescriptor']").Attributes["entityID"].Value = fullName;

            // Reparsing the rewritten markup as XML makes malformed output throw here, before
            // anything is written.
            doc.LoadXml(htmldoc.DocumentNode.InnerHtml);

            // Clearing removes the earlier "Loading X.509 certificate" line, so the body is only
            // the metadata XML.
            HttpContext.Current.Response.Clear();
            HttpContext.Current.Response.AddHeader("content-type", "text/xml");
            HttpContext.Current.Response.Write(doc.InnerXml);

            return;
        }
    }
}
