/*
 * Each test opens the send pop-up with a selection table in the session, in the form a search
 * result passes chosen users or activities. It then builds the recipient list, types a text,
 * clicks send, and checks the SMS recorded by the site's gateway, the SMSLog rows and the status
 * label. The set-up always runs in the same order: log in the teacher, put the table in
 * SelectedObjects, make the page, call Init_ResultView, then await the private MakeRecipientList,
 * which must run before any send. Private handlers and controls are reached through
 * PageDriver.Call and, with reflection, through GetControl.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ELDANOR.Common;
using ELDANOR.Common.SMS;
using Microsoft.Data.SqlClient;
using Xunit;

namespace FenvoRo.Tests.Sms
{
    // The send pop-up (/Popups/SendSMS.aspx, class SendSMS): the users selected in the search result get the SMS through
    // the modem, each send is logged, and a user without a mobile number is told of and mailed instead.
    [Collection("Global_asax")]
    public class SendSmsTests : IDisposable
    {
        private readonly SmsSite site = new SmsSite();

        public void Dispose() => site.Dispose();

        private (SendSMS page, PageDriver driver) OpenWithSelected(params string[] userNames)
        {
            var driver = new PageDriver("Popups/SendSMS.aspx");
            // Logs in the site's teacher, whose user name appears in SMSLog as the sender.
            Global_asax.KeepLoggedInUser(driver.Session, site.Teacher());
            var selected = new DataTable();
            selected.Columns.Add("UserName");
            selected.Columns.Add("Type");
            // Type 'S' marks each selected row as a single user. The activity test uses 'A' for an
            // activity.
            foreach (string userName in userNames) selected.Rows.Add(userName, "S");
            driver.Session["SelectedObjects"] = selected;
            var page = driver.Make<SendSMS>();
            page.Init_ResultView();
            // MakeRecipientList returns a Task and is waited on synchronously inside driver.Run,
            // so the recipients exist before the test goes on.
            driver.Run(() => ((Task)PageDriver.Call(page, "MakeRecipientList")).GetAwaiter().GetResult());
            return (page, driver);
        }

        [Fact]
        public void Sms_to_two_users_goes_through_the_modem_and_the_log_and_the_user_without_a_number_is_mailed()
        {
            site.AddUser("student1", "Sam Student", "20000001");
            site.AddUser("student2", "Sue Student", "20000002");
            // This user has a mail address but no mobile number, so the text is mailed to him
            // instead.
            site.AddUser("student3", "Nick Nonumber", null, "nick@school.test");
            string pickup = Path.Combine(site.Folder, "mail");
            Directory.CreateDirectory(pickup);
            // The SCHOOL domain account names the pickup folder as its mail server, so the mail
            // that is sent shows up as a file in that folder.
            Global_asax.domainAccounts.Add(new DomainAccount { Domain = "SCHOOL", MailAccount = new MailAccount { ID = 1, MailServer = pickup, MailServerUserName = "ums@school.test" } });

            var (page, driver) = OpenWithSelected("student1", "student2", "student3");
            // The warning about the missing number is already visible after the recipient list is
            // built, before anything is sent.
            Assert.True(GetControl<System.Web.UI.HtmlControls.HtmlTableRow>(page, "MissingNumberRow").Visible);
            Assert.Equal("info_the_selected_user_does_not_have_a_mobile_number_listed_the_user_will_receive_an_email_instead",
                GetControl<System.Web.UI.WebControls.Label>(page, "MissingNumbersLbl").Text);

            // The placeholders are filled in for each recipient. For student1 the text becomes
            // 'Hello student1, from The School'.
            Send(page, driver, "Hello <Username>, from <School displayname>");

            // The modem got one SMS for each user with a number.
            Assert.Equal(new[] { "20000001|Hello student1, from The School", "20000002|Hello student2, from The School" },
                site.Gateway.Sent.Select(x => x.To + "|" + x.Message).OrderBy(x => x));
            // Each is in the SMS log as sent, under the id the modem gave it.
            var log = Query("Select SMS_ID, SendToUserName, SendFromUserName, Status From SMSLog Order By SendToUserName");
            // Two rows, ordered by recipient, so row 0 is student1. Its SMS_ID must equal the id
            // the gateway returned for the SMS to 20000001, and its status must be Sent.
            Assert.Equal(2, log.Rows.Count);
            Assert.Equal(site.Gateway.Sent.Single(x => x.To == "20000001").Id, log.Rows[0]["SMS_ID"]);
            Assert.Equal("student1", log.Rows[0]["SendToUserName"]);
            Assert.Equal("teacher1", log.Rows[0]["SendFromUserName"]);
            Assert.Equal((int)SMSStatus.Sent, log.Rows[0]["Status"]);
            // The user without a number is mailed the text instead.
            string mail = File.ReadAllText(Assert.Single(Directory.GetFiles(pickup)));
            Assert.Contains("To: nick@school.test", mail);
            // The status reports two SMS queued and one mail sent.
            Assert.Contains("there_is 2 sms_messages_queued_check_the_log_for_status_", GetControl<System.Web.UI.WebControls.Label>(page, "SendSMSStatus").Text);
            Assert.Contains("there_is_sent 1 emails_hashave_been_sent", GetControl<System.Web.UI.WebControls.Label>(page, "SendSMSStatus").Text);
        }

        [Fact]
        public void On_the_seeded_site_a_user_without_a_number_is_told_of_and_the_page_shows_what_was_sent()
        {
            // the site as the seed sets it up, licensed
            site.Db.Execute(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sql", "seed.sql")));
            // The settings are reloaded from the seeded database. The licence error is then
            // cleared and the SMS licence switched on, so the pop-up can be used.
            Global_asax.WebSiteSettings = Global_asax.LoadWebSiteSettings().GetAwaiter().GetResult();
            Global_asax.WebSiteSettings[0].LicenseError = null;
            Global_asax.WebSiteSettings[0].SMSLicense = true;
            site.AddUser("student5", "Sam Student", "20000005");
            site.AddUser("student6", "Nick Nonumber", null, "nick@school.test");

            var (page, driver) = OpenWithSelected("student5", "student6");
            Send(page, driver, "Hello");

            Assert.Equal("20000005", Assert.Single(site.Gateway.Sent).To);
            Assert.Contains("there_is 1 sms_messages_queued_check_the_log_for_status_", GetControl<System.Web.UI.WebControls.Label>(page, "SendSMSStatus").Text);
            // This time no mail is counted for the user without a number.
            Assert.Contains("there_is_sent0emails_hashave_been_sent", GetControl<System.Web.UI.WebControls.Label>(page, "SendSMSStatus").Text);
        }

        private void Send(SendSMS page, PageDriver driver, string text)
        {
            // Sets the text and runs the send handler. The caller must have built the recipient
            // list first.
            GetControl<System.Web.UI.WebControls.TextBox>(page, "SMSText").Text = text;
            driver.Run(() => PageDriver.Call(page, "SendSMSButton_Click", null, EventArgs.Empty));
        }

        [Fact]
        public void When_the_modem_cannot_be_reached_each_sms_is_logged_as_not_sent()
        {
            site.AddUser("student1", "Sam Student", "20000001");
            site.AddUser("student2", "Sue Student", "20000002");
            // Port 9 on the loopback address is used so that the modem call fails. Each SMS is
            // then logged with SMSStatus.ERROR instead of Sent.
            Global_asax.SMSSettings.ModemURL = "http://127.0.0.1:9/send";

            var (page, driver) = OpenWithSelected("student1", "student2");
            Send(page, driver, "Hello");

            Assert.Equal(new[] { (int)SMSStatus.ERROR, (int)SMSStatus.ERROR }, Query("Select Status From SMSLog").Rows.Cast<DataRow>().Select(r => (int)r["Status"]));
        }

        [Fact]
        public void A_user_who_has_opted_out_is_told_of_and_sent_nothing()
        {
            site.AddUser("student1", "Sam Student", "20000001");
            site.AddUser("student2", "Sue Student", "20000002");
            // student2 has a number but is flagged never to receive SMS.
            site.Db.Execute("UPDATE Students SET NeverReceiveSMS = 1 WHERE Studienr = 'student2'");

            var (page, driver) = OpenWithSelected("student1", "student2");
            Assert.Equal("<br />one_or_more_users_have_opted_out_of_receiving_sms_messages", GetControl<System.Web.UI.WebControls.Label>(page, "lblNeverReceiveSMS").Text);
            Send(page, driver, "Hello");

            // Only student1 is sent the SMS. student2 is left out even though he has a number.
            Assert.Equal("20000001", Assert.Single(site.Gateway.Sent).To);
        }

        [Fact]
        public void Sms_to_an_activity_goes_to_its_users_of_the_sites_templates()
        {
            site.AddUser("student1", "Sam Student", "20000001", activity: "1x");
            site.AddUser("student2", "Sue Student", "20000002", activity: "1x");
            site.AddUser("student3", "Tom Other", "20000003", activity: "2y");
            // The activity's users are looked up through the site's templates, so template 1 is
            // registered here as 'Students'.
            site.Db.Execute("INSERT INTO ConfigurationTable (Number, Template) VALUES (1, 'Students');");
            var driver = new PageDriver("Popups/SendSMS.aspx");
            Global_asax.KeepLoggedInUser(driver.Session, site.Teacher());
            var selected = new DataTable();
            selected.Columns.Add("UserName");
            selected.Columns.Add("Type");
            // One selected row of type 'A', meaning the activity 1x, not a user.
            selected.Rows.Add("1x", "A");
            driver.Session["SelectedObjects"] = selected;
            var page = driver.Make<SendSMS>();
            page.Init_ResultView();
            int users = 0;
            driver.Run(() => users = ((Task<int>)PageDriver.Call(page, "MakeRecipientList")).GetAwaiter().GetResult());
            // Two recipients: the two users of 1x. The user in 2y is not included.
            Assert.Equal(2, users);

            // <Activity> is replaced by the activity's name, here 1x.
            Send(page, driver, "Class <Activity>: no lessons today");

            Assert.Equal(new[] { "20000001|Class 1x: no lessons today", "20000002|Class 1x: no lessons today" }, site.Gateway.Sent.Select(x => x.To + "|" + x.Message).OrderBy(x => x));
        }

        [Fact]
        public void Without_the_sms_licence_the_pop_up_refuses_with_the_licence_message()
        {
            Global_asax.WebSiteSettings[0].SMSLicense = false;
            var driver = new PageDriver("Popups/SendSMS.aspx");
            Global_asax.KeepLoggedInUser(driver.Session, site.Teacher());
            var page = driver.Make<SendSMS>();

            driver.Run(() => PageDriver.Call(page, "Page_Load", null, EventArgs.Empty));

            // Error number 6 goes into the session for the error page; the alert pop-up uses the
            // same number when its licence is missing. Nothing is kept under the page's own "dt/"
            // session key.
            Assert.Equal(new[] { "6" }, (string[])driver.Session["ErrorMessage"]);
            Assert.Null(driver.Session["dt/Popups/SendSMS.aspx"]);
        }

        [Fact]
        public void A_blank_message_is_not_sent()
        {
            site.AddUser("student1", "Sam Student", "20000001");

            var (page, driver) = OpenWithSelected("student1");
            // A text of only spaces counts as blank.
            Send(page, driver, "  ");

            Assert.Empty(site.Gateway.Sent);
            Assert.Equal("nothing_sent_since_the_message_is_blank", GetControl<System.Web.UI.WebControls.Label>(page, "SendSMSStatus").Text);
        }

        private static T GetControl<T>(object page, string name) =>
            (T)page.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(page);

        /// <summary>
        /// Fills a DataTable from the query, so the columns keep their database types and Status
        /// can be compared as int.
        /// </summary>
        private DataTable Query(string sql)
        {
            using (var connection = new SqlConnection("Data Source=" + site.Db.File))
            {
                connection.Open();
                var table = new DataTable();
                new SqlDataAdapter(new SqlCommand(sql, connection)).Fill(table);
                return table;
            }
        }
    }
}
