using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using ELDANOR.Data.Models.App.Notifications;

namespace ELDANOR.Data.Controllers.Notifications
{
    /// <summary>
    /// Push notifications to the app's users: finds the users that have the app (a push token in AppTokens) and sends
    /// each its notification through the customer's notification hub (NotificationManager, hub from AppPushSettings).
    /// </summary>
    public partial class PushNotifications
    {
        private readonly SqlConnection connection;

        public PushNotifications(SqlConnection connection)
        {
            this.connection = connection;
        }

        public class BroadcastResult
        {
            /// <summary>The users the notifications were sent to (those with the app).</summary>
            public int TargetCount { get; set; }
        }

        /// <summary>Sends each user (key) its notification; users without the app are skipped. Encryption and salt are the site's own settings, which hub settings do not use.</summary>
        public async Task<BroadcastResult> SendNotificationBroadcast(bool encryption, byte[] saltBytes, int customerID, List<KeyValuePair<string, AlertPushNotification>> notifications)
        {
            var result = new BroadcastResult();
            var withApp = new HashSet<string>(System.StringComparer.OrdinalIgnoreCase);
            using (SqlDataReader reader = await new SqlCommand("Select Distinct UserName From AppTokens Where IsNull(PushToken, '') <> ''", connection).ExecuteReaderAsync())
            {
                while (reader.Read())
                {
                    withApp.Add(reader.GetString(0));
                }
            }
            var targets = notifications.Where(x => withApp.Contains(x.Key)).ToList();
            if (targets.Count == 0)
            {
                return result;
            }

            var command = new SqlCommand("Select Top 1 HubName, HubConnectionString From AppPushSettings Where CustomerID = @CustomerID", connection);
            command.Parameters.AddWithValue("@CustomerID", customerID);
            string hubName = null, hubConnectionString = null;
            using (SqlDataReader reader = await command.ExecuteReaderAsync())
            {
                if (reader.Read())
                {
                    hubName = reader.GetString(0);
                    hubConnectionString = reader.GetString(1);
                }
            }
            if (hubName == null)
            {
                return result;
            }

            var manager = new NotificationManager();
            manager.SetClient(hubName, hubConnectionString);
            foreach (var target in targets)
            {
                await manager.SendNotification(target.Value, new[] { NotificationManager.UsernameTag(customerID, target.Key) });
                result.TargetCount++;
            }
            return result;
        }

        /// <summary>
        /// The customer's notification hub (AppPushSettings) and the tags the user's app registers with: the user's own and the
        /// customer's broadcast tag; no hub settings when the customer has none. Encryption and salt are the site's own settings,
        /// which hub settings do not use.
        /// </summary>
        public ELDANOR.Data.Models.App.AppPushSettings GetPushSettings(bool encryption, byte[] saltBytes, int customerID, string username)
        {
            var command = new SqlCommand("Select Top 1 HubName, HubConnectionString From AppPushSettings Where CustomerID = @CustomerID", connection);
            command.Parameters.AddWithValue("@CustomerID", customerID);
            var settings = new ELDANOR.Data.Models.App.AppPushSettings();
            using (SqlDataReader reader = command.ExecuteReader())
            {
                if (reader.Read())
                {
                    settings.HubName = reader.GetString(0);
                    settings.HubConnectionString = reader.GetString(1);
                }
            }
            settings.Tags.Add(NotificationManager.UsernameTag(customerID, username));
            settings.Tags.Add(NotificationManager.BroadcastTag(customerID));
            return settings;
        }
    }
}
