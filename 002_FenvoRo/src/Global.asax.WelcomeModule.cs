namespace FenvoRo
{
    public partial class Global_asax
    {
        /// <summary>The kinds of welcome portal page (WelcomePages.PageType).</summary>
        public enum WelcomePagesTypes
        {
            Custom = 0,
            SMS = 1,
            UserInfo = 2,
            ITRules = 3,
            ChangePassword = 4,
            UpdatePhoto = 5
        }
    }
}
