using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;

namespace FenvoRo.Tests
{
    /// <summary>The stand-in directory (stubs/ActiveDirectory: Debian's slapd) on a port of its own, seeded with the given LDIF;
    /// its domain name as the site's settings give it is 127.0.0.1:port, its service account cn=admin.</summary>
    public sealed class StandInDirectory : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "fenvoro-ad-" + Guid.NewGuid().ToString("N"));
        private readonly int pid;

        public string Domain { get; }
        public const string ServiceAccount = "cn=admin";
        public const string ServicePassword = "Service-Pass-1";

        public StandInDirectory(string ldif)
        {
            // a free port, so that directories of test runs at the same time do not meet
            var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            int port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Domain = "127.0.0.1:" + port;
            System.IO.Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "seed.ldif"), ldif);
            string script = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../stubs/ActiveDirectory/start.sh"));
            var start = Process.Start(new ProcessStartInfo("bash", "\"" + script + "\" \"" + folder + "\" " + port + " " + ServicePassword + " \"" + Path.Combine(folder, "seed.ldif") + "\"")
            { RedirectStandardOutput = true, UseShellExecute = false });
            string output = start.StandardOutput.ReadToEnd().Trim();
            start.WaitForExit();
            pid = int.Parse(output.Substring(output.LastIndexOf('\n') + 1));
        }

        /// <summary>The value Active Directory holds as unicodePwd for a password: its quoted text in UTF-16.</summary>
        public static byte[] UnicodePwd(string password) => Encoding.Unicode.GetBytes("\"" + password + "\"");

        /// <summary>The value of an entry's attribute as the service account reads it (its bytes), or null when it has none.</summary>
        public byte[] Read(string dn, string attribute)
        {
            var search = Process.Start(new ProcessStartInfo("ldapsearch", "-x -LLL -o ldif-wrap=no -H ldap://" + Domain + " -D " + ServiceAccount + " -w " + ServicePassword + " -b \"" + dn + "\" -s base " + attribute)
            { RedirectStandardOutput = true, UseShellExecute = false });
            string line = search.StandardOutput.ReadToEnd().Split('\n').FirstOrDefault(x => x.StartsWith(attribute + ":"));
            search.WaitForExit();
            // ldapsearch gives bytes that are not plain text as "attribute:: base64"
            return line == null ? null : line.StartsWith(attribute + "::") ? Convert.FromBase64String(line.Substring(attribute.Length + 2).Trim()) : Encoding.UTF8.GetBytes(line.Substring(attribute.Length + 1).Trim());
        }

        public void Dispose()
        {
            try { Process.GetProcessById(pid).Kill(); } catch (ArgumentException) { }
            System.Threading.Thread.Sleep(200);
            try { System.IO.Directory.Delete(folder, true); } catch (IOException) { }
        }
    }
}
