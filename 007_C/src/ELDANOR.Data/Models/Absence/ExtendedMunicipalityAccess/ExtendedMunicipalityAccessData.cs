using System;

namespace ELDANOR.Data.Models.Absence.ExtendedMunicipalityAccess
{
    /// <summary>The municipality's extended access to a student (ExtendedMunicipalityAccess) as the app shows it.</summary>
    public class ExtendedMunicipalityAccessData
    {
        public DateTime? SearchableCV { get; set; }
        public DateTime? IndependentUseOfJobLog { get; set; }
        public string DanishEducationModuleTestStatus { get; set; }
    }
}
