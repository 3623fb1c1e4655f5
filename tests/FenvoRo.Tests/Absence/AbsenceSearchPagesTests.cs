/*
 * Open disposes any earlier AccountPages, builds a new one with the site settings of that call,
 * gives the page its markup's controls and a master holding the home and back buttons, and runs
 * Page_Load; the test then reads the redirect, the session's error message and the search grid's
 * settings. Pages gives, for each of the four pages, its path, its sub-page ID, the user type the
 * search gets and the first error code stored when a user outside the group is refused; Create
 * maps the path to the page type. The log-in test goes through the real log-in page against
 * directory entries given as text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using ELDANOR.Data.Models;
using Xunit;

namespace FenvoRo.Tests.Absence
{
    // The absence pages that host the search (the protocol, the absence administration start, its exclusion rules and card
    // registrations), driven in process behind the licence check: a user of the page's group gets the search result list
    // set up for the page; a user outside it, or a site without the absence licence, is sent to the error page.
    [Collection("Global_asax")]
    public class AbsenceSearchPagesTests : IDisposable
    {
        /// <summary>
        /// Not readonly: Open replaces it for each page, so a test can open pages under different
        /// site settings; Dispose releases whichever one is left, and the null check covers a test
        /// that opened none.
        /// </summary>
        private AccountPages pages;

        public void Dispose() => pages?.Dispose();

        private T Open<T>(Func<T> create, string path, UserVariables user, WebSettings site) where T : Page
        {
            // The earlier AccountPages is disposed before the new one is made, so at most one is
            // alive at a time.
            pages?.Dispose();
            pages = new AccountPages(site);
            var master = new MasterPage();
            master.Controls.Add(new HtmlGenericControl("span") { ID = "home_button", Visible = false });
            master.Controls.Add(new HtmlGenericControl("span") { ID = "back_button", Visible = false });
            var page = pages.Open(create, user, path, p =>
            {
                AbsencePages.AllControls(p);
                // All four pages are given the absence master page file.
                p.MasterPageFile = "~/RefactorUMS2025/UMSAcademic/UMSAcademic/MasterPageAbsence.Master";
                master.Page = p;
                typeof(Page).GetField("masterPage", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(p, master);
            });
            AccountPages.Run(page, "Page_Load");
            return page;
        }

        /// <summary>
        /// The fourth value is the refusal code: 40 on the protocol, 41 on the two administration
        /// pages and 23 on the card page.
        /// </summary>
        public static IEnumerable<object[]> Pages() => new[]
        {
            new object[] { "Absence_protocol/Protocol.aspx", Global_asax.PageIDs.AbsenceProtocol, "Absence", "40" },
            new object[] { "Absence_Admin/Default.aspx", Global_asax.PageIDs.AbsenceAdmin, "AbsenceAdmin", "41" },
            new object[] { "Absence_Admin/ExcludeAdmin.aspx", Global_asax.PageIDs.AbsenceExcludeAdmin, "Search_AbsenceExcludeRule", "41" },
            new object[] { "Absence_Admin/CardAdmin.aspx", Global_asax.PageIDs.AbsenceCardAdmin, "Absence_Card", "23" },
        };

        private static Page Create(string path)
        {
            switch (path)
            {
                case "Absence_protocol/Protocol.aspx": return new Protocol();
                case "Absence_Admin/Default.aspx": return new Admin();
                case "Absence_Admin/ExcludeAdmin.aspx": return new ExcludeAdmin();
                // Any other path falls through to the card page, so a path added to Pages needs
                // its own case here too.
                default: return new FenvoRo.Absence_Admin.CardAdmin();
            }
        }

        /// <summary>
        /// Both the absence and the absence cards licence, so each of the four pages gets past its
        /// licence check.
        /// </summary>
        private static WebSettings Licensed() => new WebSettings { AbsenceLicense = true, AbsenceCardsLicense = true };

        [Theory]
        [MemberData(nameof(Pages))]
        public void A_user_of_the_pages_group_gets_the_search_set_up_for_the_page(string path, Global_asax.PageIDs subPage, string typeOfUser, string refusal)
        {
            // A member of both the register and the admin group, so the group check passes on
            // every page, whichever group that page asks for.
            var user = new UserVariables { UserName = "laerer1", UserType = "employee", AbsenceRegisterGroup = true, AbsenceAdminGroup = true };

            var page = Open(() => Create(path), path, user, Licensed());

            // The refusal test checks that this grid stays null for a refused user.
            var grid = AccountPages.Field<SearchResultControl>(page, "SearchResultCtl").dataBindGrid;
            Assert.Equal(Global_asax.PageIDs.Absence, grid.PageID);
            Assert.Equal(subPage, grid.SubPageID);
            Assert.Equal(typeOfUser, grid.TypeOfUser);
            Assert.Equal("Start", grid.SearchType);
            Assert.Null(page.Response.RedirectLocation);
            // Only checks that the module header has some text, not what it says.
            Assert.NotEqual("", AccountPages.Field<Label>(page, "module_header").Text);
        }

        [Fact]
        public void A_member_of_the_sites_absence_administration_group_logs_in_and_reaches_the_absence_administration()
        {
            // Two entries: the user laerer1, and the group Absence-Admins with laerer1 as its
            // member; the group name matches AbsenceAdminGroup in the settings below.
            using (var directory = new StandInDirectory(
                "dn: cn=laerer1\nobjectClass: user\ncn: laerer1\nsn: Teacher\nsAMAccountName: laerer1\ndistinguishedName: cn=laerer1\n\n" +
                "dn: cn=Absence-Admins\nobjectClass: group\ncn: Absence-Admins\nsAMAccountName: Absence-Admins\nmember: cn=laerer1\n"))
            {
                // a licensed site whose users log in from the directory, its absence administration group named in its settings
                pages = new AccountPages(new WebSettings { AbsenceLicense = true, UseLoginFrom = ELDANOR.Common.SSO.LoginFrom.InternalAD, AbsenceAdminGroup = "Absence-Admins" });
                // The service account for the directory's domain, which the log-in uses to read
                // the directory.
                Global_asax.domainAccounts = new List<ELDANOR.Common.DomainAccount> { new ELDANOR.Common.DomainAccount { Domain = directory.Domain, Username = StandInDirectory.ServiceAccount, Password = StandInDirectory.ServicePassword } };
                // The log-in runs under this first AccountPages; Open below disposes it and makes
                // one with Licensed settings, so the page gets only the user variables the log-in
                // put in the session.
                pages.Db.Execute("INSERT INTO Students (SLI_ID, Studienr, UserDomain, Fullname, UserType, InitialPassword) VALUES (1, 'laerer1', '" + directory.Domain + "', 'Tina Teacher', 'employee', 'Teacher-2024');");

                // The user variables the log-in stored in its session, with whatever groups it
                // found, go to the page unchanged.
                var user = Assert.IsType<UserVariables>(FenvoRo.Tests.LoginPageTests.ClickLogin("laerer1", "Teacher-2024").Session["UserVariables"]);
                var page = Open(() => new Admin(), "Absence_Admin/Default.aspx", user, Licensed());

                Assert.Null(page.Response.RedirectLocation);
                Assert.Equal(Global_asax.PageIDs.AbsenceAdmin, AccountPages.Field<SearchResultControl>(page, "SearchResultCtl").dataBindGrid.SubPageID);
            }
        }

        [Theory]
        [MemberData(nameof(Pages))]
        public void A_user_outside_the_pages_group_is_sent_to_the_error_page(string path, Global_asax.PageIDs subPage, string typeOfUser, string refusal)
        {
            var user = new UserVariables { UserName = "elev1", UserType = "student" };

            var page = Open(() => Create(path), path, user, Licensed());

            Assert.Equal("/ErrorMessage.aspx", page.Response.RedirectLocation);
            // ErrorMessage is a string array in the session; only its first entry is checked.
            Assert.Equal(refusal, ((string[])page.Session["ErrorMessage"])[0]);
            Assert.Null(AccountPages.Field<SearchResultControl>(page, "SearchResultCtl").dataBindGrid);
        }

        [Theory]
        [MemberData(nameof(Pages))]
        public void A_site_without_the_absence_licence_sends_even_an_administrator_to_the_error_page(string path, Global_asax.PageIDs subPage, string typeOfUser, string refusal)
        {
            var user = new UserVariables { UserName = "laerer1", UserType = "employee", AbsenceRegisterGroup = true, AbsenceAdminGroup = true };

            // The cards licence but not the absence licence.
            var page = Open(() => Create(path), path, user, new WebSettings { AbsenceCardsLicense = true });

            Assert.Equal("/ErrorMessage.aspx", page.Response.RedirectLocation);
            // The protocol refuses with 23 and the administration pages with 6, codes other than
            // the group refusal codes.
            Assert.Equal(path.EndsWith("Protocol.aspx") ? "23" : "6", ((string[])page.Session["ErrorMessage"])[0]);
        }
    }
}
