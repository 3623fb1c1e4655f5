// Stands in for Microsoft.Azure.NotificationHubs (the Azure push notification hub client), which is not served.
// Sends the native payloads to the hub named in the connection string's Endpoint over HTTP, as the
// hub's REST interface takes them (format and tags in headers); a local push stand-in answers there.
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace Microsoft.Azure.NotificationHubs
{
    public class NotificationHubClient
    {
        private static readonly HttpClient Http = new HttpClient();
        private readonly Uri endpoint;
        private readonly string hubPath;

        private NotificationHubClient(Uri endpoint, string hubPath)
        {
            this.endpoint = endpoint;
            this.hubPath = hubPath;
        }

        /// <summary>Endpoint=...;SharedAccessKeyName=...;SharedAccessKey=... (an sb:// endpoint is reached over https).</summary>
        public static NotificationHubClient CreateClientFromConnectionString(string connectionString, string notificationHubPath)
        {
            var builder = new DbConnectionStringBuilder { ConnectionString = connectionString };
            var address = builder["Endpoint"].ToString();
            if (address.StartsWith("sb://", StringComparison.OrdinalIgnoreCase)) address = "https://" + address.Substring(5);
            return new NotificationHubClient(new Uri(address.TrimEnd('/') + "/"), notificationHubPath);
        }

        public Task<NotificationOutcome> SendFcmV1NativeNotificationAsync(string jsonPayload, IEnumerable<string> tags) =>
            Send(jsonPayload, "fcmv1", tags);

        public Task<NotificationOutcome> SendAppleNativeNotificationAsync(string jsonPayload, IEnumerable<string> tags) =>
            Send(jsonPayload, "apple", tags);

        private async Task<NotificationOutcome> Send(string payload, string format, IEnumerable<string> tags)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, new Uri(endpoint, hubPath + "/messages/?api-version=2015-01"))
            {
                Content = new StringContent(payload, Encoding.UTF8, "application/json")
            };
            request.Headers.Add("ServiceBusNotification-Format", format);
            request.Headers.Add("ServiceBusNotification-Tags", string.Join(" || ", tags));
            var response = await Http.SendAsync(request);
            response.EnsureSuccessStatusCode();
            return new NotificationOutcome { State = NotificationOutcomeState.Enqueued };
        }
    }

    public class NotificationOutcome
    {
        public NotificationOutcomeState State { get; set; }
    }

    public enum NotificationOutcomeState
    {
        Enqueued
    }
}
