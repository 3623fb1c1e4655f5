namespace ELDANOR.Data.Models.Common
{
    /// <summary>An institute data can be exported for (its name).</summary>
    public class Institute
    {
        public string InstituteName { get; set; }
    }
}
