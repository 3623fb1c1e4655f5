/*
 * Tests for the pages that list a user's OneNote notebooks, SharePoint sites and Google drives,
 * the PaperCut card search, the image tester and the PaperCut start page. Each class builds an
 * AccountPages with the licence flags it needs and seeds the database. It then opens a page for a
 * chosen user, runs a handler such as Page_Load by name and reads private controls through
 * AccountPages.Field. Pages that need a master get one built in memory and set by reflection. The
 * PaperCut search runs against two local PaperCutServer.Server instances on free ports whose
 * addresses and tokens are written into PaperCutSettings.
 */
using System;
using System.Data;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using ELDANOR.Data.Models;
using Telerik.Web.UI;
using Xunit;

namespace FenvoRo.Tests.Integration
{
    // The pages that list a user's places in the online services the UMS keeps in step: OneNote class notebooks,
    // SharePoint sites, Google drives; and the PaperCut card look-up, which asks the PaperCut servers of the settings.
    [Collection("Global_asax")]
    public class OnlineServicePagesTests : IDisposable
    {
        /// <summary>
        /// All four licences are on here; the licence test switches one off in the static settings
        /// afterwards.
        /// </summary>
        private readonly AccountPages pages = new AccountPages(new WebSettings
        {
            OneNoteClassNotebookLicense = true, Office365SharePointSyncLicense = true, GoogleAppsDriveSyncLicense = true, PaperCutLicense = true
        });

        public void Dispose() => pages.Dispose();

        /// <summary>
        /// The seeded rows name t1, so this default user owns the listed notebooks, sites and
        /// drives.
        /// </summary>
        private static readonly UserVariables Teacher = new UserVariables { UserName = "t1", UserType = "employee" };

