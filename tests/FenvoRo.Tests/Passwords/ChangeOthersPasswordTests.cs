/*
 * Drives the ChangeOthersPassword page in process through AccountPages. The constructor adds one
 * template, Students, with Helpdesk as its change-password group, and turns the licence on for the
 * loaded site. Each test logs a user in, and Open builds the page with a master page, runs
 * Page_Load and returns it. The tests then check either the search grid or the redirect.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using ELDANOR.Data.Models;
using Xunit;

namespace FenvoRo.Tests
{
    // Resetting other users' passwords (ChangeOthersPassword): a member of a template's change-password group (ConfigurationTable.CSPADGroup),
    // logged in through the log-in page, on a site with the licence gets
    // the search for the users whose password he may reset; one without those groups, or on a site without the licence, is refused.
    [Collection("Global_asax")]
    public class ChangeOthersPasswordTests : IDisposable
    {
        private readonly AccountPages pages = new AccountPages(new WebSettings());

        public ChangeOthersPasswordTests()
        {
            pages.Db.Execute("INSERT INTO ConfigurationTable (Number, Template, CSPADGroup) VALUES (1, 'Students', 'Helpdesk');");
            pages.Db.LoadSite().CSPLicense = true;
        }

        public void Dispose() => pages.Dispose();

        /// <summary>
        /// Open gives the page a MasterPage that holds hidden home_button and back_button anchors.
        /// Reflection puts it into Page's private masterPage field, so page.Master and the page's
        /// work on those controls resolve without a real master file.
        /// </summary>
        private ChangeOthersPassword Open(UserVariables user)
        {
            var master = new MasterPage();
            master.Controls.Add(new HtmlGenericControl("a") { ID = "home_button", Visible = false });
            master.Controls.Add(new HtmlGenericControl("a") { ID = "back_button", Visible = false });
            var page = pages.Open(() => new ChangeOthersPassword(), user, "COP/default.aspx", p =>
            {
                p.MasterPageFile = "~/UserManagement/Site.Master";
                master.Page = p;
                typeof(Page).GetField("masterPage", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(p, master);
            });
            AccountPages.Run(page, "Page_Load");
            return page;
        }

        [Fact]
        public void Two_users_with_change_password_groups_get_the_search_for_it()
        {
            foreach (string name in new[] { "teacher1", "teacher2" })
            {
                var page = Open(pages.Db.LogIn(name, "Helpdesk"));
                // dataBindGrid is the grid that Page_Load set up on the search control. Both users
                // are in Helpdesk, so each must get the COP page id, the "Cop" user type and the
                // reset_password title.
                var grid = AccountPages.Field<SearchResultControl>(page, "SearchResultCtl").dataBindGrid;
                Assert.Equal(Global_asax.PageIDs.COP, grid.PageID);
                Assert.Equal("Cop", grid.TypeOfUser);
                Assert.Equal("reset_password", page.Master.Page.Title);
            }
        }

        [Fact]
        public void A_user_without_change_password_groups_and_a_site_without_the_licence_send_to_the_error_page()
        {
            var page = Open(pages.Db.LogIn("student1"));
            Assert.Equal("/ErrorMessage.aspx", page.Response.RedirectLocation);
            // A refused user leaves the grid unset, so the search is never bound.
            Assert.Null(AccountPages.Field<SearchResultControl>(page, "SearchResultCtl").dataBindGrid);

            // With the licence off on the first entry of Global_asax.WebSiteSettings, even a
            // Helpdesk member is sent to the error page, so the licence is checked apart from the
            // group.
            Global_asax.WebSiteSettings[0].CSPLicense = false;
            page = Open(pages.Db.LogIn("teacher1", "Helpdesk"));
            Assert.Equal("/ErrorMessage.aspx", page.Response.RedirectLocation);
        }
    }
}
