namespace ELDANOR.Data.Models.Password
{
    /// <summary>What the app shows above its change-password form: the site's password policy in the user's language.</summary>
    public class Settings
    {
        public string ResetPasswordPolicyDescription { get; set; }
    }
}
