using System;
using ELDANOR.Common.Absence;

namespace ELDANOR.Data.Models.Absence.Ambiguous
{
    /// <summary>A note on a student written in the absence registration (Absence_Notes), as it is created and changed.</summary>
    public class AbsenceNote
    {
        public int id { get; set; }
        public string note { get; set; }
        public string owner { get; set; }
        public string ownerdomain { get; set; }
        public int SLI_ID { get; set; }
        public NoteType notetype { get; set; }
        public string userGroup { get; set; }
        public bool IsVisibleForStudent { get; set; }
        public string Skemabegivenhed_ID { get; set; }
        public string SkemaBrikkerAdminServers_ID { get; set; }
    }

    /// <summary>A note on a student as the notes' tooltip shows it.</summary>
    public class NewNote
    {
        public int ID { get; set; }
        public string owner { get; set; }
        public string ownerdomain { get; set; }
        public string UserGroup { get; set; }
        public NoteType notetype { get; set; }
        public DateTime notedate { get; set; }
        public string text { get; set; }
        public bool VisibleForStudent { get; set; }
        public int SLI_ID { get; set; }
    }
}
