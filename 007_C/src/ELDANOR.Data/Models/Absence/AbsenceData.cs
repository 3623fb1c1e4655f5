namespace ELDANOR.Data.Models.Absence
{
    /// <summary>A student's lesson minutes over a period: all counted minutes, those present, and the trend of the absence.</summary>
    public class AbsenceData
    {
        public int TotalMinutes { get; set; }
        public int Present { get; set; }

        /// <summary>Below zero when the absence of the latest weeks is above that of the whole period, above zero when below.</summary>
        public int Trend { get; set; }
    }
}
