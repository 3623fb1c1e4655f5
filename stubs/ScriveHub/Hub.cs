// Stands in for the Scrive eID hub that the UMS site's MitID log-in goes through (FenvoRo.Scrive.ScriveService, pointed here by
// the site's appSettings ScriveHubAddress). It keeps its transactions in memory, each checked against the access token it was
// started with (Authorization: Bearer):
//   POST /api/v1/transaction/new             {redirectUrl, ...}  -> {id, accessUrl}
//   GET  /mitid/<id>?person=<name>            the person logs in with MitID: the transaction completes as him and the user is
//                                             sent back to redirectUrl with transaction_id=<id>; ?cancel=1 ends it cancelled
//   GET  /api/v1/transaction/<id>                                -> {id, status, providerInfo: {dkMitID: {userId | errorData}}}
//   POST /api/v1/transaction/<id>/cpr-match  {cpr}              -> {match}
// Its MitID persons (name, MitID user id, CPR) are given at the start or added with AddPerson.
// Run: mono ScriveHub.exe <port> <access token> [<persons file: one "name;mitid user id;cpr" a line>]
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Web;
using System.Web.Script.Serialization;

namespace ScriveHub
{
    public sealed class Hub : IDisposable
    {
        private sealed class Person { public Guid UserId; public string Cpr; }

        private sealed class Transaction
        {
            public Guid Id;
            public string RedirectUrl;
            public string Status = "new";
            public Person Person;
            public string ErrorData;
        }

        private readonly HttpListener listener = new HttpListener();
        private readonly string token;
        private readonly string address;
        private readonly Dictionary<string, Person> persons = new Dictionary<string, Person>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<Guid, Transaction> transactions = new Dictionary<Guid, Transaction>();
        private readonly JavaScriptSerializer json = new JavaScriptSerializer();

        public Hub(int port, string token)
        {
            this.token = token;
            address = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(address);
            listener.Start();
            listener.BeginGetContext(Serve, null);
        }

        public string Address => address;

        public void AddPerson(string name, Guid mitIdUserId, string cpr)
        {
            lock (persons) persons[name] = new Person { UserId = mitIdUserId, Cpr = cpr };
        }

        /// <summary>The person logs in with MitID at the transaction's access address (or cancels): the address he is sent back to.</summary>
        public string LogIn(Guid id, string name, bool cancel = false)
        {
            lock (transactions)
            {
                if (!transactions.TryGetValue(id, out var t)) return null;
                Person person = null;
                lock (persons) if (!cancel && name != null) persons.TryGetValue(name, out person);
                t.Person = person;
                t.Status = person != null ? "complete" : "failed";
                t.ErrorData = person != null ? null : cancel ? "CpDkMitidUserError" : "CpDkMitidInternalError";
                return t.RedirectUrl + (t.RedirectUrl.Contains("?") ? "&" : "?") + "transaction_id=" + t.Id;
            }
        }

        private void Serve(IAsyncResult result)
        {
            HttpListenerContext context;
            try
            {
                context = listener.EndGetContext(result);
                listener.BeginGetContext(Serve, null);
            }
            catch (Exception) { return; }
            try { Answer(context); }
            catch (Exception ex) { Write(context, 500, new { error = ex.Message }); }
        }

        private void Answer(HttpListenerContext context)
        {
            var path = context.Request.Url.AbsolutePath.Trim('/').Split('/');
            if (path.Length == 2 && path[0] == "mitid" && Guid.TryParse(path[1], out var access))
            {
                var back = LogIn(access, context.Request.QueryString["person"], context.Request.QueryString["cancel"] == "1");
                if (back == null) { Write(context, 404, new { error = "transaction not found" }); return; }
                context.Response.Redirect(back);
                context.Response.Close();
                return;
            }
            if (context.Request.Headers["Authorization"] != "Bearer " + token)
            {
                Write(context, 401, new { error = "invalid access token" });
                return;
            }
            string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
            if (path.Length == 4 && path[3] == "new" && context.Request.HttpMethod == "POST")
            {
                var request = json.Deserialize<Dictionary<string, object>>(body);
                var t = new Transaction { Id = Guid.NewGuid(), RedirectUrl = Convert.ToString(request["redirectUrl"]) };
                lock (transactions) transactions[t.Id] = t;
                Write(context, 200, new { id = t.Id, accessUrl = address + "mitid/" + t.Id });
                return;
            }
            Transaction found = null;
            if (path.Length >= 4 && Guid.TryParse(path[3], out var id))
                lock (transactions) transactions.TryGetValue(id, out found);
            if (found == null)
            {
                Write(context, 404, new { error = "transaction not found" });
                return;
            }
            if (path.Length == 5 && path[4] == "cpr-match" && context.Request.HttpMethod == "POST")
            {
                var request = json.Deserialize<Dictionary<string, object>>(body);
                Write(context, 200, new { match = found.Person != null && found.Person.Cpr == Convert.ToString(request["cpr"]) });
                return;
            }
            Write(context, 200, new
            {
                id = found.Id,
                status = found.Status,
                providerInfo = new { dkMitID = found.Person != null ? (object)new { userId = found.Person.UserId } : new { errorData = found.ErrorData } }
            });
        }

        private void Write(HttpListenerContext context, int status, object value)
        {
            var bytes = Encoding.UTF8.GetBytes(json.Serialize(value));
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        public void Dispose() => listener.Close();

        public static void Main(string[] args)
        {
            var hub = new Hub(int.Parse(args[0]), args[1]);
            if (args.Length > 2 && File.Exists(args[2]))
            {
                foreach (var line in File.ReadAllLines(args[2]))
                {
                    var parts = line.Split(';');
                    if (parts.Length == 3) hub.AddPerson(parts[0], Guid.Parse(parts[1]), parts[2]);
                }
            }
            Console.WriteLine("Scrive eID hub stand-in: " + hub.Address);
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
        }
    }
}
