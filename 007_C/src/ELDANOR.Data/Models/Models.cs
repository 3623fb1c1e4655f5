using System;
using System.Collections.Generic;

namespace ELDANOR.Data.Models
{
    /// <summary>A lesson of a user's timetable.</summary>
    public class TimetableItem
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
