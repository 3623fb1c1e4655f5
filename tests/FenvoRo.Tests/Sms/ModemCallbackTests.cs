using System;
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

        private async Task Send(string from, string message)
        {
            using (var client = site.NewClient())
            {
                var sms = new Dictionary<string, string> { ["from"] = from, ["message"] = message };
                HttpResponseMessage response = null;
                // The stand-in starts beside the site; give it a moment.
                for (int i = 0; i < 30 && response == null; i++)
                {
                    try { response = await client.PostAsync(SiteFixture.GatewayAddress + "/incoming", new FormUrlEncodedContent(sms)); }
                    catch (HttpRequestException) { await Task.Delay(1000); }
                }
                // If every try failed, the response is null and this compares null with OK,
                // failing the test.
                Assert.Equal(HttpStatusCode.OK, response?.StatusCode);
            }
        }

        private object Scalar(string sql)
        {
            using (var connection = new SqlConnection("Data Source=" + site.Database))
            {
                connection.Open();
                return new SqlCommand(sql, connection).ExecuteScalar();
            }
        }

        [Fact]
        public async Task Incoming_sms_reaches_the_site_and_is_logged_as_received()
        {
            // The ampersand checks that the form encoding survives the whole way to the log.
            await Send("+4561616161", "Syg i dag & i morgen");

            Assert.Equal("Syg i dag & i morgen", Scalar("Select Message From SMSReceiveLog Where ReceivedFrom = '+4561616161'"));
        }

        [Fact]
        public async Task A_students_absence_keyword_by_sms_registers_his_absence_and_is_answered_through_the_gateway()
        {
            using (var connection = new SqlConnection("Data Source=" + site.Database))
            {
                connection.Open();
                // SLI_ID 41 and this number tie the incoming message to the student.
                new SqlCommand(@"INSERT INTO Students (SLI_ID, Studienr, UserDomain, Fullname, UserType, MobilePhone) VALUES (41, 'smsgw1', 'SCHOOL', 'Gus Gateway', 'student', '+4562626262');
INSERT INTO AbsenceSMSSettings (Keyword, AbsenceType, Employee) VALUES ('Syg', 0, 0);", connection).ExecuteNonQuery();
            }

            // After the keyword, the rest of the message becomes the absence reason, as the next
            // check requires.
            await Send("+4562626262", "Syg headache");

            // Convert.ToInt64 makes the check hold whatever integer type the count comes back as.
            Assert.Equal(1L, Convert.ToInt64(Scalar("Select Count(*) From Absence_FutureStudentAbsence Where SLI_ID = 41 And Reason = 'headache'")));
            // The reply goes out through the gateway and is logged against the sender's number.
            Assert.Equal("Absence registered", Scalar("Select Message From SMSLog Where SendToPhone = '+4562626262'"));
        }
    }
}
