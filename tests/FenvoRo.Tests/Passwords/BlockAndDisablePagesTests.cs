/*
 * Checks that the internet-block and enable/disable pages show their search only to a user in the
 * groups a template grants for those jobs. The constructor seeds a template row that names the two
 * groups and switches on both licences on the loaded site. The Open helper gives each page a
 * hand-made master page holding home and back buttons. It then runs Page_Load, after which a test
 * reads the search grid's settings, the master's buttons or the redirect.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using ELDANOR.Data.Models;
using Xunit;

namespace FenvoRo.Tests
{
    // The internet-block and enable/disable-user pages: a user logged in through the log-in page, a member of a template's groups that
    // allow the job (ConfigurationTable.InternetBlockADGroup, DisableEnableADGroup), gets the search for it; one who is not is sent to the error page.
    [Collection("Global_asax")]
    public class BlockAndDisablePagesTests : IDisposable
    {
        private readonly AccountPages pages = new AccountPages(new WebSettings());

        public BlockAndDisablePagesTests()
        {
            pages.Db.Execute("INSERT INTO ConfigurationTable (Number, Template, InternetBlockADGroup, DisableEnableADGroup) VALUES (1, 'Students', 'Blockers', 'Disablers');");
            // The licences are set on the object LoadSite returns, so the pages must see this
            // object and not a copy.
            var site = pages.Db.LoadSite();
            site.InternetBlockLicense = site.DisableEnableLicense = true;
        }

        public void Dispose() => pages.Dispose();

        /// <summary>
        /// The master is set by reflection on the private masterPage field, so page.Master returns
        /// this object instead of loading Site.Master. Both buttons start hidden, so a visible one
        /// proves Page_Load showed it.
        /// </summary>
        private T Open<T>(Func<T> create, string path, UserVariables user) where T : Page
        {
            var master = new MasterPage();
            master.Controls.Add(new HtmlGenericControl("a") { ID = "home_button", Visible = false });
            master.Controls.Add(new HtmlGenericControl("a") { ID = "back_button", Visible = false });
            var page = pages.Open(create, user, path, p =>
            {
                p.MasterPageFile = "~/UserManagement/Site.Master";
                master.Page = p;
                typeof(Page).GetField("masterPage", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(p, master);
            });
            AccountPages.Run(page, "Page_Load");
            return page;
        }

        [Fact]
        public void A_user_with_the_jobs_groups_gets_the_search_for_blocking_and_for_disabling()
        {
            // The group names match the template row's InternetBlockADGroup and
            // DisableEnableADGroup.
            var user = pages.Db.LogIn("teacher1", "Blockers", "Disablers");

            var block = Open(() => new InternetBlock(), "FenvoRo/Default/InternetBlock/InternetBlock.aspx", user);
            var grid = AccountPages.Field<SearchResultControl>(block, "SearchResultCtl").dataBindGrid;
            Assert.Equal(Global_asax.PageIDs.InternetBlock, grid.PageID);
            Assert.Equal("Block", grid.TypeOfUser);
            Assert.True(block.Master.FindControl("back_button").Visible);

            var disable = Open(() => new EnableDisable(), "enabledisable/default.aspx", user);
            grid = AccountPages.Field<SearchResultControl>(disable, "SearchResultCtl").dataBindGrid;
            Assert.Equal(Global_asax.PageIDs.EnableDisable, grid.PageID);
            Assert.Equal("enabledisable", grid.TypeOfUser);
        }

        [Fact]
        public void A_user_without_the_jobs_groups_is_sent_to_the_error_page()
        {
            // student1 is in neither group.
            var user = pages.Db.LogIn("student1");

            var block = Open(() => new InternetBlock(), "FenvoRo/Default/InternetBlock/InternetBlock.aspx", user);
            Assert.Equal("/ErrorMessage.aspx", block.Response.RedirectLocation);
            // The grid stays null, so the search was never set up before the redirect.
            Assert.Null(AccountPages.Field<SearchResultControl>(block, "SearchResultCtl").dataBindGrid);

            var disable = Open(() => new EnableDisable(), "enabledisable/default.aspx", user);
            Assert.Equal("/ErrorMessage.aspx", disable.Response.RedirectLocation);
        }
    }
}
