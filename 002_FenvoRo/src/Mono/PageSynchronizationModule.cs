// Mono's System.Web runs a page without the synchronization context that ASP.NET gives each request, so the pages'
// async void event handlers (Page_Load, button clicks) went on on the thread pool after the page was rendered, and an
// exception thrown in one ended the whole server process. This module gives each page request such a context, as
// ASP.NET does: the handlers' continuations run on the request's thread, the page waits for them before it renders
// (PreRenderComplete), and what they throw is the request's error. Mono keeps HttpContext.Current in the thread's call
// context, which a continuation run in the execution context captured at its await does not have: the execution context's
// flow is suppressed while the page runs, so the continuations run in the request thread's own context and find the
// request. Registered in Web.config (system.web/httpModules).
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Web;
using System.Web.UI;

namespace FenvoRo.Mono
{
    public class PageSynchronizationModule : IHttpModule
    {
        public void Init(HttpApplication application)
        {
            application.PreRequestHandlerExecute += (sender, e) =>
            {
                if (application.Context.Handler is Page page)
                {
                    var previous = SynchronizationContext.Current;
                    var context = new PageSynchronizationContext();
                    SynchronizationContext.SetSynchronizationContext(context);
                    var flow = ExecutionContext.SuppressFlow();
                    page.PreRenderComplete += (s, a) => context.Run();
                    page.Unload += (s, a) =>
                    {
                        SynchronizationContext.SetSynchronizationContext(previous);
                        flow.Undo();
                    };
                }
            };
        }

        public void Dispose()
        {
        }
    }

    /// <summary>Runs the callbacks posted to it on the thread that calls Run, until no async void operation is pending.</summary>
    public class PageSynchronizationContext : SynchronizationContext
    {
        private readonly BlockingCollection<Tuple<SendOrPostCallback, object>> queue = new BlockingCollection<Tuple<SendOrPostCallback, object>>();
        private int pending;

        public override void OperationStarted() => Interlocked.Increment(ref pending);

        public override void OperationCompleted()
        {
            if (Interlocked.Decrement(ref pending) == 0)
            {
                queue.Add(Tuple.Create<SendOrPostCallback, object>(null, null));
            }
        }

        public override void Post(SendOrPostCallback d, object state) => queue.Add(Tuple.Create(d, state));

        public override void Send(SendOrPostCallback d, object state) => d(state);

        public override SynchronizationContext CreateCopy() => this;

        public void Run()
        {
            var previous = Current;
            SetSynchronizationContext(this);
            try
            {
                while (Volatile.Read(ref pending) > 0 || queue.Count > 0)
                {
                    var item = queue.Take();
                    item.Item1?.Invoke(item.Item2);
                }
            }
            finally
            {
                SetSynchronizationContext(previous);
            }
        }
    }
}
