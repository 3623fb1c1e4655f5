using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Xunit;

namespace FenvoRo.Tests.Sms
{
    // An SMS sent to the school's number: the gateway stand-in the start command runs (port PORT+12) posts it to the
    // started site's modem web service (/FenvoRo/dalleFenModem/dalleFenModem.asmx, IncomingSMS) as the modem does.
    [Collection("Site")]
    public class ModemCallbackTests
    {
        private readonly SiteFixture site;

        public ModemCallbackTests(SiteFixture site) => this.site = site;

        [Fact]
        public async Task Incoming_sms_reaches_the_site_and_is_logged_as_received()
        {
            using (var client = site.NewClient())
            {
                var sms = new Dictionary<string, string> { ["from"] = "+4561616161", ["message"] = "Syg i dag & i morgen" };
                HttpResponseMessage response = null;
                // The stand-in starts beside the site; give it a moment.
                for (int i = 0; i < 30 && response == null; i++)
                {
                    try { response = await client.PostAsync(SiteFixture.GatewayAddress + "/incoming", new FormUrlEncodedContent(sms)); }
                    catch (HttpRequestException) { await Task.Delay(1000); }
                }
                Assert.Equal(HttpStatusCode.OK, response?.StatusCode);
            }

            using (var connection = new SqlConnection("Data Source=" + site.Database))
            {
                connection.Open();
                var command = new SqlCommand("Select Message From SMSReceiveLog Where ReceivedFrom = '+4561616161'", connection);
                Assert.Equal("Syg i dag & i morgen", command.ExecuteScalar());
            }
        }
    }
}
