using System;
using System.Collections.Generic;

namespace ELDANOR.Data.Models.Absence
{
    /// <summary>An activity (class, team) of a course or of a teacher, with the day of its latest lesson.</summary>
    public class TeacherActivity
    {
        public string Activity { get; set; }
        public string Description { get; set; }
        public DateTime LastDate { get; set; }
        public string ActivityType { get; set; }
    }

    /// <summary>A course (subject) as the statistics list it: its activity, level, description and latest lesson.</summary>
    public class CourseType
    {
        public string Activity { get; set; }
        public string ActivityType { get; set; }
        public string Course { get; set; }
        public string CourseLevel { get; set; }
        public string Description { get; set; }
        public DateTime LastDate { get; set; }
    }

    /// <summary>A student's minutes in one course by the kind of registration.</summary>
    public class CourseInfo
    {
        public string course { get; set; }
        public string description { get; set; }
        public string courselevel { get; set; }
        public int totalMinutes { get; set; }
        public int late { get; set; }
        public int legal { get; set; }
        public int illegal { get; set; }
        public int present { get; set; }
    }

    /// <summary>The activities of a course, each with its students' absence.</summary>
    public class CourseActivitiesModel
    {
        public string course { get; set; }
        public List<ActivityModel> activities { get; set; }
    }

    public class ActivityModel
    {
        public string activity { get; set; }
        public List<CourseActivityTable> courseActivityTable { get; set; }
    }

    /// <summary>One student's absence in one activity of a course.</summary>
    public class CourseActivityTable
    {
        public int AbsencePercent { get; set; }
        public int AbsenceMinutes { get; set; }
        public int AvailableMinutes { get; set; }
        public string StudentName { get; set; }
    }
}
