namespace ELDANOR.Data.Models.Absence
{
    // Which kinds of absence the web site shows, which the statistics app is told with the user's settings.
    public partial class AbsenceSettings
    {
        public bool AbsenceShowLegal { get; set; }
        public bool AbsenceShowIllegal { get; set; }
        public bool AbsenceShowLate { get; set; }

        /// <summary>Whether students give reasons for their absence (the name the absence web service reads it under).</summary>
        public bool AllowStudentsReason => ShowAbsenceReason;
    }
}
