namespace AbsenceService
{
    /// <summary>
    /// The lesson length and default calculation view the absence apps read from the user's absence settings.
    /// </summary>
    public class LessonsSettings
    {
        public int LessonLenght { get; set; } = 45;

        public ELDANOR.Data.Models.Absence.CalculationView DefaultCalculationView { get; set; }
    }
}
