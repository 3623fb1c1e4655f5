/*
 * Tests for the SMS jobs outside the plain send page: a CSV upload, messages to guardians, saved
 * SMS news, and the SOAP service for outside callers. They also cover the number lookup the SMS
 * server calls. Each test drives a page or service object in process against the SmsSite database
 * and gateway, and checks what the gateway recorded as sent or what was stored in the database.
 * Page fields are reached by reflection through Get, and database values are read with Scalar.
 */
using System;
using System.Data;
using System.Linq;
using System.Web.UI.WebControls;
using Microsoft.Data.SqlClient;
using Xunit;

namespace FenvoRo.Tests.Sms
{
    // The other ways SMS leave the site: from a CSV file, to guardians, as news, and by the external SMS web service;
    // and the phone-number check the SMS server asks.
    [Collection("Global_asax")]
    public class MoreSmsJobsTests : IDisposable
    {
        /// <summary>
        /// Holds the test database and a gateway that records each message sent as recipient and
        /// text.
        /// </summary>
        private readonly SmsSite site = new SmsSite();

        public void Dispose() => site.Dispose();

        /// <summary>
        /// Reads a non-public instance field of the page by name, such as a control the page's
        /// designer declares.
        /// </summary>
        private static T Get<T>(object page, string name) =>
            (T)page.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(page);

        /// <summary>
        /// Opens its own connection to the site's database file for each query and returns the
        /// first column of the first row.
        /// </summary>
        private object Scalar(string sql)
        {
            using (var connection = new SqlConnection("Data Source=" + site.Db.File))
            {
                connection.Open();
                return new SqlCommand(sql, connection).ExecuteScalar();
            }
        }

        [Fact]
        public void Sms_from_csv_sends_each_row_with_a_number_and_a_text()
        {
            // The CSV page is loaded as a teacher, and the parsed file is stood in for by the rows
            // bound to the page's grid.
            var driver = new PageDriver("ControlPanel/SmsFromCsv.aspx");
            driver.Session["UserVariables"] = site.Teacher();
            var page = driver.Make<SmsFromCsv>();
            var preview = new DataTable();
            preview.Columns.Add("Mobil");
            preview.Columns.Add("Besked");
            // The row's "<br>" must reach the phone as a line break, as the assertion below shows.
            preview.Rows.Add("20000001", "Meeting at 10<br>Room 4");
            // A number with a letter in it, which must not be sent.
            preview.Rows.Add("2000x", "Not a number");
            preview.Rows.Add("20000002", "Meeting at 11");
            var grid = Get<GridView>(page, "GridViewCsv");
            grid.DataSource = preview;
            grid.DataBind();

            // The send handler reads the grid's rows, not a file; the sender is null because the
            // handler is not given one.
            driver.Run(() => PageDriver.Call(page, "SendSmsCsv", null, EventArgs.Empty));

            // Only the two rows with digits are sent. Results are sorted because the order of
            // sending is not asserted.
            Assert.Equal(new[] { "20000001|Meeting at 10\r\nRoom 4", "20000002|Meeting at 11" }, site.Gateway.Sent.Select(x => x.To + "|" + x.Message).OrderBy(x => x));
            // Both sent messages are logged with Confidential set.
            Assert.Equal(2L, Convert.ToInt64(Scalar("Select Count(*) From SMSLog Where Confidential = 1")));
        }

