/*
 * Opens the internet-block page with users chosen in the session and clicks OK with a planned day
 * and time. It then checks the InternetBlock rows the page writes, or that none are written when
 * the day is missing. The constructor seeds one template whose block settings and blocker group
 * the planned blocks are checked against. Open must run before PlanAndClick, because Page_Load
 * reads the selection from the session.
 */
using System;
using System.Data;
using System.Linq;
using System.Web.UI.WebControls;
using ELDANOR.Data.Models;
using Telerik.Web.UI;
using Xunit;

namespace FenvoRo.Tests
{
    // Blocking the internet of the users selected on the internet-block page (/popups/wwwblock.aspx, class WWWBlock): the
    // selection is listed, and a block planned for a day and time is kept for each user with his template's block group. The user who
    // blocks, logged in through the log-in page, is a member of the template's group that may block its users (ConfigurationTable.InternetBlockADGroup).
    [Collection("Global_asax")]
    public class WWWBlockTests : IDisposable
    {
        private readonly AccountPages pages = new AccountPages(new WebSettings());
        private readonly UserVariables user;

        public WWWBlockTests()
        {
            // Template 1 links to the InternetBlockSettings row with group NoInternet and names
            // Blockers as the group that may block. Both students belong to template 1, so each
            // block is expected to carry NoInternet.
            pages.Db.Execute("INSERT INTO InternetBlockSettings (PutInADGroup) VALUES ('NoInternet');" +
                             "INSERT INTO ConfigurationTable (Number, Template, FQDNAddUser, InternetBlockSettings_ID, InternetBlockADGroup) VALUES (1, 'Students', 'school.test', 1, 'Blockers');" +
                             "INSERT INTO Students (Studienr, UserDomain, UserTypes_ID, PrimaryTemplateNumber, TemplateNumber) VALUES ('anna1', 'SCHOOL', 2, 1, 1);" +
                             "INSERT INTO Students (Studienr, UserDomain, UserTypes_ID, PrimaryTemplateNumber, TemplateNumber) VALUES ('bo2', 'SCHOOL', 2, 1, 1);");
            // Without the site's internet-block licence the page is not expected to offer
            // blocking.
            pages.Db.LoadSite().InternetBlockLicense = true;
            // teacher1 is made a member of Blockers, the template's InternetBlockADGroup.
            user = pages.Db.LogIn("teacher1", "Blockers");
        }

        public void Dispose() => pages.Dispose();

        private WWWBlock Open(params string[] userNames)
        {
            var selected = Global_asax.Init_ResultView();
            // Each chosen user is one row of the result view, holding login, display name and "S".
            foreach (string userName in userNames) selected.Rows.Add(userName, userName + " Name", "S");
            var page = pages.Open(() => new WWWBlock(), user, "popups/wwwblock.aspx");
            // The selection must be in the session before Page_Load runs, since the page lists it
            // there.
            page.Session["SelectedObjects"] = selected;
            AccountPages.Run(page, "Page_Load");
            return page;
        }

        private void PlanAndClick(WWWBlock page, DateTime? day)
        {
            // Planning is chosen over "next minutes", so the page reads the date picker and the
            // two time pickers.
            AccountPages.Field<RadioButton>(page, "BlockNextMinutesSection").Checked = false;
            AccountPages.Field<RadioButton>(page, "BlockPlanningSection").Checked = true;
            AccountPages.Field<RadDatePicker>(page, "radStartDate").SelectedDate = day;
            // From 09:00 to 10:30 on the chosen day; a null day is left for the refusal test.
            AccountPages.Field<RadTimePicker>(page, "RadBlockStartTime").SelectedTime = new TimeSpan(9, 0, 0);
            AccountPages.Field<RadTimePicker>(page, "RadBlockEndTime").SelectedTime = new TimeSpan(10, 30, 0);
            AccountPages.Run(page, "OKButton_Click");
        }

        [Fact]
        public void A_block_planned_for_two_users_is_kept_for_each_with_his_block_group()
        {
            var page = Open("anna1", "bo2");
            Assert.Equal("you_have_selected 2users", AccountPages.Field<Label>(page, "HeaderLbl").Text);

            // Tomorrow at 09:00 becomes BlockFrom, and tomorrow plus 10.5 hours (10:30) becomes
            // BlockTo.
            DateTime tomorrow = DateTime.Today.AddDays(1);
            PlanAndClick(page, tomorrow);

            var blocks = new DataTable();
            // The rows are read straight from the table, ordered by UserName, so they can be
            // compared with the two logins in order.
            using (var connection = new Microsoft.Data.SqlClient.SqlConnection("Data Source=" + pages.Db.File))
            {
                connection.Open();
                new Microsoft.Data.SqlClient.SqlDataAdapter(new Microsoft.Data.SqlClient.SqlCommand("Select UserName, BlockFrom, BlockTo, ByUserName, PutInADGroup, Old From InternetBlock Order By UserName", connection)).Fill(blocks);
            }
            Assert.Equal(new[] { "anna1", "bo2" }, blocks.Rows.Cast<DataRow>().Select(r => (string)r["UserName"]));
            foreach (DataRow row in blocks.Rows)
            {
                Assert.Equal(tomorrow.AddHours(9), row["BlockFrom"]);
                Assert.Equal(tomorrow.AddHours(10.5), row["BlockTo"]);
                Assert.Equal("teacher1", row["ByUserName"]);
                // Taken from the InternetBlockSettings row that template 1 links to.
                Assert.Equal("NoInternet", row["PutInADGroup"]);
                Assert.Equal(false, row["Old"]);
            }
        }

        [Fact]
        public void A_planned_block_without_a_day_is_refused_and_nothing_is_kept()
        {
            var page = Open("anna1");
            PlanAndClick(page, null);
            // With no date the page shows this message and writes no row, so the count stays 0.
            Assert.Equal("Den indtastede dato kunne ikke fortolkes korrekt. Prøv igen!", AccountPages.Field<Label>(page, "NoneSelectedTextLbl").Text);
            Assert.Equal(0L, Convert.ToInt64(pages.Scalar("Select Count(*) From InternetBlock")));
        }
    }
}
