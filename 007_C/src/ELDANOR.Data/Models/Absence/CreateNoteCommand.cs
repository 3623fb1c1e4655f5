using System;

namespace ELDANOR.Data.Models.Absence
{
    /// <summary>A note an employee writes on a student from the app.</summary>
    public class CreateNoteCommand
    {
        public NoteItem Note { get; set; }
    }

    public class NoteItem
    {
        public int SLI_ID { get; set; }
        public string NoteText { get; set; }
        public int NoteType { get; set; }
        public DateTime NoteDate { get; set; }
        public DateTime NoteCreateTime { get; set; }
        public string NoteOwner { get; set; }
        public string NoteOwnerDomain { get; set; }
    }
}
