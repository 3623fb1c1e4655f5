/*
 * Posts the log-in form to a running site, shared through SiteFixture, that has no licence key.
 * The test checks that the log-in fails with a 500 page naming the licence error and
 * UMSLogin.Page_Load, that no forms cookie is set, and that the same site still serves
 * ErrorMessage.aspx afterwards.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Xunit;

namespace FenvoRo.Tests
{
    // The log-in page of the started site, which holds no valid licence key.
    [Collection("Site")]
    public class LoginPageSiteTests
    {
        private readonly SiteFixture site;

        public LoginPageSiteTests(SiteFixture site) => this.site = site;

        [Fact]
        public async Task Log_in_page_refuses_with_the_licence_error_and_the_site_goes_on()
        {
            using (var client = site.NewClient())
            {
                var form = new FormUrlEncodedContent(new Dictionary<string, string>
                {
                    ["txtUsername"] = "teacher1",
                    ["txtPassword"] = "wrong",
                    ["btnLogin"] = "Login"
                });
                // The form fields carry the names of the page's controls, so the post counts as a
                // click of btnLogin.
                var response = await client.PostAsync(SiteFixture.Address + "/Login/Default.aspx", form);
                string html = await response.Content.ReadAsStringAsync();

                Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
                Assert.Contains("License not found in database", html);
                Assert.Contains("FenvoRo.UMSLogin.Page_Load", html);
                // Passes if there is no Set-Cookie header, or if none of the cookies set is the
                // ASPXAUTH forms cookie.
                Assert.False(response.Headers.TryGetValues("Set-Cookie", out var cookies) && cookies.Any(c => c.Contains("ASPXAUTH")));

                // The same client still gets 200 from another page, so the failed log-in left the
                // site serving.
                Assert.Equal(HttpStatusCode.OK, (await client.GetAsync(SiteFixture.Address + "/ErrorMessage.aspx")).StatusCode);
            }
        }
    }
}
