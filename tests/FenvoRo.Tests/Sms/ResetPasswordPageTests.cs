/*
 * Each test puts reset requests in the application's shared request list with Request, then
 * confirms them with Confirm, which opens the reset page in English with the request id in the
 * query string and runs its submit handler. The results are read from the status label, from the
 * SMS recorded by the site's gateway, and from the Students and SMSLog tables, queried directly
 * with Scalar. The Global_asax collection keeps xUnit from running these tests in parallel with
 * other tests that change the same global settings and lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web.UI.WebControls;
using ELDANOR.Common;
using ELDANOR.Common.SSO;
using Xunit;

namespace FenvoRo.Tests.Sms
{
    // Confirming a password reset asked for by SMS (/_/ResetPasswordPage.aspx?id=<request>): the user gets a new password, kept
    // where the site checks it, sent to his phone and logged; the request is used up; an unknown request changes nothing.
    [Collection("Global_asax")]
    public class ResetPasswordPageTests : IDisposable
    {
        private readonly SmsSite site = new SmsSite();

        public ResetPasswordPageTests()
        {
            // With the login source set to the database, the tests find the new password in
            // Students.InitialPassword.
            Global_asax.WebSiteSettings[0].UseLoginFrom = LoginFrom.Database;
            site.AddUser("student1", "Sam Student", "20000001");
            site.AddUser("student2", "Sue Student", "20000002");
        }

        public void Dispose() => site.Dispose();

        private string Confirm(Guid id)
        {
            var driver = new PageDriver("_/ResetPasswordPage.aspx", "id=" + id);
            driver.Session["LanguageID"] = LanguageTypes.en;
            var page = driver.Make<ResetPasswordPage>();
            driver.Run(() => PageDriver.Call(page, "btnSubmitRequest_Click", page, EventArgs.Empty));
            // The submit button is hidden after a success and after a failure alike, so each page
            // can be confirmed only once.
            Assert.False(((Button)page.FindControl("btnSubmitRequest")).Visible);
            return ((Label)page.FindControl("lblStatus")).Text;
        }

        /// <summary>
        /// Blocks on the asynchronous AddRequest and returns the id that Confirm puts in the URL.
        /// The domain and the record type list are the same for every request.
        /// </summary>
        private Guid Request(string userName, string phone) =>
            Global_asax.SMS_RequestPasswordList.AddRequest(userName, phone, "SCHOOL", LanguageTypes.en, new List<SMSActions.RecordType> { SMSActions.RecordType.Students }).GetAwaiter().GetResult().Guid;

        [Fact]
        public void Two_users_confirming_their_requests_get_a_new_password_by_sms()
        {
            string done = Confirm(Request("student1", "20000001"));
            // Both confirmations must give the same status text, so the second one succeeds
            // exactly as the first.
            Assert.Equal(done, Confirm(Request("student2", "20000002")));
            Assert.DoesNotContain("Error", done);

            Assert.Equal(2, site.Gateway.Sent.Count);
            foreach (var (user, phone) in new[] { ("student1", "20000001"), ("student2", "20000002") })
            {
                var sms = site.Gateway.Sent.Single(x => x.To == phone);
                // The SMS carries the user name and the password on two lines, and \r? accepts
                // both line endings.
                Match m = Regex.Match(sms.Message, "^Username: " + user + "\r?\nPassword: (\\S+)$");
                Assert.True(m.Success, sms.Message);
                string password = m.Groups[1].Value;
                // Ten letters and digits with at least one upper-case letter, one lower-case
                // letter and one digit, for example 'aB3dE5fG7h'.
                Assert.Matches("^(?=.*[A-Z])(?=.*[a-z])(?=.*[0-9])[A-Za-z0-9]{10}$", password);
                Assert.Equal(password, Scalar("Select InitialPassword From Students Where Studienr = '" + user + "'"));
            }
            // Both sends are logged as confidential under the sender name 'Reset password'.
            // Convert.ToInt64 accepts whatever integer type COUNT comes back as.
            Assert.Equal(2L, Convert.ToInt64(Scalar("Select Count(*) From SMSLog Where Confidential = 1 And SendFromUserName = 'Reset password'")));
        }

        [Fact]
        public void A_request_used_up_or_unknown_is_not_found_and_changes_nothing()
        {
            Guid id = Request("student1", "20000001");
            // The first confirmation uses the request up. The password it sets is saved so the
            // test can show that later attempts leave it unchanged.
            Confirm(id);
            string before = Convert.ToString(Scalar("Select InitialPassword From Students Where Studienr = 'student1'"));

            Assert.Equal("Error. Could not find your request, please try again!", Confirm(id));
            Assert.Equal("Error. Could not find your request, please try again!", Confirm(Guid.NewGuid()));
            // The only SMS is the one from the first confirmation.
            Assert.Single(site.Gateway.Sent);
            Assert.Equal(before, Scalar("Select InitialPassword From Students Where Studienr = 'student1'"));
        }

        private object Scalar(string sql)
        {
            using (var connection = new Microsoft.Data.SqlClient.SqlConnection("Data Source=" + site.Db.File))
            {
                connection.Open();
                return new Microsoft.Data.SqlClient.SqlCommand(sql, connection).ExecuteScalar();
            }
        }
    }
}
