namespace ELDANOR.Data.Models
{
    // The welcome portal: the portal (WelcomeSettings) the user goes through, whether he has accepted one.
    public partial class UserVariables
    {
        public int WelcomeSettings_ID { get; set; }
        public bool WelcomeAccepted { get; set; }
    }

    public partial class UserVariablesCore
    {
        /// <summary>Forwarding of the user's school mail to his private mail: -1 not offered, 0 and up offered.</summary>
        public int UserinfoMailSetting { get; set; } = -1;
    }
}
