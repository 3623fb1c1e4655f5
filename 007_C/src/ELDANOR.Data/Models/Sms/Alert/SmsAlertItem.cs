using System;

namespace ELDANOR.Data.Models.Sms.Alert
{
    /// <summary>An SMS alert sent today: its text, when and by whom it was sent.</summary>
    public class SmsAlertItem
    {
        public string Message { get; set; } = "";
        public DateTime WhenSubmitted { get; set; }
        public string SendFromUsername { get; set; } = "";
    }
}
