// The options an SMS action runs with when it comes from the app instead of a text message:
// the user it acts for and whether the school's keywords apply. The rest of SMSActions joins with the SMS pages.
public static partial class SMSActions
{
    public class AppOptions
    {
        public string Username { get; set; }
        public bool School { get; set; }
    }
}
