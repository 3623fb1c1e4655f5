/*
 * Holds one note as public fields rather than properties: flags for ownership, editing and
 * visibility, plus author, date, text, NoteType and an SLI_ID.
 */
using System;
using System.Web;
using ELDANOR.Common.Absence;

namespace FenvoRo.Dallefen.Graphs.StudenNotes
{
    public class StudentNote
    {
        public bool currentOwner;
        public bool editable;
        public string fullname;
        public int id;
        public bool isUMSNote;
        public bool isVisibleForStudent;
        public DateTime notedate;
        public string owner;
        public string text;
        public NoteType type;
        public string userGroup;
        public int SLI_ID;
    }
}
