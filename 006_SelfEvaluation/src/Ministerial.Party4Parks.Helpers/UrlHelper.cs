/*
 * Adds a cache-busting stamp, taken from the write time of the executing assembly's file, to
 * content URLs.
 */
namespace SelfEvaluation.Helpers;

using System.IO;
using System.Reflection;
using System.Web;

public static class UrlHelper
{
    private static string version;

    public static string VersionedContent(string content)
    {
        string appRoot = HttpContext.Current.Request.ApplicationPath.TrimEnd('/');

        if (version == null)
        {
            Assembly currentAssembly = Assembly.GetExecutingAssembly();
            FileInfo assemblyInfo = new FileInfo(currentAssembly.Location);
            version = assemblyInfo.LastWriteTime.ToString("yyyyMMddHHmm");
        }

        // Every '~' becomes the application path without its trailing slash, so '~/site.css' under
        // '/app/' yields '/app/site.css?v=' followed by the stamp.
        return string.Format("{0}?v={1}", content.Replace("~", appRoot), version);
    }
}
