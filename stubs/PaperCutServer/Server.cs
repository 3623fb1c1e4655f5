// Stands in for a PaperCut server's XML-RPC web-services API (/rpc/api/xmlrpc), which the UMS site's PaperCut pages call
// through ServerCommandProxy: each call must carry the server's auth token; the users and their properties (full-name,
// primary-card-number, secondary-card-number, ...) are kept in memory and loaded from a file of lines
// "username<TAB>property=value<TAB>...". Answers api.lookUpUserNameByCardNo, api.getUserProperty, api.setUserProperty,
// api.isUserExists and api.addNewUser; a wrong token or an unknown user gets an XML-RPC fault.
// Run: mono PaperCutServer.exe <port> <auth token> [<users file>]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace PaperCutServer
{
    public sealed class Server : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly string authToken;

        /// <summary>The users by name, each with its properties.</summary>
        public Dictionary<string, Dictionary<string, string>> Users { get; } = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);

        public Server(int port, string authToken)
        {
            this.authToken = authToken;
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void AddUser(string userName, params (string Name, string Value)[] properties)
        {
            lock (Users)
                Users[userName] = properties.ToDictionary(x => x.Name, x => x.Value);
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); } catch (Exception) { return; }
                string answer;
                try { answer = Response(Call(XDocument.Load(context.Request.InputStream))); }
                catch (Exception ex) { answer = Fault(ex.Message); }
                var bytes = Encoding.UTF8.GetBytes(answer);
                context.Response.ContentType = "text/xml";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        private object Call(XDocument request)
        {
            string method = (string)request.Root.Element("methodName");
            var args = request.Root.Element("params")?.Elements("param").Select(p => Value(p.Element("value"))).ToList() ?? new List<object>();
            if (args.Count == 0 || (string)args[0] != authToken)
                throw new InvalidOperationException("Invalid authentication token");
            lock (Users)
            {
                switch (method)
                {
                    case "api.lookUpUserNameByCardNo":
                        return Users.Where(u => u.Value.Any(p => p.Key.EndsWith("card-number") && p.Value == (string)args[1])).Select(u => u.Key).FirstOrDefault() ?? "";
                    case "api.getUserProperty":
                        return User((string)args[1]).TryGetValue((string)args[2], out string value) ? value : "";
                    case "api.setUserProperty":
                        User((string)args[1])[(string)args[2]] = (string)args[3];
                        return true;
                    case "api.isUserExists":
                        return Users.ContainsKey((string)args[1]);
                    case "api.addNewUser":
                        // Creates the user with no properties, or leaves an existing one as it is;
                        // a PaperCut server instead looks the new user up in its user directory to
                        // fill in the account.
                        if (!Users.ContainsKey((string)args[1])) Users[(string)args[1]] = new Dictionary<string, string>();
                        return true;
                    default:
                        throw new InvalidOperationException("No such method: " + method);
                }
            }
        }

        private Dictionary<string, string> User(string userName) =>
            Users.TryGetValue(userName, out var user) ? user : throw new InvalidOperationException("User does not exist: " + userName);

        private static object Value(XElement value)
        {
            var typed = value.Elements().FirstOrDefault();
            if (typed == null) return value.Value;
            switch (typed.Name.LocalName)
            {
                case "int": case "i4": return int.Parse(typed.Value);
                case "boolean": return typed.Value == "1";
                default: return typed.Value;
            }
        }

        private static string Response(object result)
        {
            var value = result is bool b ? new XElement("boolean", b ? "1" : "0") : new XElement("string", Convert.ToString(result));
            return new XDocument(new XElement("methodResponse", new XElement("params", new XElement("param", new XElement("value", value))))).ToString();
        }

        private static string Fault(string message) =>
            new XDocument(new XElement("methodResponse", new XElement("fault", new XElement("value", new XElement("struct",
                new XElement("member", new XElement("name", "faultCode"), new XElement("value", new XElement("int", "1"))),
                new XElement("member", new XElement("name", "faultString"), new XElement("value", new XElement("string", message)))))))).ToString();

        public void Dispose() => listener.Close();

        public static void Main(string[] args)
        {
            using (var server = new Server(int.Parse(args[0]), args[1]))
            {
                if (args.Length > 2 && File.Exists(args[2]))
                {
                    foreach (var line in File.ReadAllLines(args[2]).Where(l => l.Trim() != ""))
                    {
                        var parts = line.Split('\t');
                        server.AddUser(parts[0], parts.Skip(1).Select(p => (p.Split('=')[0], p.Substring(p.IndexOf('=') + 1))).ToArray());
                    }
                }
                Console.WriteLine("PaperCut server stand-in on 127.0.0.1:" + args[0]);
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
