// Stands in for the SMS modem/gateway (the dalleFen modem) that the UMS site sends its SMS through.
// It takes each message the site posts (form fields to, message, allowreply, ucs2), records it (one line per message
// in its record file and in Sent), answers with the message's id, and then reports the message as sent to the site's
// modem status callback (UpdateStatus), as the modem does. An incoming message posted to it (/incoming: from, message)
// is handed to the site's incoming-SMS callback (IncomingSMS) the way the modem posts it.
// Run: mono SmsGateway.exe <port> <record file> [<the site's modem web service, e.g. http://127.0.0.1:8085/FenvoRo/dalleFenModem/dalleFenModem.asmx>]
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Web;

namespace SmsGateway
{
    public class SentMessage
    {
        public string Id;
        public string To;
        public string Message;
        public bool AllowReply;
        public bool Ucs2;
    }

    public sealed class Gateway : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly string recordFile;
        private readonly string callback;
        private static readonly HttpClient client = new HttpClient();
        private int next;

        public List<SentMessage> Sent { get; } = new List<SentMessage>();

        /// <summary>Listens on 127.0.0.1:port; posts callbacks to the callback base URL when one is given.</summary>
        public Gateway(int port, string recordFile, string callback = null)
        {
            this.recordFile = recordFile;
            this.callback = string.IsNullOrEmpty(callback) ? null : callback.TrimEnd('/');
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); } catch (Exception) { return; }
                // each request on its own thread: the site may send its answer to an incoming SMS while the gateway waits for it
                ThreadPool.QueueUserWorkItem(_ =>
                {
                    try { Handle(context); }
                    catch (Exception ex) { Answer(context, 500, ex.Message); }
                });
            }
        }

        private void Handle(HttpListenerContext context)
        {
            var form = HttpUtility.ParseQueryString(new StreamReader(context.Request.InputStream).ReadToEnd());
            switch (context.Request.Url.AbsolutePath.TrimEnd('/'))
            {
                case "/send":
                    if (string.IsNullOrWhiteSpace(form["to"]) || string.IsNullOrEmpty(form["message"]))
                    {
                        Answer(context, 400, "");
                        return;
                    }
                    var sms = new SentMessage
                    {
                        Id = "sms-" + Interlocked.Increment(ref next),
                        To = form["to"],
                        Message = form["message"],
                        AllowReply = form["allowreply"] == "1",
                        Ucs2 = form["ucs2"] == "1"
                    };
                    lock (Sent)
                    {
                        Sent.Add(sms);
                        File.AppendAllText(recordFile, sms.Id + "\t" + sms.To + "\t" + sms.Message.Replace("\r", "\\r").Replace("\n", "\\n") + Environment.NewLine);
                    }
                    Answer(context, 200, sms.Id);
                    if (callback != null)
                    {
                        // The modem reports the delivery a moment later.
                        new Thread(() =>
                        {
                            Thread.Sleep(1000);
                            try { Post("UpdateStatus", "<SMS><id>" + sms.Id + "</id><status>0</status><sent>" + DateTime.Now.ToString("s") + "</sent></SMS>"); }
                            catch (Exception) { }
                        }) { IsBackground = true }.Start();
                    }
                    return;
                case "/incoming":
                    string xml = "<SMS><from>" + Escape(form["from"]) + "</from><message>" + Escape(HttpUtility.UrlEncode(form["message"] ?? ""))
                        + "</message><received>" + DateTime.Now.ToString("s") + "</received></SMS>";
                    Answer(context, callback == null ? 503 : (int)Post("IncomingSMS", xml), "");
                    return;
                default:
                    Answer(context, 404, "");
                    return;
            }
        }

        // The modem calls the site's web service by SOAP: the method's one argument SMS holds the message as XML text.
        private HttpStatusCode Post(string method, string xml)
        {
            string envelope = "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>"
                + "<" + method + " xmlns=\"http://dalleFenModem.dalleFen.dk/\"><SMS>" + Escape(xml) + "</SMS></" + method + "></soap:Body></soap:Envelope>";
            var request = new HttpRequestMessage(HttpMethod.Post, callback) { Content = new StringContent(envelope, System.Text.Encoding.UTF8, "text/xml") };
            request.Headers.Add("SOAPAction", "\"http://dalleFenModem.dalleFen.dk/" + method + "\"");
            return client.SendAsync(request).Result.StatusCode;
        }

        private static string Escape(string text) => System.Security.SecurityElement.Escape(text ?? "");

        private static void Answer(HttpListenerContext context, int status, string body)
        {
            context.Response.StatusCode = status;
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(body);
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        public void Dispose() => listener.Close();

        public static void Main(string[] args)
        {
            using (new Gateway(int.Parse(args[0]), args[1], args.Length > 2 ? args[2] : null))
            {
                Console.WriteLine("SMS gateway stand-in on http://127.0.0.1:" + args[0] + "/send");
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
