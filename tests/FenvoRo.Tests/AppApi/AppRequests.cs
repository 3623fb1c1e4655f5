using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Web.Http;
using System.Web.Http.Hosting;
using System.Web.SessionState;
using ELDANOR.Data.Models;
using ELDANOR.Licenses;

namespace FenvoRo.Tests.AppApi
{
    /// <summary>
    /// The app's API driven in process: a database made from the schemas, the site's settings (with the licences a licensed
    /// site's key would give, or none), and calls of a controller's action as the Web API route hands them to it, on one thread
    /// that keeps the request's HttpContext, answered as the app gets them.
    /// </summary>
    public sealed class AppRequests : IDisposable
    {
        public const string Host = "ums.school.test";
        public TestDatabase Db { get; } = new TestDatabase();

        public AppRequests(params LicenseTypes[] licences)
        {
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            AppDomain.CurrentDomain.SetData(".appPath", Path.GetTempPath());
            Global_asax.userManagement = new UserManagement.UserManagement { StudentsServer = Db.File, LoginSaltBytes = new byte[] { 1, 2, 3, 4 } };
            var site = new WebSettings { HostHeaderName = Host, UMSWebGeneralSettings_ID = 1 };
            site.LicenseManager.LicenseTypesList.AddRange(licences);
            Global_asax.WebSiteSettings = new List<WebSettings> { site };
            if (Environment.GetEnvironmentVariable("MONO_EVENTLOG_TYPE") != null) Global_asax.objEventLog = new System.Diagnostics.EventLog("Application", ".", "UMS Web");
            Db.Execute(@"
INSERT INTO UMSWebGeneralSettings (ID, HostHeaderName, LanguageID, DefaultDomain, SchoolName, DisplayName) VALUES (1, '" + Host + @"', 1030, 'SCHOOL', 'School', 'School');
INSERT INTO SLI (ID, SLI_ID_Student, SLI_ID_Employee, GivenName, SurName) VALUES (11, 'elev1', NULL, 'Anna', 'Berg'), (1, NULL, 'laerer1', 'Tina', 'Teacher');
INSERT INTO Students (SLI_ID, Studienr, UserDomain, FullName, UserTypes_ID, UserType, Template, CPR, InitialPassword, PrivateMail) VALUES
    (11, 'elev1', 'SCHOOL', 'Anna Berg', 1, 'student', 'HF', '0101', 'secret1', 'anna@home.test'),
    (1, 'laerer1', 'SCHOOL', 'Tina Teacher', 0, 'employee', 'Staff', '0303', 'secret2', 'tina@home.test');");
        }

        /// <summary>Runs the action on a request of the path (with the JSON body and the token, when given) and returns the answer.</summary>
        public HttpResponseMessage Call<T>(T controller, HttpMethod method, string path, Func<T, Task<IHttpActionResult>> action, string token = null, string body = null,
            IDictionary<string, string> headers = null) where T : ApiController
        {
            var request = new HttpRequestMessage(method, "http://" + Host + path);
            if (body != null) request.Content = new StringContent(body, System.Text.Encoding.UTF8, "application/json");
            if (token != null) request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
            foreach (var header in headers ?? new Dictionary<string, string>()) request.Headers.Add(header.Key, header.Value);
            var configuration = new HttpConfiguration();
            request.Properties[HttpPropertyKeys.HttpConfigurationKey] = configuration;
            controller.Request = request;
            controller.Configuration = configuration;

            // What a hosted site reads from its configuration (the forms log-in), read here before the request is made.
            HttpContext.Current = null;
            System.Web.Security.FormsAuthentication.Initialize();
            System.Web.Security.FormsAuthentication.Encrypt(new System.Web.Security.FormsAuthenticationTicket("-", false, 1));
            System.Web.Configuration.WebConfigurationManager.GetSection("system.web/httpCookies");
            var context = new HttpContext(new HostRequest(request.RequestUri)) { ApplicationInstance = new HttpApplication() };
            SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("s", new SessionStateItemCollection(),
                new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            // a refusal an action throws is answered with its response, as the Web API pipeline does
            return OneThread.Run(context, async () =>
            {
                try { return await (await action(controller)).ExecuteAsync(CancellationToken.None); }
                catch (HttpResponseException e) { return e.Response; }
            });
        }

        // A request sent to the site's host name.
        private class HostRequest : System.Web.Hosting.SimpleWorkerRequest
        {
            public HostRequest(Uri uri) : base("/", Path.GetTempPath(), uri.AbsolutePath.TrimStart('/'), uri.Query.TrimStart('?'), new StringWriter()) { }

            public override string GetKnownRequestHeader(int index) => index == HeaderHost ? Host : base.GetKnownRequestHeader(index);
        }

        public void Dispose()
        {
            HttpContext.Current = null;
            Db.Dispose();
        }

        /// <summary>Runs async work on this thread only (as a request's synchronization context does), with the request's HttpContext.</summary>
        private sealed class OneThread : SynchronizationContext
        {
            private readonly BlockingCollection<(SendOrPostCallback, object)> queue = new BlockingCollection<(SendOrPostCallback, object)>();

            public override void Post(SendOrPostCallback d, object state) => queue.Add((d, state));

            public static TResult Run<TResult>(HttpContext context, Func<Task<TResult>> work)
            {
                var previous = Current;
                var pump = new OneThread();
                SetSynchronizationContext(pump);
                HttpContext.Current = context;
                try
                {
                    var task = work();
                    task.ContinueWith(_ => pump.queue.CompleteAdding(), TaskScheduler.Default);
                    foreach (var (callback, state) in pump.queue.GetConsumingEnumerable())
                    {
                        HttpContext.Current = context;
                        callback(state);
                    }
                    return task.GetAwaiter().GetResult();
                }
                finally
                {
                    SetSynchronizationContext(previous);
                }
            }
        }
    }
}

namespace FenvoRo.Tests.AppApi
{
    public static class TestDatabaseCounts
    {
        /// <summary>The number a COUNT query of the database gives.</summary>
        public static int Count(this TestDatabase db, string sql)
        {
            using (var connection = new Microsoft.Data.SqlClient.SqlConnection("Data Source=" + db.File))
            {
                connection.Open();
                return Convert.ToInt32(new Microsoft.Data.SqlClient.SqlCommand(sql, connection).ExecuteScalar());
            }
        }
    }
}
