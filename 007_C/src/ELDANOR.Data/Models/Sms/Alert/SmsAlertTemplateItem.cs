namespace ELDANOR.Data.Models.Sms.Alert
{
    /// <summary>
    /// An SMS alert template (SMSTemplates of entry type 3) as one location (LocationSMSAlerts) offers it; the app posts one
    /// back to send an alert (its template, or its own text with template -1).
    /// </summary>
    public class SmsAlertTemplateItem
    {
        public int LocationSettingsId { get; set; }
        public int SmsTemplateId { get; set; }
        public string Description { get; set; } = "";
        public string TemplateText { get; set; } = "";
    }
}
