using System;
using System.Collections.Concurrent;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;

namespace FenvoRo.Tests.Sms
{
    /// <summary>
    /// Drives a page's own code in process: a request of the page's address with a session, the page's declared controls
    /// made, and its async void handlers run to their end on the test's thread.
    /// </summary>
    public sealed class PageDriver
    {
        public HttpContext Context { get; }

        public HttpSessionState Session => Context.Session;

        public PageDriver(string page, string query = "")
        {
            // The application's virtual and physical roots, which configuration reads look up while a request is current.
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            AppDomain.CurrentDomain.SetData(".appPath", Path.GetTempPath());
            Context = new HttpContext(new WorkerRequest(page, query));
            var session = new HttpSessionStateContainer("test", new SessionStateItemCollection(), new HttpStaticObjectsCollection(), 20, true,
                HttpCookieMode.UseCookies, SessionStateMode.InProc, false);
            SessionStateUtility.AddHttpSessionStateToContext(Context, session);
            Context.ApplicationInstance = new HttpApplication();
            HttpContext.Current = Context;
        }

        /// <summary>A page made outside the request (a page reads its configuration section when made), with each control field
        /// it declares made as the markup would, the field's name as its ID.</summary>
        public T Make<T>() where T : Page, new()
        {
            HttpContext.Current = null;
            var page = new T();
            HttpContext.Current = Context;
            // What the page takes from its request when it is processed: the context and the response.
            foreach (var (name, value) in new (string, object)[] { ("_context", Context), ("_response", Context.Response), ("_request", Context.Request) })
            {
                typeof(Page).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic)?.SetValue(page, value);
            }
            for (Type type = typeof(T); type != typeof(Page); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly))
                {
                    if (typeof(Control).IsAssignableFrom(field.FieldType) && !field.FieldType.IsAbstract && field.GetValue(page) == null)
                    {
                        var control = (Control)Activator.CreateInstance(field.FieldType);
                        control.ID = field.Name;
                        page.Controls.Add(control);
                        field.SetValue(page, control);
                    }
                }
            }
            return page;
        }

        public static object Call(object target, string method, params object[] args)
        {
            return target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(target, args);
        }

        /// <summary>Runs an async void handler (or any code that starts async work) until all of it has ended; its errors are thrown here.</summary>
        public void Run(Action action)
        {
            var context = new PumpContext();
            SynchronizationContext previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(context);
            try
            {
                context.OperationStarted();
                context.Post(_ => action(), null);
                context.Post(_ => context.OperationCompleted(), null);
                context.Pump(Context);
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
            }
        }

        // A request of the page; virtual paths map under the temporary folder (which holds no configuration of its own).
        private sealed class WorkerRequest : System.Web.Hosting.SimpleWorkerRequest
        {
            public WorkerRequest(string page, string query) : base("/", Path.GetTempPath(), page, query, new StringWriter()) { }

            public override string MapPath(string path) => Path.Combine(Path.GetTempPath(), (path ?? "").TrimStart('/'));

            public override string GetKnownRequestHeader(int index) => index == HeaderHost ? "localhost" : base.GetKnownRequestHeader(index);
        }

        private sealed class PumpContext : SynchronizationContext
        {
            private readonly BlockingCollection<(SendOrPostCallback, object)> queue = new BlockingCollection<(SendOrPostCallback, object)>();
            private int running;

            public override void OperationStarted() => Interlocked.Increment(ref running);

            public override void OperationCompleted()
            {
                if (Interlocked.Decrement(ref running) == 0) queue.Add((_ => queue.CompleteAdding(), null));
            }

            public override void Post(SendOrPostCallback d, object state) => queue.Add((d, state));

            // The continuations run without a captured execution context, so the request set here stays theirs.
            public void Pump(HttpContext context)
            {
                using (ExecutionContext.SuppressFlow())
                foreach (var (callback, state) in queue.GetConsumingEnumerable(new CancellationTokenSource(TimeSpan.FromMinutes(1)).Token))
                {
                    HttpContext.Current = context;
                    callback(state);
                }
            }
        }
    }
}
