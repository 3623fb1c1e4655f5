using System;
using System.Diagnostics;
using System.IO;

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
            // a port no other program holds (other test runs start stand-in directories of their own)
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

        public void Dispose()
        {
            try { Process.GetProcessById(pid).Kill(); } catch (ArgumentException) { }
            System.Threading.Thread.Sleep(200);
            try { System.IO.Directory.Delete(folder, true); } catch (IOException) { }
        }
    }
}
