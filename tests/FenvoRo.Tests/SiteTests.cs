using System.IO;
using System.Net;
using System.Threading.Tasks;
using Xunit;

namespace FenvoRo.Tests
{
    // What a visitor of the started site gets from the error page, paths in another letter case and the log-out; the site's
    // host going on when a thread of its own throws.
    [Collection("Site")]
    public class SiteTests
    {
        private readonly SiteFixture site;

        public SiteTests(SiteFixture site) => this.site = site;

        [Fact]
        public async Task Error_page_shows_the_message_it_is_sent_in_the_site_language()
        {
            using (var client = site.NewClient())
            {
                var response = await client.GetAsync(SiteFixture.Address + "/ErrorMessage.aspx?ErrorMsg=" + WebUtility.UrlEncode("License not found in database"));
                string html = await response.Content.ReadAsStringAsync();

                Assert.Equal(HttpStatusCode.OK, response.StatusCode);
                Assert.Contains("<span id=\"ErrorMessageBox\">License not found in database</span>", html);
                Assert.Contains("WHOOPS - You have discovered a BUG in our system", html);
            }
        }

        [Fact]
        public async Task Paths_in_small_letters_reach_their_pages()
        {
            using (var client = site.NewClient())
            {
                // where the log-in sends the user: the log-in page, which refuses with the licence error
                var response = await client.GetAsync(SiteFixture.Address + "/login/default.aspx");
                Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
                Assert.Contains("FenvoRo.UMSLogin.Page_Load", await response.Content.ReadAsStringAsync());

                // where the front page sends a logged-in user: the logged-in start page, which sends a visitor to the log-in
                response = await client.GetAsync(SiteFixture.Address + "/loggedin/default.aspx");
                Assert.Equal(HttpStatusCode.Found, response.StatusCode);
                Assert.Equal("/Login/Default.aspx?ReturnUrl=%2floggedin%2fdefault.aspx", response.Headers.Location.OriginalString);
            }
        }

        [Fact]
        public async Task Log_out_signs_out_and_sends_to_the_no_logout_page()
        {
            using (var client = site.NewClient())
            {
                var response = await client.GetAsync(SiteFixture.Address + "/SAMLSSO/SLOService.aspx");

                Assert.Equal(HttpStatusCode.Found, response.StatusCode);
                Assert.Equal("/no_logout.aspx", response.Headers.Location.OriginalString);
                Assert.Contains(response.Headers.GetValues("Set-Cookie"), c => c.Contains("AUTH=;"));
            }
        }

        [Fact]
        public async Task The_site_goes_on_serving_after_a_background_thread_and_a_finalizer_of_its_host_throw()
        {
            // as Mono's directory client's reader thread and its connection's finalizer throw now and then
            string page = Path.Combine(Path.GetDirectoryName(Path.GetDirectoryName(site.Database)), "Throwing.aspx");
            File.WriteAllText(page, @"<%@ Page Language=""C#"" %>
<script runat=""server"">
class Connection { ~Connection() { throw new NullReferenceException(); } }
void Page_Load(object sender, EventArgs e)
{
    var reader = new System.Threading.Thread(() => { new Connection(); throw new ObjectDisposedException(""stream""); });
    reader.Start(); reader.Join();
    GC.Collect(); GC.WaitForPendingFinalizers();
    Response.Write(""thrown"");
}
</script>");
            using (var client = site.NewClient())
            {
                var response = await client.GetAsync(SiteFixture.Address + "/Throwing.aspx");
                Assert.Equal("thrown", await response.Content.ReadAsStringAsync());
                Assert.Equal(HttpStatusCode.OK, (await client.GetAsync(SiteFixture.Address + "/ErrorMessage.aspx")).StatusCode);
            }
        }
    }
}
