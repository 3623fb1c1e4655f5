/*
 * Drives the welcome portal pages in process against a test database. The constructor seeds a
 * style and one student, s1. It then works the admin page's handlers to build a portal with two
 * custom HTML pages, move them into the active list in headline order, save that order and write
 * each page's English content. Finally it gives the portal a headline and adds a second portal
 * with no pages. Each test opens the wizard for s1 through Open, fills fields and calls handlers
 * by name through AccountPages. The Global_asax collection keeps these tests from running in
 * parallel with others that change the same static site settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI.WebControls;
using ELDANOR.Data.Models;
using FenvoRo.WelcomeModule;
using Xunit;

namespace FenvoRo.Tests.Dashboard
{
    // The welcome portal's wizard (/WelcomeModule/Default.aspx?id=): a user walks the pages of a portal made in the admin
    // (/ControlPanel/WelcomeModule.aspx), and the portal is recorded as accepted when he has passed the last one.
    [Collection("Global_asax")]
    public class WelcomeWizardTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new class instance for each test, so every test gets its own pages and
        /// database. The settings turn the welcome licence on and make portal 1 the site's welcome
        /// setting.
        /// </summary>
        private readonly AccountPages pages = new AccountPages(new WebSettings { WelcomeLicense = true, WelcomeSettings_ID = 1, UMSWebGeneralSettings_ID = 1 });

        public WelcomeWizardTests()
        {
            // The SLI row and the Students row are joined through SLI_ID 1 for the user s1. The
            // given name stored here is what the [GivenName] merge field becomes on the first
            // page, as the first test checks.
            pages.Db.Execute("INSERT INTO WelcomeStyles (Description, IsSystem, CSS, BackGroundImage) VALUES ('Standard', 1, 'std.css', 'bg.png');"
                + "INSERT INTO SLI (ID, SLI_ID_Student, GivenName) VALUES (1, 's1', 'Anna'); INSERT INTO Students (SLI_ID, Studienr, UserTypes_ID) VALUES (1, 's1', 1);");
            // the portal made in the admin: two custom pages, written in its editor and put in the portal in order
            var admin = Wire(pages.Open(() => new FenvoRo.WelcomeModule.WelcomeModule(), new UserVariables { UserName = "admin1", UserType = "employee", WelcomeAdmin = true }, "ControlPanel/WelcomeModule.aspx"));
            AccountPages.Field<System.Web.UI.UpdatePanel>(admin, "ErrorUpdatePanel").UpdateMode = System.Web.UI.UpdatePanelUpdateMode.Conditional;
            AccountPages.Field<TextBox>(admin, "txtPortalDescription").Text = "New students";
            // The portal is made before anything else, so it takes ID 1, the id the tests open.
            // The Guests portal added at the end of the constructor takes ID 2.
            AccountPages.Run(admin, "btnAddSetting_Click");
            foreach (var headline in new[] { "House rules", "Wifi" })
            {
                AccountPages.Run(admin, "btnAdd_Click");
                AccountPages.Field<Telerik.Web.UI.RadDropDownList>(admin, "ddlNewPages").SelectedIndex = 0; // Custom HTML
                AccountPages.Field<TextBox>(admin, "txtHeadline").Text = headline;
                AccountPages.Run(admin, "btnAddOK_Click");
            }
            var inactive = AccountPages.Field<Telerik.Web.UI.RadListBox>(admin, "InactiveList");
            var active = AccountPages.Field<Telerik.Web.UI.RadListBox>(admin, "ActiveList");
            // Moving the items sorted by headline puts "House rules" before "Wifi", and
            // btnSaveOrder_Click stores that order. ToList takes a copy first, because removing
            // items from the collection while enumerating it would break the loop.
            foreach (var item in inactive.Items.OrderBy(i => i.Text).ToList())
            {
                inactive.Items.Remove(item);
                active.Items.Add(item);
            }
            AccountPages.Run(admin, "btnSaveOrder_Click");
            // The save handler reads editPageID from the session, so 1 and 2 are the two custom
            // pages' IDs in the order they were added. Only the first page carries a merge field.
            foreach (var page in new[] { (1, "Hello [GivenName], mind the rules"), (2, "The wifi is open") })
            {
                admin.Session["editPageID"] = page.Item1;
                AccountPages.Field<Telerik.Web.UI.RadEditor>(admin, "RadEditorENG").Content = page.Item2;
                AccountPages.Run(admin, "btnEditorSave_Click");
            }
            // HeadlineUS is the heading an English user sees ("Welcome" in the first test). The
            // Guests portal is neither the site's welcome setting nor accepted by s1, which the
            // refusal test relies on.
            pages.Db.Execute("UPDATE WelcomeSettings SET HeadlineUS = 'Welcome'; INSERT INTO WelcomeSettings (Description) VALUES ('Guests');");
        }

        public void Dispose() => pages.Dispose();

        /// <summary>
        /// Each wizard request is made as the given user, with the portal id in the query string.
        /// The page comes back wired, so its control fields can be reached by name.
        /// </summary>
        private Default Open(UserVariables user, string id) => Wire(pages.Open(() => new Default(), user, "WelcomeModule/Default.aspx?id=" + id));

        // the pages' scripts name their pop-ups by their client ids, as the markup's controls have them
        private static T Wire<T>(T page) where T : System.Web.UI.Page
        {
            // A page built outside a request has no Page of its own. Setting it to itself lets
            // code that reaches the page through Page find it.
            page.Page = page;
            page.ClientIDMode = System.Web.UI.ClientIDMode.AutoID;
            // Only instance fields declared on T itself are taken, so controls of base classes are
            // left out. Each control gets its field name as ID and joins the page's control tree,
            // which FindControl and the AutoID client ids depend on.
            foreach (var field in typeof(T).GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
            {
                if (field.GetValue(page) is System.Web.UI.Control control)
                {
                    control.ID = field.Name;
                    page.Controls.Add(control);
                }
            }
            return page;
        }

        /// <summary>
        /// LanguageID en selects the English headline and texts that the asserts compare against.
        /// </summary>
        private static UserVariables Student() => new UserVariables { UserName = "s1", LanguageID = ELDANOR.Common.LanguageTypes.en };

        // the student's own directory (the stand-in slapd), his old password in it Old-Pass-1
        private static StandInDirectory Directory() => new StandInDirectory("dn: cn=s1\nobjectClass: user\ncn: s1\nsn: Berg\nsAMAccountName: s1\ndistinguishedName: cn=s1\nuserPassword: Old-Pass-1\nunicodePwd:: "
            + Convert.ToBase64String(StandInDirectory.UnicodePwd("Old-Pass-1")) + "\n");

        // the change-your-password pop-up of a site that logs in from its own directory: the answer it shows
        private string ChangePassword(StandInDirectory directory, string oldPassword, string newPassword, string repeat)
        {
            // Both values are statics on Global_asax and outlast this test, which is why the class
            // sits in the Global_asax collection. The domain account entry gives the site the
            // directory's service account to bind with.
            Global_asax.WebSiteSettings[0].UseLoginFrom = ELDANOR.Common.SSO.LoginFrom.LocalAD;
            Global_asax.domainAccounts = new List<ELDANOR.Common.DomainAccount> { new ELDANOR.Common.DomainAccount { Domain = directory.Domain, Username = StandInDirectory.ServiceAccount, Password = StandInDirectory.ServicePassword } };
            var user = Student();
            // The user's domain matches the domain of the account registered just above.
            user.Domain = directory.Domain;
            var page = Open(user, "1");
            AccountPages.Field<TextBox>(page, "ChangeYourPasswordOldPass").Text = oldPassword;
            AccountPages.Field<TextBox>(page, "ChangeYourPasswordNewPass").Text = newPassword;
            AccountPages.Field<TextBox>(page, "ChangeYourPasswordNewPassRepeat").Text = repeat;
            AccountPages.Run(page, "ChangePassword_OKButton_Click");
            // The answer is read from the success label even when it reports a refusal.
            return AccountPages.Field<Label>(page, "lblSuccesChangePassword").Text;
        }

        [Fact]
        public void A_user_walks_the_portals_pages_in_order_and_the_portal_is_accepted_after_the_last()
        {
            var user = Student();
            var page = Open(user, "1");
            // Open only builds and wires the page, so Page_Load is run by hand.
            AccountPages.Run(page, "Page_Load");
            Assert.Equal("Welcome", AccountPages.Field<Label>(page, "lblHeadline").Text);
            Assert.Equal("Hello Anna, mind the rules", AccountPages.Field<Label>(page, "lblCustomContent").Text);
            // Whitespace in the paging markup is collapsed before the compare. "[1] 2" reads as
            // two pages, with the bracketed first page the current one.
            Assert.Equal("[1] 2", System.Text.RegularExpressions.Regex.Replace(AccountPages.Field<Label>(page, "lblPaging").Text.Trim(), @"\s+", " "));

            AccountPages.Run(page, "radImageButtonNext_Click");
            Assert.Equal("The wifi is open", AccountPages.Field<Label>(page, "lblCustomContent").Text);
            // After the first Next the portal is not yet accepted, so nothing is written to the
            // column.
            Assert.Null(pages.Scalar("SELECT WelcomeAccepted_IDs FROM ActivitiesSMSPhoneNumbers WHERE UserName = 's1'"));

            // Next on the last page records the acceptance three ways. The column gets "1", the
            // portal's ID, the user's session list gets 1, and the response redirects to the
            // logged-in start page.
            AccountPages.Run(page, "radImageButtonNext_Click");
            Assert.Equal("1", pages.Scalar("SELECT WelcomeAccepted_IDs FROM ActivitiesSMSPhoneNumbers WHERE UserName = 's1'"));
            Assert.Equal(new List<int> { 1 }, user.WelcomeAccepted_IDs);
            Assert.EndsWith("LoggedIn/default.aspx", page.Response.RedirectLocation);
        }

        [Fact]
        public void A_portal_neither_the_sites_nor_accepted_by_the_user_is_refused()
        {
            var page = Open(Student(), "2");
            // Portal 2 is not the site's welcome setting and s1 never accepted it. So the page
            // redirects at once and leaves the content label empty.
            AccountPages.Run(page, "Page_Load");
            Assert.EndsWith("LoggedIn/default.aspx", page.Response.RedirectLocation);
            Assert.Equal("", AccountPages.Field<Label>(page, "lblCustomContent").Text);
        }

        [Fact]
        public void The_user_info_page_refuses_a_private_mobile_that_is_no_phone_number_and_saves_a_good_one()
        {
            // PageType 2 turns the first page into the user info page. Starting from an empty
            // PrivateMobilePhone shows plainly whether the refused save wrote anything.
            pages.Db.Execute("UPDATE WelcomePages SET PageType = 2 WHERE ID = 1; UPDATE SLI SET SurName = 'Berg' WHERE ID = 1; UPDATE Students SET PrivateMobilePhone = '' WHERE Studienr = 's1';");
            var page = Open(Student(), "1");
            AccountPages.Run(page, "Page_Load");
            Assert.Equal("Anna Berg", AccountPages.Field<Label>(page, "lblName").Text);

            // "12ab" holds letters, so the save is refused with a warning and the stored number
            // stays empty.
            AccountPages.Field<TextBox>(page, "txtPrivateMobileNumber").Text = "12ab";
            AccountPages.Run(page, "EditUserInfoButton_Click");
            Assert.Contains("not a phone number", AccountPages.Field<Label>(page, "WarningHeaderLbl").Text);
            Assert.Equal("", pages.Scalar("SELECT PrivateMobilePhone FROM Students WHERE Studienr = 's1'"));

            // The spaces are dropped when the number is stored, so "+45 1234 5678" becomes
            // "+4512345678". Checking chkPrivateMobileNumber also copies it to MobilePhone, and
            // chkDontAllowSms sets NeverReceiveSMS to 1, as the joined select shows.
            AccountPages.Field<TextBox>(page, "txtPrivateMobileNumber").Text = "+45 1234 5678";
            AccountPages.Field<CheckBox>(page, "chkPrivateMobileNumber").Checked = true;
            AccountPages.Field<CheckBox>(page, "chkDontAllowSms").Checked = true;
            AccountPages.Run(page, "EditUserInfoButton_Click");
            Assert.Equal("+4512345678:+4512345678:1", pages.Scalar("SELECT PrivateMobilePhone || ':' || MobilePhone || ':' || NeverReceiveSMS FROM Students WHERE Studienr = 's1'"));
        }

        [Fact]
        public void A_password_change_whose_repeat_differs_or_whose_new_password_is_empty_is_refused_and_the_old_one_kept()
        {
            // InitialPassword is set equal to the directory's password so the test can show a
            // refused change leaves it untouched.
            pages.Db.Execute("UPDATE Students SET InitialPassword = 'Old-Pass-1' WHERE Studienr = 's1';");
            using (var directory = Directory())
            {
                Assert.Equal("the_password_entered_are_not_identical", ChangePassword(directory, "Old-Pass-1", "Lars-Nyt-87", "Lars-Nyt-88"));
                // An empty new password, repeated, must not report success either; the exact
                // answer text is not checked here.
                Assert.DoesNotContain("password_changed_successfully", ChangePassword(directory, "Old-Pass-1", "", ""));
                // The stored unicodePwd is compared as bytes with the encoding of the old
                // password, so any write to it would show.
                Assert.Equal(StandInDirectory.UnicodePwd("Old-Pass-1"), directory.Read("cn=s1", "unicodePwd"));
                Assert.Equal("Old-Pass-1", pages.Scalar("SELECT InitialPassword FROM Students WHERE Studienr = 's1'"));
            }
        }

        [Fact]
        public void A_password_change_from_an_old_password_that_is_not_the_users_answers_wrong_old_password()
        {
            // The old password given does not match Old-Pass-1, the one held in the directory.
            using (var directory = Directory())
                Assert.Equal("wrong_old_password", ChangePassword(directory, "Not-His-1", "Lars-Nyt-87", "Lars-Nyt-87"));
        }
    }
}
