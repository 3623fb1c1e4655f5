/*
 * Each test opens a new client on the shared SiteFixture and makes GETs against the running site.
 * The second test makes two requests on the same client, which shows that a page failing with a
 * 500 does not stop the site from answering the next one.
 */
using System.Net;
using System.Threading.Tasks;
using Xunit;

namespace FenvoRo.Tests.Absence
{
    // The absence pages on the started site, for a visitor who has not logged in.
    [Collection("Site")]
    public class AbsenceSiteTests
    {
        private readonly SiteFixture site;

        public AbsenceSiteTests(SiteFixture site) => this.site = site;

        [Fact]
        public async Task The_exclusion_rule_page_sends_a_visitor_who_has_not_logged_in_to_the_log_in_page()
        {
            using (var client = site.NewClient())
            {
                var response = await client.GetAsync(SiteFixture.Address + "/popups/Absence_Exclude.aspx?Course=true");

                Assert.Equal(HttpStatusCode.Found, response.StatusCode);
                // StartsWith, because the ReturnUrl carries the page's path together with its
                // query.
                Assert.StartsWith("/Login/Default.aspx?ReturnUrl=", response.Headers.Location.OriginalString);
            }
        }

        [Fact]
        public async Task The_absence_percentage_page_fails_without_a_user_and_the_site_goes_on_answering()
        {
            using (var client = site.NewClient())
            {
                var response = await client.GetAsync(SiteFixture.Address + "/Absence/AbsenceAverage.aspx");
                Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
                // The 500's body names the exception type, so the failure is checked as a null
                // reference and not as some other error.
                Assert.Contains("NullReferenceException", await response.Content.ReadAsStringAsync());

                Assert.Equal(HttpStatusCode.OK, (await client.GetAsync(SiteFixture.Address + "/ErrorMessage.aspx")).StatusCode);
            }
        }
    }
}
