namespace FenvoRo.Dallefen.Common
{
    /// <summary>The kinds of absence notes (Absence_Notes.notetype) the notes code writes by name.</summary>
    public enum NotesType
    {
        /// <summary>The one "be aware" note of a student, shown wherever the student is (Absence_Notes.notetype 5).</summary>
        BeAware = 5
    }
}
