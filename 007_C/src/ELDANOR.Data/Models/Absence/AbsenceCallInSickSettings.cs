using System.Collections.Generic;

namespace ELDANOR.Data.Models.Absence
{
    /// <summary>The reasons a student may give when calling in sick from the app.</summary>
    public class AbsenceCallInSickSettings
    {
        public List<string> Reasons { get; set; } = new List<string>();
    }
}
