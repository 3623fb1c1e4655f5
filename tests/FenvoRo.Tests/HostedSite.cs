using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Web.Hosting;
using ELDANOR.Data.Models;

namespace FenvoRo.Tests
{
    /// <summary>
    /// The site laid out as its start command lays it out (the site folder's markup, Web.config and Global.asax, the assemblies
    /// in bin/, its database App_Data/UMS.db made from the schemas, the seed and the texts) and hosted in process as ASP.NET hosts it:
    /// each request goes through the site's modules and pages in an application domain of that folder. The site starts as it
    /// does on a server (Global.asax), without a valid licence key.
    /// </summary>
    public sealed class HostedSite : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "fenvoro-hosted-" + Guid.NewGuid().ToString("N"));

        public HostedSite()
        {
            string here = AppDomain.CurrentDomain.BaseDirectory;
            string site = Path.Combine(here, "../../../../../002_FenvoRo/site");
            foreach (string file in Directory.GetFiles(site, "*", SearchOption.AllDirectories))
            {
                string target = Path.Combine(folder, file.Substring(site.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
            Directory.CreateDirectory(Path.Combine(folder, "bin"));
            // the site's assemblies as the start command lays them, then this browser's
            foreach (string dll in Directory.GetFiles(Path.Combine(site, "../bin/Debug/net48"), "*.dll").Concat(Directory.GetFiles(here, "*.dll")).Concat(Directory.GetFiles(here, "*.exe")))
            {
                if (!File.Exists(Path.Combine(folder, "bin", Path.GetFileName(dll))))
                    File.Copy(dll, Path.Combine(folder, "bin", Path.GetFileName(dll)));
            }
            Directory.CreateDirectory(Path.Combine(folder, "App_Data"));
            foreach (string sql in new[] { "eldanor-schema.sql", "schema.sql", "seed.sql", "translations.sql" })
            {
                Execute(File.ReadAllText(Path.Combine(here, "sql", sql)));
            }
            Directory.CreateDirectory(Path.Combine(folder, "eventlog"));
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + Path.Combine(folder, "eventlog"));
            Browser = (Browser)ApplicationHost.CreateApplicationHost(typeof(Browser), "/", folder);
        }

        /// <summary>The site's database file.</summary>
        public string Database => Path.Combine(folder, "App_Data", "UMS.db");

        /// <summary>A browser of the site (its cookies kept between requests).</summary>
        public Browser Browser { get; }

        /// <summary>
        /// The site's settings as a licensed site holds them once its start has read them (the licences named), and a user
        /// logged in with the log-in form: the browser he goes on with.
        /// </summary>
        public Browser LogIn(string userName, string password, params string[] licences)
        {
            Browser.Licensed(licences);
            Browser.Get("/Login/Default.aspx");
            var answer = Browser.Post(new Dictionary<string, string> { ["txtUsername"] = userName, ["txtPassword"] = password, ["btnLogin"] = "Login" });
            if (answer.Status != 302) throw new InvalidOperationException("The log-in was refused: " + answer.Body);
            // on to the log-in page where the post sends him (..\login\default.aspx, its file's path in any letter case), which keeps him
            // in the session as the pages read him and sends him on
            Browser.Get("/Login/Default.aspx");
            return Browser;
        }

        public void Execute(string sql)
        {
            using (var connection = new Microsoft.Data.SqlClient.SqlConnection("Data Source=" + Database))
            {
                connection.Open();
                new Microsoft.Data.SqlClient.SqlCommand(sql, connection).ExecuteNonQuery();
            }
        }

        public object Scalar(string sql)
        {
            using (var connection = new Microsoft.Data.SqlClient.SqlConnection("Data Source=" + Database))
            {
                connection.Open();
                return new Microsoft.Data.SqlClient.SqlCommand(sql, connection).ExecuteScalar();
            }
        }

        public void Dispose()
        {
            Browser.Close();
            // the folder goes once the site's domain has unloaded (a call into it then fails): its files deleted while it unloads set its
            // watchers' work going there, which the unload stops halfway, and the unload, and the test run's end with it, waits for ever
            for (int i = 0; i < 120; i++)
            {
                try { Browser.InitializeLifetimeService(); } catch (AppDomainUnloadedException) { break; }
                Thread.Sleep(500);
            }
            // the site's event log is written to as the site stops
            for (int i = 0; i < 5 && Directory.Exists(folder); i++)
            {
                try { Directory.Delete(folder, true); } catch (IOException) { }
                Thread.Sleep(1000);
            }
        }
    }

    /// <summary>What the site answered a request.</summary>
    [Serializable]
    public class Answer
    {
        public int Status;
        public string Location;
        public string ContentType;
        public string Body;
        /// <summary>The answer's bytes (a picture's).</summary>
        public byte[] Bytes;
    }

    /// <summary>
    /// A browser in the hosted site's application domain: it sends requests to the site with the cookies the site gave it and
    /// posts a page's form back as the page rendered it (its hidden fields, the fields typed in, the button clicked).
    /// </summary>
    public class Browser : MarshalByRefObject
    {
        private readonly Dictionary<string, string> cookies = new Dictionary<string, string>();
        private Answer last;
        private string lastPath;

        public override object InitializeLifetimeService() => null;

        /// <summary>Stops the site, as its host does when it shuts down.</summary>
        public void Close() => HttpRuntime.UnloadAppDomain();

        /// <summary>
        /// The site's settings as a licensed site holds them once its start has read them: its valid licence key (none is
        /// made here) would give the flags named and leave no licence error. The site is started by a first request.
        /// </summary>
        public void Licensed(params string[] licences)
        {
            Get("/ErrorMessage.aspx");
            foreach (var site in Global_asax.WebSiteSettings)
            {
                site.LicenseError = null;
                foreach (string licence in licences)
                    typeof(WebSettings).GetProperty(licence).SetValue(site, true);
            }
        }

        public Answer Get(string pathAndQuery) => Send("GET", pathAndQuery, null);

        /// <summary>Posts the form of the page shown last back to it: its hidden fields with the fields given (by the end of their name).</summary>
        public Answer Post(IDictionary<string, string> fields, string eventTarget = null)
        {
            var form = new Dictionary<string, string>();
            foreach (Match hidden in Regex.Matches(last.Body, "<input[^>]*type=\"hidden\"[^>]*>"))
            {
                string name = Regex.Match(hidden.Value, "name=\"([^\"]*)\"").Groups[1].Value;
                form[name] = HttpUtility.HtmlDecode(Regex.Match(hidden.Value, "value=\"([^\"]*)\"").Groups[1].Value);
            }
            foreach (var field in fields)
                form[Name(field.Key)] = field.Value;
            if (eventTarget != null)
                form["__EVENTTARGET"] = Name(eventTarget);
            return Send("POST", lastPath, string.Join("&", form.Select(f => HttpUtility.UrlEncode(f.Key) + "=" + HttpUtility.UrlEncode(f.Value))));
        }

        /// <summary>The full name of the page's field or post-back link whose name ends with the name given.</summary>
        public string Name(string end)
        {
            var names = Regex.Matches(last.Body, "name=\"([^\"]*)\"|__doPostBack\\(&#39;([^&]*)&#39;").Cast<Match>()
                .Select(m => HttpUtility.HtmlDecode(m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value));
            return names.FirstOrDefault(n => n == end || n.EndsWith("$" + end)) ?? end;
        }

        private Answer Send(string verb, string pathAndQuery, string body)
        {
            var request = new Request(verb, pathAndQuery, body, string.Join("; ", cookies.Select(c => c.Key + "=" + c.Value)));
            HttpRuntime.ProcessRequest(request);
            if (!request.Done.Wait(TimeSpan.FromSeconds(60))) throw new TimeoutException("The site did not answer " + pathAndQuery);
            foreach (var cookie in request.Cookies)
                cookies[cookie.Key] = cookie.Value;
            byte[] bytes = request.Body.ToArray();
            var answer = new Answer { Status = request.Status, Location = request.Location, ContentType = request.ContentType, Body = Encoding.UTF8.GetString(bytes), Bytes = bytes };
            if (answer.Status == 200 && (answer.ContentType ?? "text/html").StartsWith("text/html"))
            {
                last = answer;
                lastPath = pathAndQuery;
            }
            return answer;
        }

        /// <summary>A request of the browser to the site's host name (127.0.0.1) with its cookies and form; the answer kept.</summary>
        private class Request : SimpleWorkerRequest
        {
            private readonly string verb;
            private readonly byte[] body;
            private readonly string cookie;
            public readonly ManualResetEventSlim Done = new ManualResetEventSlim();
            public readonly MemoryStream Body = new MemoryStream();
            public readonly Dictionary<string, string> Cookies = new Dictionary<string, string>();
            public int Status = 200;
            public string Location;
            public string ContentType;

            public Request(string verb, string pathAndQuery, string form, string cookie)
                : base(pathAndQuery.Split('?')[0].TrimStart('/'), pathAndQuery.Contains("?") ? pathAndQuery.Substring(pathAndQuery.IndexOf('?') + 1) : "", new StringWriter())
            {
                path = pathAndQuery.Split('?')[0];
                this.verb = verb;
                body = form == null ? null : Encoding.UTF8.GetBytes(form);
                this.cookie = cookie;
            }

            private readonly string path;

            // the file of the path; a web service's method follows it (/Services/AbsenceService.asmx/GetStudentInfo)
            private string Path => Regex.Match(path, "^.*?\\.asmx(?=/)|^.*").Value;

            public override string GetUriPath() => path;

            public override string GetFilePath() => Path;

            public override string GetPathInfo() => path.Substring(Path.Length);

            public override string GetFilePathTranslated() => System.IO.Path.Combine(GetAppPathTranslated(), Path.TrimStart('/'));

            public override string GetHttpVerbName() => verb;

            public override string GetServerName() => "127.0.0.1";

            public override string GetKnownRequestHeader(int index)
            {
                switch (index)
                {
                    case HeaderHost: return "127.0.0.1";
                    case HeaderCookie: return cookie.Length > 0 ? cookie : null;
                    case HeaderContentType: return body != null ? "application/x-www-form-urlencoded" : null;
                    case HeaderContentLength: return body?.Length.ToString();
                    default: return base.GetKnownRequestHeader(index);
                }
            }


            public override byte[] GetPreloadedEntityBody() => body;

            public override int GetPreloadedEntityBodyLength() => body?.Length ?? 0;

            public override int GetTotalEntityBodyLength() => body?.Length ?? 0;

            public override bool IsEntireEntityBodyIsPreloaded() => true;

            public override void SendStatus(int statusCode, string statusDescription) => Status = statusCode;

            public override void SendKnownResponseHeader(int index, string value)
            {
                if (index == HeaderLocation) Location = value;
                if (index == HeaderContentType) ContentType = value;
                if (index == HeaderSetCookie) SetCookie(value);
            }

            public override void SendUnknownResponseHeader(string name, string value)
            {
                if (name.Equals("Set-Cookie", StringComparison.OrdinalIgnoreCase)) SetCookie(value);
                if (name.Equals("Location", StringComparison.OrdinalIgnoreCase)) Location = value;
                if (name.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) ContentType = value;
            }

            private void SetCookie(string value)
            {
                string pair = value.Split(';')[0];
                int eq = pair.IndexOf('=');
                Cookies[pair.Substring(0, eq).Trim()] = pair.Substring(eq + 1);
            }

            public override void SendResponseFromMemory(byte[] data, int length) => Body.Write(data, 0, length);

            public override void FlushResponse(bool finalFlush)
            {
                base.FlushResponse(finalFlush);
                if (finalFlush) Done.Set();
            }

            public override void EndOfRequest()
            {
                base.EndOfRequest();
                Done.Set();
            }
        }
    }
}
