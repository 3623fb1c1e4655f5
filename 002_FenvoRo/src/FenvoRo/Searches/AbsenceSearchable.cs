namespace FenvoRo.Searches
{
    /// <summary>Something the statistics app's search finds: a student, an activity or a course.</summary>
    public class AbsenceSearchable
    {
        public string Type { get; set; }
        public string Value { get; set; }
        public string Label { get; set; }
    }
}
