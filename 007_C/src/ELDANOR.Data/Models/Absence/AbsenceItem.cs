using System;
using System.Collections.Generic;
using ELDANOR.Common.Absence;

namespace ELDANOR.Data.Models.Absence
{
    /// <summary>A participant of a timetable block with the absence registered for them.</summary>
    public class AbsenceItem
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
        public List<AbsenceSms> TextMessages { get; set; }
        public List<AbsenceNote> Notes { get; set; }
        public List<AdminAbsentNotice> AdminAbsentNotices { get; set; }
    }

    public class AbsenceSms
    {
        public string SmsKeyword { get; set; }
        public string SmsMessage { get; set; }
        public DateTime SmsReceiveTimestamp { get; set; }
        public DateTime SmsValidTimestamp { get; set; }
    }


    public class AdminAbsentNotice
    {
        public int ID { get; set; }
        public string Message { get; set; }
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
