using System;
using System.IO;
using System.Web;
using System.Web.Hosting;
using System.Web.SessionState;
using ELDANOR.Data.Models;

namespace FenvoRo.Tests.Search
{
    /// <summary>
    /// A request of a page of the site in the test's folder (its configuration read through it), in the session of a logged-in
    /// employee of a licensed site: what the pages behind the log-in are handed once the log-in has let the user in.
    /// </summary>
    public class LoggedInRequest : SimpleWorkerRequest
    {
        private LoggedInRequest(string page, string query, StringWriter output) : base("/", AppDomain.CurrentDomain.BaseDirectory, page, query, output) { }

        /// <summary>What the page sent back.</summary>
        public static StringWriter Output { get; private set; }

        public override string MapPath(string virtualPath) =>
            Path.Combine(AppDomain.CurrentDomain.BaseDirectory, (virtualPath ?? "").TrimStart('~', '/'));

        public static void Begin(string page, string query = "")
        {
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            AppDomain.CurrentDomain.SetData(".appPath", AppDomain.CurrentDomain.BaseDirectory);
            HttpContext.Current = new HttpContext(new LoggedInRequest(page, query, Output = new StringWriter()));
            var session = new HttpSessionStateContainer(Guid.NewGuid().ToString("N"), new SessionStateItemCollection(), new HttpStaticObjectsCollection(), 20, true,
                HttpCookieMode.UseCookies, SessionStateMode.InProc, false);
            SessionStateUtility.AddHttpSessionStateToContext(HttpContext.Current, session);
            HttpContext.Current.ApplicationInstance = new HttpApplication();
            Global_asax.KeepLoggedInUser(HttpContext.Current.Session, new UserVariables { UserName = "teacher1", UserType = "employee" });
            // the log-in's forms ticket, which the site's forms authentication makes the request's user
            HttpContext.Current.User = new System.Security.Principal.GenericPrincipal(
                new System.Web.Security.FormsIdentity(new System.Web.Security.FormsAuthenticationTicket("teacher1", false, 60)), new string[0]);
        }
    }
}

namespace FenvoRo.Tests.Search
{
    /// <summary>
    /// Runs a page event whose handlers are async void (as ASP.NET does for an asynchronous page): their continuations run on
    /// this thread, and Run returns when every one of them has finished.
    /// </summary>
    public sealed class AsyncPageEvent : System.Threading.SynchronizationContext
    {
        private readonly System.Collections.Concurrent.BlockingCollection<System.Action> queue = new System.Collections.Concurrent.BlockingCollection<System.Action>();
        private int operations;

        public override void OperationStarted() => System.Threading.Interlocked.Increment(ref operations);

        public override void OperationCompleted()
        {
            if (System.Threading.Interlocked.Decrement(ref operations) == 0)
                queue.Add(() => { });
        }

        public override void Post(System.Threading.SendOrPostCallback d, object state) => queue.Add(() => d(state));

        public static void Run(System.Action raise)
        {
            var previous = Current;
            var context = new AsyncPageEvent();
            SetSynchronizationContext(context);
            try
            {
                raise();
                while (System.Threading.Volatile.Read(ref context.operations) > 0 || context.queue.Count > 0)
                {
                    if (!context.queue.TryTake(out var next, System.TimeSpan.FromSeconds(30)))
                        throw new System.TimeoutException("The page's asynchronous work did not finish");
                    next();
                }
            }
            finally
            {
                SetSynchronizationContext(previous);
            }
        }
    }
}