        [Fact]
        public void Sms_to_guardians_goes_to_both_guardians_of_the_selected_students()
        {
            site.AddUser("student1", "Sam Student", "20000001");
            // Both guardian numbers of the student are filled, so the message has two recipients.
            site.Db.Execute("UPDATE Students SET Guardian1MobilePhoneNumber = '30000001', Guardian2MobilePhoneNumber = '30000002' WHERE Studienr = 'student1'");
            var driver = new PageDriver("popups/SendMessageGuardians.aspx");
            Global_asax.KeepLoggedInUser(driver.Session, site.Teacher());
            var selected = new DataTable();
            selected.Columns.Add("UserName");
            selected.Columns.Add("Type");
            // The selection the search hands the pop-up, here one row of type "S" for the student.
            selected.Rows.Add("student1", "S");
            driver.Session["SelectedObjects"] = selected;
            var page = driver.Make<SendMessageGuardian>();
            // Page_Load runs before the text is typed, as in a real first request.
            driver.Run(() => PageDriver.Call(page, "Page_Load", null, EventArgs.Empty));

            // <Username> in the text is replaced by each student's user name, so both guardians
            // get "student1".
            Get<TextBox>(page, "SMSText").Text = "Parents meeting for <Username>";
            driver.Run(() => PageDriver.Call(page, "SendSMSButton_Click", null, EventArgs.Empty));

            Assert.Equal(new[] { "30000001|Parents meeting for student1", "30000002|Parents meeting for student1" }, site.Gateway.Sent.Select(x => x.To + "|" + x.Message).OrderBy(x => x));
        }

        [Fact]
        public void Sms_news_is_saved_for_its_send_time()
        {
            // Sending window from 08:00 to 10:00; only the times are used, since the page offers
            // 08:00, 09:00 and 10:00.
            site.Db.Execute("INSERT INTO SubscriptionSettings (SMSSendStartTime, SMSSendEndTime) VALUES ('2000-01-01 08:00:00', '2000-01-01 10:00:00');");
            var driver = new PageDriver("webapps/Academics/SMSNews.aspx");
            // the sender logs in through the log-in page, a member of the site's SMS news group
            var settings = site.Db.LoadSite("Subscription_SendNewsGroup = 'News-Senders'");
            settings.SMSLicense = settings.SMSSubscriptionLicense = true;
            Global_asax.KeepLoggedInUser(driver.Session, site.Db.LogIn("teacher1", "News-Senders"));
            var page = driver.Make<SMSNews>();
            // The news list gets a "new" entry with value -1 before loading, so the page works on
            // a new item.
            Get<DropDownList>(page, "NewsDropDown").Items.Add(new ListItem("new", "-1"));
            driver.Run(() => PageDriver.Call(page, "Page_Load", null, EventArgs.Empty));
            Assert.Equal(new[] { "08:00", "09:00", "10:00" }, Get<DropDownList>(page, "TimeDropdown").Items.Cast<ListItem>().Select(x => x.Text));

            Get<TextBox>(page, "NewsName").Text = "Sports day";
            Get<TextBox>(page, "SendDate").Text = DateTime.Today.AddDays(2).ToString("dd-MM-yyyy");
            // Index 1 is "09:00", so the stored send time is two days ahead at 9 o'clock.
            Get<DropDownList>(page, "TimeDropdown").SelectedIndex = 1;
            Get<TextBox>(page, "SMSText").Text = "Sports day on Friday";
            driver.Run(() => PageDriver.Call(page, "NewsSubcriptionUpdateButton_Click", null, EventArgs.Empty));

            Assert.Equal(DateTime.Today.AddDays(2).AddHours(9), Scalar("Select SendDateTime From News Where Description = 'Sports day'"));
            Assert.Equal("Sports day on Friday", Scalar("Select Message From News Where Description = 'Sports day'"));
        }

        [Fact]
        public void Sms_news_sent_for_a_time_past_is_refused()
        {
            // No user, no settings and a date yesterday: the page refuses before anything else is
            // checked.
            var driver = new PageDriver("webapps/Academics/SMSNews.aspx");
            var page = driver.Make<SMSNews>();
            Get<TextBox>(page, "SendDate").Text = DateTime.Today.AddDays(-1).ToString("dd-MM-yyyy");

            driver.Run(() => PageDriver.Call(page, "NewsSubcriptionUpdateButton_Click", null, EventArgs.Empty));

            Assert.Equal("Afsendelses tidspunkt skal ligge i fremtiden", Get<Label>(page, "ConfirmText").Text);
        }

