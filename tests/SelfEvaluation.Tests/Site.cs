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
            var root = Path.GetDirectoryName(typeof(Site).Assembly.Location);
            Directory.SetCurrentDirectory(root);
            File.Delete(Path.Combine(root, "selfeval-tests.db"));
            System.AppDomain.CurrentDomain.SetData(".appPath", root + Path.DirectorySeparatorChar);
            System.AppDomain.CurrentDomain.SetData(".appVPath", "/");
            System.AppDomain.CurrentDomain.SetData(".hostingVirtualPath", "/");
            System.AppDomain.CurrentDomain.SetData(".hostingInstallDir", Path.GetDirectoryName(typeof(object).Assembly.Location));
        }

        public static ISession Request(string url = "http://localhost/Default.aspx", string query = "")
        {
            var factory = SessionFactory.Instance;
            HttpContext.Current = new HttpContext(new HttpRequest("", url, query), new HttpResponse(new StringWriter()));
            var session = factory.OpenSession();
            HttpContext.Current.Items["NHibernateSession"] = session;
            return session;
        }
    }
}
