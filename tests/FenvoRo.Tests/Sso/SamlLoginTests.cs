/*
 * Tests the assertion consumer page of each identity provider kind. Each test posts a SAMLResponse
 * made by SsoSite and runs that page's Page_Load. A test first registers one or more providers
 * through AddProvider, then reads the outcome from the session. UserVariables shows a log-in,
 * FromHTTP holds the relay state, and ErrorMessage together with the redirect shows a refusal. The
 * tamper test edits the signed XML before posting, and the licence test sets LicenseError first.
 */
using System;
using System.Web;
using ELDANOR.Common.SSO;
using ELDANOR.Data.Models;
using Xunit;

namespace FenvoRo.Tests.Sso
{
    // The assertion consumer pages (/SSO/AssertionConsumerService*.aspx) driven in process behind the licence check: the
    // identity provider posts its signed SAML response; a user the site knows is logged in and sent on to the log-in page,
    // one it does not know ends on the error page, and a response whose signature does not hold logs no one in.
    [Collection("Global_asax")]
    public class SamlLoginTests : IDisposable
    {
        private readonly SsoSite site = new SsoSite();

        public void Dispose() => site.Dispose();

        /// <summary>
        /// Builds a POST request to the page, carrying a SAMLResponse field and an optional relay
        /// state. It then creates a page of type T and runs its Page_Load; T must be a Page with a
        /// parameterless constructor.
        /// </summary>
        private HttpContext Post<T>(string page, string samlResponse, string relayState = null) where T : System.Web.UI.Page, new()
        {
            var context = site.Request(page, "", SsoSite.Post("SAMLResponse", samlResponse, relayState));
            SsoSite.Call(SsoSite.Open<T>(context), "Page_Load");
            return context;
        }

        [Fact]
        public void A_known_user_is_logged_in_and_sent_on_to_where_the_log_in_began()
        {
            site.AddProvider(SSOTypes.ADFS);
            // The relay state passed here is expected back in FromHTTP, while the redirect goes to
            // the log-in page.
            var context = Post<AssertionConsumerService>("SSO/AssertionConsumerService.aspx", site.SamlResponse("teacher1@school.test"), "/WebTimeTable/default.aspx");

            var user = Assert.IsType<UserVariables>(context.Session["UserVariables"]);
            Assert.Equal("teacher1", user.UserName);
            Assert.Equal(LoginFrom.WebSSO, user.LoginFrom);
            Assert.Equal("/WebTimeTable/default.aspx", context.Session["FromHTTP"]);
            Assert.EndsWith("/login/default.aspx", context.Response.RedirectLocation);
        }

        [Fact]
        public void An_unknown_user_ends_on_the_error_page_not_logged_in()
        {
            site.AddProvider(SSOTypes.ADFS);
            // Unlike teacher1, the name nobody matches no user, so the page quotes it in the error
            // message.
            var context = Post<AssertionConsumerService>("SSO/AssertionConsumerService.aspx", site.SamlResponse("nobody"));

            Assert.Null(context.Session["UserVariables"]);
            Assert.EndsWith("/ErrorMessage.aspx", context.Response.RedirectLocation);
            Assert.Contains("'nobody' is not known", ((string[])context.Session["ErrorMessage"])[0]);
        }

        [Fact]
        public void A_response_changed_after_the_identity_provider_signed_it_logs_no_one_in()
        {
            site.AddProvider(SSOTypes.ADFS);
            // The response is signed for nobody and then altered to name teacher1. The signature
            // no longer covers the content, so the page must refuse it instead of logging teacher1
            // in.
            var context = Post<AssertionConsumerService>("SSO/AssertionConsumerService.aspx", site.SamlResponse("nobody").Replace(">nobody<", ">teacher1<"));

            Assert.Null(context.Session["UserVariables"]);
            Assert.EndsWith("/ErrorMessage.aspx", context.Response.RedirectLocation);
            Assert.Contains("not signed", ((string[])context.Session["ErrorMessage"])[0]);
        }

        [Fact]
        public void Azure_AD_logs_in_the_user_of_its_response()
        {
            // The response's issuer is the same URL the Azure AD provider was added with.
            site.AddProvider(SSOTypes.AzureAd, 5, "https://sts.windows.net/tenant/");
            var context = Post<AssertionConsumerServiceAzureAd>("SSO/AssertionConsumerServiceAzureAd.aspx", site.SamlResponse("teacher1", issuer: "https://sts.windows.net/tenant/"));

            Assert.Equal("teacher1", Assert.IsType<UserVariables>(context.Session["UserVariables"]).UserName);
        }

        [Fact]
        public void UNI_Login_takes_the_configuration_of_its_own_provider_beside_another()
        {
            site.AddProvider(SSOTypes.ADFS);
            // With an ADFS provider present too, the page has to choose the UniLogin one. The
            // configuration it leaves current is expected to be 0_3, which ends in the id 3 the
            // UniLogin provider was added with.
            site.AddProvider(SSOTypes.UniLogin, 3, "https://broker.unilogin.test");
            var context = Post<AssertionConsumerServiceUniLogin>("SSO/AssertionConsumerServiceUnilogin.aspx", site.SamlResponse("teacher1", issuer: "https://broker.unilogin.test"));

            Assert.Equal("teacher1", Assert.IsType<UserVariables>(context.Session["UserVariables"]).UserName);
            Assert.Equal("0_3", Global_asax.GetCurrentSamlConfiguration());
        }

        [Fact]
        public void WAYF_logs_in_the_user_of_the_eduPersonPrincipalName_attribute()
        {
            site.AddProvider(SSOTypes.WAYF, 4, "https://wayf.wayf.test");
            var context = Post<AssertionConsumerServiceWAYF>("SSO/AssertionConsumerServiceWAYF.aspx",
                site.SamlResponse("a-transient-id", "eduPersonPrincipalName", "teacher1@school.test", "https://wayf.wayf.test"));

            Assert.Equal("teacher1", Assert.IsType<UserVariables>(context.Session["UserVariables"]).UserName);
        }

        [Fact]
        public void A_site_without_a_valid_licence_shows_its_licence_error_and_reads_no_response()
        {
            site.AddProvider(SSOTypes.ADFS);
            // The response is otherwise valid, yet a non-empty LicenseError becomes the first
            // ErrorMessage entry and no one is logged in.
            site.Settings.LicenseError = "The licence key is missing";
            var context = Post<AssertionConsumerService>("SSO/AssertionConsumerService.aspx", site.SamlResponse("teacher1"));

            Assert.Null(context.Session["UserVariables"]);
            Assert.Equal("The licence key is missing", ((string[])context.Session["ErrorMessage"])[0]);
        }
    }
}
