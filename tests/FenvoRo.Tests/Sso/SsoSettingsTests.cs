/*
 * Drives the SSO set-up page's handlers directly, as postbacks would, and checks their effect by
 * querying the site's database. Each test gets a new SsoSite. Its constructor here seeds the
 * SSOType rows and opens the page as a global administrator, so handlers such as
 * btnCreateSetting_Click and btnSaveSP_Click act on controls the test filled in just before.
 * Set-up, provider and link rows are read back through Scalar with plain SQL. The last test then
 * runs the site's start to see what it builds from those rows.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI.WebControls;
using ELDANOR.Common.SSO;
using ELDANOR.Data.Models;
using Microsoft.Data.SqlClient;
using Xunit;

namespace FenvoRo.Tests.Sso
{
    // The SSO set-up page (/ControlPanel/SsoSetup/default.aspx, class SSOSettingsPage) driven in process for a global
    // administrator of a site whose settings hold the SSO licence: a set-up is made, two identity providers are added to
    // it, one edited, enabled and deleted, and the site's start then loads the set-up the site uses.
    [Collection("Global_asax")]
    public class SsoSettingsTests : IDisposable
    {
        /// <summary>
        /// A new site per test: its constructor replaces Global_asax's static settings and SAML
        /// configuration, and Dispose deletes its database and certificate files.
        /// </summary>
        private readonly SsoSite site = new SsoSite();
        private SSOSettingsPage page;

        public SsoSettingsTests()
        {
            // Seeded before Open so Page_Load finds them; the tests then pick kinds by these IDs
            // in ddlSSOType, e.g. "2" for ADFS, "4" for WAYF and "5" for Azure AD.
            site.Db.Execute("INSERT INTO SSOType (ID, Description) VALUES (1, 'UNI-C'), (2, 'ADFS'), (3, 'UNI-Login'), (4, 'WAYF'), (5, 'Azure AD');");
            Open();
        }

        public void Dispose() => site.Dispose();

        /// <summary>
        /// Builds a fresh request and page and runs Page_Load, as a first visit would; calling it
        /// again replaces page, so values typed into the earlier page's controls are gone.
        /// </summary>
        private void Open()
        {
            var context = site.Request("ControlPanel/SsoSetup/default.aspx");
            context.Session["UserVariables"] = new UserVariables { UserName = "teacher1", GlobalAdmin = true, WebSiteID = 0 };
            page = SsoSite.Open<SSOSettingsPage>(context);
            SsoSite.Call(page, "Page_Load");
        }

        /// <summary>
        /// FindControl on the page finds each field control because SsoSite.Open adds it as a
        /// direct child with the field's name as ID; a control of another type makes the cast
        /// throw.
        /// </summary>
        private T Control<T>(string id) where T : System.Web.UI.Control => (T)page.FindControl(id);

        /// <summary>
        /// Opens its own connection on the test database file per query and returns the first
        /// column of the first row, null when there is none; counts are passed through Convert
        /// because the asserts compare them as long.
        /// </summary>
        private object Scalar(string sql)
        {
            using (var connection = new SqlConnection("Data Source=" + site.Db.File))
            {
                connection.Open();
                return new SqlCommand(sql, connection).ExecuteScalar();
            }
        }

        /// <summary>
        /// The name is typed before the click because the handler reads it from the text box.
        /// </summary>
        private void CreateSetUp(string name)
        {
            Control<TextBox>("txtSettingsName").Text = name;
            SsoSite.Call(page, "btnCreateSetting_Click");
        }

        /// <summary>
        /// Mirrors the page's two steps: btnAddSP_Click starts a provider of the chosen kind, then
        /// the description is typed and btnSaveSP_Click stores it; the tests choose the set-up with
        /// ChooseSetUp first.
        /// </summary>
        private void AddProvider(string type, string description)
        {
            Control<DropDownList>("ddlSSOType").SelectedValue = type;
            SsoSite.Call(page, "btnAddSP_Click");
            Control<TextBox>("txtSPdescription").Text = description;
            SsoSite.Call(page, "btnSaveSP_Click");
        }

        /// <summary>
        /// Raises the repeater's item command as a row button would, with the command name ("edit",
        /// "delete", "enable") and the provider's ID as argument; the page is the sender and no
        /// repeater item is given.
        /// </summary>
        private void Command(string name, object id)
            => SsoSite.Call(page, "listOfSSO_ItemCommand", page, new RepeaterCommandEventArgs(null, page, new CommandEventArgs(name, id)));

        /// <summary>
        /// Picks the last entry of the set-up list, the newest set-up in these tests; the list also
        /// holds a "None" entry, which the second test selects by value "0".
        /// </summary>
        private void ChooseSetUp()
        {
            var list = Control<DropDownList>("ddlSSOSettings");
            list.SelectedValue = list.Items.Cast<ListItem>().Last().Value;
        }

        [Fact]
        public void A_set_up_gets_two_providers_with_their_kind_s_addresses_one_is_edited_and_one_deleted()
        {
            CreateSetUp("Staff and students");
            ChooseSetUp();
            AddProvider("2", "School ADFS");
            AddProvider("4", "WAYF");

            // Saving filled in the kind's own addresses: the ADFS provider's Name is its issuer
            // URL and the WAYF one gets its sign-on URL.
            Assert.Equal("http://din.adfs.example/adfs/services/trust", Scalar("SELECT Name FROM SSOSetting WHERE Description = 'School ADFS'"));
            Assert.Equal("https://wayf.wayf.dk/saml2/idp/SSOService2.php", Scalar("SELECT SingleSignOnServiceUrl FROM SSOSetting WHERE Description = 'WAYF'"));
            // Both new providers are linked to the set-up disabled; only the enable command turns
            // one on, as the last test shows.
            Assert.Equal(2L, Convert.ToInt64(Scalar("SELECT COUNT(*) FROM SSOSettings_SSOSetting WHERE Enable = 0")));

            int adfs = Convert.ToInt32(Scalar("SELECT ID FROM SSOSetting WHERE Description = 'School ADFS'"));
            // Edit loads the provider back into the form, so the type list shows its kind again
            // and the later save updates the same ID instead of adding a row.
            Command("edit", adfs);
            Assert.Equal("2", Control<DropDownList>("ddlSSOType").SelectedValue);
            Control<TextBox>("txtSingleSignOnServiceUrl").Text = "https://adfs.school.test/adfs/ls/";
            SsoSite.Call(page, "btnSaveSP_Click");
            Assert.Equal("https://adfs.school.test/adfs/ls/", Scalar("SELECT SingleSignOnServiceUrl FROM SSOSetting WHERE ID = " + adfs));

            // Delete removes the WAYF provider's SSOSetting row itself, leaving only the edited
            // ADFS one.
            Command("delete", Scalar("SELECT ID FROM SSOSetting WHERE Description = 'WAYF'"));
            Assert.Equal(1L, Convert.ToInt64(Scalar("SELECT COUNT(*) FROM SSOSetting")));
        }

        [Fact]
        public void A_set_up_without_a_name_is_not_made_and_none_chosen_is_not_deleted()
        {
            // An empty name makes no SSOSettings row.
            CreateSetUp("");
            Assert.Equal(0L, Convert.ToInt64(Scalar("SELECT COUNT(*) FROM SSOSettings")));

            CreateSetUp("Staff");
            // Value "0" is the None entry; deleting with it selected leaves the set-up in place.
            Control<DropDownList>("ddlSSOSettings").SelectedValue = "0";
            SsoSite.Call(page, "btnDeleteSSO_Click");
            Assert.Equal(1L, Convert.ToInt64(Scalar("SELECT COUNT(*) FROM SSOSettings")));

            ChooseSetUp();
            SsoSite.Call(page, "btnDeleteSSO_Click");
            Assert.Equal(0L, Convert.ToInt64(Scalar("SELECT COUNT(*) FROM SSOSettings")));
            // With the last set-up gone, the list is rebuilt holding only its None entry.
            Assert.Equal(new[] { "None" }, Control<DropDownList>("ddlSSOSettings").Items.Cast<ListItem>().Select(x => x.Text));
        }

        [Fact]
        public void A_kind_of_provider_the_page_does_not_know_is_refused()
        {
            // A kind with no branch in the page is added to the list by hand; its exception
            // reaches Assert.Throws directly because SsoSite.Call rethrows the handler's inner
            // exception.
            Control<DropDownList>("ddlSSOType").Items.Add(new ListItem("Other", "9"));
            Control<DropDownList>("ddlSSOType").SelectedValue = "9";

            Assert.Equal("SSO type not supported", Assert.Throws<Exception>(() => SsoSite.Call(page, "btnAddSP_Click")).Message);
        }

        [Fact]
        public void Without_the_SSO_licence_the_set_up_is_hidden()
        {
            // The licence flag is read when the page loads, so the page is opened again after
            // changing it.
            site.Settings.ssoLicense = false;
            Open();

            Assert.False(Control<System.Web.UI.HtmlControls.HtmlGenericControl>("mainSSOConfig").Visible);
            Assert.Empty(Control<DropDownList>("ddlSSOType").Items);
        }

        [Fact]
        public void The_site_s_start_loads_the_providers_of_the_set_up_the_site_uses_enabled_as_set()
        {
            // A settings row with ID 1 for the site's host, which the site's start reads below.
            site.Db.Execute(@"INSERT INTO UMSWebGeneralSettings (ID, HostHeaderName, LanguageID, DefaultDomain, SchoolName, DisplayName, USMHomePageTitleDK,
    USMHomePageTitleUS, HeadLineDK, HeadLineUS, Address, SupportMail, PhoneNumber, LogoFileName, ShowLogoOnLogin, Auth_Forms, Auth_WIA, ShowRememberMe, UseLoginFrom)
VALUES (1, 'ums.school.test', 1, 'SCHOOL', 'school', 'The School', '', '', '', '', '', '', '', '', 1, 1, 0, 1, 1);");
            CreateSetUp("Staff");
            ChooseSetUp();
            AddProvider("2", "School ADFS");
            AddProvider("5", "Azure");
            Command("enable", Scalar("SELECT ID FROM SSOSetting WHERE Description = 'Azure'"));
            // The website list is filled by hand with that row's ID as the selected value, and
            // btnAddWebsite_Click then links the set-up to it.
            Control<DropDownList>("ddlWebsites").Items.Add(new ListItem("The School", "1") { Selected = true });
            SsoSite.Call(page, "btnAddWebsite_Click");

            // Runs the site's start against the database; index 0 is its only settings row.
            var settings = Global_asax.LoadWebSiteSettings().GetAwaiter().GetResult()[0].ssoSettings;

            // Providers come in the order they were added, each with its Enabled flag as set: the
            // ADFS one left disabled, the Azure one enabled.
            Assert.Equal(new[] { "School ADFS:ADFS:False", "Azure:AzureAd:True" }, settings.Select(x => x.Description + ":" + x.SSOType + ":" + x.Enabled));
            // The Azure AD kind's sign-on URL keeps its {TenantID} placeholder as stored.
            Assert.Equal("https://login.microsoftonline.com/{TenantID}/saml2", settings[1].SingleSignOnServiceUrl);
        }
    }
}
