namespace ELDANOR.Data.Models.Absence
{
    public partial class AbsenceSettings
    {
        // The absence statuses' names in the app's language
        public string PresentLabel { get; set; }
        public string LateLabel { get; set; }
        public string LegalLabel { get; set; }
        public string IllegalLabel { get; set; }
    }
}
