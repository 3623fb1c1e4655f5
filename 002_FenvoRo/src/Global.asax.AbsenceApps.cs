using System;
using System.Threading.Tasks;
using System.Web;
using Microsoft.Data.SqlClient;

namespace FenvoRo
{
    // The hosts of the absence apps and the user look-ups of the absence services.
    public partial class Global_asax
    {
        /// <summary>Whether the site is served on a developer's own machine (the request's host is localhost), where the apps' tokens live longer.</summary>
        public static bool IsdalleFenLocalhostDevMachine()
        {
            return string.Equals(HttpContext.Current?.Request.Url.Host, "localhost", StringComparison.OrdinalIgnoreCase);
        }
    }
}
