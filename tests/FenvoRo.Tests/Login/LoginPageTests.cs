/*
 * Drives the log-in page's btnLogin_Click in process. The constructor gives Global_asax a test
 * database and one site for host ums.school.test, and adds teacher1. ClickLogin builds an
 * HttpContext with a new in-process session, puts text boxes, a check box and an image into the
 * page's private fields, registers them in a form, then runs the click under
 * PageSynchronizationContext until its awaits finish. It returns the context so callers can read
 * the session, redirect and cookies the click left; LogInAndOutTests uses it for its own log-ins.
 * The search tests take the UserVariables from the session into Search and into a SearchPage
 * opened through AccountPages.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Web;
using System.Web.SessionState;
using System.Web.UI.WebControls;
using ELDANOR.Common;
using ELDANOR.Data.Models;
using FenvoRo.Mono;
using Xunit;

namespace FenvoRo.Tests
{
    // The log-in button of the log-in page, driven in process behind the licence check: the site's settings as a
    // licensed site holds them, the page's own btnLogin_Click with the user name and password typed in.
    [Collection("Global_asax")]
    public class LoginPageTests : IDisposable
    {
        /// <summary>
        /// A new database for each test instance, removed in Dispose.
        /// </summary>
        private readonly TestDatabase db = new TestDatabase();

        public LoginPageTests()
        {
            // The site's folder and address as System.Web reads them when it hosts the site.
            AppDomain.CurrentDomain.SetData(".appPath", Path.GetTempPath());
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            // The site's user data is read from this test database's file.
            Global_asax.userManagement = new UserManagement.UserManagement { StudentsServer = db.File };
            // No LicenseError is set, so the click runs as on a licensed site; the licence test
            // below sets one.
            Global_asax.WebSiteSettings = new List<WebSettings> { new WebSettings { HostHeaderName = "ums.school.test", LanguageID = LanguageTypes.en } };
            Global_asax.objEventLog = new EventLog("Application", ".", "UMS Web");
            // The user the log-in tests type: domain SCHOOL, password Teacher-2024.
            db.Execute("INSERT INTO Students (SLI_ID, Studienr, UserDomain, Fullname, UserType, InitialPassword) VALUES (7, 'teacher1', 'SCHOOL', 'Tina Teacher', 'employee', 'Teacher-2024');");
        }

        public void Dispose() => db.Dispose();

        /// <summary>
        /// userName may carry the domain, as in SCHOOL\teacher1, or stand alone; query is the
        /// log-in request's query string, for example a ReturnUrl.
        /// </summary>
        internal static HttpContext ClickLogin(string userName, string password, string query = "")
        {
            // What a hosted site reads from its configuration, read here before the request is made.
            HttpContext.Current = null;
            System.Web.Security.FormsAuthentication.Initialize();
            System.Web.Security.FormsAuthentication.Encrypt(new System.Web.Security.FormsAuthenticationTicket("-", false, 1));
            // ClientIDMode is set to AutoID on the page.
            var page = new UMSLogin { ClientIDMode = System.Web.UI.ClientIDMode.AutoID };
            var context = new HttpContext(new LoginRequest(query)) { ApplicationInstance = new HttpApplication() };
            // A new, empty in-process session with id "s" and a 20-minute timeout, so
            // UserVariables appears in it only if the click stores it.
            SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("s", new SessionStateItemCollection(),
                new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            HttpContext.Current = context;

            // The page's private control fields hold what the visitor typed; the remember-me box
            // is left unchecked.
            Set(page, "txtUsername", new TextBox { Text = userName });
            Set(page, "txtPassword", new TextBox { Text = password });
            Set(page, "chkRememberMe", new CheckBox());
            Set(page, "imgLogo", new Image());
            var form = new System.Web.UI.HtmlControls.HtmlForm { ID = "form1" };
            page.Controls.Add(form);
            // Reads back the controls just set and puts them under the form.
            foreach (var name in new[] { "txtUsername", "txtPassword", "chkRememberMe", "imgLogo" })
            {
                form.Controls.Add((System.Web.UI.Control)typeof(UMSLogin).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(page));
            }
            // The page as ProcessRequest and the form's Init leave it, without the rest of the page's run.
            typeof(System.Web.UI.Page).GetMethod("SetContext", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(page, new object[] { context });
            typeof(System.Web.UI.Page).GetMethod("RegisterForm", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(page, new object[] { form });

            // The click runs as on a page request: its awaits come back to this thread, and the page waits for them.
            var previous = SynchronizationContext.Current;
            var requestContext = new PageSynchronizationContext();
            SynchronizationContext.SetSynchronizationContext(requestContext);
            try
            {
                typeof(UMSLogin).GetMethod("btnLogin_Click", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(page, new object[] { page, EventArgs.Empty });
                // Run drains the work that the click's awaits posted to this context before the
                // context is returned.
                requestContext.Run();
            }
            finally
            {
                // Restores the caller's synchronization context even when the click throws.
                SynchronizationContext.SetSynchronizationContext(previous);
            }
            return context;
        }

        /// <summary>
        /// Sets one of UMSLogin's non-public fields by reflection.
        /// </summary>
        private static void Set(UMSLogin page, string field, object value) =>
            typeof(UMSLogin).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(page, value);

        // A request of the log-in page, sent to the site's host name.
        private class LoginRequest : System.Web.Hosting.SimpleWorkerRequest
        {
            /// <summary>
            /// A request for Login/Default.aspx in the root application, whose output is written to
            /// a StringWriter.
            /// </summary>
            public LoginRequest(string query) : base("/", Path.GetTempPath(), "Login/Default.aspx", query, new StringWriter()) { }

            /// <summary>
            /// Answers the Host header with the site's host name and leaves every other header to
            /// the base request.
            /// </summary>
            public override string GetKnownRequestHeader(int index) => index == HeaderHost ? "ums.school.test" : base.GetKnownRequestHeader(index);
        }

        [Fact]
        public void Log_in_with_the_right_password_keeps_the_user_in_the_session_and_sends_on_signed_in()
        {
            var context = ClickLogin("SCHOOL\\teacher1", "Teacher-2024");

            // The session holds the user with the typed SCHOOL\teacher1 split into user name and
            // domain.
            var user = Assert.IsType<UserVariables>(context.Session["UserVariables"]);
            Assert.Equal("teacher1", user.UserName);
            Assert.Equal("SCHOOL", user.Domain);
            Assert.Equal(302, context.Response.StatusCode);
            // The click redirects (302) back to the log-in page; the path is lowered and
            // backslashes turned to slashes before the compare.
            Assert.EndsWith("login/default.aspx", context.Response.RedirectLocation.Replace('\\', '/').ToLower());
            // The forms ticket in the cookie names the user as typed, domain included.
            Assert.Equal("SCHOOL\\teacher1", System.Web.Security.FormsAuthentication.Decrypt(context.Response.Cookies[System.Web.Security.FormsAuthentication.FormsCookieName].Value).Name);
        }

        [Fact]
        public void A_searcher_in_an_access_group_finds_only_the_users_of_the_templates_of_his_group()
        {
            // A directory in LDIF text with user teacher2 and group Teachers-HF, whose only member
            // is teacher2.
            using (var directory = new StandInDirectory(
                "dn: cn=teacher2\nobjectClass: user\ncn: teacher2\nsn: Teacher\nsAMAccountName: teacher2\ndistinguishedName: cn=teacher2\n\n" +
                "dn: cn=Teachers-HF\nobjectClass: group\ncn: Teachers-HF\nsAMAccountName: Teachers-HF\nmember: cn=teacher2\n"))
            {
                // a site whose users log in from the directory; HF's users are searched by the members of Teachers-HF, STX's by those of Teachers-STX
                Global_asax.WebSiteSettings[0].UseLoginFrom = ELDANOR.Common.SSO.LoginFrom.InternalAD;
                // The domain account through which the site reads the directory.
                Global_asax.domainAccounts = new List<DomainAccount> { new DomainAccount { Domain = directory.Domain, Username = StandInDirectory.ServiceAccount, Password = StandInDirectory.ServicePassword } };
                // Template HF's searchers are Teachers-HF and STX's are Teachers-STX; both
                // students are named Hansen, anha01 on HF and bohn02 on STX, so a name search can
                // return only the template filter's pick.
                db.Execute(@"
INSERT INTO ConfigurationTable (Number, Template, ActivitiesADGroupName, TypeOfStudent) VALUES (1, 'HF', 'Teachers-HF', 'Students'), (2, 'STX', 'Teachers-STX', 'Students');
INSERT INTO Students (SLI_ID, Studienr, UserDomain, Fullname, UserType, UserTypes_ID, InitialPassword) VALUES (8, 'teacher2', '" + directory.Domain + @"', 'Tom Teacher', 'employee', 0, 'Teacher-2025');
INSERT INTO Students (SLI_ID, Studienr, UserDomain, Fullname, UserType, UserTypes_ID, TemplateNumber) VALUES
    (11, 'anha01', 'SCHOOL', 'Anna Hansen', 'student', 1, 1), (12, 'bohn02', 'SCHOOL', 'Bo Hansen', 'student', 1, 2);");

                // teacher2 logs in by his bare name; the UserVariables the click stored are what
                // the search runs with.
                var user = Assert.IsType<UserVariables>(ClickLogin("teacher2", "Teacher-2025").Session["UserVariables"]);
                HttpContext.Current = null;

                var found = new FenvoRo.Search().SearchAllDataTable(user, "Hansen", "student|~/search_page/searchpage.aspx|0", "Search", false, "").Tables[0];
                // Only anha01, from HF, is found, since teacher2 is a member of Teachers-HF but
                // not of Teachers-STX.
                Assert.Equal(new object[] { "anha01" }, found.Rows.Cast<System.Data.DataRow>().Select(r => r["LOGIN"]));

                // the general search page opens for him
                using (var pages = new AccountPages(new WebSettings()))
                {
                    var page = OpenSearchPage(pages, user);

                    Assert.Null(page.Response.RedirectLocation);
                    // The search result control is bound with the Search page id.
                    Assert.Equal(Global_asax.PageIDs.Search, AccountPages.Field<SearchResultControl>(page, "SearchResultCtl").dataBindGrid.PageID);
                }
            }
        }

        [Fact]
        public void A_students_general_search_is_refused_though_his_group_gives_a_search()
        {
            Global_asax.WebSiteSettings[0].UseLoginFrom = ELDANOR.Common.SSO.LoginFrom.InternalAD;
            db.Execute(@"
INSERT INTO ConfigurationTable (Number, Template, ActivitiesADGroupName, TypeOfStudent) VALUES (1, 'HF', 'Searchers-HF', 'Students');
INSERT INTO Students (SLI_ID, Studienr, Fullname, UserType, UserTypes_ID) VALUES (9, 'student2', 'Sue Student', 'student', 1);");

            // student2 is logged in through the database helper with the group Searchers-HF, which
            // ConfigurationTable gives HF's search.
            var user = db.LogIn("student2", "Searchers-HF");
            HttpContext.Current = null;

            using (var pages = new AccountPages(new WebSettings()))
            {
                var page = OpenSearchPage(pages, user);

                // He is sent to the error page, and the session's ErrorMessage array starts with
                // "34".
                Assert.Equal("/ErrorMessage.aspx", page.Response.RedirectLocation);
                Assert.Equal("34", ((string[])page.Session["ErrorMessage"])[0]);
            }
        }

        // The general search page in its master, opened by the user.
        private static SearchPage OpenSearchPage(AccountPages pages, UserVariables user)
        {
            // The master holds only hidden home and back spans; pages.Open sets it on the page
            // through Page's private masterPage field.
            var master = new Site();
            master.Controls.Add(new System.Web.UI.HtmlControls.HtmlGenericControl("span") { ID = "home_button", Visible = false });
            master.Controls.Add(new System.Web.UI.HtmlControls.HtmlGenericControl("span") { ID = "back_button", Visible = false });
            var page = pages.Open(() => new SearchPage(), user, "ELDANOR_web/Search_Page/SearchPage.aspx", p =>
            {
                p.MasterPageFile = "~/UserManagement/Site.Master";
                master.Page = p;
                typeof(System.Web.UI.Page).GetField("masterPage", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(p, master);
            });
            // Page_Load runs after Open, which sets up the page for the user.
            AccountPages.Run(page, "Page_Load");
            return page;
        }

        [Fact]
        public void Log_in_with_a_wrong_password_keeps_the_visitor_on_the_page_signed_out()
        {
            // The password differs from Teacher-2024 only in the case of its first letter, so the
            // check is case sensitive; the bare name has no domain.
            var context = ClickLogin("teacher1", "teacher-2024");

            Assert.Null(context.Session["UserVariables"]);
            Assert.Null(context.Response.RedirectLocation);
            // No forms cookie is set, so the visitor stays signed out.
            Assert.DoesNotContain(System.Web.Security.FormsAuthentication.FormsCookieName, context.Response.Cookies.AllKeys);
        }

        [Fact]
        public void Log_in_on_a_site_without_a_valid_licence_keeps_the_visitor_on_the_page_signed_out()
        {
            // A post-back of the form runs the click without the page's first-load licence check.
            Global_asax.WebSiteSettings[0].LicenseError = "License not found in database";

            // The password is right, so only the licence error can keep him out; the asserts match
            // the wrong-password test.
            var context = ClickLogin("teacher1", "Teacher-2024");

            Assert.Null(context.Session["UserVariables"]);
            Assert.Null(context.Response.RedirectLocation);
            Assert.DoesNotContain(System.Web.Security.FormsAuthentication.FormsCookieName, context.Response.Cookies.AllKeys);
        }
    }
}
