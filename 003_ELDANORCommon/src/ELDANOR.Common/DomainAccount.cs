namespace ELDANOR.Common
{
    /// <summary>A service account of a domain, as the settings hold it (e.g. the exam share's account).</summary>
    public class DomainAccount
    {
        public string Domain { get; set; } = "";
        public string Username { get; set; } = "";
        public string Password { get; set; } = "";
        /// <summary>The mail account the domain's users send through; null when the domain has none.</summary>
        public MailAccount MailAccount { get; set; }
    }
}
