using System.Net;
using System.Threading.Tasks;
using Xunit;

namespace FenvoRo.Tests
{
    // The public front page (it declares AjaxControlToolkit and Telerik controls, so it is built with those stand-ins).
    [Collection("Site")]
    public class FrontPageTests
    {
        private readonly SiteFixture site;

        public FrontPageTests(SiteFixture site) => this.site = site;

        [Fact]
        public async Task Front_page_sends_a_visitor_who_has_not_logged_in_to_the_log_in_page()
        {
            using (var client = site.NewClient())
            {
                var response = await client.GetAsync(SiteFixture.Address + "/");

                Assert.Equal(HttpStatusCode.Found, response.StatusCode);
                Assert.Equal("/Login/Default.aspx", response.Headers.Location.OriginalString);
            }
        }
    }
}
