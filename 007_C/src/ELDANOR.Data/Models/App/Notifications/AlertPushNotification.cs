namespace ELDANOR.Data.Models.App.Notifications
{
    /// <summary>A push notification that alerts the app's user with a message (SMS sent as push, SMS alerts).</summary>
    public class AlertPushNotification : BasePushNotificationItem
    {
    }
}
