/*
 * Turns a table of recipients into one pair per user and hands them to SendNotificationBroadcast.
 * That method filters the pairs by app token and sends them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using ELDANOR.Data.Models.App.Notifications;

namespace ELDANOR.Data.Controllers.Notifications
{
    public partial class PushNotifications
    {
        /// <summary>Sends an SMS alert's notification to the users (column UserName) of the rows, once each.</summary>
        public Task<BroadcastResult> SendAlertNotificationBroadcast(bool encryption, byte[] saltBytes, DataTable users, int customerID, AlertPushNotification notification)
        {
            // Blank names are dropped and duplicates are merged ignoring case, keeping the first
            // spelling: rows Ann, ann and an empty one give one target, Ann. Every pair shares the
            // same notification object.
            var notifications = users.Rows.OfType<DataRow>()
                .Select(row => Convert.ToString(row["UserName"]))
                .Where(userName => !string.IsNullOrWhiteSpace(userName))
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .Select(userName => new KeyValuePair<string, AlertPushNotification>(userName, notification))
                .ToList();
            return SendNotificationBroadcast(encryption, saltBytes, customerID, notifications);
        }
    }
}
