namespace ELDANOR.Common
{
    /// <summary>A mail account the programs send mail through: its SMTP server, the account's user and password, and the provider.</summary>
    public class MailAccount
    {
        public int ID { get; set; }
        public string MailServer { get; set; } = "";
        public int MailServerPort { get; set; } = 25;
        public string MailServerUserName { get; set; } = "";
        public string MailServerPassword { get; set; } = "";
        public MailProvider MailProvider { get; set; }
        public string MailAccountFrom { get; set; } = "";
    }
}
