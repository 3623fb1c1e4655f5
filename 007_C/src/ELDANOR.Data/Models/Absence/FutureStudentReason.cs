using System;

namespace ELDANOR.Data.Models.Absence
{
    /// <summary>An absence a student has announced in advance (from, to and why).</summary>
    [Serializable]
    public partial class FutureStudentReason
    {
        public DateTime StartDateTime { get; set; }
        public DateTime EndDateTime { get; set; }
        public string Reason { get; set; }
    }
}
