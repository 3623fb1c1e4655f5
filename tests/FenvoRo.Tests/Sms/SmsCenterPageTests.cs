/*
 * Each test writes SMSLog rows with Log, opens the page as a given user with Open, and reads the
 * page's private fields through reflection. Open builds a master page holding hidden home_button
 * and back_button anchors and sets it into Page's private masterPage field, so Page_Load can run
 * without markup. The count shown covers only the logged-in sender's rows inside the log's days,
 * and a row with status -1 counts as not sent.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Xunit;

namespace FenvoRo.Tests.Sms
{
    // The "Send SMS" page (/FenvoRo/SMSCenter/SMS.aspx, class FenvoRo.SMSCenter.SMS): an employee gets the search for the
    // users to send to and the count of his SMS in the log's days, with a warning when some were not sent; a student is refused.
    [Collection("Global_asax")]
    public class SmsCenterPageTests : IDisposable
    {
        private readonly SmsSite site = new SmsSite();

        public void Dispose() => site.Dispose();

        /// <summary>
        /// The tests use status 0 for a sent SMS and -1 for one that was not sent. daysAgo moves
        /// WhenSubmitted back by whole days from now.
        /// </summary>
        private void Log(string smsID, string from, int status, int daysAgo) =>
            site.Db.Execute("INSERT INTO SMSLog (SMS_ID, SendToPhone, SendToUserName, SendToDomain, SendFromUserName, SendFromDomain, Message, WhenSubmitted, Confidential, Status) VALUES ('"
                + smsID + "', '2000', 'student1', 'SCHOOL', '" + from + "', 'SCHOOL', 'Hello', '" + DateTime.Now.AddDays(-daysAgo).ToString("yyyy-MM-dd HH:mm:ss") + "', 0, " + status + ");");

        private (SMSCenter.SMS page, PageDriver driver) Open(ELDANOR.Data.Models.UserVariables user)
        {
            var driver = new PageDriver("FenvoRo/SMSCenter/SMS.aspx");
            Global_asax.KeepLoggedInUser(driver.Session, user);
            var page = driver.Make<SMSCenter.SMS>();
            Control<HtmlTableCell>(page, "WarningCell").Visible = false; // as the markup has it
            var master = new MasterPage();
            master.Controls.Add(new HtmlGenericControl("a") { ID = "home_button", Visible = false });
            master.Controls.Add(new HtmlGenericControl("a") { ID = "back_button", Visible = false });
            page.MasterPageFile = "~/UserManagement/Site.Master";
            master.Page = page;
            // The master set here is the one the page sees, so it finds the two anchors on it.
            typeof(Page).GetField("masterPage", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(page, master);
            driver.Run(() => PageDriver.Call(page, "Page_Load", page, EventArgs.Empty));
            return (page, driver);
        }

        private static T Control<T>(object page, string name) =>
            (T)page.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(page);

        [Fact]
        public void An_employee_gets_the_search_for_sms_and_the_count_of_his_sms_in_the_logs_days()
        {
            // Rows from 0, 1 and 10 days ago for teacher1, plus one for teacher2. The count of 2
            // shows that the 10-day-old row and teacher2's row are both left out.
            Log("1", "teacher1", 0, 0);
            Log("2", "teacher1", 0, 1);
            Log("3", "teacher1", 0, 10);
            Log("4", "teacher2", 0, 0);

            var (page, _) = Open(site.Teacher());
            var grid = Control<SearchResultControl>(page, "SearchResultCtl").dataBindGrid;
            Assert.Equal(Global_asax.PageIDs.SMS, grid.PageID);
            Assert.Equal("SMS", grid.TypeOfUser);
            // The search grid is set up for SMS pages, with the shopping cart allowed.
            Assert.True(grid.AllowShoppingCart);
            Assert.Equal("<p>you_have_sent 2 sms_messages_within_the_past 2 days</p>", Control<Label>(page, "SMSstatus_text").Text);
            Assert.False(Control<HtmlTableCell>(page, "WarningCell").Visible);
        }

        [Fact]
        public void Sms_not_sent_give_a_warning_and_a_student_is_sent_to_the_error_page()
        {
            Log("1", "teacher1", 0, 0);
            // One sent row and one not sent, both from today.
            Log("2", "teacher1", -1, 0);

            var (page, _) = Open(site.Teacher());
            Assert.Equal("sms_warning", Control<Label>(page, "SMSHeader").Text);
            // The not-sent count and the heading take the place of the sent-count text.
            Assert.Equal("<p>1 sms_messages_have_not_been_sent_within_the_past_48_hours</p>", Control<Label>(page, "SMSstatus_text").Text);
            Assert.True(Control<HtmlTableCell>(page, "WarningCell").Visible);

            var student = site.Teacher();
            student.UserName = "student1";
            // The same user object, with the name and type changed to a student's.
            student.UserType = "student";
            var (refused, driver) = Open(student);
            Assert.Equal("/ErrorMessage.aspx", driver.Context.Response.RedirectLocation);
            // The student is redirected, and the search grid is never set up.
            Assert.Null(Control<SearchResultControl>(refused, "SearchResultCtl").dataBindGrid);
        }
    }
}
