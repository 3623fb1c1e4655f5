using System;
using System.Data;
using System.Linq;
using System.Web.UI.WebControls;
using Microsoft.Data.SqlClient;
using Xunit;

namespace FenvoRo.Tests.Sms
{
    // The SMS subscription pop-up (class SMSAbonnement, /SMSAbonnement.aspx) of a student logged in through the log-in page, on a site
    // whose settings offer the school's news (UMSWebGeneralSettings.Subscription_ShowNews): the choices are saved and confirmed by SMS.
    [Collection("Global_asax")]
    public class SubscriptionTests : IDisposable
    {
        private readonly SmsSite site = new SmsSite();

        public void Dispose() => site.Dispose();

        private (SMSAbonnement page, PageDriver driver) Open()
        {
            var driver = new PageDriver("SMSAbonnement.aspx");
            var settings = site.Db.LoadSite("Subscription_ShowNews = 1");
            // The settings loaded with the news filter also get both SMS licences switched on.
            settings.SMSLicense = settings.SMSSubscriptionLicense = true;
            driver.Session["UserVariables"] = site.Db.LogIn("student1");
            var page = driver.Make<SMSAbonnement>();
            Get<DropDownList>(page, "SMSSkemaupSubscriptionHoursbeforeDropdown").Items.AddRange(new[] { new ListItem("1"), new ListItem("2") });
            driver.Run(() => PageDriver.Call(page, "Page_Load", null, EventArgs.Empty));
            return (page, driver);
        }

        private static T Get<T>(object page, string name) =>
            (T)page.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(page);

        /// <summary>
        /// Opens a new connection to the test database file for each query. It returns the first
        /// column of the first row, or null when there is no row.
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
        public void Subscribing_saves_the_choices_and_confirms_them_by_sms()
        {
            site.AddUser("student1", "Sam Student", "20000001");
            site.Register("student1", "20000001");
            var (page, driver) = Open();
            Assert.Equal("20000001", Get<Label>(page, "CurrentSMSNumber").Text);

            Get<CheckBox>(page, "NewsCheckBox").Checked = true;
            driver.Run(() => PageDriver.Call(page, "SMSSubcriptionUpdateButton_Click", null, EventArgs.Empty));

            // The bit column SubNews comes back as a bool, so it is compared with true.
            Assert.Equal(true, Scalar("Select SubNews From ActivitiesSMSPhoneNumbers Where UserName = 'student1'"));
            var sms = Assert.Single(site.Gateway.Sent);
            Assert.Equal("20000001", sms.To);
            // The confirmation puts each chosen service on its own line after the heading; only
            // the start of the message is checked.
            Assert.StartsWith("You are now signed up for the following SMS services:\r\ngeneral_news_from_the_school\r\n", sms.Message);
            // The gateway's reported id finds the SMSLog row, which records the sender name as SMS
            // Subscription.
            Assert.Equal("SMS Subscription", Scalar("Select SendFromUserName From SMSLog Where SMS_ID = '" + sms.Id + "'"));
            Assert.Equal("you_will_receive_a_confirmation_sms", Get<Label>(page, "ConfirmText").Text);
        }

        [Fact]
        public void Unsubscribing_from_everything_is_confirmed_by_the_removal_text()
        {
            site.AddUser("student1", "Sam Student", "20000001");
            site.Register("student1", "20000001");
            var (page, driver) = Open();

            // No box is ticked, so the update sends one message, and the assertion pins its whole
            // text.
            driver.Run(() => PageDriver.Call(page, "SMSSubcriptionUpdateButton_Click", null, EventArgs.Empty));

            Assert.Equal("You no longer subscripe to SMS services from ", Assert.Single(site.Gateway.Sent).Message);
        }

        [Fact]
        public void A_user_without_a_number_is_told_to_register_one_first()
        {
            site.AddUser("student1", "Sam Student", null);
            var (page, driver) = Open();

            // The no-number text is already shown after Page_Load, and pressing update afterwards
            // still sends nothing to the gateway.
            Assert.Equal("you_cannot_use_sms_subscription_before_you_have_registered_a_mobile_number", Get<Label>(page, "ConfirmText").Text);
            driver.Run(() => PageDriver.Call(page, "SMSSubcriptionUpdateButton_Click", null, EventArgs.Empty));
            Assert.Empty(site.Gateway.Sent);
        }
    }
}
