namespace ELDANOR.Data.Models
{
    /// <summary>An institution (UNICAccountSettings) whose STIL roles the user may administer.</summary>
    [System.Serializable]
    public class STILGroup
    {
        public int UNICAccountSettings_ID { get; set; }
        public string InstitutionNumber { get; set; }
    }
}
