/*
 * Builds one payload per platform from a push notification item and sends it through an Azure
 * Notification Hubs client to device tags in batches of 20. The static helpers build the tag
 * strings that callers pass in as targets. SetClient must be called before SendNotification,
 * because the client field stays null until then. Each batch starts an FCM v1 send and an Apple
 * send, and all of them are awaited together, so a failure in any single send comes out of the one
 * WhenAll.
 */
using Microsoft.Azure.NotificationHubs;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;

using ELDANOR.Data.Models.App.Notifications;

namespace ELDANOR.Data.Controllers.Notifications
{
    public class NotificationManager
    {
        /// <summary>
        /// Shared by every later send on this instance, and replaced on each SetClient call.
        /// </summary>
        private NotificationHubClient client;

        public void SetClient(string hubName, string endpoint)
        {
            // The library takes the connection string first and the hub name second, which is the
            // reverse of this method's parameter order.
            this.client = NotificationHubClient.CreateClientFromConnectionString(endpoint, hubName);
        }

        public async Task SendNotification(BasePushNotificationItem notification, string[] targets)
        {
            // The Android message carries the title and body inside data, next to the whole item.
            // Because the item is cast to object, System.Text.Json serializes the properties of
            // its runtime type, not only those of BasePushNotificationItem.
            string androidPayload = JsonSerializer.Serialize(new
            {
                data = new
                {
                    notification = new
                    {
                        title = notification.Title,
                        body = notification.Message,
                    },
                    item = (object)notification
                }
            });
            // The Apple message keeps the alert and the default sound under aps, and puts the full
            // item at the top level beside it.
            string iosPayload = JsonSerializer.Serialize(new
            {
                aps = new
                {
                    alert = new
                    {
                        title = notification.Title,
                        body = notification.Message,
                    },
                    sound = "default"
                },
                item = (object)notification
            });

            var push = new System.Collections.Generic.List<Task>();

            // Send in chunks of 20
            for (int i = 0; i < targets.Length; i += 20)
            {
                // With 45 targets, i takes the values 0, 20 and 40, giving batches of 20, 20 and 5
                // tags. An empty array starts no sends, so WhenAll completes at once.
                var currentTargets = targets.Skip(i).Take(20).ToArray();
                push.Add(this.client.SendFcmV1NativeNotificationAsync(androidPayload, currentTargets));
                push.Add(this.client.SendAppleNativeNotificationAsync(iosPayload, currentTargets));
            }

            await Task.WhenAll(push);
        }

        public static string UsernameTag(int customerId, string username)
        {
            // The customer id prefix keeps tags of different customers apart. For example,
            // customer 7 with username "x" gives "7#user#x".
            return $"{customerId}#user#{username}";
        }

        public static string LocationTag(int customerId, int locationId)
        {
            // For example, customer 7 and location 3 give "7#location#3".
            return $"{customerId}#location#{locationId}";
        }

        public static string BroadcastTag(int customerId)
        {
            // For example, customer 7 gives "7#broadcast".
            return $"{customerId}#broadcast";
        }
    }
}
