namespace ELDANOR.Data.Models.Settings
{
    /// <summary>The app's notification subscriptions of a user (a row of SubScriptions).</summary>
    public class UpdateSubscriptionCommand
    {
        public bool AppSubGrades { get; set; }
        public bool AppSubNews { get; set; }
        public bool AppSubTimeTable { get; set; }
        public bool AppSubTimeTableChanges { get; set; }
        public int AppSubTimeTableHoursBefore { get; set; }
    }
}
