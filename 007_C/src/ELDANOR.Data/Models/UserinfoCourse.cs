using System;

namespace ELDANOR.Data.Models
{
    /// <summary>A course the user is enrolled in, as the my-info page lists it.</summary>
    public class UserinfoCourse
    {
        public string Activity { get; set; }
        public string Description { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
    }
}
