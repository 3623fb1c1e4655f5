/*
 * Tests the power-save statistics page with two settings, each with one saving made yesterday at
 * noon, opened in-process with a master page built in code. The loaded site row admits the group
 * Power-Savers, and the licence is set on those same settings. LogIn makes users inside or outside
 * that group. Page_Load sums the savings into three labels and builds one column series per
 * setting over the last twelve months.
 */
using System;
using System.Linq;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using ELDANOR.Common;
using ELDANOR.Data.Models;
using Telerik.Web.UI;
using Xunit;

namespace FenvoRo.Tests
{
    // The power-save statistics: the power, money and CO2 saved by each power-save setting, one chart series each; open to the members
    // of the site's power-save group (UMSWebGeneralSettings.PowersaveGroup), who log in through the log-in page.
    [Collection("Global_asax")]
    public class PowerSavePageTests : IDisposable
    {
        private readonly AccountPages pages = new AccountPages(new WebSettings());
        /// <summary>
        /// Yesterday lies in this month or the one before, so it is always within the twelve months
        /// charted.
        /// </summary>
        private readonly DateTime day = DateTime.Now.AddDays(-1);

        public PowerSavePageTests()
        {
            // PowerSaveLicense is set on the settings object that LoadSite returns.
            pages.Db.LoadSite("PowersaveGroup = 'Power-Savers'").PowerSaveLicense = true;
            pages.Db.Execute("INSERT INTO Powersave_Settings (description, average_watt, kwh_cost, co2_kwh) VALUES ('Classrooms', 100, 2, 500);" +
                             "INSERT INTO Powersave_Settings (description, average_watt, kwh_cost, co2_kwh) VALUES ('Library', 50, 3, 400);" +
                             "INSERT INTO Powersave_Savings (Powersave_Settings_ID, datetime, saved_seconds) VALUES (1, '" + day.ToString("yyyy-MM-dd 12:00:00") + "', 36000);" +
                             "INSERT INTO Powersave_Savings (Powersave_Settings_ID, datetime, saved_seconds) VALUES (2, '" + day.ToString("yyyy-MM-dd 12:00:00") + "', 72000);");
        }

        public void Dispose() => pages.Dispose();

        private PowerSave Open(UserVariables user)
        {
            var master = new MasterPage();
            var page = pages.Open(() => new PowerSave(), user, "PowerSave/Default.aspx", p =>
            {
                p.MasterPageFile = "~/UserManagement/Site.Master";
                // The master is tied to the page and stored in Page's private masterPage field, so
                // the page's Master is this instance.
                master.Page = p;
                typeof(Page).GetField("masterPage", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(p, master);
            });
            AccountPages.Run(page, "Page_Load");
            return page;
        }

        [Fact]
        public void A_member_of_the_sites_power_save_group_sees_the_savings_of_each_setting_summed_and_charted_by_month()
        {
            var page = Open(pages.Db.LogIn("admin1", "Power-Savers"));

            // Classrooms: 100 W for 36000 s is 1 kWh; Library: 50 W for 72000 s is 1 kWh. That
            // gives 2 kWh and 1*2 + 1*3 = 5 in money, and CO2 from 500 + 400 per kWh is shown as
            // 1.
            Assert.Equal("2", AccountPages.Field<Label>(page, "SavedkWh").Text);
            Assert.Equal("5", AccountPages.Field<Label>(page, "SavedAmount").Text);
            Assert.Equal("1", AccountPages.Field<Label>(page, "SavedCO2").Text);

            var series = AccountPages.Field<RadHtmlChart>(page, "PowerSaveGraph").PlotArea.Series.Cast<ColumnSeries>().ToList();
            Assert.Equal(new[] { "Classrooms", "Library" }, series.Select(s => s.Name));
            // Series items run oldest first, with index 11 for the current month; this finds the
            // index of yesterday's month, which is 11 when yesterday falls in this month.
            int month = Enumerable.Range(0, 12).Single(i => DateTime.Now.AddMonths(-(11 - i)).Month == day.Month);
            // Each month's value equals that setting's money: 1 kWh times 2 for Classrooms and
            // times 3 for Library.
            Assert.Equal(2m, series[0].SeriesItems[month].YValue);
            Assert.Equal(3m, series[1].SeriesItems[month].YValue);
            // A month six months away holds no saving.
            Assert.Equal(0m, series[0].SeriesItems[(month + 6) % 12].YValue);
        }

        [Fact]
        public void A_user_outside_the_sites_power_save_group_is_sent_to_the_error_page()
        {
            // teacher1 logs in without any group.
            var page = Open(pages.Db.LogIn("teacher1"));

            Assert.Equal("/ErrorMessage.aspx", page.Response.RedirectLocation);
            // The redirect comes before the labels are filled, so the kWh label stays empty.
            Assert.Equal("", AccountPages.Field<Label>(page, "SavedkWh").Text);
        }
    }
}
