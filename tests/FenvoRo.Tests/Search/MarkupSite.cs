using System;
using System.IO;
using System.Web.Hosting;

namespace FenvoRo.Tests.Search
{
    /// <summary>
    /// The site's markup files (002_FenvoRo/site/...) hosted in process as ASP.NET hosts them: a folder with the markup at its
    /// address and the site's assemblies in bin/, and an application domain of that folder where a page's code loads the
    /// markup (LoadControl) as the site does. The host type runs in that domain and is handed back to the test.
    /// </summary>
    public sealed class MarkupSite : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "fenvoro-markup-" + Guid.NewGuid().ToString("N"));

        public MarkupSite(params string[] markupFiles)
        {
            string here = AppDomain.CurrentDomain.BaseDirectory;
            Directory.CreateDirectory(Path.Combine(folder, "bin"));
            foreach (string dll in Directory.GetFiles(here, "*.dll"))
            {
                File.Copy(dll, Path.Combine(folder, "bin", Path.GetFileName(dll)));
            }
            foreach (string file in markupFiles)
            {
                string target = Path.Combine(folder, file);
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(Path.Combine(here, "../../../../../002_FenvoRo/site", file), target);
            }
        }

        /// <summary>The site's folder.</summary>
        public string Folder => folder;

        public T Host<T>() where T : MarshalByRefObject => (T)ApplicationHost.CreateApplicationHost(typeof(T), "/", folder);

        public void Dispose()
        {
            try { Directory.Delete(folder, true); } catch (IOException) { }
        }
    }
}