        /// <summary>
        /// The page gets a MasterPage holding home_button and back_button panels. Page.Master has
        /// no setter, so the instance goes into Page's private masterPage field by reflection.
        /// </summary>
        private T Open<T>(string path, UserVariables user = null) where T : Page, new()
        {
            var master = new MasterPage();
            master.Controls.Add(new Panel { ID = "home_button" });
            master.Controls.Add(new Panel { ID = "back_button" });
            return pages.Open(() => new T(), user ?? Teacher, path, p =>
            {
                p.MasterPageFile = "~/UserManagement/Site.Master";
                master.Page = p;
                typeof(Page).GetField("masterPage", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(p, master);
            });
        }

        /// <summary>
        /// The listed rows are read from the DataTable bound to the GridListView control, not from
        /// rendered HTML.
        /// </summary>
        private static DataTable Listed(Page page) => (DataTable)AccountPages.Field<RadListView>(page, "GridListView").DataSource;

        [Fact]
        public void The_class_notebooks_of_a_teacher_and_a_learner_are_listed_active_first_with_the_users_sign_in()
        {
            // The cross-reference rows are (notebook, user): t1 teaches notebooks 1 and 3 and
            // learns in notebook 2. Notebook 3 is not created, so Biology (active) and Maths (with
            // NotActive set) remain, and the active one comes first. The URL gains a login_hint
            // with t1's upn, the @ encoded as %40.
            pages.Db.Execute(@"INSERT INTO LiveAtEdu_Users (UserName, upn) VALUES ('t1', 't1@school.test');
INSERT INTO Office365OneNoteClassNotebooks (Title, oneNoteWebUrl, IsCreated, NotActive) VALUES ('Maths', 'https://onenote.test/maths', 1, '2024-01-01'), ('Biology', 'https://onenote.test/bio', 1, NULL), ('Draft', 'https://onenote.test/draft', 0, NULL);
INSERT INTO Office365OneNoteClassNotebook_Teachers (UserName) VALUES ('t1');
INSERT INTO Office365OneNoteClassNotebook_Learners (UserName) VALUES ('t1'), ('s9');
INSERT INTO Office365OneNoteClassNotebookXRef_Teachers_OneNoteClassNotebook VALUES (1, 1), (3, 1);
INSERT INTO Office365OneNoteClassNotebookXRef_Learners_OneNoteClassNotebook VALUES (2, 1), (1, 2);");
            var page = Open<ClassNoteBooks>("Secure/399_ClassNotebooks.aspx");
            AccountPages.Run(page, "Page_Load");

            var rows = Listed(page).Rows.Cast<DataRow>().ToList();
            Assert.Equal(new[] { "Biology", "Maths" }, rows.Select(r => (string)r["Title"]));
            Assert.Equal(new[] { true, false }, rows.Select(r => (bool)r["Active"]));
            Assert.Equal("https://onenote.test/bio?login_hint=t1%40school.test", rows[0]["URL"]);
        }

        [Fact]
        public void The_sharepoint_sites_of_the_user_are_listed_and_without_a_upn_their_plain_address()
        {
            // t1 teaches site 1 and learns in site 2. There is no LiveAtEdu_Users row for t1, so
            // the URLs come back without a login hint.
            pages.Db.Execute(@"INSERT INTO Office365SharePointOrganizationSettings (Description) VALUES ('School');
INSERT INTO Office365SharePointSettings (Office365SharePointOrganizationSettings_ID) VALUES (1);
INSERT INTO Office365SharePoint_Sites (Name, Title, Description, URL, IsCreated, Office365SharePointSettings_ID) VALUES ('a', 'Staff room', 'For staff', 'https://sp.test/staff', 1, 1), ('b', 'Class 1a', 'Class site', 'https://sp.test/1a', 1, 1);
INSERT INTO Office365SharePoint_Teachers (UserName) VALUES ('t1');
INSERT INTO Office365SharePoint_Learners (UserName) VALUES ('t1');
INSERT INTO Office365SharePointXRef_Teachers_Sites VALUES (1, 1);
INSERT INTO Office365SharePointXRef_Learners_Sites VALUES (2, 1);");
            var page = Open<O365Overview>("Secure/400_O365Overview.aspx");
            AccountPages.Run(page, "Page_Load");

            var rows = Listed(page).Rows.Cast<DataRow>().ToList();
            // Both sites are expected, Class 1a first, and the second row's URL equals the address
            // stored for the staff site.
            Assert.Equal(new[] { "Class 1a", "Staff room" }, rows.Select(r => (string)r["Title"]));
            Assert.Equal("https://sp.test/staff", rows[1]["URL"]);
        }

        [Fact]
        public void The_google_drives_of_the_user_are_listed_with_their_address_in_the_schools_domain()
        {
            // t1 teaches drive 2 and learns in drive 1. The drive URL is built from the
            // organisation's domain and the drive's GoogleID, as the expected value for g2 shows.
            pages.Db.Execute(@"INSERT INTO GoogleAppsOrganizationSettings (Domain) VALUES ('school.test');
INSERT INTO GoogleAppsSettings (OrganizationSettings_ID) VALUES (1);
INSERT INTO GoogleApps_Drives (InternalUMSID, Description, GoogleID, IsCreated, GoogleAppsSettings_ID) VALUES ('1a', 'Class 1a', 'g1', 1, 1), ('team', 'Team drive', 'g2', 1, 1);
INSERT INTO GoogleApps_Teachers (UserName) VALUES ('t1');
INSERT INTO GoogleApps_Learners (UserName) VALUES ('t1');
INSERT INTO GoogleAppsXRef_Teachers_Drives VALUES (2, 1);
INSERT INTO GoogleAppsXRef_Learners_Drives VALUES (1, 1);");
            var page = Open<GoogleDrive>("ELDANOR-WEB/Public/GoogleDrive.aspx");
            AccountPages.Run(page, "Page_Load");

            var rows = Listed(page).Rows.Cast<DataRow>().ToList();
            Assert.Equal(new[] { "Class 1a", "Team drive" }, rows.Select(r => (string)r["Description"]));
            Assert.Equal("https://drive.google.com/a/school.test/?tab=wo#folders/g2", rows[1]["URL"]);
        }

        [Fact]
        public void Without_the_licence_the_pages_send_the_user_to_the_error_page()
        {
            // Changes the static settings the page reads, after AccountPages has been made with
            // the licence on.
            Global_asax.WebSiteSettings[0].GoogleAppsDriveSyncLicense = false;
            var page = Open<GoogleDrive>("ELDANOR-WEB/Public/GoogleDrive.aspx");
            AccountPages.Run(page, "Page_Load");
            Assert.Equal("/ErrorMessage.aspx", page.Response.RedirectLocation);
            // The page hands the error page its message through the session as a string array, of
            // which the first element is checked.
            Assert.Equal("6", ((string[])page.Session["ErrorMessage"])[0]);
        }
    }

    // The PaperCut card look-up: a card number asked of each PaperCut server of the settings (the PaperCut server
    // stand-in, stubs/PaperCutServer), its owner shown with his UMS data, and a card taken from its owner.
    [Collection("Global_asax")]
    public class PaperCutSearchTests : IDisposable
    {
        private readonly AccountPages pages = new AccountPages(new WebSettings { PaperCutLicense = true });
        private readonly PaperCutServer.Server schoolServer, libraryServer;

        /// <summary>
        /// Two servers with different tokens let one search ask two PaperCut servers, each with its
        /// own settings row.
        /// </summary>
        public PaperCutSearchTests()
        {
            // The web request settings are read once, as in the site: read outside the test's made-up request.
            System.Web.HttpContext.Current = null;
            System.Net.WebRequest.Create("http://127.0.0.1/");
            _ = System.Net.ServicePointManager.DefaultConnectionLimit;
            int port1 = SiteFixture.FreePort(), port2 = SiteFixture.FreePort();
            schoolServer = new PaperCutServer.Server(port1, "token-a");
            libraryServer = new PaperCutServer.Server(port2, "token-b");
            // One card number sits as the primary card on the school server and as the secondary
            // card on the library server. The search for 1234 is expected to find both, so the
            // input matches the number stored with leading zeros.
            schoolServer.AddUser("s1", ("full-name", "Anna Berg"), ("primary-card-number", "00001234"));
            libraryServer.AddUser("guest7", ("full-name", "Gert Hald"), ("secondary-card-number", "00001234"));
            // Only s1 has a Students row, so only s1's line carries UMS data such as the home
            // group.
            pages.Db.Execute("INSERT INTO PaperCutSettings (Description, URL, PortNumber, Token) VALUES ('School', '127.0.0.1', " + port1 + ", 'token-a'), ('Library', '127.0.0.1', " + port2 + ", 'token-b');"
                + "INSERT INTO Students (Studienr, UserDomain, Fullname, HomeGroupName) VALUES ('s1', 'SCHOOL', 'Anna Berg', '1a');");
        }

        /// <summary>
        /// The servers are stopped before the pages object and its database are disposed.
        /// </summary>
        public void Dispose()
        {
            schoolServer.Dispose();
            libraryServer.Dispose();
            pages.Dispose();
        }

        /// <summary>
        /// Each search opens the popup afresh as employee t1, fills in the card field and runs the
        /// search handler.
        /// </summary>
        private PaperCutSearch Search(string cardNo)
        {
            var page = pages.Open(() => new PaperCutSearch(), new UserVariables { UserName = "t1", UserType = "employee" }, "popups/PaperCutSearch.aspx");
            AccountPages.Field<TextBox>(page, "txtPaperCutId").Text = cardNo;
            AccountPages.Run(page, "btnSearchByPaperCutId_Click");
            return page;
        }

        [Fact]
        public void The_owner_of_a_card_on_each_server_is_listed_and_the_card_is_taken_from_the_selected_one()
        {
            var page = Search("1234");
            var found = AccountPages.Field<ListBox>(page, "SearchResult").Items;
            // A user known to UMS is shown with home group and server description; guest7 has no
            // UMS row and shows only the PaperCut data.
            Assert.Equal(new[] { "s1 - Anna Berg - 1a - School", "guest7 - Gert Hald - Library" }, found.Cast<ListItem>().Select(i => i.Text));
            Assert.Equal("Brugeren ikke fundet i UMS, men i papercut.", AccountPages.Field<Label>(page, "lblResult").Text);

            // Selecting s1 and deleting should clear the card on the school server only, leave the
            // library user's card alone and remove the item from the list.
            found[0].Selected = true;
            AccountPages.Run(page, "btnDeletePapercutUser_Click");
            Assert.Equal("", schoolServer.Users["s1"]["primary-card-number"]);
            Assert.Equal("00001234", libraryServer.Users["guest7"]["secondary-card-number"]);
            Assert.Single(found);
        }

        [Fact]
        public void An_unknown_card_or_a_server_that_refuses_the_token_lists_nobody()
        {
            Assert.Empty(AccountPages.Field<ListBox>(Search("999"), "SearchResult").Items);

            // Both settings rows now carry a token the servers refuse, so the same card that was
            // found before lists nobody.
            pages.Db.Execute("UPDATE PaperCutSettings SET Token = 'stale'");
            Assert.Empty(AccountPages.Field<ListBox>(Search("1234"), "SearchResult").Items);
        }
    }
}

namespace FenvoRo.Tests.Integration
{
    // The image web service tester: the addresses of a user's pictures, normal and without log-in, for each picture type.
    [Collection("Global_asax")]
    public class ImageWebserviceTesterTests : IDisposable
    {
        /// <summary>
        /// No licence flags are set, and the image tester runs for a global administrator.
        /// </summary>
        private readonly AccountPages pages = new AccountPages(new WebSettings());

        public void Dispose() => pages.Dispose();

        private ImageWebserviceTester Generate(string userName)
        {
            var page = pages.Open(() => new ImageWebserviceTester(), new UserVariables { UserName = "admin1", GlobalAdmin = true }, "ControlPanel/ImageWebserviceTester.aspx");
            AccountPages.Field<TextBox>(page, "txtUserName").Text = userName;
            AccountPages.Run(page, "btnGeneratePictureURL_Click");
            return page;
        }

        [Fact]
        public void Each_picture_type_of_a_user_gets_its_normal_and_its_anonymous_address_that_names_him_encrypted()
        {
            // s1 has privacy setting 1 and s2 has 0; the body starts with the warning class for s1
            // and the success class for s2.
            pages.Db.Execute("INSERT INTO Students (Studienr, PicturePrivacySetting) VALUES ('s1', 1), ('s2', 0);");
            string body = AccountPages.Field<Label>(Generate("s1"), "lblPanelBody").Text;

            Assert.StartsWith("<p class='text-warning'>", body);
            // One table row is expected for each PictureTypes value. Splitting on "<tr>" gives one
            // piece more than there are rows, hence the minus 1.
            Assert.Equal(Enum.GetValues(typeof(ELDANOR.Common.PictureTypes)).Length, body.Split(new[] { "<tr>" }, StringSplitOptions.None).Length - 1);
            Assert.Contains("/GetImage.ashx?type=", body.Substring(body.IndexOf("image_webservice_tester_normal")));
            // The first image source is the anonymous address. The 10 skips the length of "<img
            // src='", and the value runs up to the next single quote.
            string anonymous = body.Substring(body.IndexOf("<img src='") + 10).Split('\'')[0];
            var query = System.Web.HttpUtility.ParseQueryString(new Uri(anonymous).Query);
            // Both query values are encrypted with the sPicHash key, so decrypting them gives back
            // the user name and the picture type.
            Assert.Equal("s1", ELDANOR.Data.Utilities.PasswordCrypto.Decrypt(query["username"], Global_asax.userManagement.sPicHash));
            Assert.Equal("WebProfilePicture", ELDANOR.Data.Utilities.PasswordCrypto.Decrypt(query["type"], Global_asax.userManagement.sPicHash));

            Assert.StartsWith("<p class='text-success'>", AccountPages.Field<Label>(Generate("s2"), "lblPanelBody").Text);
        }

        [Fact]
        public void An_unknown_user_is_reported_and_no_address_is_made()
        {
            var page = Generate("nobody");
            // The heading shows the not-found text key and the body stays empty.
            Assert.Equal("image_webservice_tester_user_not_found", AccountPages.Field<Label>(page, "lblPanelHeading").Text);
            Assert.Equal("", AccountPages.Field<Label>(page, "lblPanelBody").Text);
        }
    }

    // The PaperCut page: an employee gets the shared search set for PaperCut; a student is sent to the log-in.
    [Collection("Global_asax")]
    public class PaperCutPageTests : IDisposable
    {
        private readonly AccountPages pages = new AccountPages(new WebSettings { PaperCutLicense = true });

        public void Dispose() => pages.Dispose();

        /// <summary>
        /// Like Open&lt;T&gt;, but the page's private SearchResultCtl field also gets a new
        /// SearchResultControl, which Page_Load then sets up.
        /// </summary>
        private PaperCut Open(UserVariables user)
        {
            var master = new MasterPage();
            master.Controls.Add(new Panel { ID = "home_button" });
            master.Controls.Add(new Panel { ID = "back_button" });
            var page = pages.Open(() => new PaperCut(), user, "PaperCut/Default.aspx", p =>
            {
                p.MasterPageFile = "~/UserManagement/Site.Master";
                master.Page = p;
                typeof(Page).GetField("masterPage", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(p, master);
                typeof(PaperCut).GetField("SearchResultCtl", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(p, new SearchResultControl());
            });
            AccountPages.Run(page, "Page_Load");
            return page;
        }

        [Fact]
        public void An_employee_gets_the_search_for_papercut_users_and_a_student_is_sent_to_the_log_in()
        {
            var page = Open(new UserVariables { UserName = "t1", UserType = "employee" });
            var grid = AccountPages.Field<SearchResultControl>(page, "SearchResultCtl").dataBindGrid;
            // For an employee, Page_Load gives the grid the PaperCut page ID, the user type
            // papercut and the Start search type.
            Assert.Equal((Global_asax.PageIDs.PaperCut, "papercut", "Start"), (grid.PageID, grid.TypeOfUser, grid.SearchType));
            Assert.Equal("PaperCut", AccountPages.Field<Label>(page, "module_header").Text);

            var refused = Open(new UserVariables { UserName = "s1", UserType = "student" });
            // A student is redirected to the log-in page, and the grid stays null because
            // Page_Load never set it up.
            Assert.Equal("/Login/Default.aspx", refused.Response.RedirectLocation);
            Assert.Null(AccountPages.Field<SearchResultControl>(refused, "SearchResultCtl").dataBindGrid);
        }
    }
}
