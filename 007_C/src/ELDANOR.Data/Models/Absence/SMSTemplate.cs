namespace ELDANOR.Data.Models.Absence
{
    /// <summary>An SMS template the absence pages offer (a row of SMSTemplates), shown to the members of its group or, without one, to all.</summary>
    public class SMSTemplate
    {
        public int ID { get; set; }
        public string Description { get; set; }
        public string TemplateText { get; set; }
        public string ADGroup { get; set; }
        public bool Confidential { get; set; }
    }
}
