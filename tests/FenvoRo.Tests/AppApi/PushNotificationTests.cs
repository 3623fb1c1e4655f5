/*
 * Starts an HttpListener on a free loopback port and points customer 7's hub connection string at
 * it. The listener records each request's path, notification format header, tags header and body,
 * and answers 201. The test then broadcasts an alert to three users, two of whom have a push
 * token. It checks the target count and that each of those two users got one request per platform
 * format, tagged with the customer number and user name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using ELDANOR.Data.Controllers.Notifications;
using ELDANOR.Data.Models.App.Notifications;
using Microsoft.Data.SqlClient;
using Xunit;

namespace FenvoRo.Tests.AppApi
{
    // The app's push notifications (007's PushNotifications and NotificationManager) sent to the customer's notification hub,
    // here a listener on this machine in the hub's place: each user with the app gets the message on Android and iPhone.
    [Collection("Global_asax")]
    public class PushNotificationTests : IDisposable
    {
        private readonly TestDatabase db = new TestDatabase();

        public void Dispose() => db.Dispose();

        [Fact]
        public void A_broadcast_reaches_the_hub_for_each_user_with_the_app_by_the_users_tag()
        {
            var listener = new HttpListener();
            // A TcpListener bound to port 0 gets a free port from the system; the port is read and
            // the probe stopped so HttpListener can take that port.
            var probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            var received = new List<(string Path, string Format, string Tags, string Body)>();
            // A background thread, so a blocked GetContext cannot keep the process alive. Closing
            // the listener makes GetContext throw, which ends the loop.
            var serving = new Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = listener.GetContext(); } catch (Exception) { return; }
                    // The list is written from this serving thread, so additions are made under a
                    // lock on it.
                    lock (received) received.Add((context.Request.Url.PathAndQuery, context.Request.Headers["ServiceBusNotification-Format"],
                        context.Request.Headers["ServiceBusNotification-Tags"], new StreamReader(context.Request.InputStream).ReadToEnd()));
                    // 201 is the status returned for every message received.
                    context.Response.StatusCode = 201;
                    context.Response.Close();
                }
            }) { IsBackground = true };
            serving.Start();
            try
            {
                // The connection string's endpoint points at the listener, and customer 7 uses the
                // hub 'ums-hub', which appears in each request path. elev3 has an empty PushToken.
                db.Execute(@"INSERT INTO AppPushSettings (CustomerID, HubName, HubConnectionString) VALUES (7, 'ums-hub', 'Endpoint=http://127.0.0.1:" + port + @"/;SharedAccessKeyName=Full;SharedAccessKey=x');
INSERT INTO AppTokens (UserName, Token, PushToken) VALUES ('elev1', 't1', 'p1'), ('elev2', 't2', 'p2'), ('elev3', 't3', '');");
                using (var connection = new SqlConnection("Data Source=" + db.File))
                {
                    connection.Open();
                    // One alert per user name, all with the same title and message.
                    var notifications = new[] { "elev1", "elev2", "elev3" }.Select(u => new KeyValuePair<string, AlertPushNotification>(u, new AlertPushNotification { Title = "Fire drill", Message = "Meet in the yard" })).ToList();

                    var result = new PushNotifications(connection).SendNotificationBroadcast(false, new byte[0], 7, notifications).GetAwaiter().GetResult();

                    Assert.Equal(2, result.TargetCount);  // elev3 has no app to push to
                }
                // Two users with a push token, times two formats each, gives four requests.
                Assert.Equal(4, received.Count);
                Assert.All(received, r => Assert.StartsWith("/ums-hub/messages/", r.Path));
                Assert.Equal(new[] { "7#user#elev1", "7#user#elev2" }, received.Select(r => r.Tags).Distinct().OrderBy(t => t));
                // Each user's message is sent once in the 'apple' format and once in the 'fcmv1'
                // format.
                Assert.Equal(new[] { "apple", "fcmv1" }, received.Where(r => r.Tags == "7#user#elev1").Select(r => r.Format).OrderBy(f => f));
                Assert.Contains("Fire drill", received[0].Body);
            }
            finally
            {
                // Closing the listener also ends the serving thread's loop.
                listener.Close();
            }
        }
    }
}
