/*
 * Records one device's token for a user: the device and push identifiers, when the token expires
 * and was last updated, and which push notifications the user subscribes to.
 */
using System;

namespace ELDANOR.Data.Models.App
{
    /// <summary>An app's access token for a device, with the user's push subscriptions.</summary>
    public class AppTokenItem
    {
        public int Id { get; set; }
        public string Username { get; set; }
        public string DeviceToken { get; set; }
        public string PushToken { get; set; }
        public string DeviceId { get; set; }
        public string DeviceName { get; set; }
        /// <summary>
        /// The field is non-nullable, so an unset value is DateTime.MinValue.
        /// </summary>
        public DateTime ExpirationDate { get; set; }
        public int DeviceType { get; set; }
        public DateTime LastUpdated { get; set; }
        public bool SubNews { get; set; }
        public bool SubTimetable { get; set; }
        public bool SubTimetableChanges { get; set; }
        /// <summary>
        /// This is a count of hours and is kept apart from the SubTimetable on/off flag.
        /// </summary>
        public int SubTimetableHoursBefore { get; set; }
        public bool SubGrades { get; set; }
    }
}
