// Stands in for ASP.NET's request synchronization context (AspNetSynchronizationContext), which Mono's System.Web
// does not give a request: the pages' async void event handlers (Page_Load, button clicks) start their work on it,
// and, as ASP.NET does, the page waits for that work before it renders. The work's continuations run one at a time
// on the request's thread; an exception in them fails the request instead of ending the process.
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Web;
using System.Web.UI;

namespace FenvoRo
{
    public sealed class AsyncPageSynchronizationContext : SynchronizationContext
    {
        private readonly BlockingCollection<Tuple<SendOrPostCallback, object>> queue = new BlockingCollection<Tuple<SendOrPostCallback, object>>();
        private int pending;

        /// <summary>Gives the request's page this context from its handler's start; the page waits for its work at PreRenderComplete.</summary>
        public static void Attach(Page page)
        {
            var context = new AsyncPageSynchronizationContext();
            SetSynchronizationContext(context);
            page.PreRenderComplete += (sender, e) => context.RunPending();
            page.Unload += (sender, e) => SetSynchronizationContext(null);
        }

        public override void OperationStarted() => Interlocked.Increment(ref pending);

        public override void OperationCompleted()
        {
            if (Interlocked.Decrement(ref pending) == 0) queue.Add(null);
        }

        public override void Post(SendOrPostCallback d, object state) => queue.Add(Tuple.Create(d, state));

        public override void Send(SendOrPostCallback d, object state) => d(state);

        /// <summary>Runs the continuations of the page's async work on the request's thread until none is left.</summary>
        private void RunPending()
        {
            while (Volatile.Read(ref pending) > 0 || queue.Count > 0)
            {
                var item = queue.Take();
                item?.Item1(item.Item2);
            }
        }
    }
}
