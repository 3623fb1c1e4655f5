using System.Collections.Generic;

namespace ELDANOR.Data.Models.Sms.Alert
{
    /// <summary>What the app's SMS alert screen needs: whether a text of one's own may be sent, and the alert templates.</summary>
    public class SmsAlertSettings
    {
        public bool AllowCustomTextInSmsAlert { get; set; }
        public List<SmsAlertTemplateItem> SmsAlertTemplateItems { get; set; } = new List<SmsAlertTemplateItem>();
    }
}
