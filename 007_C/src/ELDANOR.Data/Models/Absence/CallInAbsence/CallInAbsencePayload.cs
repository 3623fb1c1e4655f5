namespace ELDANOR.Data.Models.Absence.CallInAbsence
{
    /// <summary>What the app sends when a student calls in (version 2): the kind of call and the reason.</summary>
    public class CallInAbsencePayload
    {
        public CallInAbsenceType AbsenceType { get; set; }
        public string AbsenceReason { get; set; }
    }

    /// <summary>The kinds of call-in: sick (with a reason), or available again (the keyword alone).</summary>
    public enum CallInAbsenceType
    {
        Sick = 0,
        Available = 1
    }

    /// <summary>What older apps send when a student calls in sick (versions 0 and 1): the reason.</summary>
    public class AbsenceCallInSick
    {
        public string AbsenceReason { get; set; }
    }
}
