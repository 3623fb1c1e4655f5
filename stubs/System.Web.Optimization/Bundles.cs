// Stands in for Microsoft.AspNet.Web.Optimization (namespace System.Web.Optimization): bundles of
// script and style files registered in BundleTable.Bundles; Scripts.Render / Styles.Render write one
// <script> or <link> tag per file of each bundle (or for a plain path), without minifying.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web.Hosting;

namespace System.Web.Optimization
{
    public class Bundle
    {
        private readonly List<string> includes = new List<string>();

        public Bundle(string virtualPath)
        {
            Path = virtualPath;
        }

        public string Path { get; }

        public virtual Bundle Include(params string[] virtualPaths)
        {
            includes.AddRange(virtualPaths);
            return this;
        }

        // The files of the bundle in the order included; "*" and "{version}" in a file name match the files on disk.
        public IEnumerable<string> EnumerateFiles()
        {
            foreach (var include in includes)
            {
                var slash = include.LastIndexOf('/');
                var name = include.Substring(slash + 1);
                if (name.IndexOf('*') < 0 && name.IndexOf("{version}", StringComparison.Ordinal) < 0)
                {
                    yield return include;
                    continue;
                }
                var folder = include.Substring(0, slash + 1);
                var physical = HostingEnvironment.MapPath(folder);
                if (physical == null || !Directory.Exists(physical))
                    continue;
                var pattern = new Regex("^" + Regex.Escape(name).Replace(@"\*", ".*").Replace(@"\{version}", @"(\d+(\.\d+)*(-[a-z][0-9a-z-]*)?)") + "$", RegexOptions.IgnoreCase);
                foreach (var file in Directory.GetFiles(physical).Select(System.IO.Path.GetFileName).Where(f => pattern.IsMatch(f)).OrderBy(f => f, StringComparer.OrdinalIgnoreCase))
                    yield return folder + file;
            }
        }
    }

    public class ScriptBundle : Bundle
    {
        public ScriptBundle(string virtualPath) : base(virtualPath) { }
    }

    public class StyleBundle : Bundle
    {
        public StyleBundle(string virtualPath) : base(virtualPath) { }
    }

    public class BundleCollection : List<Bundle>
    {
        public Bundle GetBundleFor(string virtualPath)
            => this.FirstOrDefault(b => string.Equals(b.Path, virtualPath, StringComparison.OrdinalIgnoreCase));
    }

    public static class BundleTable
    {
        public static BundleCollection Bundles { get; } = new BundleCollection();
    }

    public static class Scripts
    {
        public static IHtmlString Render(params string[] paths) => BundleTags.Render("<script src=\"{0}\"></script>", paths);
    }

    public static class Styles
    {
        public static IHtmlString Render(params string[] paths) => BundleTags.Render("<link href=\"{0}\" rel=\"stylesheet\"/>", paths);
    }

    internal static class BundleTags
    {
        public static IHtmlString Render(string tagFormat, string[] paths)
        {
            var html = new StringBuilder();
            foreach (var path in paths)
            {
                var bundle = BundleTable.Bundles.GetBundleFor(path);
                foreach (var file in bundle != null ? bundle.EnumerateFiles() : new[] { path })
                {
                    var url = file.StartsWith("~", StringComparison.Ordinal) ? VirtualPathUtility.ToAbsolute(file) : file;
                    html.AppendFormat(tagFormat, HttpUtility.HtmlAttributeEncode(url)).AppendLine();
                }
            }
            return new HtmlString(html.ToString());
        }
    }
}
