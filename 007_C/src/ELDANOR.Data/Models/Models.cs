using System;
using System.Collections.Generic;

namespace ELDANOR.Data.Models
{
    /// <summary>A lesson of a user's timetable.</summary>
    public partial class TimetableItem
    {
        public string TimetableId { get; set; }
        public int AdminServerId { get; set; }
        public string Subject { get; set; }
        public DateTime TimeTableRealStartDateTime { get; set; }
        public DateTime TimeTableRealEndDateTime { get; set; }
        public bool Verified { get; set; }
        public string Teacher { get; set; }
        public string Activity { get; set; }
        public string ActivityDescription { get; set; }
        public string LessonNumberStr { get; set; } = "";
        public int AbsenceStatus { get; set; }
        public string StartTime { get; set; }
        public string EndTime { get; set; }
        public string Body { get; set; }
        public bool TimeTableBlocked { get; set; }
        public bool AllDayEvent { get; set; }
        // What the web timetable draws: the lesson's days (as dates and as text), whole-day and multi-day lessons,
        // place, notes, when it was last changed and how many take part
        public DateTime TimeTableRealDate { get; set; }
        public DateTime TimeTableRealEndDate { get; set; }
        public string TimeTableDate { get; set; }
        public string TimeTableEndDate { get; set; }
        public bool MultipleDayEvent { get; set; }
        public bool IsPrivate { get; set; }
        public bool AllowAbsence { get; set; }
        public string Color { get; set; } = "";
        public string Location { get; set; } = "";
        public string Room { get; set; } = "";
        public string Homework { get; set; } = "";
        public string UmsHomework { get; set; } = "";
        public string Comment { get; set; } = "";
        public string UmsComment { get; set; } = "";
        public DateTime WhenUpdated { get; set; }
        public int WhenUpdatedNotifyInterval { get; set; }
        public int NumberOfParticipants { get; set; }

        /// <summary>A copy of the lesson that can be changed on its own (one per day of a multi-day lesson).</summary>
        public TimetableItem DeepCopy() => (TimetableItem)MemberwiseClone();
    }

    /// <summary>A timetable block with the absence registered for its participants.</summary>
    public class TimetableBlock
    {
        public string TimeTableID { get; set; }
        public int AdminServerID { get; set; }
        public DateTime TimeTableBlockRealDate { get; set; }
        public List<AbsenceRegistration> AbsenceRegistrations { get; set; } = new List<AbsenceRegistration>();
    }

    /// <summary>The absence status registered for one participant (SLI) of a block.</summary>
    public class AbsenceRegistration
    {
        public int SLI_ID { get; set; }
        public int Status { get; set; }
        public int TooLate { get; set; }
    }

    public class NewsItem
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string Link { get; set; }
        public string ImageUrl { get; set; }
        public string LargePictureUrl { get; set; }
        public bool EldanorAppNews { get; set; }
        public DateTime PublishStartDateTime { get; set; }
        public DateTime? PublishEndDateTime { get; set; }
    }

    public class NewsSettings
    {
        public string FeedUrl { get; set; }
        public string Description { get; set; }
        public string DaysBack { get; set; }
        public string AccessToken { get; set; }
        public string RssFeedDownloadsId { get; set; }
    }
}
