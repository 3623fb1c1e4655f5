// Stands in for the parking systems' service that the site's parking registrations are sent to (the address in
// ParkingAdminServers.Url, the "Modern parking" systems such as Q-Park): GET zones answers the parking zones it was started
// with (a JSON list); POST users takes a registration (JSON: the plates,
// the person, the place) and answers the user id it gives it; PUT users/{id} changes it; DELETE users/{id} removes it.
// It keeps the registrations (Users) and records each call, one line each, in its record file.
// Run: mono ParkingService.exe <port> <record file> [<zone>,<zone>...]
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Web.Script.Serialization;

namespace ParkingService
{
    public sealed class Service : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly string recordFile;
        private readonly List<string> zones;
        private int next;

        /// <summary>The registrations the service holds, by the user id it gave them (their JSON as sent).</summary>
        public Dictionary<string, Dictionary<string, object>> Users { get; } = new Dictionary<string, Dictionary<string, object>>();

        public Service(int port, string recordFile, IEnumerable<string> zones = null)
        {
            this.recordFile = recordFile;
            this.zones = new List<string>(zones ?? new string[0]);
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
                try { Handle(context); }
                catch (Exception ex) { Answer(context, 500, ex.Message); }
            }
        }

        private void Handle(HttpListenerContext context)
        {
            string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
            string[] path = context.Request.Url.AbsolutePath.Trim('/').Split('/');
            if (path[0] == "zones" && context.Request.HttpMethod == "GET")
            {
                Answer(context, 200, new JavaScriptSerializer().Serialize(zones), "application/json");
                return;
            }
            if (path[0] != "users")
            {
                Answer(context, 404, "Not found");
                return;
            }
            lock (Users)
            {
                string method = context.Request.HttpMethod;
                if (method == "POST" && path.Length == 1)
                {
                    var registration = Parse(body);
                    if (registration == null || !registration.ContainsKey("Plates"))
                    {
                        Answer(context, 400, "A registration needs its plates");
                        return;
                    }
                    string id = (++next).ToString();
                    Users[id] = registration;
                    Record(method, id, body);
                    Answer(context, 200, id);
                }
                else if (path.Length == 2 && Users.ContainsKey(path[1]) && (method == "PUT" || method == "DELETE"))
                {
                    if (method == "PUT") Users[path[1]] = Parse(body); else Users.Remove(path[1]);
                    Record(method, path[1], body);
                    Answer(context, 200, path[1]);
                }
                else
                {
                    Answer(context, 404, "No such user");
                }
            }
        }

        private static Dictionary<string, object> Parse(string json) =>
            string.IsNullOrWhiteSpace(json) ? null : new JavaScriptSerializer().Deserialize<Dictionary<string, object>>(json);

        private void Record(string method, string id, string body)
        {
            if (recordFile != null) File.AppendAllText(recordFile, method + " " + id + " " + body.Replace("\n", " ") + Environment.NewLine);
        }

        private static void Answer(HttpListenerContext context, int status, string text, string contentType = "text/plain")
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            context.Response.StatusCode = status;
            context.Response.ContentType = contentType;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        public void Dispose() => listener.Close();

        public static void Main(string[] args)
        {
            using (new Service(int.Parse(args[0]), args.Length > 1 ? args[1] : null, args.Length > 2 ? args[2].Split(',') : null))
            {
                Console.WriteLine("Parking service stand-in on http://127.0.0.1:" + args[0] + "/");
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
