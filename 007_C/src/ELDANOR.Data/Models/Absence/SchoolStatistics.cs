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

namespace ELDANOR.Data.Models.Absence
{
    /// <summary>One cell of a heat map: a weekday and a lesson start time, with its lessons and minutes and the absent ones.</summary>
    public class HeatMapRow
    {
        public int AbsenceLessons { get; set; }
        public int Lessons { get; set; }
        public string StartTime { get; set; }
        public int Day { get; set; }
        public int Minutes { get; set; }
        public int AbsenceMinutes { get; set; }
    }

    /// <summary>A student's minutes in a course with his age and the days of the follow-up steps taken.</summary>
    public class AbsenceDataExtended : AbsenceData
    {
        public DateTime? Accept { get; set; }
        public int? Age { get; set; }
        public DateTime? Bekymringsbrev { get; set; }
        public DateTime? F1 { get; set; }
        public DateTime? F2 { get; set; }
        public DateTime? Handlingsplan { get; set; }
        public DateTime? SchoolCommunityHome { get; set; }
        public DateTime Birthday { get; set; }
    }
}

namespace ELDANOR.Data.Models.Absence
{
    /// <summary>A student's follow-up row: his offered and absent minutes and when he was last followed up on.</summary>
    public class FollowupData
    {
        public int SLI_ID { get; set; }
        public string login { get; set; }
        public string name { get; set; }
        public double AvailableMinutes { get; set; }
        public double AbsenceMinutes { get; set; }
        public DateTime? LastFollowUp { get; set; }
    }

    /// <summary>A student's offered and absent minutes in one month.</summary>
    public class AbsenceMonth
    {
        public int Year { get; set; }
        public int Month { get; set; }
        public double AvailableMinutes { get; set; }
        public double AbsenceMinutes { get; set; }
    }

    /// <summary>A grade given to the student.</summary>
    public class Grades
    {
        public DateTime? DueDate { get; set; }
        public string CourseDescription { get; set; }
        public string CourseLevel { get; set; }
        public string GradeValue { get; set; }
        public string EvaluationForm { get; set; }
    }

    /// <summary>A lesson of the student with his registration in it.</summary>
    public class RegisteredAbsence
    {
        public string TimetableId { get; set; }
        public int AdminServerId { get; set; }
        public DateTime StartDateTime { get; set; }
        public DateTime? EndDateTime { get; set; }
        public string Subject { get; set; }
        public string Activity { get; set; }
        public string Teacher { get; set; }
        public int Status { get; set; }
        public int TooLate { get; set; }
        public string Reason { get; set; }
        public bool HasNotes { get; set; }
    }
}