        [Fact]
        public void External_sms_web_service_sends_to_each_recipient_for_a_known_caller()
        {
            // The caller 'intranet' with its password and a mobile number that is also one of the
            // recipients below.
            site.Db.Execute("INSERT INTO Students (Studienr, UserDomain, Fullname, UserType, InitialPassword, MobilePhone) VALUES ('intranet', 'SCHOOL', 'Intranet', 'employee', 'Secret-1', '+4540000001');");
            Global_asax.WebSiteSettings[0].SMSWebserviceLicense = true;
            // The driver is made only for what its constructor sets up for the service's path; the
            // object itself is not kept.
            new PageDriver("FenvoRo/smsservice.asmx");
            var recipients = new SMSservice.SMSRecipientsRequest();
            recipients.Recipients.Add(new SMSservice.SMSRecipientRequest { CountryCode = "+45", MobileNumber = "40000001" });
            recipients.Recipients.Add(new SMSservice.SMSRecipientRequest { CountryCode = "+45", MobileNumber = "40000002" });

            // Arguments are the caller's user name and password, the sender name, the text, and a
            // source name, followed by the recipient list.
            var result = new SMSservice().SendSMS("intranet", "Secret-1", "The School", "Closed today", "Intranet", recipients);

            // Each recipient's number is its country code followed by the mobile number.
            Assert.Equal(new[] { "+4540000001", "+4540000002" }, site.Gateway.Sent.Select(x => x.To).OrderBy(x => x));
            // The first recipient's number belongs to 'intranet', so its result names that user;
            // the second belongs to nobody and gets an empty name. Both are sent.
            Assert.Equal(new[] { "intranet|OK", "|OK" }, result.Recipients.Select(x => x.UserName + "|" + x.ReturnMessage));
        }

        [Fact]
        public void External_sms_web_service_sends_to_a_country_code_written_with_00()
        {
            site.Db.Execute("INSERT INTO Students (Studienr, UserDomain, Fullname, UserType, InitialPassword) VALUES ('intranet', 'SCHOOL', 'Intranet', 'employee', 'Secret-1');");
            Global_asax.WebSiteSettings[0].SMSWebserviceLicense = true;
            new PageDriver("FenvoRo/smsservice.asmx");
            var recipients = new SMSservice.SMSRecipientsRequest();
            // A country code written "0045" reaches the gateway as "+45".
            recipients.Recipients.Add(new SMSservice.SMSRecipientRequest { CountryCode = "0045", MobileNumber = "40000001" });

            new SMSservice().SendSMS("intranet", "Secret-1", "The School", "Closed today", "Intranet", recipients);

            Assert.Equal(new[] { "+4540000001" }, site.Gateway.Sent.Select(x => x.To));
        }

        [Fact]
        public void External_sms_web_service_refuses_a_wrong_password()
        {
            site.Db.Execute("INSERT INTO Students (Studienr, UserDomain, Fullname, UserType, InitialPassword) VALUES ('intranet', 'SCHOOL', 'Intranet', 'employee', 'Secret-1');");
            Global_asax.WebSiteSettings[0].SMSWebserviceLicense = true;
            new PageDriver("FenvoRo/smsservice.asmx");

            // A wrong password makes the call throw, and nothing is sent.
            Assert.ThrowsAny<Exception>(() => new SMSservice().SendSMS("intranet", "wrong", "The School", "Closed today", "Intranet", new SMSservice.SMSRecipientsRequest()));
            Assert.Empty(site.Gateway.Sent);
        }

        [Fact]
        public void Sms_server_asks_whether_a_number_belongs_to_a_user()
        {
            site.AddUser("student1", "Sam Student", "20000001");

            // True only for a number stored for a user: "20000001" was added above, "20000009" was
            // not.
            Assert.True(new SMSServicesNew().CheckMobilePhoneNumberExists("20000001"));
            Assert.False(new SMSServicesNew().CheckMobilePhoneNumberExists("20000009"));
        }
    }
}
