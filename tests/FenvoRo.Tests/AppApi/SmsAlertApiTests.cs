/*
 * Drives the SMS alert API controller in process through an AppRequests created with the App and
 * SMS_ALERTS licences. LogIn posts credentials to the login controller and returns the token from
 * its JSON answer, and each later call passes that token. AddAlerts seeds three templates, two of
 * entry type 3 linked to locations, plus SMS log rows from today and yesterday, one of which is
 * not an alert. One test reads the settings, one location's templates and today's alerts; the
 * other checks that a student and an unlicensed site get 403.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using ELDANOR.Common.SMS;
using ELDANOR.Licenses;
using FenvoRo.Controllers;
using Newtonsoft.Json.Linq;
using Xunit;

namespace FenvoRo.Tests.AppApi
{
    // The app's SMS alerts (api/SmsAlert/...): an employee gets the alert templates (all, or a location's) with whether a text of
    // his own is allowed, and the alerts sent today; a student and a site without the SMS alert licence are refused.
    [Collection("Global_asax")]
    public class SmsAlertApiTests : IDisposable
    {
        /// <summary>
        /// The site starts with both licences; the second test removes SMS_ALERTS from the shared
        /// list partway through.
        /// </summary>
        private AppRequests app = new AppRequests(LicenseTypes.App, LicenseTypes.SMS_ALERTS);

        public void Dispose() => app.Dispose();

        private string LogIn(string username, string password)
        {
            // Posts the credentials with fixed device details. The answer's 'Token' field is what
            // the later calls pass.
            var response = app.Call(new LoginController(), HttpMethod.Post, "/api/Login/Authenticate", c => c.Authenticate(), body:
                "{\"Username\":\"" + username + "\",\"Password\":\"" + password + "\",\"DeviceId\":\"d\",\"DeviceName\":\"Phone\",\"PhoneType\":1}");
            return (string)JObject.Parse(response.Content.ReadAsStringAsync().Result)["Token"];
        }

        private void AddAlerts()
        {
            // Templates 1 and 2 have entry type 3 and template 3 has type 0, and location 2 links
            // templates 2 and 3. Of the four log rows, the first two are alerts sent today, the
            // third is from yesterday and the fourth has entry type 0.
            app.Db.Execute(@"
INSERT INTO SMSTemplates (ID, Description, TemplateText, EntryType) VALUES (1, 'Fire', 'Fire! Leave the building', 3), (2, 'Gas', 'Gas leak', 3), (3, 'Hello', 'Hello', 0);
INSERT INTO LocationSMSAlerts (LocationSettings_ID, SMSTemplates_ID) VALUES (1, 1), (2, 2), (2, 3);
INSERT INTO SMSLog (SendToPhone, SendFromUserName, Message, WhenSubmitted, EntryType, UMSWebGeneralSettings_ID, Status) VALUES
    ('20000001', 'laerer1', 'Fire! Leave the building', '" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + @"', " + (int)EntryTypes.SMSAlert + @", 1, 1),
    ('20000002', 'laerer1', 'Fire! Leave the building', '" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + @"', " + (int)EntryTypes.SMSAlert + @", 1, 1),
    ('20000001', 'laerer1', 'Gas leak', '" + DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd HH:mm:ss") + @"', " + (int)EntryTypes.SMSAlert + @", 1, 1),
    ('20000001', 'laerer1', 'Hello', '" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + @"', 0, 1, 1);");
        }

        [Fact]
        public void An_employee_gets_the_alert_templates_and_the_alerts_sent_today()
        {
            AddAlerts();
            // the site's settings row allows its own text in an alert; the site keeps its licences
            var licences = Global_asax.WebSiteSettings[0].LicenseManager;
            // LoadSite applies the extra column value. The LicenseManager captured above is
            // assigned to the settings it returns.
            app.Db.LoadSite("AllowCustomTextInSMSAlert = 1").LicenseManager = licences;
            string token = LogIn("laerer1", "secret2");

            var settings = JObject.Parse(app.Call(new SmsAlertController(), HttpMethod.Get, "/api/SmsAlert/GetSmsAlertSettings", c => c.GetSmsAlertSettings(), token).Content.ReadAsStringAsync().Result);
            Assert.True((bool)settings["AllowCustomTextInSmsAlert"]);
            // Only 'Fire' and 'Gas' are listed; 'Hello', with entry type 0, is left out.
            Assert.Equal(new[] { "Fire", "Gas" }, settings["SmsAlertTemplateItems"].Select(x => (string)x["Description"]));

            var byLocation = JArray.Parse(app.Call(new SmsAlertController(), HttpMethod.Get, "/api/SmsAlert/GetSmsAlertTemplateByLocation?locationSettingsId=2", c => c.GetSmsAlertTemplateByLocation(2), token).Content.ReadAsStringAsync().Result);
            // Location 2 links 'Gas' and 'Hello', yet only the alert-typed template comes back.
            Assert.Equal("Gas leak", (string)Assert.Single(byLocation)["TemplateText"]);

            var alerts = JArray.Parse(app.Call(new SmsAlertController(), HttpMethod.Get, "/api/SmsAlert/GetActiveAlerts", c => c.GetActiveAlerts(), token).Content.ReadAsStringAsync().Result);
            // Today's two alert rows share one message and come back as a single alert.
            // Yesterday's row and the non-alert row are not included.
            var alert = Assert.Single(alerts);
            Assert.Equal("Fire! Leave the building", (string)alert["Message"]);
            Assert.Equal("laerer1", (string)alert["SendFromUsername"]);
        }

        [Fact]
        public void A_student_and_a_site_without_the_sms_alert_licence_are_refused()
        {
            string student = LogIn("elev1", "secret1");
            // A student's token is refused with 403 even though the site holds both licences.
            Assert.Equal(HttpStatusCode.Forbidden, app.Call(new SmsAlertController(), HttpMethod.Get, "/api/SmsAlert/GetActiveAlerts", c => c.GetActiveAlerts(), student).StatusCode);

            string teacher = LogIn("laerer1", "secret2");
            // The licence is removed from the shared settings, and this takes effect for the token
            // that was already issued.
            Global_asax.WebSiteSettings[0].LicenseManager.LicenseTypesList.Remove(LicenseTypes.SMS_ALERTS);
            Assert.Equal(HttpStatusCode.Forbidden, app.Call(new SmsAlertController(), HttpMethod.Get, "/api/SmsAlert/GetSmsAlertSettings", c => c.GetSmsAlertSettings(), teacher).StatusCode);
            // The send call is refused too, and its answer body names the licence that is missing.
            var send = app.Call(new SmsAlertController(), HttpMethod.Post, "/api/SmsAlert/SendSmsAlert", c => c.SendSmsAlert(), teacher, body: "e30");
            Assert.Equal(HttpStatusCode.Forbidden, send.StatusCode);
            Assert.Contains("SMS_ALERTS", send.Content.ReadAsStringAsync().Result);
        }
    }
}
