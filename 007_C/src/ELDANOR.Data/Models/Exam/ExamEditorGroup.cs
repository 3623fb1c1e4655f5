namespace ELDANOR.Data.Models.Exam
{
    /// <summary>A group whose members may edit exams on a web site.</summary>
    public class ExamEditorGroup
    {
        public int ID { get; set; }
        public string GroupName { get; set; } = "";
        public string Description { get; set; } = "";
    }
}
