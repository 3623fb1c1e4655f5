/*
 * Each test opens a new client on the shared SiteFixture and makes one GET on the running site,
 * checking only the status code and, for redirects, the Location header. The log-in redirects
 * differ: the search pages send their own URL-encoded path as ReturnUrl, while the attendance host
 * sends to the log-in page with no ReturnUrl.
 */
using System.Net;
using System.Threading.Tasks;
using System.Web;
using Xunit;

namespace FenvoRo.Tests.Absence
{
    // The absence pages that host the search, opened on the started site without a log-in: each is built from its
    // markup and sends the visitor to the log-in page (the site holds no valid licence, so the log-in refuses).
    [Collection("Site")]
    public class AbsenceSearchPagesSiteTests
    {
        /// <summary>
        /// The site fixture of the Site collection, shared by its test classes; each test opens its
        /// own client on it.
        /// </summary>
        private readonly SiteFixture site;

        public AbsenceSearchPagesSiteTests(SiteFixture site) => this.site = site;

        [Theory]
        [InlineData("/Absence_protocol/Protocol.aspx")]
        [InlineData("/Absence_Admin/Default.aspx")]
        [InlineData("/Absence_Admin/ExcludeAdmin.aspx")]
        [InlineData("/Absence_Admin/CardAdmin.aspx")]
        [InlineData("/FenvoRo/AbsenceReport/AbsenceReports.aspx")]
        [InlineData("/FenvoRo/WebContent/Absence/NewNewAbs.aspx")]
        [InlineData("/StudentNew_New/StudentNewNewAbs.aspx")]
        public async Task An_absence_page_without_a_log_in_sends_to_the_log_in(string url)
        {
            using (var client = site.NewClient())
            {
                var response = await client.GetAsync(SiteFixture.Address + url);

                Assert.Equal(HttpStatusCode.Found, response.StatusCode);
                // The expected ReturnUrl is the requested path encoded by HttpUtility.UrlEncode,
                // so its slashes appear as %2f.
                Assert.Equal("/Login/Default.aspx?ReturnUrl=" + HttpUtility.UrlEncode(url), response.Headers.Location.OriginalString);
            }
        }

        [Fact]
        public async Task The_statistics_api_refuses_a_call_without_the_absence_apps_token()
        {
            using (var client = site.NewClient())
            {
                // The call carries no Ums-Token header, the header that calls made by the absence
                // app carry.
                var response = await client.GetAsync(SiteFixture.Address + "/api/ActivityCourse/GetActivityCourse?Activity=1a&Course=Dansk&startDate=2026-01-01&endDate=2026-01-31&activeOnly=true");

                Assert.Equal(HttpStatusCode.Unauthorized, response.StatusCode);
            }
        }

        [Fact]
        public async Task The_attendance_app_host_sends_a_visitor_who_has_not_logged_in_to_the_log_in_page()
        {
            using (var client = site.NewClient())
            {
                var response = await client.GetAsync(SiteFixture.Address + "/Attendance/Attendance.aspx");

                Assert.Equal(HttpStatusCode.Found, response.StatusCode);
                // An exact match: unlike the search pages, no ReturnUrl follows the log-in path.
                Assert.Equal("/Login/Default.aspx", response.Headers.Location.OriginalString);
            }
        }
    }
}
