namespace ELDANOR.Data.Controllers.Absence
{
    /// <summary>How many days back and forward absence may be registered (null: from the user's settings / none).</summary>
    public class ControlOptions
    {
        public int? DaysBackRegistration { get; set; }
        public int? DaysForwardRegistration { get; set; }
    }
}
