/*
 * Drives the mobile-number page through its server-side handlers on a new SMS site, then checks
 * the stored number, the SMS recorded by the site's gateway and the confirmation label. Each test
 * adds the user first and only then calls Open, because Page_Load reads what is already stored:
 * the deletion test finds the registered number in the text box before it clicks. Controls are
 * private fields of the page, so they are read and written through reflection with Get, and the
 * database is queried directly with Scalar.
 */
using System;
using System.Web.UI.WebControls;
using Microsoft.Data.SqlClient;
using Xunit;

namespace FenvoRo.Tests.Sms
{
    // Registering one's own mobile number for SMS (class RegisterCellNumber, /FenvoRo/RegisterCellNumber.aspx).
    [Collection("Global_asax")]
    public class RegisterCellNumberTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance of the class for each test, so each test gets its own site,
        /// database and gateway record, which Dispose releases.
        /// </summary>
        private readonly SmsSite site = new SmsSite();

        public void Dispose() => site.Dispose();

        private (RegisterCellNumber page, PageDriver driver) Open()
        {
            var driver = new PageDriver("FenvoRo/RegisterCellNumber.aspx");
            // The page acts for whatever user object is under the UserVariables session key, so
            // the teacher object is reused and renamed to student1, the user the tests add.
            var user = site.Teacher();
            user.UserName = "student1";
            driver.Session["UserVariables"] = user;
            // the site's welcome SMS as its settings row holds it
            site.Db.LoadSite("SMSWelComeMessageUS = 'Welcome to SMS from The School'").SMSLicense = true;
            // Page_Load runs before Open returns, so the text box already holds any stored number
            // and the SMS licence set just above is in force.
            var page = driver.Make<RegisterCellNumber>();
            driver.Run(() => PageDriver.Call(page, "Page_Load", null, EventArgs.Empty));
            return (page, driver);
        }

        /// <summary>
        /// Reads a non-public instance field of the page by name; if the name is wrong, GetField
        /// returns null and the GetValue call throws.
        /// </summary>
        private static T Get<T>(object page, string name) =>
            (T)page.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(page);

        private object Scalar(string sql)
        {
            // Opens a new connection to the site's database file for each query and returns the
            // first column of the first row, or null when no row matches.
            using (var connection = new SqlConnection("Data Source=" + site.Db.File))
            {
                connection.Open();
                return new SqlCommand(sql, connection).ExecuteScalar();
            }
        }

        [Fact]
        public void A_national_number_is_registered_and_welcomed_by_sms()
        {
            site.AddUser("student1", "Sam Student", null);
            var (page, driver) = Open();

            // The number is typed with a space, and the stored value '20000009' has no space.
            Get<TextBox>(page, "ChangeSMSEmailCellNumber").Text = "2000 0009";
            driver.Run(() => PageDriver.Call(page, "ChangeSMSEmailUpdateButton_Click", null, EventArgs.Empty));

            Assert.Equal("20000009", Scalar("Select PhoneNumber From ActivitiesSMSPhoneNumbers Where UserName = 'student1'"));
            Assert.Equal("20000009", Scalar("Select MobilePhone From Students Where Studienr = 'student1'"));
            var sms = Assert.Single(site.Gateway.Sent);
            // The welcome text is the one in the settings row loaded in Open, and it goes to the
            // number just registered.
            Assert.Equal("20000009|Welcome to SMS from The School", sms.To + "|" + sms.Message);
            Assert.Equal("you_will_receive_an_sms_confirmation", Get<Label>(page, "ConfirmText").Text);
        }

        [Fact]
        public void A_number_of_the_wrong_length_is_refused()
        {
            site.AddUser("student1", "Sam Student", null);
            var (page, driver) = Open();

            // Four digits where eight are required, so the page refuses it.
            Get<TextBox>(page, "ChangeSMSEmailCellNumber").Text = "2000";
            driver.Run(() => PageDriver.Call(page, "ChangeSMSEmailUpdateButton_Click", null, EventArgs.Empty));

            Assert.Equal("the_mobile_number_must_have8digits", Get<Label>(page, "ConfirmText").Text);
            // Null here means no row exists at all, not an empty number.
            Assert.Null(Scalar("Select PhoneNumber From ActivitiesSMSPhoneNumbers Where UserName = 'student1'"));
            Assert.Empty(site.Gateway.Sent);
        }

        [Fact]
        public void Deleting_the_number_clears_it_and_confirms_by_sms()
        {
            site.AddUser("student1", "Sam Student", "20000009");
            // Register stores the number in the SMS phone table, so the page opens with it already
            // filled in.
            site.Register("student1", "20000009");
            var (page, driver) = Open();
            Assert.Equal("20000009", Get<TextBox>(page, "ChangeSMSEmailCellNumber").Text);

            driver.Run(() => PageDriver.Call(page, "ChangeSMSEmailRemoveButton_Click", null, EventArgs.Empty));

            // The row is kept with an empty number: Scalar returns "" rather than the null it
            // gives for a missing row.
            Assert.Equal("", Scalar("Select PhoneNumber From ActivitiesSMSPhoneNumbers Where UserName = 'student1'"));
            Assert.Equal("You no longer subscripe to SMS services from ", Assert.Single(site.Gateway.Sent).Message);
        }
    }
}
