using System;
using System.Web;

namespace FenvoRo
{
    // The hosts of the absence apps.
    public partial class Global_asax
    {
        /// <summary>Whether the site is served on a developer's own machine (the request's host is localhost), where the apps' tokens live longer.</summary>
        public static bool IsdalleFenLocalhostDevMachine()
        {
            return string.Equals(HttpContext.Current?.Request.Url.Host, "localhost", StringComparison.OrdinalIgnoreCase);
        }
    }
}
