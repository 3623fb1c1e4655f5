using System.Net;
using System.Threading.Tasks;
using System.Web;
using Xunit;

namespace FenvoRo.Tests.Search
{
    // The merge-letter pop-up on the started site, at the addresses the search result (/popups/) and the web timetable
    // (/Popups/) open it: built from its markup, it sends a visitor who has not logged in to the log-in page.
    [Collection("Site")]
    public class MergeLetterSiteTests
    {
        private readonly SiteFixture site;

        public MergeLetterSiteTests(SiteFixture site) => this.site = site;

        [Theory]
        [InlineData("/popups/Print.aspx")]
        [InlineData("/Popups/Print.aspx")]
        public async Task The_merge_letter_pop_up_without_a_log_in_sends_to_the_log_in(string url)
        {
            using (var client = site.NewClient())
            {
                var response = await client.GetAsync(SiteFixture.Address + url);

                Assert.Equal(HttpStatusCode.Found, response.StatusCode);
                Assert.Equal("/Login/Default.aspx?ReturnUrl=" + HttpUtility.UrlEncode(url), response.Headers.Location.OriginalString);
            }
        }
    }
}
