using System;

namespace ELDANOR.Data.Models.Absence
{
    public partial class FutureStudentReason
    {
        public int ID { get; set; }
        public int SLI_ID { get; set; }
        /// <summary>When the absence was turned into registrations (then it can no longer be changed).</summary>
        public DateTimeOffset? WhenCalculated { get; set; }
    }
}
