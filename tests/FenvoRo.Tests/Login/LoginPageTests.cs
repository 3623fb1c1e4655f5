using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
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
        private readonly TestDatabase db = new TestDatabase();

        public LoginPageTests()
        {
            // The site's folder and address as System.Web reads them when it hosts the site.
            AppDomain.CurrentDomain.SetData(".appPath", Path.GetTempPath());
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            Global_asax.userManagement = new UserManagement.UserManagement { StudentsServer = db.File };
            Global_asax.WebSiteSettings = new List<WebSettings> { new WebSettings { HostHeaderName = "ums.school.test", LanguageID = LanguageTypes.en } };
            Global_asax.objEventLog = new EventLog("Application", ".", "UMS Web");
            db.Execute("INSERT INTO Students (SLI_ID, Studienr, UserDomain, Fullname, UserType, InitialPassword) VALUES (7, 'teacher1', 'SCHOOL', 'Tina Teacher', 'employee', 'Teacher-2024');");
        }

        public void Dispose() => db.Dispose();

        internal static HttpContext ClickLogin(string userName, string password)
        {
            // What a hosted site reads from its configuration, read here before the request is made.
            HttpContext.Current = null;
            System.Web.Security.FormsAuthentication.Initialize();
            System.Web.Security.FormsAuthentication.Encrypt(new System.Web.Security.FormsAuthenticationTicket("-", false, 1));
            var page = new UMSLogin { ClientIDMode = System.Web.UI.ClientIDMode.AutoID };
            var context = new HttpContext(new LoginRequest()) { ApplicationInstance = new HttpApplication() };
            SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("s", new SessionStateItemCollection(),
                new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            HttpContext.Current = context;

            Set(page, "txtUsername", new TextBox { Text = userName });
            Set(page, "txtPassword", new TextBox { Text = password });
            Set(page, "chkRememberMe", new CheckBox());
            Set(page, "imgLogo", new Image());
            var form = new System.Web.UI.HtmlControls.HtmlForm { ID = "form1" };
            page.Controls.Add(form);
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
                requestContext.Run();
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
            }
            return context;
        }

        private static void Set(UMSLogin page, string field, object value) =>
            typeof(UMSLogin).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(page, value);

        // A request of the log-in page, sent to the site's host name.
        private class LoginRequest : System.Web.Hosting.SimpleWorkerRequest
        {
            public LoginRequest() : base("/", Path.GetTempPath(), "Login/Default.aspx", "", new StringWriter()) { }

            public override string GetKnownRequestHeader(int index) => index == HeaderHost ? "ums.school.test" : base.GetKnownRequestHeader(index);
        }

        [Fact]
        public void Log_in_with_the_right_password_keeps_the_user_in_the_session_and_sends_on_signed_in()
        {
            var context = ClickLogin("SCHOOL\\teacher1", "Teacher-2024");

            var user = Assert.IsType<UserVariables>(context.Session["UserVariables"]);
            Assert.Equal("teacher1", user.UserName);
            Assert.Equal("SCHOOL", user.Domain);
            Assert.Equal(302, context.Response.StatusCode);
            Assert.EndsWith("login/default.aspx", context.Response.RedirectLocation.Replace('\\', '/').ToLower());
            Assert.Equal("SCHOOL\\teacher1", System.Web.Security.FormsAuthentication.Decrypt(context.Response.Cookies[System.Web.Security.FormsAuthentication.FormsCookieName].Value).Name);
        }

        [Fact]
        public void Log_in_with_a_wrong_password_keeps_the_visitor_on_the_page_signed_out()
        {
            var context = ClickLogin("teacher1", "teacher-2024");

            Assert.Null(context.Session["UserVariables"]);
            Assert.Null(context.Response.RedirectLocation);
            Assert.DoesNotContain(System.Web.Security.FormsAuthentication.FormsCookieName, context.Response.Cookies.AllKeys);
        }
    }
}
