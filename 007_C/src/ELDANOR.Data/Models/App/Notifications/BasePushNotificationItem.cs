namespace ELDANOR.Data.Models.App.Notifications
{
    /// <summary>A push notification sent to the app.</summary>
    public class BasePushNotificationItem
    {
        public string Title { get; set; }
        public string Message { get; set; }
    }
}
