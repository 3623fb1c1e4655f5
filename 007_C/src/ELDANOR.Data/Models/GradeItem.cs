using System;

namespace ELDANOR.Data.Models
{
    /// <summary>A grade the administrative system gave a student, as the grade pages and the app list it.</summary>
    public class GradeItem
    {
        public DateTime DueDate { get; set; }
        public string EducationDescription { get; set; } = "";
        public string CourseDescription { get; set; } = "";
        public string CourseLevel { get; set; } = "";
        public string GradeValue { get; set; } = "";
        public string EvaluationFormDescription { get; set; } = "";
        public string EvaluationFormShortDescription { get; set; } = "";
        public string Comment { get; set; } = "";
        public string ECTS { get; set; } = "";
    }
}
