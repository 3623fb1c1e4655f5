/*
 * The constructor switches the alert licence on and seeds two locations, three templates and four
 * users, some of them tied to a location through a site template. Each test builds a sender with
 * alert locations using Sender and opens the pop-up with Open, which runs Page_Load. It then sends
 * in two steps: SendSMSAlertButton_Click prepares the alert and reports how many users will get
 * it, and SendAlert_Click sends it. Results are read from the gateway's sent list, from SMSLog,
 * and from the page shown when it is opened again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using ELDANOR.Common.SMS;
using ELDANOR.Data.Models;
using FenvoRo.Tests.AppApi;
using Xunit;

namespace FenvoRo.Tests.Sms
{
    // The SMS alert pop-up (/FenvoRo/SMSAlert/SMSAlert.aspx, class FenvoRo.SMSAlert): an employee with alert locations chooses a
    // location and its alert template; the alert goes by SMS to the location's employees and students with a number and to
    // its extra numbers, each logged as an alert, and the page then shows the alert sent today.
    [Collection("Global_asax")]
    public class SmsAlertTests : IDisposable
    {
        private readonly SmsSite site = new SmsSite();

        public SmsAlertTests()
        {
            Global_asax.WebSiteSettings[0].SMSAlertLicense = true;
            // Location 1 has the extra number 30000009, with a '¤' between it and the label
            // 'Caretaker'; location 2 has none. Templates with EntryType 3 are the alert
            // templates: Fire for location 1 and Gas for location 2. Users belong to a location
            // through TemplateNumber: teacher2, student1 and student3 are under template 1
            // (location 1), student4 is under template 2 (location 2), and student3 has no number.
            site.Db.Execute(@"
INSERT INTO Location (ID, SMS_Alert_ExtraNumbers, SMS_Alert_ExtraMails, SMS_Alert_SendToAllEmployees) VALUES (1, '30000009¤Caretaker', '', 0), (2, '', '', 0);
INSERT INTO SMSTemplates (ID, Description, TemplateText, EntryType) VALUES (1, 'Fire', 'Fire! Leave the building', 3), (2, 'Gas', 'Gas leak', 3), (3, 'Hello', 'Hello', 0);
INSERT INTO LocationSMSAlerts (LocationSettings_ID, SMSTemplates_ID) VALUES (1, 1), (2, 2);
INSERT INTO ConfigurationTable (Number, Template, Location_ID) VALUES (1, 'Main', 1), (2, 'Annex', 2);
INSERT INTO Students (Studienr, UserDomain, UserTypes_ID, TemplateNumber, MobilePhone, CPR) VALUES
    ('teacher2', 'SCHOOL', 0, 1, '20000001', NULL), ('student1', 'SCHOOL', 1, 1, '20000002', '0101'),
    ('student3', 'SCHOOL', 1, 1, NULL, '0303'), ('student4', 'SCHOOL', 1, 2, '20000004', '0404');");
        }

        public void Dispose() => site.Dispose();

        private UserVariables Sender(params string[] locations)
        {
            var user = site.Teacher();
            // Each alert location is a list item whose Value is the location ID.
            user.SMSAlertLocations = locations.Select(x => new LstItem { Value = x, Text = "Location " + x }).ToList();
            return user;
        }

        private (SMSAlert page, PageDriver driver) Open(UserVariables user)
        {
            var driver = new PageDriver("FenvoRo/SMSAlert/SMSAlert.aspx");
            Global_asax.KeepLoggedInUser(driver.Session, user);
            var page = driver.Make<SMSAlert>();
            driver.Run(() => PageDriver.Call(page, "Page_Load", page, EventArgs.Empty));
            return (page, driver);
        }

        private static T Get<T>(object page, string name) =>
            (T)page.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(page);

        [Fact]
        public void An_alert_for_a_location_reaches_its_users_with_a_number_and_its_extra_number_and_shows_as_sent_today()
        {
            var (page, driver) = Open(Sender("1"));
            // With one location, its alert template is already chosen and its text is filled in.
            Assert.Equal("Fire! Leave the building", Get<TextBox>(page, "SMSText").Text);
            // Nothing has been sent today yet, so there is no warning.
            Assert.False(Get<HtmlGenericControl>(page, "WarningBox").Visible);

            driver.Run(() => PageDriver.Call(page, "SendSMSAlertButton_Click", null, EventArgs.Empty));
            // Two users: teacher2 and student1, the users of location 1 with a number. student3
            // has none, and the extra number is not counted here.
            Assert.Equal("SMS: 2 users_will_be_alerted<br />", Get<Label>(page, "ConfirmText").Text);
            driver.Run(() => PageDriver.Call(page, "SendAlert_Click", null, EventArgs.Empty));

            Assert.Equal(new[] { "20000001", "20000002", "30000009" }, site.Gateway.Sent.Select(x => x.To).OrderBy(x => x));
            Assert.All(site.Gateway.Sent, x => Assert.Equal("Fire! Leave the building", x.Message));
            // All three SMS, the extra number's included, are logged as sent alerts from teacher1.
            Assert.Equal(3, site.Db.Count("SELECT COUNT(*) FROM SMSLog WHERE EntryType = " + (int)EntryTypes.SMSAlert + " AND Status = " + (int)SMSStatus.Sent + " AND SendFromUserName = 'teacher1'"));

            // Opening the page again after the send shows the warning about today's alert, with
            // the name of the user who sent it.
            var (again, _) = Open(Sender("1"));
            Assert.True(Get<HtmlGenericControl>(again, "WarningBox").Visible);
            Assert.Contains("af teacher1", Get<Label>(again, "lblWarningMessage").Text);
        }

        [Fact]
        public void A_user_without_alert_locations_or_a_site_without_the_alert_licence_is_sent_to_the_error_page()
        {
            var (_, without) = Open(site.Teacher());
            // A user with no alert locations gets error 35.
            Assert.Equal(new[] { "35" }, (string[])without.Session["ErrorMessage"]);

            Global_asax.WebSiteSettings[0].SMSAlertLicense = false;
            var (_, unlicensed) = Open(Sender("1"));
            // A missing alert licence gives error 6, even for a user who has locations.
            Assert.Equal(new[] { "6" }, (string[])unlicensed.Session["ErrorMessage"]);
        }

        [Fact]
        public void With_several_locations_nothing_is_sent_before_one_is_chosen_and_all_locations_reach_every_location()
        {
            var (page, driver) = Open(Sender("1", "2"));
            // The two values before the locations are 0, the choice that must be changed before a
            // send, and -1, the choice for all locations.
            Assert.Equal(new[] { "0", "-1", "1", "2" }, Get<DropDownList>(page, "SMSAlertAddress").Items.Cast<ListItem>().Select(x => x.Value));
            Get<TextBox>(page, "SMSText").Text = "Anything";
            driver.Run(() => PageDriver.Call(page, "SendSMSAlertButton_Click", null, EventArgs.Empty));
            // While 0 is selected, nothing is prepared in the session.
            Assert.Null(driver.Session["SMSAlertData"]);

            Get<DropDownList>(page, "SMSAlertAddress").SelectedValue = "-1";
            driver.Run(() => PageDriver.Call(page, "SMSAlertAddress_SelectedIndexChanged", null, EventArgs.Empty));
            // the alert templates of both locations, not the ordinary one
            Assert.Equal(new[] { "0", "1", "2" }, Get<DropDownList>(page, "SMSAlertMsg").Items.Cast<ListItem>().Select(x => x.Value).OrderBy(x => x));
            Get<DropDownList>(page, "SMSAlertMsg").SelectedValue = "2";
            // Choosing template 2 puts its text in the box.
            driver.Run(() => PageDriver.Call(page, "SMSAlertMsg_SelectedIndexChanged", null, EventArgs.Empty));
            Assert.Equal("Gas leak", Get<TextBox>(page, "SMSText").Text);
            driver.Run(() => PageDriver.Call(page, "SendSMSAlertButton_Click", null, EventArgs.Empty));
            // Sends to teacher2 and student1 (location 1) and to student4 (location 2). 30000009
            // is left out: only location 1 has an extra number, and location 1 does not offer
            // template 2.
            driver.Run(() => PageDriver.Call(page, "SendAlert_Click", null, EventArgs.Empty));

            // every location's users; the extra numbers are those of the locations that offer the template
            Assert.Equal(new[] { "20000001", "20000002", "20000004" }, site.Gateway.Sent.Select(x => x.To).OrderBy(x => x));
            Assert.All(site.Gateway.Sent, x => Assert.Equal("Gas leak", x.Message));
        }
    }
}
