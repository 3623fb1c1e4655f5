/*
 * Starts the site's start script under bash as a child process and passes it its ports and output
 * folder through environment variables. It then polls the error page once a second until the page
 * answers 200, and on disposal it stops the process and deletes the folder. Through the "Site"
 * collection, xunit makes a single instance that every test class marked with that collection
 * shares.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading;
using Xunit;

namespace FenvoRo.Tests
{
    /// <summary>
    /// The UMS site started by its start command (002_FenvoRo/start.sh) in a folder of its own, on a free port of 127.0.0.1,
    /// with a database made from the seed; stopped when the tests are done. Waits at most three minutes for it.
    /// </summary>
    public sealed class SiteFixture : IDisposable
    {
        /// <summary>
        /// These are static, so both ports are picked once, when the class is first used, and tests
        /// can read the addresses without holding a fixture.
        /// </summary>
        public static readonly string Address = "http://127.0.0.1:" + FreePort();
        public static readonly string GatewayAddress = "http://127.0.0.1:" + FreePort();
        private readonly Process process;
        /// <summary>
        /// A GUID-named folder under the temporary path keeps separate runs apart; the database
        /// path below lies inside it.
        /// </summary>
        private readonly string outDir = Path.Combine(Path.GetTempPath(), "fenvoro-site-" + Guid.NewGuid().ToString("N"));

        public SiteFixture()
        {
            // The script is found five folders above the test assembly's folder, so this depends
            // on where the build puts the test output.
            string script = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../002_FenvoRo/start.sh"));
            var start = new ProcessStartInfo("bash", "\"" + script + "\"") { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            start.EnvironmentVariables["PORT"] = new Uri(Address).Port.ToString();
            // The FastCGI port is picked fresh and not kept, because no test talks to it.
            start.EnvironmentVariables["FCGI_PORT"] = FreePort().ToString();
            start.EnvironmentVariables["SMS_GATEWAY_PORT"] = new Uri(GatewayAddress).Port.ToString();
            start.EnvironmentVariables["OUT_DIR"] = outDir;
            process = Process.Start(start);
            // The handlers discard every line, but reading both redirected streams asynchronously
            // keeps the child from blocking on a full pipe.
            process.OutputDataReceived += (s, e) => { };
            process.ErrorDataReceived += (s, e) => { };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();

            var deadline = DateTime.UtcNow.AddMinutes(3);
            using (var client = NewClient())
            {
                while (true)
                {
                    try
                    {
                        // A refused connection during start-up surfaces through .Result as an
                        // AggregateException and is retried; a non-200 answer is also just
                        // retried.
                        if (client.GetAsync(Address + "/ErrorMessage.aspx").Result.StatusCode == HttpStatusCode.OK) break;
                    }
                    catch (AggregateException) { }
                    // A script that ends early fails at once instead of waiting out the three
                    // minutes.
                    if (DateTime.UtcNow > deadline || process.HasExited)
                    {
                        // When a constructor throws, xunit has no instance to dispose, so the
                        // process and folder are cleaned up here before throwing.
                        Dispose();
                        throw new Exception("The site did not start in time");
                    }
                    Thread.Sleep(1000);
                }
            }
        }

        /// <summary>
        /// Binding to port 0 lets the system choose a free port, which is read back and released at
        /// once.
        /// </summary>
        internal static int FreePort()
        {
            var listener = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>The site's database file (made from the seed by the start command).</summary>
        public string Database => Path.Combine(outDir, "site", "App_Data", "UMS.db");

        /// <summary>
        /// Redirects are not followed, so tests can check 302 answers and their Location; each
        /// client gets its own cookie store and is disposed by its caller.
        /// </summary>
        public HttpClient NewClient() => new HttpClient(new HttpClientHandler { AllowAutoRedirect = false, UseCookies = true }) { Timeout = TimeSpan.FromSeconds(60) };

        public void Dispose()
        {
            if (!process.HasExited)
            {
                // SIGTERM is sent first so the script can stop on its own; Kill follows only after
                // 30 seconds without an exit.
                Process.Start("kill", "-TERM " + process.Id).WaitForExit();
                if (!process.WaitForExit(30000)) process.Kill();
            }
            // DirectoryNotFoundException derives from IOException, so a folder that is missing or
            // still in use does not fail disposal.
            try { Directory.Delete(outDir, true); } catch (IOException) { }
        }
    }

    /// <summary>
    /// Classes marked [Collection("Site")] get this same fixture and never run in parallel with
    /// each other.
    /// </summary>
    [CollectionDefinition("Site")]
    public class SiteCollection : ICollectionFixture<SiteFixture> { }
}
