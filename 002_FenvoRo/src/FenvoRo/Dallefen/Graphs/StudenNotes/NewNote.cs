using System;
using ELDANOR.Common.Absence;

namespace FenvoRo.Dallefen.Graphs.StudenNotes
{
    /// <summary>A note on a student as the student's statistics list it, with what the reader may do with it.</summary>
    public class NewNote
    {
        public int ID { get; set; }
        public string text { get; set; }
        public DateTime notedate { get; set; }
        public string owner { get; set; }
        public NoteType type { get; set; }
        public bool editable { get; set; }
        public bool currentOwner { get; set; }
        public bool isUMSNote { get; set; }
        public string fullname { get; set; }
        public string UserGroup { get; set; }
        public bool isVisibleForStudent { get; set; }
        public int SLI_ID { get; set; }
    }
}
