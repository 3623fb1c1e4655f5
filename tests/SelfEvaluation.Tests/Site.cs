using System.IO;
using System.Web;
using NHibernate;
using SelfEvaluation.Helpers;

namespace SelfEvaluation.Tests
{
    // a request context holding an NHibernate session, as Global.Application_BeginRequest leaves it
    public static class Site
    {
        static Site()
        {
            // the test folder stands as the application root: its Web.config is the site's configuration
            var root = Path.GetDirectoryName(new System.Uri(typeof(Site).Assembly.CodeBase).LocalPath);
            Directory.SetCurrentDirectory(root);
            Root = root + Path.DirectorySeparatorChar;
            ClientConfiguration = ConfigSystemField.GetValue(null);
            File.Delete(Path.Combine(root, "selfeval-tests.db"));
            System.AppDomain.CurrentDomain.SetData(".appPath", root + Path.DirectorySeparatorChar);
            System.AppDomain.CurrentDomain.SetData(".appVPath", "/");
            System.AppDomain.CurrentDomain.SetData(".hostingVirtualPath", "/");
            System.AppDomain.CurrentDomain.SetData(".hostingInstallDir", Path.GetDirectoryName(typeof(object).Assembly.Location));
        }

        public static string Root { get; private set; }

        // System.Web swaps in its own configuration system, which outside a hosted site finds only machine.config:
        // the tests keep reading the test folder's configuration file
        private static readonly System.Reflection.FieldInfo ConfigSystemField =
            typeof(System.Configuration.ConfigurationManager).GetField("configSystem", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
        private static readonly object ClientConfiguration;

        public static ISession Request(string page = "Default.aspx", string query = "", TextWriter output = null, string login = null)
        {
            var factory = SessionFactory.Instance;
            HttpContext.Current = new HttpContext(new System.Web.Hosting.SimpleWorkerRequest("/", Root, page, query, output ?? new StringWriter()));
            ConfigSystemField.SetValue(null, ClientConfiguration);
            System.Web.SessionState.SessionStateUtility.AddHttpSessionStateToContext(HttpContext.Current, new System.Web.SessionState.HttpSessionStateContainer(
                "tests", new System.Web.SessionState.SessionStateItemCollection(), new HttpStaticObjectsCollection(), 20, true,
                HttpCookieMode.UseCookies, System.Web.SessionState.SessionStateMode.InProc, false));
            HttpContext.Current.Session["UserLogin"] = login;
            var session = factory.OpenSession();
            HttpContext.Current.Items["NHibernateSession"] = session;
            return session;
        }
    }
}
