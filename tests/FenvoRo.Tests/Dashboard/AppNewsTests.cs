/*
 * Runs the app news editor page through its handlers as a request would, and then reads the
 * AppNews tables to check what was stored. Each test shares one AccountPages and its database.
 * Open loads the page for a user. Write fills the four fields on a freshly opened page and runs
 * the save handler. The tests then run PreRender, the dropdown handler or the delete handler in
 * the order a postback would.
 */
using System;
using System.Linq;
using System.Web.UI.WebControls;
using ELDANOR.Data.Models;
using Xunit;

namespace FenvoRo.Tests.Dashboard
{
    // The app news editor (/C/Projects/FenvoRo/App/APPNews.aspx): news written with their publishing period, shown again,
    // their recipients listed and deleted; for employees of a site with the app licence.
    [Collection("Global_asax")]
    public class AppNewsTests : IDisposable
    {
        /// <summary>
        /// The app licence is switched on here. Since xUnit makes a new class instance for every
        /// test, each test gets its own AccountPages and database, disposed after the test.
        /// </summary>
        private readonly AccountPages pages = new AccountPages(new WebSettings { AppBasicLicense = true });

        /// <summary>
        /// Runs before every test. CreateDirectory does nothing when the folder already exists.
        /// </summary>
        public AppNewsTests()
        {
            // the site's folder of the news pictures, as the site is laid out
            System.IO.Directory.CreateDirectory(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "App", "NewsPictures", "tmp"));
        }

        public void Dispose() => pages.Dispose();

        /// <summary>
        /// The defaults sign in an employee "t1", the user the tests' SQL filters on. Page_Load
        /// runs once per call, so every call is a new opening of the editor.
        /// </summary>
        private APPNews_new Open(string userType = "employee", string userName = "t1")
        {
            var page = pages.Open(() => new APPNews_new(), new UserVariables { UserName = userName, UserType = userType }, "App/APPNews.aspx");
            // The page is given its user and request path before Page_Load runs.
            PageRequest.Give(page, "/C/Projects/FenvoRo/App/APPNews.aspx");
            AccountPages.Run(page, "Page_Load");
            return page;
        }

        /// <summary>
        /// Every Write opens its own page, so two writes are two openings by t1, not one page saved
        /// twice. The page is returned so a test can read its error labels.
        /// </summary>
        private APPNews_new Write(string title, string text, string start, string end)
        {
            var page = Open();
            AccountPages.Field<TextBox>(page, "NewsTitel").Text = title;
            AccountPages.Field<TextBox>(page, "MessageText").Text = text;
            AccountPages.Field<TextBox>(page, "StartDate").Text = start;
            AccountPages.Field<TextBox>(page, "EndDate").Text = end;
            AccountPages.Run(page, "APPNewsUpdateButton_Click");
            return page;
        }

        /// <summary>
        /// Today moved by the given days, written day-month-year with dashes. Day(5) is five days
        /// ahead. The second test shows that a date with slashes is refused.
        /// </summary>
        private static string Day(int days) => DateTime.Today.AddDays(days).ToString("dd-MM-yyyy");

