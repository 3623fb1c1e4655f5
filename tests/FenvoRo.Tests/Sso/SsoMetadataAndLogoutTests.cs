/*
 * Tests the service provider metadata page and the single log-out pages of an SsoSite. Metadata
 * runs the metadata page for a provider id and returns what the page wrote. Element parses that
 * text and finds elements in the SAML 2.0 metadata namespace. The log-out tests post a request or
 * response built by site.Logout and read the redirect. The unsigned case strips the signature and
 * expects ComponentSpace to throw before any redirect is set.
 */
using System;
using System.Web;
using System.Xml;
using ComponentSpace.SAML2.Exceptions;
using ELDANOR.Common.SSO;
using Xunit;

namespace FenvoRo.Tests.Sso
{
    // The service provider's metadata (/sso/metadata.aspx?id=, which the SSO set-up's metadata button opens) and the
    // single log-out pages (/SSO/SLOService.aspx for ADFS, /SSO/SLOServiceWAYF.aspx), driven in process behind the licence check.
    [Collection("Global_asax")]
    public class SsoMetadataAndLogoutTests : IDisposable
    {
        private readonly SsoSite site = new SsoSite();

        public void Dispose() => site.Dispose();

        private string Metadata(int id)
        {
            var context = site.Request("sso/metadata.aspx", "id=" + id);
            SsoSite.Call(SsoSite.Open<SSOMetadata>(context), "Page_Load");
            // The output is either metadata XML or the page's error text, so callers check it as a
            // string before parsing.
            return site.Output(context);
        }

        private static XmlElement Element(string xml, string name)
        {
            var doc = new XmlDocument();
            doc.LoadXml(xml);
            // Only the first element with that name is taken. A missing name gives null, and the
            // GetAttribute call on it then throws.
            return (XmlElement)doc.GetElementsByTagName(name, "urn:oasis:names:tc:SAML:2.0:metadata")[0];
        }

        [Fact]
        public void Each_provider_s_metadata_names_the_site_and_the_assertion_consumer_page_of_its_kind()
        {
            site.AddProvider(SSOTypes.ADFS, 2);
            site.AddProvider(SSOTypes.WAYF, 4, "https://wayf.wayf.test");

            // The metadata id is the one passed to AddProvider, so 2 gives the ADFS entry and 4
            // the WAYF entry.
            string adfs = Metadata(2), wayf = Metadata(4);

            Assert.Equal(SsoSite.ServiceProvider, Element(adfs, "EntityDescriptor").GetAttribute("entityID"));
            Assert.Equal("https://ums.school.test/SSO/AssertionConsumerService.aspx", Element(adfs, "AssertionConsumerService").GetAttribute("Location"));
            // The KeyDescriptor is expected to hold the base64 of the raw certificate that SsoSite
            // exposes as IdpCertificate.
            Assert.Equal(Convert.ToBase64String(site.IdpCertificate.RawData), Element(adfs, "KeyDescriptor").InnerText);
            Assert.Equal("https://ums.school.test/SSO/AssertionConsumerServiceWAYF.aspx", Element(wayf, "AssertionConsumerService").GetAttribute("Location"));
        }

        [Fact]
        public void A_provider_the_site_does_not_have_gets_no_metadata()
        {
            site.AddProvider(SSOTypes.ADFS, 2);

            // No provider was added with id 3, so the page writes its not-found text and no
            // EntityDescriptor.
            string output = Metadata(3);

            Assert.Contains("Could not find any sso with the requested ID", output);
            Assert.DoesNotContain("EntityDescriptor", output);
        }

        [Fact]
        public void A_logout_request_of_the_identity_provider_is_answered_with_a_logout_response_to_it()
        {
            site.AddProvider(SSOTypes.ADFS, 2);
            // Logout(true) builds a log-out request, posted as SAMLRequest. Logout(false) builds a
            // log-out response, posted as SAMLResponse.
            var context = site.Request("SSO/SLOService.aspx", "", SsoSite.Post("SAMLRequest", site.Logout(true)));
            SsoSite.Call(SsoSite.Open<SLOServiceADFS>(context), "Page_Load");

            // The reply goes back by redirect to the identity provider's log-out address, with the
            // SAMLResponse in the query.
            Assert.StartsWith("https://idp.school.test/adfs/ls/?SAMLResponse=", context.Response.RedirectLocation);
        }

        [Fact]
        public void A_logout_response_of_the_identity_provider_ends_on_the_log_in_page()
        {
            site.AddProvider(SSOTypes.WAYF, 4);
            var context = site.Request("SSO/SLOServiceWAYF.aspx", "", SsoSite.Post("SAMLResponse", site.Logout(false)));
            SsoSite.Call(SsoSite.Open<SLOServiceWAYF>(context), "Page_Load");

            // the forms log-in address of the configuration (the site's Web.config names /Login/Default.aspx)
            Assert.StartsWith(System.Web.Security.FormsAuthentication.LoginUrl, context.Response.RedirectLocation);
        }

        [Fact]
        public void An_unsigned_logout_request_is_refused()
        {
            site.AddProvider(SSOTypes.ADFS, 2);
            // The pattern is greedy and its dot does not match line breaks. It removes everything
            // from the first "<Signature " on a line to the last "</Signature>" on that same line.
            var unsigned = System.Text.RegularExpressions.Regex.Replace(site.Logout(true), "<Signature .*</Signature>", "");
            var context = site.Request("SSO/SLOService.aspx", "", SsoSite.Post("SAMLRequest", unsigned));

            Assert.Throws<SAMLProtocolException>(() => SsoSite.Call(SsoSite.Open<SLOServiceADFS>(context), "Page_Load"));
            // The exception comes out of Page_Load before the page has set any redirect.
            Assert.Null(context.Response.RedirectLocation);
        }
    }
}
