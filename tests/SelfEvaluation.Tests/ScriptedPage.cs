using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using AngleSharp;
using AngleSharp.Dom;
using AngleSharp.Html.Dom;
using AngleSharp.Io;
using AngleSharp.Js;
using AngleSharp.Scripting;

namespace SelfEvaluation.Tests
{
    // a page as a browser runs it: its own scripts run, a click runs the handlers the page gives the element, and what the
    // page then posts, opens or asks for goes to the site with the browser's cookies
    public class ScriptedPage
    {
        // the page whose scripts run now (the tests run one at a time), and its address
        internal static ScriptedPage Current;
        internal string Address;

        private readonly Browser browser;
        private readonly IBrowsingContext context;
        private int navigations;

        public ScriptedPage(Browser browser, string address)
        {
            this.browser = browser;
            Current = this;
            context = BrowsingContext.New(AngleSharp.Configuration.Default.WithJs().WithEventLoop().With(new Requester(this))
                .WithDefaultLoader(new LoaderOptions { IsResourceLoadingEnabled = false }));
            var scripting = context.GetService<JsScriptingService>();
            scripting.External["XMLHttpRequest"] = typeof(XmlHttpRequest);
            context.OpenAsync(address).Wait();
        }

        public IDocument Document
        {
            get { return context.Active; }
        }

        public string Body
        {
            get { return Document.DocumentElement.OuterHtml; }
        }

        // the field whose id ends with the name (or that the selector finds), typed in or chosen
        public ScriptedPage Set(string name, string value)
        {
            var field = Document.QuerySelector(name.Contains(" ") ? name : "[id$='" + name + "']");
            Xunit.Assert.True(field != null, "nothing on the page matches " + name);
            if (field is IHtmlSelectElement select)
            {
                select.Value = value;
            }
            else if (field is IHtmlInputElement input && (input.Type == "checkbox" || input.Type == "radio"))
            {
                input.IsChecked = value == "on";
            }
            else if (field is IHtmlTextAreaElement area)
            {
                area.Value = value;
            }
            else
            {
                ((IHtmlInputElement)field).Value = value;
            }
            var before = Document;
            var count = navigations;
            Answer();
            var change = Document.CreateEvent("event");
            change.Init("change", true, false);
            field.Dispatch(change);
            return Settle(before, count);
        }

        // a click on the first element the selector finds; a page it opens is waited for
        public ScriptedPage Click(string selector)
        {
            var element = (IHtmlElement)Document.QuerySelector(selector);
            Xunit.Assert.True(element != null, "nothing on the page matches " + selector);
            var before = Document;
            var count = navigations;
            Answer();
            element.DoClick();
            return Settle(before, count);
        }

        // the user answers yes to what the page asks, and what the page puts off (an AutoPostBack's postback) is done at once
        private void Answer()
        {
            Document.ExecuteScript("window.confirm = function () { return true; }; "
                + "window.setTimeout = function (work) { (typeof work == 'string' ? new Function(work) : work)(); return 0; };");
        }

        // the page's handlers run in its event loop; a page they open is loaded after them
        private ScriptedPage Settle(IDocument before, int count)
        {
            before.WhenStable().Wait();
            var started = DateTime.Now;
            while (DateTime.Now < started.AddSeconds(60))
            {
                if (navigations > count ? Document != before && Document.ReadyState == DocumentReadyState.Complete : DateTime.Now > started.AddMilliseconds(200))
                {
                    break;
                }
                Thread.Sleep(20);
            }
            Document.WhenStable().Wait();
            return this;
        }

        internal byte[] SendFromScript(string address, string method, string contentType, byte[] body, out int status)
        {
            browser.Send(address, contentType, body, method);
            status = browser.Status;
            return browser.Bytes;
        }

        // the pages the browser opens and the forms it posts
        private class Requester : BaseRequester
        {
            private readonly ScriptedPage page;

            public Requester(ScriptedPage page)
            {
                this.page = page;
            }

            public override bool SupportsProtocol(string protocol)
            {
                return protocol == "http";
            }

            protected override Task<IResponse> PerformRequestAsync(Request request, CancellationToken cancel)
            {
                page.navigations++;
                page.Address = request.Address.Href;
                byte[] body = null;
                if (request.Content != null && request.Method == HttpMethod.Post)
                {
                    var buffer = new MemoryStream();
                    request.Content.CopyTo(buffer);
                    body = buffer.ToArray();
                }
                request.Headers.TryGetValue(HeaderNames.ContentType, out var contentType);
                var bytes = page.SendFromScript(request.Address.Href, request.Method.ToString().ToUpperInvariant(), contentType, body, out var status);
                var headers = new Dictionary<string, string> { { HeaderNames.ContentType, "text/html; charset=utf-8" } };
                if (page.browser.Location != null)
                {
                    headers[HeaderNames.Location] = page.browser.Location;
                }
                return Task.FromResult<IResponse>(new DefaultResponse
                {
                    Address = request.Address, StatusCode = (System.Net.HttpStatusCode)status, Headers = headers, Content = new MemoryStream(bytes)
                });
            }
        }
    }

    // the page's requests from script, answered when sent
    public class XmlHttpRequest
    {
        private string method, url, contentType;

        public int readyState;
        public int status;
        public string responseText;
        public Action onload;
        public Action onreadystatechange;

        public void open(string method, string url)
        {
            this.method = method;
            this.url = new Uri(new Uri(ScriptedPage.Current.Address), url).AbsoluteUri;
        }

        public void open(string method, string url, bool async)
        {
            open(method, url);
        }

        public void setRequestHeader(string name, string value)
        {
            if (name.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
            {
                contentType = value;
            }
        }

        public void send()
        {
            send(null);
        }

        public void send(string body)
        {
            var bytes = ScriptedPage.Current.SendFromScript(url, method, contentType ?? "text/plain;charset=UTF-8", body == null ? null : Encoding.UTF8.GetBytes(body), out status);
            responseText = Encoding.UTF8.GetString(bytes);
            readyState = 4;
            onreadystatechange?.Invoke();
            onload?.Invoke();
        }
    }
}
