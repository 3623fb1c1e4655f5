/*
 * Drives the welcome portal admin page built through AccountPages as a welcome administrator. Open
 * adds each control field of the page to its control tree, named after the field, and runs no
 * Page_Load. Tests call the click handlers in order: a portal is saved first, then pages are added
 * through the new-page dialog, and finally the active list's order is saved. The inserted system
 * pages and the site's licences decide which page kinds the dialog offers.
 */
using System;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using ELDANOR.Data.Models;
using Telerik.Web.UI;
using Xunit;

namespace FenvoRo.Tests.Dashboard
{
    // The welcome portal's admin (/ControlPanel/WelcomeModule.aspx): a portal made, pages added to it (a custom page and a
    // copy of a system page its licence allows) and put in the portal in order.
    [Collection("Global_asax")]
    public class WelcomeModuleAdminTests : IDisposable
    {
        /// <summary>
        /// The welcome and SMS subscription licences, with general settings 1 for pages copied to
        /// the site.
        /// </summary>
        private readonly AccountPages pages = new AccountPages(new WebSettings { WelcomeLicense = true, SMSSubscriptionLicense = true, UMSWebGeneralSettings_ID = 1 });

        public WelcomeModuleAdminTests()
        {
            // One system style, and two copy-only system pages: SMS subscription (type 1) and
            // Change password (type 4).
            pages.Db.Execute("INSERT INTO WelcomeStyles (Description, IsSystem, CSS, BackGroundImage) VALUES ('Standard', 1, '', '');"
                + "INSERT INTO WelcomePages (Description, HTML_DK, HTML_US, HTML_DE, PageType, IsSystem, AllowCopy, CopyOnly) VALUES "
                + "('SMS subscription', '<p>SMS</p>', '<p>SMS</p>', '', 1, 1, 1, 1), ('Change password', '', '', '', 4, 1, 1, 1);");
        }

        public void Dispose() => pages.Dispose();

        private FenvoRo.WelcomeModule.WelcomeModule Open(Action<FenvoRo.WelcomeModule.WelcomeModule> setup = null)
        {
            var page = pages.Open(() => new FenvoRo.WelcomeModule.WelcomeModule(), new UserVariables { UserName = "admin1", UserType = "employee", WelcomeAdmin = true }, "ControlPanel/WelcomeModule.aspx");
            page.Page = page;
            page.ClientIDMode = ClientIDMode.AutoID;
            foreach (var field in page.GetType().GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
            {
                if (field.GetValue(page) is Control control)
                {
                    control.ID = field.Name;
                    page.Controls.Add(control);
                }
            }
            AccountPages.Field<UpdatePanel>(page, "ErrorUpdatePanel").UpdateMode = UpdatePanelUpdateMode.Conditional;
            setup?.Invoke(page);
            return page;
        }

        private static T F<T>(object page, string name) => AccountPages.Field<T>(page, name);

        /// <summary>
        /// btnAdd_Click fills the kinds drop-down, which is then set by its text; a missing kind
        /// gives index -1.
        /// </summary>
        private void AddPage(FenvoRo.WelcomeModule.WelcomeModule page, string kind, string headline)
        {
            AccountPages.Run(page, "btnAdd_Click");
            var kinds = F<RadDropDownList>(page, "ddlNewPages");
            kinds.SelectedIndex = kinds.Items.Cast<DropDownListItem>().ToList().FindIndex(i => i.Text == kind);
            F<TextBox>(page, "txtHeadline").Text = headline;
            AccountPages.Run(page, "btnAddOK_Click");
        }

        [Fact]
        public void A_portal_is_made_and_a_custom_page_and_a_copy_of_a_system_page_are_put_in_it_in_order()
        {
            var page = Open();
            F<TextBox>(page, "txtPortalDescription").Text = "New students";
            AccountPages.Run(page, "btnAddSetting_Click");
            // The new portal is saved, listed, and given style 1, the system style.
            Assert.Equal("Gemt", F<Label>(page, "lblErrorHeadline").Text);
            Assert.Equal(new[] { "New students" }, F<RadDropDownList>(page, "ddlSettings").Items.Cast<DropDownListItem>().Select(i => i.Text));
            Assert.Equal("New students:1", pages.Scalar("SELECT Description || ':' || IFNULL(WelcomeStyles_ID, '-') FROM WelcomeSettings"));

            AddPage(page, "Custom HTML", "House rules");
            AddPage(page, "SMS subscription", "Get our SMS");
            // The copy keeps the system page's type 1 and belongs to the site's general settings
            // 1.
            Assert.Equal(1L, Convert.ToInt64(pages.Scalar("SELECT PageType FROM WelcomePages WHERE Description = 'Get our SMS' AND ELDANORWebGeneralSettings_ID = 1")));

            var inactive = F<RadListBox>(page, "InactiveList");
            // Both new pages start in the inactive list.
            Assert.Equal(new[] { "Get our SMS", "House rules" }, inactive.Items.Select(i => i.Text));

            var active = F<RadListBox>(page, "ActiveList");
            // Moved in descending text order, so "House rules" comes first. ToList lets items be
            // removed while iterating.
            foreach (var item in inactive.Items.OrderByDescending(i => i.Text).ToList())
            {
                inactive.Items.Remove(item);
                active.Items.Add(item);
            }
            AccountPages.Run(page, "btnSaveOrder_Click");
            // OrderNumber follows the position in the active list, from 0.
            Assert.Equal("House rules:0 Get our SMS:1", string.Join(" ", Enumerable.Range(0, 2).Select(n =>
                pages.Scalar($"SELECT Description || ':' || OrderNumber FROM WelcomeSettingsPages JOIN WelcomePages ON WelcomePages.ID = WelcomePages_ID WHERE OrderNumber = {n}"))));
            Assert.Equal(new[] { "House rules", "Get our SMS" }, active.Items.Select(i => i.Text));
        }

        [Fact]
        public void A_page_without_a_headline_is_refused_and_system_pages_are_offered_only_by_the_sites_licences()
        {
            var page = Open();
            F<TextBox>(page, "txtPortalDescription").Text = "New students";
            AccountPages.Run(page, "btnAddSetting_Click");

            // An empty headline gets "Manglende overskrift", and only the two system pages remain.
            AddPage(page, "Custom HTML", "");
            Assert.Equal("Manglende overskrift", F<Label>(page, "lblErrorHeadline").Text);
            Assert.Equal(2L, Convert.ToInt64(pages.Scalar("SELECT COUNT(*) FROM WelcomePages")));

            // the change-password page needs the password licence, which the site lacks
            Assert.Equal(new[] { "Custom HTML", "SMS subscription" }, F<RadDropDownList>(page, "ddlNewPages").Items.Cast<DropDownListItem>().Select(i => i.Text));
        }
    }
}
