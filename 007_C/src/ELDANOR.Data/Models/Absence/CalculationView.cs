namespace ELDANOR.Data.Models.Absence
{
    /// <summary>How absence is counted when shown by default: in lessons or in hours.</summary>
    public enum CalculationView
    {
        Lessons,
        Hours
    }
}
