/*
 * Starts the site with its start.sh in a fresh run folder on two free ports and talks to it over
 * HTTP the way a browser does. It stops the site by killing the processes named in the run
 * folder's pid files. The RunningSite constructor fails the test with the script's output if the
 * script exits non-zero. Browser keeps one cookie container for all its requests. Browser.Post
 * first fetches the page, so the hidden fields it rendered are posted back with the given values.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace SelfEvaluation.Tests
{
    // the site as 006_SelfEvaluation/start.sh serves it, in a run folder of its own on ports of its own
    public class RunningSite : IDisposable
    {
        /// <summary>
        /// Handed to start.sh in SELFEVAL_ADMIN_PASSWORD.
        /// </summary>
        public const string AdminPassword = "Admin-pass-7";
        /// <summary>
        /// Chosen when the instance is built; the FastCGI port is a second, separate FreePort call.
        /// </summary>
        public readonly string Address = "http://127.0.0.1:" + FreePort() + "/";
        public readonly string RunFolder;

        public RunningSite()
        {
            // CodeBase is a URI; LocalPath turns it into a file path to the test assembly's
            // folder.
            var testFolder = Path.GetDirectoryName(new Uri(typeof(RunningSite).Assembly.CodeBase).LocalPath);
            // Five folders up from the test output folder, then into the site's folder that holds
            // start.sh.
            var part = Path.GetFullPath(Path.Combine(testFolder, "../../../../../006_SelfEvaluation"));
            RunFolder = Path.Combine(testFolder, "site-run");
            // Processes still listed in a previous run's pid files are stopped before their folder
            // is deleted.
            Stop();
            if (Directory.Exists(RunFolder))
            {
                Directory.Delete(RunFolder, true);
            }

            // Output and errors are redirected so they can go into the failure message.
            var start = new ProcessStartInfo("bash", Path.Combine(part, "start.sh")) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            start.EnvironmentVariables["SELFEVAL_RUN"] = RunFolder;
            start.EnvironmentVariables["SELFEVAL_PORT"] = new Uri(Address).Port.ToString();
            start.EnvironmentVariables["SELFEVAL_FASTCGI_PORT"] = FreePort().ToString();
            start.EnvironmentVariables["SELFEVAL_ADMIN_PASSWORD"] = AdminPassword;
            using (var process = Process.Start(start))
            {
                // Both streams are read asynchronously before WaitForExit, so the script cannot
                // stall on a full output pipe while the test waits for it.
                var output = process.StandardOutput.ReadToEndAsync();
                var errors = process.StandardError.ReadToEndAsync();
                process.WaitForExit();
                if (process.ExitCode != 0)
                {
                    // A constructor that throws leaves no object to Dispose, so anything the
                    // script started is stopped here.
                    Stop();
                }
                Assert.True(process.ExitCode == 0, "start.sh failed: " + errors.Result + output.Result);
            }
        }

        // a user of the site's own password file
        public void AddPassword(string login, string password)
        {
            // A Guid gives 16 random bytes for the salt.
            var salt = Guid.NewGuid().ToByteArray();
            using (var pbkdf2 = new System.Security.Cryptography.Rfc2898DeriveBytes(password, salt, 1000))
            {
                // Appends a line of login, iteration count, base64 salt and base64 20-byte PBKDF2
                // key, separated by colons.
                File.AppendAllText(Path.Combine(RunFolder, "site/App_Data/passwords.txt"),
                    login + ":1000:" + Convert.ToBase64String(salt) + ":" + Convert.ToBase64String(pbkdf2.GetBytes(20)) + "\n");
            }
        }

        public Browser Browser()
        {
            return new Browser(Address);
        }

        public void Dispose()
        {
            Stop();
        }

        private static int FreePort()
        {
            // Port 0 lets the system choose a free port. The listener is stopped at once so
            // start.sh can bind it.
            var listener = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private void Stop()
        {
            foreach (var pidFile in new[] { "fastcgi.pid", "nginx.pid" })
            {
                var path = Path.Combine(RunFolder ?? string.Empty, pidFile);
                // A missing pid file or one that is not a number is skipped.
                if (File.Exists(path) && int.TryParse(File.ReadAllText(path).Trim(), out var pid))
                {
                    // TERM, so that nginx's master stops its workers too
                    using (var kill = Process.Start(new ProcessStartInfo("kill", pid.ToString()) { UseShellExecute = false, RedirectStandardError = true }))
                    {
                        // Waited for so the processes are told to stop before the run folder is
                        // deleted or the fixture ends.
                        kill.WaitForExit();
                    }
                }
            }
        }
    }

    // a browser session: cookies, and forms posted back with the page's hidden fields
    public class Browser
    {
        private readonly string address;
        /// <summary>
        /// Shared by every request, so a login's cookie carries over to the later pages.
        /// </summary>
        private readonly CookieContainer cookies = new CookieContainer();

        public Browser(string address)
        {
            this.address = address;
        }

        /// <summary>
        /// Status, Location, Body and Bytes all come from the last response Send read.
        /// </summary>
        public int Status { get; private set; }
        public string Location { get; private set; }
        public string Body { get; private set; }
        public byte[] Bytes { get; private set; }

        public Browser Get(string path)
        {
            // Null data makes Send issue a GET.
            return Send(path, null, null);
        }

        // posts the page's form: hidden fields as the page rendered them, then the given fields by the end of their names
        public Browser Post(string path, IDictionary<string, string> fields, string fileField = null, string fileName = null, byte[] file = null)
        {
            // The page is fetched first with the same cookies, and its hidden fields and field
            // names are read from it.
            var page = Get(path).Body;
            var form = new Dictionary<string, string>();
            // The pattern expects type, name, id and value in exactly that order, as the page
            // renders hidden inputs.
            foreach (Match hidden in Regex.Matches(page, "<input type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]*\" value=\"([^\"]*)\""))
            {
                // The value is rendered HTML-encoded, so it is decoded before being posted back.
                form[hidden.Groups[1].Value] = WebUtility.HtmlDecode(hidden.Groups[2].Value);
            }
            foreach (var field in fields)
            {
                // A given key such as "Title" becomes the full name the page uses, for example
                // "ctl00$body$Title", and overrides a hidden field of that name.
                form[FullName(page, field.Key)] = field.Value;
            }

            // A 32-character hex Guid serves as the multipart boundary.
            var boundary = Guid.NewGuid().ToString("N");
            var body = new MemoryStream();
            void Write(string text) { var bytes = Encoding.UTF8.GetBytes(text); body.Write(bytes, 0, bytes.Length); }
            foreach (var field in form)
            {
                Write("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + field.Key + "\"\r\n\r\n" + field.Value + "\r\n");
            }
            if (fileField != null)
            {
                // The file part comes after all fields, with its name resolved the same way.
                Write("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + FullName(page, fileField) + "\"; filename=\"" + fileName + "\"\r\nContent-Type: application/octet-stream\r\n\r\n");
                body.Write(file, 0, file.Length);
                Write("\r\n");
            }
            // The closing boundary ends with "--".
            Write("--" + boundary + "--\r\n");
            return Send(path, "multipart/form-data; boundary=" + boundary, body.ToArray());
        }

        private static string FullName(string page, string name)
        {
            // Finds the first name attribute ending in "$" plus the given name. Without a match
            // the name is used as given.
            var match = Regex.Match(page, "name=\"([^\"]*\\$" + Regex.Escape(name) + ")\"");
            return match.Success ? match.Groups[1].Value : name;
        }

        // the page with its scripts running, as a browser shows it
        public ScriptedPage Open(string path)
        {
            return new ScriptedPage(this, address + path);
        }

        internal Browser Send(string path, string contentType, byte[] data, string method = "POST")
        {
            // Absolute addresses, such as those from scripts, are used as they are; other paths
            // are appended to the site's address.
            var request = (HttpWebRequest)WebRequest.Create(path.StartsWith("http") ? path : address + path);
            request.CookieContainer = cookies;
            // Redirects are not followed, so Status and Location show the redirect itself.
            request.AllowAutoRedirect = false;
            if (data != null)
            {
                request.Method = method;
                request.ContentType = contentType;
                using (var stream = request.GetRequestStream())
                {
                    stream.Write(data, 0, data.Length);
                }
            }

            HttpWebResponse response;
            try
            {
                response = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException e) when (e.Response != null)
            {
                response = (HttpWebResponse)e.Response;
            }

            using (response)
            using (var buffer = new MemoryStream())
            {
                response.GetResponseStream().CopyTo(buffer);
                Status = (int)response.StatusCode;
                Location = response.Headers["Location"];
                Bytes = buffer.ToArray();
                // The body is always decoded as UTF-8, whatever its content type.
                Body = Encoding.UTF8.GetString(Bytes);
            }
            // Returning the browser allows chaining, as Post does with Get(path).Body.
            return this;
        }
    }
}
