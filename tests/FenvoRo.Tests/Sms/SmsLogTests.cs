/*
 * Tests the SMS log page and the modem's status callback against a fresh SmsSite's database. Rows
 * are seeded straight into SMSLog, and each test reads back the DataTable the page builds. Each
 * test gets its own site from the field initializer and disposes it. The Global_asax collection
 * keeps these tests from running in parallel with others that share that static state. OpenLog is
 * the common read path: it puts a user in the session, builds the page, and returns the table the
 * page left in the session.
 */
using System;
using System.Data;
using System.Linq;
using System.Web.UI.WebControls;
using ELDANOR.Common.SMS;
using Xunit;

namespace FenvoRo.Tests.Sms
{
    // The SMS log page (class SMSLog) and the modem's status callback that updates it (dalleFenModemNew.UpdateStatus).
    [Collection("Global_asax")]
    public class SmsLogTests : IDisposable
    {
        private readonly SmsSite site = new SmsSite();

        public void Dispose() => site.Dispose();

        /// <summary>
        /// Writes one SMSLog row with a fixed phone number and domain. WhenSubmitted is now minus
        /// daysAgo, formatted as yyyy-MM-dd HH:mm:ss, so a test can place a row inside or outside
        /// the page's log period.
        /// </summary>
        private void Log(string smsID, string from, string to, int status, int daysAgo, string message = "Hello")
        {
            site.Db.Execute("INSERT INTO SMSLog (SMS_ID, SendToPhone, SendToUserName, SendToDomain, SendFromUserName, SendFromDomain, Message, WhenSubmitted, Confidential, Status) VALUES ('"
                + smsID + "', '2000', '" + to + "', 'SCHOOL', '" + from + "', 'SCHOOL', '" + message + "', '" + DateTime.Now.AddDays(-daysAgo).ToString("yyyy-MM-dd HH:mm:ss") + "', 0, " + status + ");");
        }

        private DataTable OpenLog(ELDANOR.Data.Models.UserVariables user)
        {
            var driver = new PageDriver("SMSLog/SMSLog.aspx");
            driver.Session["UserVariables"] = user;
            var page = driver.Make<SMSLog>();
            page.CreateDataSource();
            // The page keeps its result in the session under "dt/" followed by its page path. The
            // cast assumes CreateDataSource has stored a DataTable there.
            return (DataTable)driver.Session["dt/SMSLog/SMSLog.aspx"];
        }

        [Fact]
        public void Log_shows_the_users_own_sms_of_the_log_period_newest_first_with_their_status()
        {
            // Row c, five days old, and row d, from another sender, are expected to be left out.
            // Row b, from today, comes before row a, from yesterday.
            Log("a", "teacher1", "student1", (int)SMSStatus.Sent, 1);
            Log("b", "teacher1", "student2", (int)SMSStatus.ERROR, 0);
            Log("c", "teacher1", "student3", (int)SMSStatus.Sent, 5);
            Log("d", "teacher2", "student1", (int)SMSStatus.Sent, 0);

            DataTable rows = OpenLog(site.Teacher());

            Assert.Equal(new[] { "b|student2|error__not_sent", "a|student1|sent" },
                rows.Rows.Cast<DataRow>().Select(r => r["SMS_ID"] + "|" + r["SendToUserName"] + "|" + r["Status"]));
        }

        [Fact]
        public void Log_shows_everybodys_sms_to_a_user_with_full_access()
        {
            Log("a", "teacher1", "student1", (int)SMSStatus.Sent, 0);
            Log("d", "teacher2", "student1", (int)SMSStatus.Sent, 0);
            var user = site.Teacher();
            user.SMSLogFullAccess = true;

            Assert.Equal(2, OpenLog(user).Rows.Count);
        }

        [Fact]
        public void Modem_status_callback_marks_an_sms_sent_or_failed()
        {
            Log("sms-7", "teacher1", "student1", (int)SMSStatus.Sent, 0);
            Log("sms-8", "teacher1", "student2", (int)SMSStatus.Sent, 0);
            // The driver for the service's path is built and thrown away, so only what its
            // constructor sets up matters to the UpdateStatus calls below.
            new PageDriver("FenvoRo/dalleFenModem/dalleFenModem.asmx");

            new dalleFenModemNew().UpdateStatus("<SMS><id>sms-7</id><status>0</status><sent>2026-01-02T10:00:00</sent></SMS>");
            new dalleFenModemNew().UpdateStatus("<SMS><id>sms-8</id><status>4</status></SMS>");

            DataTable rows = OpenLog(site.Teacher());
            var sent = rows.Rows.Cast<DataRow>().Single(r => (string)r["SMS_ID"] == "sms-7");
            Assert.Equal("sent", sent["Status"]);
            Assert.Equal(new DateTime(2026, 1, 2, 10, 0, 0), sent["WhenSent"]);
            Assert.Equal("error__not_sent", rows.Rows.Cast<DataRow>().Single(r => (string)r["SMS_ID"] == "sms-8")["Status"]);
        }
    }
}
