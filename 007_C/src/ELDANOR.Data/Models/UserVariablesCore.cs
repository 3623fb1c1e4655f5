using ELDANOR.Common;

namespace ELDANOR.Data.Models
{
    /// <summary>The part of the logged-in user every site reads: the kind of user and the language.</summary>
    [System.Serializable]
    public partial class UserVariablesCore
    {
        public string UserType { get; set; } = "";
        public LanguageTypes LanguageID { get; set; }
        public bool AbsenceIgnoreSearchRestrictionsGroup { get; set; }
        /// <summary>The user's person (SLI.ID), the author of what he registers.</summary>
        public int? SLI_ID { get; set; }
    }
}
