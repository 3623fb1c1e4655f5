/*
 * Drives the group-folder pages in process against the directory field. Its Group-Folders group
 * holds anna1, bo2 and admin1 and is set as the site's group-folder group. The constructor loads
 * the site with the licence on and adds template Staff (number 5) with temporary-folder settings
 * and the prefix tmp-. It also adds anna1 and bo2 as users and two requested folders: tmp-history
 * for anna1 and bo2, and tmp-art for bo2 and carl3. Open logs a user in from the directory, marks
 * him Temporary and builds the page with a master page and the session values. Ask and the nested
 * Change fill the request forms, and UmsInstallFolder is used around the calls that need the
 * install folder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using ELDANOR.Data.Models;
using Xunit;

namespace FenvoRo.Tests
{
    // Group folders (/ELDANOR-WEB/Public/: the catalog Default.aspx, CreateGroup, ChangeGroup, ApproveGroupFolders): a user sees the
    // group folders he is a member of and asks for new ones with at least two members; the group-folder administrator approves,
    // declines and deletes them. The folder is made by GroupFolderExe.exe of the UMS install folder (Global_asax.UMSInstallLocation),
    // started with the group's name after the group folder is kept; without the install folder the pages end on that error. The users
    // log in through the log-in page, members of the site's group-folder group (UMSWebGeneralSettings.GroupFoldersGroup).
    [Collection("Global_asax")]
    public class GroupFolderTests : IDisposable
    {
        private readonly AccountPages pages = new AccountPages(new WebSettings());
        private readonly StandInDirectory directory = new StandInDirectory(
            "dn: cn=anna1\nobjectClass: user\ncn: Anna Berg\nsn: Berg\nsAMAccountName: anna1\ndistinguishedName: cn=anna1\n\n" +
            "dn: cn=bo2\nobjectClass: user\ncn: Bo Dahl\nsn: Dahl\nsAMAccountName: bo2\ndistinguishedName: cn=bo2\n\n" +
            "dn: cn=admin1\nobjectClass: user\ncn: admin1\nsn: Admin\nsAMAccountName: admin1\ndistinguishedName: cn=admin1\n\n" +
            "dn: cn=Group-Folders\nobjectClass: group\ncn: Group-Folders\nsAMAccountName: Group-Folders\nmember: cn=anna1\nmember: cn=bo2\nmember: cn=admin1\n");

        public GroupFolderTests()
        {
            // LoadSite takes an assignment for the settings row and returns the site; that site's
            // GCLicense is then switched on.
            pages.Db.LoadSite("GroupFoldersGroup = 'Group-Folders'").GCLicense = true;
            pages.Db.Execute("INSERT INTO ConfigurationTable (Number, Template, FQDNAddUser, ADStringAddUser, GroupfolderADUsername, GroupFolderADOUTemporary, GroupFolderADOUPermanent, " +
                             "GroupfolderADPermanentGroup, GroupfolderUseAdministratorFunction, GroupFolderPrefixTemporary, GroupFolderDisplayNameTemporary, AutoCreateFoldersTemporary) " +
                             "VALUES (5, 'Staff', '" + directory.Domain + "', 'dc=school', 'gfadmin', 'Groups', 'Folders', 'permanent-gf', 0, 'tmp-', 'Projects', 1);" +
                             "INSERT INTO Students (Studienr, FullName, UserDomain, PrimaryTemplate) VALUES ('anna1', 'Anna Berg', '" + directory.Domain + "', 'Staff');" +
                             "INSERT INTO Students (Studienr, FullName, UserDomain, PrimaryTemplate) VALUES ('bo2', 'Bo Dahl', '" + directory.Domain + "', 'Staff');" +
                             "INSERT INTO GroupFolder (GroupFolderName, UserNames, Action, Allow2BeAutoCreated, Template, GroupFolderType) VALUES ('tmp-history', 'anna1;bo2', 'Create', 0, 'Staff', 'Temporary');" +
                             "INSERT INTO GroupFolder (GroupFolderName, UserNames, Action, Allow2BeAutoCreated, Template, GroupFolderType) VALUES ('tmp-art', 'bo2;carl3', 'Create', 0, 'Staff', 'Temporary');");
        }

        public void Dispose()
        {
            directory.Dispose();
            pages.Dispose();
        }

        /// <summary>
        /// setup runs after Template and Allow2BeAutoCreated are put into the session, so a test's
        /// own setup can replace them. The master page is attached the same way as in the
        /// reset-password tests.
        /// </summary>
        private T Open<T>(Func<T> create, string user, string path, Action<T> setup = null) where T : Page
        {
            var master = new MasterPage();
            master.Controls.Add(new HtmlGenericControl("a") { ID = "home_button", Visible = false });
            master.Controls.Add(new HtmlGenericControl("a") { ID = "back_button", Visible = false });
            var variables = pages.Db.LogIn(directory, user);
            // Every test works on temporary folders; the catalog test checks that Page_Load keeps
            // this value in the session's UserVariables.
            variables.GroupFolderType = "Temporary";
            return pages.Open(create, variables, path, p =>
            {
                p.MasterPageFile = "~/UserManagement/Site.Master";
                master.Page = p;
                typeof(Page).GetField("masterPage", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(p, master);
                p.Session["Template"] = "Staff";
                p.Session["Allow2BeAutoCreated"] = true;
                setup?.Invoke(p);
            });
        }

        /// <summary>
        /// List items show the name followed by more text, so Select marks the first item that
        /// starts with the name. First throws if no item matches.
        /// </summary>
        private static void Select(ListBox list, string text) => list.Items.Cast<ListItem>().First(x => x.Text.StartsWith(text)).Selected = true;

        [Fact]
        public void Each_user_sees_the_group_folders_he_is_a_member_of()
        {
            // bo2 is in both rows' UserNames and anna1 only in tmp-history. The expected text
            // lists tmp-art before tmp-history, although tmp-art was inserted second.
            foreach (var (user, groups) in new[] { ("anna1", "tmp-history"), ("bo2", "tmp-art,tmp-history") })
            {
                var page = Open(() => new GroupCatalog(), user, "ELDANOR-WEB/Public/Default.aspx");
                AccountPages.Run(page, "Page_Load");
                Assert.Equal(groups, string.Join(",", AccountPages.Field<ListBox>(page, "GroupNames").Items.Cast<ListItem>().Select(x => x.Text)));
                Assert.Equal("Temporary", ((UserVariables)page.Session["UserVariables"]).GroupFolderType);
            }
        }

        /// <summary>
        /// Ask sends a request as anna1, with the prefix label set as the page would show it and
        /// members added as "user - full name" items. It returns the session's ErrorMessage after
        /// Accept_Click, which is null when the request goes through.
        /// </summary>
        private string[] Ask(string groupName, params string[] members)
        {
            var page = Open(() => new CreateGroup(), "anna1", "ELDANOR-WEB/Public/CreateGroup.aspx", p =>
            {
                AccountPages.Field<Label>(p, "GroupNamePrefixLabel").Text = "tmp-";
                AccountPages.Field<TextBox>(p, "GroupName").Text = groupName;
                foreach (string member in members)
                    AccountPages.Field<ListBox>(p, "UserNames").Items.Add(member);
            });
            AccountPages.Run(page, "Accept_Click");
            return (string[])page.Session["ErrorMessage"];
        }

        [Fact]
        public void A_new_group_folder_needs_a_new_name_and_two_members()
        {
            // history becomes tmp-history, which already exists, and gives "25". music with only
            // one member gives "10" and writes no row.
            Assert.Equal(new[] { "25" }, Ask("history", "anna1 - Anna Berg", "bo2 - Bo Dahl"));
            Assert.Equal(new[] { "10" }, Ask("music", "anna1 - Anna Berg"));
            Assert.Equal(0L, Convert.ToInt64(pages.Scalar("SELECT COUNT(*) FROM GroupFolder WHERE GroupFolderName = 'tmp-music'")));

            // kept, then the folder's program needs the UMS install folder
            Assert.Equal(new[] { "24" }, Ask("music", "anna1 - Anna Berg", "bo2 - Bo Dahl"));
            using (var install = new UmsInstallFolder())
            {
                // With the install folder in place, the drama request ends with no error, and
                // GroupFolderExe.exe is run once with the bracketed name tmp-drama.
                Assert.Null(Ask("drama", "anna1 - Anna Berg", "bo2 - Bo Dahl"));
                Assert.Equal(new[] { "GroupFolderExe.exe [tmp-drama]" }, install.Calls(1));
            }
            // The music request that gave "24" was still kept: a temporary Create row of Staff
            // with its members joined by a semicolon.
            Assert.Equal("anna1;bo2", pages.Scalar("SELECT UserNames FROM GroupFolder WHERE GroupFolderName = 'tmp-music' AND Action = 'Create' AND Template = 'Staff' AND GroupFolderType = 'Temporary'"));
        }

        [Fact]
        public void A_group_folders_members_are_changed_only_while_it_keeps_two()
        {
            // Change opens ChangeGroup as bo2 for tmp-art, with the name in both the session and
            // the text box, and adds the given members.
            ChangeGroup Change(params string[] members) => Open(() => new ChangeGroup(), "bo2", "ELDANOR-WEB/Public/ChangeGroup.aspx", p =>
            {
                p.Session["GroupName"] = "tmp-art";
                AccountPages.Field<TextBox>(p, "GroupName").Text = "tmp-art";
                foreach (string member in members)
                    AccountPages.Field<ListBox>(p, "UserNames").Items.Add(member);
            });
            var page = Change("bo2 - Bo Dahl");
            AccountPages.Run(page, "Accept_Click");
            // Leaving bo2 as the only member is refused with "10", the same code a new request
            // with one member gets.
            Assert.Equal(new[] { "10" }, (string[])page.Session["ErrorMessage"]);

            using (var install = new UmsInstallFolder())
            {
                page = Change("bo2 - Bo Dahl", "anna1 - Anna Berg");
                AccountPages.Run(page, "Accept_Click");
                Assert.Equal(new[] { "GroupFolderExe.exe [tmp-art]" }, install.Calls(1));
            }
            // The members are stored in the order listed, bo2 then anna1, replacing bo2;carl3.
            Assert.Equal("bo2;anna1", pages.Scalar("SELECT UserNames FROM GroupFolder WHERE GroupFolderName = 'tmp-art'"));
        }

        [Fact]
        public void The_administrator_approves_and_deletes_group_folders()
        {
            var page = Open(() => new ApproveGroupFolders(), "admin1", "ELDANOR-WEB/Public/ApproveGroupFolders.aspx");
            AccountPages.Run(page, "Page_Load");
            var groups = AccountPages.Field<ListBox>(page, "GroupNames");
            // Both rows have Allow2BeAutoCreated 0, so both folders are listed as not autocreated.
            Assert.Equal("tmp-art - Is not autocreated,tmp-history - Is not autocreated", string.Join(",", groups.Items.Cast<ListItem>().Select(x => x.Text)));

            Select(groups, "tmp-history");
            AccountPages.Run(page, "Yes_Click");
            // Items[1] is tmp-history, and Yes_Click changes its text in the list to Is
            // autocreated.
            Assert.Equal("tmp-history - Is autocreated", groups.Items[1].Text);

            Select(groups, "tmp-art");
            AccountPages.Run(page, "Delete_Click");
            // After Delete_Click only tmp-history is left in the table, so the delete removed the
            // tmp-art row.
            Assert.Equal("tmp-history", pages.Scalar("SELECT group_concat(GroupFolderName) FROM GroupFolder"));
        }
    }
}
