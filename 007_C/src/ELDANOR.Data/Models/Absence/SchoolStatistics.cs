using System;

namespace ELDANOR.Data.Models.Absence
{
    /// <summary>A lesson of the timetable with a registration missing (or, approved without one), with its teacher.</summary>
    public class MissingRegistration
    {
        public string ActivityDisplayName { get; set; }
        public string ActivityShortDescription { get; set; }
        public DateTime LastDate { get; set; }
        public string StartTime { get; set; }
        public string EndTime { get; set; }
        public string Course { get; set; }
        public string CourseDescription { get; set; }
        public string Activity { get; set; }
        public string ActivityType { get; set; }
        public string SkemaBegivenhed_ID { get; set; }
        public string SkemaBrikkerAdminServers_ID { get; set; }
        public bool HasRegister { get; set; }
        public string FullName { get; set; }
        public string Username { get; set; }
    }

    /// <summary>Where a student lives, with his minutes and absent minutes over a period (the school's map).</summary>
    public class UserLocation
    {
        public int sli_id { get; set; }
        public double latitude { get; set; }
        public double longtitude { get; set; }
        public string zip { get; set; }
        public string city { get; set; }
        public string username { get; set; }
        public double absence { get; set; }
        public double minutes { get; set; }
        public string fullName { get; set; }
    }
}
