using System.Collections.Generic;

namespace FenvoRo.Models
{
    /// <summary>A student's reason for his absence in a lesson (the old statistics' form, naming the student).</summary>
    public class StudentReasonReaquest
    {
        public string student { get; set; }
        public string reason { get; set; }
        public string serverId { get; set; }
        public string eventId { get; set; }
        public bool giveAllDay { get; set; }
    }

    /// <summary>The logged-in student's reason for his absence in a lesson, or in all of that day's lessons alike registered.</summary>
    public class StudentReasonRequest
    {
        public string reason { get; set; }
        public int serverId { get; set; }
        public string eventId { get; set; }
        public bool giveAllDay { get; set; }
    }

    /// <summary>The students followed up on, and how (the message, by e-mail or as a CSV file).</summary>
    public class MarkFollowUp
    {
        public List<int> SLI_IDs { get; set; }
        public string Message { get; set; }
        public string EmailSubject { get; set; }
        public bool IsEmail { get; set; }
        public bool IsCSV { get; set; }
        public string MessageFrom { get; set; }
        public string MessageTo { get; set; }
    }
}