        [Fact]
        public void Two_news_are_written_shown_again_with_their_recipients_and_one_is_deleted()
        {
            Write("Closed Friday", "The school is closed\nall day", Day(0), Day(5));
            Write("Sports day", "Bring shoes", Day(1), Day(10));
            // Both saves end as published rows of t1. The newline in the text is stored as an HTML
            // break.
            Assert.Equal(2L, Convert.ToInt64(pages.Scalar("SELECT COUNT(*) FROM AppNews WHERE Published = 1 AND EditedByUserName = 't1'")));
            Assert.Equal("The school is closed<br />all day", pages.Scalar("SELECT Description FROM AppNews WHERE Title = 'Closed Friday'"));
            // Only the second news gets a recipient row.
            pages.Db.Execute("INSERT INTO AppNews_Recipients (AppNews_ID, Activity) SELECT ID, '1a' FROM AppNews WHERE Title = 'Sports day';");

            var page = Open();
            AccountPages.Run(page, "APPNews_new_PreRender");
            var news = AccountPages.Field<DropDownList>(page, "NewsDropDown");
            // The first entry is the choice to write a new news, and the titles follow in the
            // order written. With that first entry selected, the recipients list shows only
            // all_users.
            Assert.Equal(new[] { "create_new", "Closed Friday", "Sports day" }, news.Items.Cast<ListItem>().Select(i => i.Text));
            Assert.Equal(new[] { "all_users" }, AccountPages.Field<ListBox>(page, "RecipientsListbox").Items.Cast<ListItem>().Select(i => i.Text));

            // Index 2 is "Sports day". The change handler loads it and PreRender fills the
            // recipients, so its one activity "1a" replaces all_users.
            news.SelectedIndex = 2;
            AccountPages.Run(page, "NewsDropDown_SelectedIndexChanged");
            AccountPages.Run(page, "APPNews_new_PreRender");
            Assert.Equal("Bring shoes", AccountPages.Field<TextBox>(page, "MessageText").Text);
            Assert.Equal(Day(10), AccountPages.Field<TextBox>(page, "EndDate").Text);
            Assert.Equal(new[] { "1a" }, AccountPages.Field<ListBox>(page, "RecipientsListbox").Items.Cast<ListItem>().Select(i => i.Text));

            AccountPages.Run(page, "APPNewsDeleteButton_Click");
            Assert.Equal("the_news_has_been_deleted", AccountPages.Field<Label>(page, "lblErrorMessage").Text);
            // A fresh opening reads the list again. Skip(1) drops the create_new entry, so only
            // the news that was not deleted is left.
            Assert.Equal(new[] { "Closed Friday" }, AccountPages.Field<DropDownList>(Open(), "NewsDropDown").Items.Cast<ListItem>().Skip(1).Select(i => i.Text));
        }

        [Fact]
        public void A_news_with_a_wrong_date_or_without_a_title_is_refused_and_drafts_without_a_title_are_cleaned_up()
        {
            // The date uses slashes instead of dashes. This error goes to the header label, not
            // the message label.
            var wrongDate = Write("Closed Friday", "Closed", "31/12/2026", Day(5));
            Assert.Equal("Wrong date format", AccountPages.Field<Label>(wrongDate, "lblErrorHeader").Text);

            var noTitle = Write("", "Closed", Day(0), Day(5));
            Assert.Equal("all_fields_must_completed", AccountPages.Field<Label>(noTitle, "lblErrorMessage").Text);

            // each opening starts a draft; the drafts left without a title go at the next opening
            Open();
            // Three openings ran: the two writes and this one. Only the last opening's untitled
            // draft remains, so the refused save with a title left no titled row behind.
            Assert.Equal(1L, Convert.ToInt64(pages.Scalar("SELECT COUNT(*) FROM AppNews")));
            Assert.Equal("", pages.Scalar("SELECT Title FROM AppNews"));
        }

        [Fact]
        public void A_news_being_written_is_saved_though_a_colleague_opens_the_editor_meanwhile()
        {
            // t1 opens first, so its untitled draft already exists when t2's opening clears drafts
            // without a title. The save must still end as one published row.
            var page = Open();
            Open(userName: "t2");
            AccountPages.Field<TextBox>(page, "NewsTitel").Text = "Sports day";
            AccountPages.Field<TextBox>(page, "MessageText").Text = "Bring shoes";
            AccountPages.Field<TextBox>(page, "StartDate").Text = Day(1);
            AccountPages.Field<TextBox>(page, "EndDate").Text = Day(10);
            AccountPages.Run(page, "APPNewsUpdateButton_Click");
            Assert.Equal("Bring shoes", pages.Scalar("SELECT Description FROM AppNews WHERE Title = 'Sports day' AND Published = 1"));
        }

        [Fact]
        public void A_student_is_refused()
        {
            // A student gets an error in the session instead of the editor, and no draft row is
            // made.
            var page = Open("student");
            Assert.Equal(new[] { "23" }, (string[])page.Session["ErrorMessage"]);
            Assert.Equal(0L, Convert.ToInt64(pages.Scalar("SELECT COUNT(*) FROM AppNews")));
        }
    }
}
