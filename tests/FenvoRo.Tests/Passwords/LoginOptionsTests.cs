/*
 * Tests a global administrator's login-options page against settings row 1, seeded with only forms
 * log-in enabled. Open builds the page and fills in the two authentication choices and the two
 * expiry choices. Page_Load reads the row into the controls, btbSetAuth_Click writes them back,
 * and btnCreateKey_Click makes a dashboard key and binds the key list. A user without GlobalAdmin
 * is redirected, and the key list stays unbound.
 */
using System;
using System.Collections.Generic;
using System.Web.UI.WebControls;
using ELDANOR.Data.Models;
using Xunit;

namespace FenvoRo.Tests
{
    // A global administrator's login options (LoginOptions): the site's log-in methods saved, dashboard API keys made.
    [Collection("Global_asax")]
    public class LoginOptionsTests : IDisposable
    {
        /// <summary>
        /// Row 1 is the settings row the page reads and updates.
        /// </summary>
        private readonly AccountPages pages = new AccountPages(new WebSettings { UMSWebGeneralSettings_ID = 1 });

        public LoginOptionsTests()
        {
            // Forms is on while Windows and both display flags are off, so every change the test
            // makes can be seen.
            pages.Db.Execute("INSERT INTO UMSWebGeneralSettings (ID, Auth_Forms, Auth_WIA, ShowRememberMe, ShowLogoOnLogin) VALUES (1, 1, 0, 0, 0);");
        }

        public void Dispose() => pages.Dispose();

        private LoginOptions Open(UserVariables user) => pages.Open(() => new LoginOptions(), user, "UMSWeb/LoginOptions.aspx", p =>
        {
            var auth = AccountPages.Field<CheckBoxList>(p, "chkAuth");
            auth.Items.Add("Forms");
            auth.Items.Add("Windows");
            // The expiry values are in days. With no item chosen, a DropDownList selects its first
            // item, 30, and the new key's expiry follows from that.
            var expires = AccountPages.Field<DropDownList>(p, "ddlExpires");
            expires.Items.Add(new ListItem("30", "30"));
            expires.Items.Add(new ListItem("-", "0"));
        });

        [Fact]
        public void The_log_in_methods_are_saved_and_a_dashboard_key_is_made_for_the_administrator()
        {
            var page = Open(new UserVariables { UserName = "admin1", GlobalAdmin = true });
            AccountPages.Run(page, "Page_Load");
            // Forms is ticked because the seeded row has Auth_Forms = 1.
            Assert.True(AccountPages.Field<CheckBoxList>(page, "chkAuth").Items.FindByText("Forms").Selected);

            AccountPages.Field<CheckBoxList>(page, "chkAuth").Items.FindByText("Windows").Selected = true;
            AccountPages.Field<CheckBox>(page, "chkSetRememberMe").Checked = true;
            AccountPages.Field<CheckBox>(page, "chkShowLogoOnLogin").Checked = false;
            AccountPages.Run(page, "btbSetAuth_Click");
            // Exactly one row now has both methods and remember-me on and the logo off.
            Assert.Equal(1L, Convert.ToInt64(pages.Scalar("SELECT COUNT(*) FROM UMSWebGeneralSettings WHERE Auth_Forms = 1 AND Auth_WIA = 1 AND ShowRememberMe = 1 AND ShowLogoOnLogin = 0")));

            AccountPages.Field<TextBox>(page, "txtUMSDashboardDescription").Text = "Wall screen";
            AccountPages.Run(page, "btnCreateKey_Click");
            // The repeater is bound to a DashboardKeys list that holds only the new key.
            var keys = Assert.IsType<List<DashboardKeys>>(AccountPages.Field<Repeater>(page, "DashboardClientKeys").DataSource);
            var key = Assert.Single(keys);
            Assert.Equal("Wall screen", key.Description);
            Assert.Equal("admin1", key.CreatedBy);
            // The expiry is the date 30 days from now, taken from the default expiry choice.
            Assert.Equal(DateTime.Now.AddDays(30).Date, key.ExpirationDate);
            Assert.Equal(32, key.Key.Length);
        }

        [Fact]
        public void A_user_who_is_not_global_administrator_is_sent_on_without_the_options()
        {
            var page = Open(new UserVariables { UserName = "teacher1" });
            AccountPages.Run(page, "Page_Load");

            // A user without GlobalAdmin is sent to the logged-in default page, and the key list
            // is never bound.
            Assert.Equal("/LoggedIn/Default.aspx", page.Response.RedirectLocation);
            Assert.Null(AccountPages.Field<Repeater>(page, "DashboardClientKeys").DataSource);
        }
    }
}
