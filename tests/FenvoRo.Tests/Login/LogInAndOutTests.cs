/*
 * Drives the pages a logged-in user reaches, in process and without a web server. The constructor
 * points System.Web at the temp folder, sets Global_asax's static settings to a test database and
 * a single site, and logs teacher1 in through LoginPageTests.ClickLogin. Answered stores the
 * session and log-in cookie of each answer. Open builds the next request from them, sets the
 * principal from the cookie's decrypted ticket, and runs the page only as far as OnPreInit, after
 * which a test calls Page_Load or other handlers by reflection. Each Open must follow the Answered
 * of the step it continues, or it would replay an older session or cookie.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Security.Principal;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using ELDANOR.Common;
using Xunit;

namespace FenvoRo.Tests
{
    // What a user who logged in with the log-in page's button gets next, driven in process behind the licence check: the
    // requests of his browser carry the session and the log-in cookie the site answered last, and the site's forms
    // authentication reads his log-in from that cookie.
    [Collection("Global_asax")]
    public class LogInAndOutTests : IDisposable
    {
        /// <summary>
        /// A new database for each test instance, removed in Dispose.
        /// </summary>
        private readonly TestDatabase db = new TestDatabase();
        /// <summary>
        /// The browser's state between requests: the session of the last answer, the context of the
        /// last page opened so that a handler's answer can be taken from it, and the log-in cookie,
        /// which is null while signed out.
        /// </summary>
        private IHttpSessionState session;
        private HttpContext last;
        private HttpCookie authCookie;

        public LogInAndOutTests()
        {
            // System.Web takes the application folder and its virtual root from these AppDomain
            // keys when no host sets them; BrowserRequest maps paths into the same temp folder.
            AppDomain.CurrentDomain.SetData(".appPath", Path.GetTempPath());
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            // The site's user data is read from the test database's file.
            Global_asax.userManagement = new UserManagement.UserManagement { StudentsServer = db.File };
            // The only site settings, for the host name BrowserRequest sends; HeadLineUS is the
            // header the start page test expects.
            Global_asax.WebSiteSettings = new List<WebSettings> { new WebSettings { HostHeaderName = "ums.school.test", LanguageID = LanguageTypes.en, HeadLineUS = "Log in to UMS" } };
            Global_asax.objEventLog = new EventLog("Application", ".", "UMS Web");
            // teacher1 in domain SCHOOL, whose initial password Teacher-2024 is the one the log-in
            // below types.
            db.Execute("INSERT INTO Students (SLI_ID, Studienr, UserDomain, Fullname, UserType, InitialPassword) VALUES (7, 'teacher1', 'SCHOOL', 'Tina Teacher', 'employee', 'Teacher-2024');");
            // Every test starts signed in, with the session and cookie of this log-in.
            Answered(LoginPageTests.ClickLogin("SCHOOL\\teacher1", "Teacher-2024"));
        }

        public void Dispose()
        {
            // HttpContext.Current is static, so it is cleared so that the next test in the
            // collection does not see this test's request.
            HttpContext.Current = null;
            db.Dispose();
        }

        // The browser keeps the session and the log-in cookie of an answer; an emptied, expired log-in cookie it drops.
        private void Answered(HttpContext context)
        {
            session = SessionStateUtility.GetHttpSessionStateFromContext(context);
            HttpCookie cookie = context.Response.Cookies.Get(FormsAuthentication.FormsCookieName);
            if (cookie != null)
            {
                // An answer that sets the cookie empty, or with an Expires in the past, signs the
                // browser out; a cookie with no Expires (DateTime.MinValue) is kept. An answer
                // without this cookie leaves authCookie as it was.
                authCookie = string.IsNullOrEmpty(cookie.Value) || (cookie.Expires != DateTime.MinValue && cookie.Expires < DateTime.Now) ? null : cookie;
            }
        }

        /// <summary>The page of the browser's next request, with its session and cookie, opened up to its PreInit.</summary>
        private T Open<T>(string path, string query = "") where T : Page, new()
        {
            HttpContext.Current = null;
            var page = new T();
            // The request carries authCookie in its Cookie header, and the session from the last
            // answer is attached next, as the browser's session cookie would bring it back.
            var context = new HttpContext(new BrowserRequest(path, query, authCookie)) { ApplicationInstance = new HttpApplication() };
            SessionStateUtility.AddHttpSessionStateToContext(context, session);
            // the site's forms authentication: the user named by the log-in cookie's ticket
            if (authCookie != null)
            {
                // The user is the name in the decrypted forms ticket, with no roles.
                context.User = new GenericPrincipal(new FormsIdentity(FormsAuthentication.Decrypt(authCookie.Value)), new string[0]);
            }
            // Keeping the context in last lets Answered(last) read the answer of a handler that a
            // test runs after Open.
            HttpContext.Current = last = context;
            // SetContext and OnPreInit are non-public members of Page, so they are called by
            // reflection; a redirect the page sets by PreInit shows in Response.RedirectLocation.
            typeof(Page).GetMethod("SetContext", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(page, new object[] { context });
            typeof(Page).GetMethod("OnPreInit", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(page, new object[] { EventArgs.Empty });
            return page;
        }

        [Fact]
        public void After_the_log_in_the_start_page_opens_with_the_users_name()
        {
            var page = Open<LoggedIn.Default>("LoggedIn/Default.aspx");
            // No redirect: the signed-in user is let onto the start page.
            Assert.Null(page.Response.RedirectLocation);

            // A plain MasterPage that holds only the two links; LogOutLink starts hidden and
            // LogInLink visible, so the asserts below show that Page_Load switched them.
            var master = new MasterPage();
            master.Controls.Add(new HyperLink { ID = "LogOutLink", Visible = false });
            master.Controls.Add(new HyperLink { ID = "LogInLink" });
            page.MasterPageFile = "~/UserManagement/Site.Master";
            master.Page = page;
            // Setting Page's private masterPage field gives the page this master without loading
            // Site.Master.
            typeof(Page).GetField("masterPage", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(page, master);
            foreach (string name in new[] { "module_header", "user_info" })
            {
                // The page's private header and user labels would be null here, so Labels are put
                // into the fields for Page_Load to fill.
                typeof(LoggedIn.Default).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(page, new Label());
            }
            typeof(LoggedIn.Default).GetMethod("Page_Load", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(page, new object[] { page, EventArgs.Empty });

            Assert.Equal("Log in to UMS", ((Label)typeof(LoggedIn.Default).GetField("module_header", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(page)).Text);
            // The header comes from the site's HeadLineUS, and user_info from the signed-in user's
            // Fullname.
            Assert.Equal("Tina Teacher", ((Label)typeof(LoggedIn.Default).GetField("user_info", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(page)).Text);
            Assert.True(master.FindControl("LogOutLink").Visible);
            Assert.False(master.FindControl("LogInLink").Visible);
        }

        [Fact]
        public void After_the_log_out_a_page_behind_the_log_in_sends_the_user_to_the_log_in_again()
        {
            // Before the log-out, the page opens for the user without a redirect.
            Assert.Null(Open<SMSAbonnement>("SMSAbonnement.aspx").Response.RedirectLocation);

            // the log-out link of the master page
            var logOut = Open<SLOService>("SAMLSSO/SLOService.aspx");
            typeof(SLOService).GetMethod("Page_Load", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(logOut, new object[] { logOut, EventArgs.Empty });
            // RedirectLocation may be relative, so it is resolved against the log-out page's
            // address before its path is compared.
            Assert.Equal("/no_logout.aspx", new Uri(new Uri("http://ums.school.test/SAMLSSO/SLOService.aspx"), logOut.Response.RedirectLocation).AbsolutePath);
            // Takes the log-out's answer, whose emptied or expired cookie clears authCookie.
            Answered(last);

            // the page the log-out sends to, and a page behind the log-in opened again in the same session
            Assert.Equal(FormsAuthentication.LoginUrl + "?ReturnUrl=%2fno_logout.aspx", Open<no_logout>("no_logout.aspx").Response.RedirectLocation);
            Assert.Equal(FormsAuthentication.LoginUrl + "?ReturnUrl=%2fSMSAbonnement.aspx", Open<SMSAbonnement>("SMSAbonnement.aspx").Response.RedirectLocation);
        }

        /// <summary>The log-in page the log-in sends the browser to, loaded; where it sends him on.</summary>
        private string LogInPageSendsTo()
        {
            // Load is the helper other tests use to run a page's load; the result is where the
            // page redirects.
            var page = Open<UMSLogin>("Login/Default.aspx");
            Absence.AbsencePages.Load(page);
            return page.Response.RedirectLocation;
        }

        [Fact]
        public void After_the_log_in_the_log_in_page_sends_the_user_on_to_the_page_he_came_from()
        {
            // A new log-in carrying a ReturnUrl replaces the session and cookie that the
            // constructor's log-in left.
            Answered(LoginPageTests.ClickLogin("SCHOOL\\teacher1", "Teacher-2024", "ReturnUrl=%2fSMSAbonnement.aspx"));

            // The log-in page sends the user to the decoded ReturnUrl, /SMSAbonnement.aspx.
            Assert.Equal("/SMSAbonnement.aspx", LogInPageSendsTo());
        }

        [Fact]
        public void After_the_log_in_the_info_card_and_the_sms_pop_up_open_for_the_user()
        {
            // A student anha01 on template HF, for the info card to show.
            db.Execute(@"INSERT INTO ConfigurationTable (Number, Template) VALUES (1, 'HF');
INSERT INTO Students (SLI_ID, Studienr, UserDomain, Fullname, UserTypes_ID, PrimaryTemplateNumber) VALUES (11, 'anha01', 'SCHOOL', 'Anna Hansen', 1, 1);");
            // Without a ReturnUrl, the log-in page sends the user to the start page.
            Assert.Equal("/LoggedIn/Default.aspx", LogInPageSendsTo());

            // The info card of the student, picked by TYPE and LOGIN in the query.
            var card = Open<InfoPage>("Website/InfoPage.aspx", "TYPE=S&LOGIN=anha01");
            Absence.AbsencePages.AllControls(card);
            Absence.AbsencePages.Load(card);
            Assert.Null(card.Response.RedirectLocation);
            // Field reads the page's private label, filled from the student's Fullname.
            Assert.Equal("Anna Hansen", AccountPages.Field<Label>(card, "lblDisplayname").Text);

            var sms = Open<SendSMS>("Popups/SendSMS.aspx");
            Absence.AbsencePages.AllControls(sms);
            Absence.AbsencePages.Load(sms);
            // The SMS pop-up also opens for the user without a redirect.
            Assert.Null(sms.Response.RedirectLocation);
        }

        // A request of the browser to the site's host name, with its log-in cookie when it holds one.
        private class BrowserRequest : System.Web.Hosting.SimpleWorkerRequest
        {
            private readonly HttpCookie cookie;

            /// <summary>
            /// A request to the root application in the temp folder, for the given page and query,
            /// whose output is written to a StringWriter.
            /// </summary>
            public BrowserRequest(string page, string query, HttpCookie cookie) : base("/", Path.GetTempPath(), page, query, new StringWriter())
            {
                this.cookie = cookie;
            }

            /// <summary>
            /// Reports the request as HTTPS.
            /// </summary>
            public override bool IsSecure() => true;

            public override string GetKnownRequestHeader(int index)
            {
                // The host name matches HostHeaderName in the site settings set by the
                // constructor.
                if (index == HeaderHost) return "ums.school.test";
                // Sends the log-in cookie as one name=value pair; a signed-out browser sends no
                // Cookie header from here.
                if (index == HeaderCookie && cookie != null) return cookie.Name + "=" + cookie.Value;
                return base.GetKnownRequestHeader(index);
            }

            /// <summary>
            /// Maps every virtual path into the temp folder: "/LoggedIn/Default.aspx" becomes
            /// &lt;temp&gt;/LoggedIn/Default.aspx, and null maps to the folder itself.
            /// </summary>
            public override string MapPath(string path) => Path.Combine(Path.GetTempPath(), (path ?? "").TrimStart('/'));
        }
    }
}
