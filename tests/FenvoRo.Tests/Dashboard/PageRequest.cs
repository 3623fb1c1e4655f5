using System.IO;
using System.Reflection;
using System.Web;
using System.Web.Hosting;
using System.Web.SessionState;
using System.Web.UI;

namespace FenvoRo.Tests.Dashboard
{
    /// <summary>
    /// A request for a page in a folder of the site, for pages that map paths relative to their folder (Server.MapPath):
    /// Mono's plain worker request takes only the first folder as the file and maps no path.
    /// </summary>
    internal sealed class PageRequest : SimpleWorkerRequest
    {
        private readonly string path;

        private PageRequest(string path) : base("/", Path.GetTempPath(), path.TrimStart('/'), "", new StringWriter()) { this.path = path; }

        public override string GetFilePath() => path;
        public override string GetUriPath() => path;
        public override string GetPathInfo() => "";
        public override string MapPath(string virtualPath) => Path.Combine(Path.GetTempPath(), virtualPath.TrimStart('/'));

        /// <summary>Gives the page opened by AccountPages a request at the path, with the same session.</summary>
        public static void Give(Page page, string path)
        {
            var context = new HttpContext(new PageRequest(path)) { ApplicationInstance = new HttpApplication() };
            SessionStateUtility.AddHttpSessionStateToContext(context, SessionStateUtility.GetHttpSessionStateFromContext(HttpContext.Current));
            HttpContext.Current = context;
            typeof(Page).GetMethod("SetContext", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(page, new object[] { context });
        }
    }
}
