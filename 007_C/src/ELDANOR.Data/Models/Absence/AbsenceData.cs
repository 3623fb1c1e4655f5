namespace ELDANOR.Data.Models.Absence
{
    /// <summary>A student's lesson minutes over a period: all counted minutes, those present, and the trend of the absence.</summary>
    public class AbsenceData
    {
        public int TotalMinutes { get; set; }
        public int Present { get; set; }

        /// <summary>Below zero when the absence of the latest weeks is above that of the whole period, above zero when below.</summary>
        public int Trend { get; set; }

        // The student, the minutes by kind of registration, and the student's state, as the statistics of a class show them
        public int SLI_ID { get; set; }
        public string login { get; set; }
        public string name { get; set; }
        public int Late { get; set; }
        public int Legal { get; set; }
        public int Illegal { get; set; }
        public bool IsActive { get; set; }
        public bool ActiveOnActivity { get; set; }
        public string reason { get; set; }
        public bool hasNotes { get; set; }
    }
}
