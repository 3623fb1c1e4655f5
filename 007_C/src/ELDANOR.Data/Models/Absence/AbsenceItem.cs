using System;
using System.Collections.Generic;
using ELDANOR.Common.Absence;

namespace ELDANOR.Data.Models.Absence
{
    /// <summary>A participant of a timetable block with the absence registered for them.</summary>
    public partial class AbsenceItem
    {
        public AbsenceItem() { }

        public AbsenceItem(string sliId, string tooLate, AbsenceCodes status, bool allowChange)
        {
            SLI_ID = sliId;
            TooLate = tooLate;
            Status = status;
            AllowChange = allowChange;
        }

        public string SLI_ID { get; set; }
        public string TooLate { get; set; }
        public AbsenceCodes Status { get; set; }
        public bool AllowChange { get; set; }
        public string UserName { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string AbsenceReason { get; set; }
        public List<AbsenceSms> TextMessages { get; set; } = new List<AbsenceSms>();
        public List<AbsenceNote> Notes { get; set; } = new List<AbsenceNote>();
        public List<AdminAbsentNotice> AdminAbsentNotices { get; set; } = new List<AdminAbsentNotice>();
        /// <summary>The student's reasons for his absence (Absence_Students_Reason), as the absence administration lists them.</summary>
        public List<StudentReason> Reasons { get; set; } = new List<StudentReason>();
    }

    /// <summary>A reason a student gave for his absence from a timetable block.</summary>
    public class StudentReason
    {
        public long ID { get; set; }
        public string Reason { get; set; }
        public string SkemaBegivenhed_ID { get; set; }
        public string SkemaBrikkerAdminServers_ID { get; set; }
        public DateTime WhenCreated { get; set; }
    }

    public class AbsenceSms
    {
        public long ID { get; set; }
        public string SmsKeyword { get; set; }
        public string SmsMessage { get; set; }
        public DateTime SmsReceiveTimestamp { get; set; }
        public DateTime SmsValidTimestamp { get; set; }
    }


    /// <summary>
    /// An absence the administration registers for a student over a period (Absence_AdminAbsentNotices): its message and
    /// absence status, who made and changed it, and whether it overrides manual and automatic registrations and the student's reason.
    /// </summary>
    public class AdminAbsentNotice
    {
        public long ID { get; set; }
        public int SLI_ID { get; set; }
        public string UserName { get; set; }
        public string Message { get; set; }
        public AbsenceCodes AbsenceStatus { get; set; }
        public string AbsenceStatusName { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public bool OverwriteManual { get; set; }
        public bool OverwriteAutomatic { get; set; }
        public bool OverwriteStudentReason { get; set; }
        public string createdBy { get; set; }
        public DateTimeOffset WhenCreated { get; set; }
        public string UpdatedBy { get; set; }
        public DateTimeOffset LastUpdated { get; set; }
    }
}

namespace ELDANOR.Data
{
    /// <summary>
    /// A note on a participant of a timetable block, as the registration reads it. It stands in ELDANOR.Data, where the
    /// registration (ELDANOR.Data.Controllers.Absence) and the absence models find it, because the site's absence notes
    /// (ELDANOR.Data.Models.Absence.Ambiguous.AbsenceNote) carry the same name beside ELDANOR.Data.Models.Absence.
    /// </summary>
    public class AbsenceNote
    {
        public string NoteMessage { get; set; }
        public DateTime NoteDate { get; set; }
        public DateTime NoteCreateTime { get; set; }
        public int NoteType { get; set; }
        public string NoteOwner { get; set; }
        public string NoteOwnerDomain { get; set; }
    }
}
