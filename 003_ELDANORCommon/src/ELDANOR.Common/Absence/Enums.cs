using System.ComponentModel;

namespace ELDANOR.Common.Absence
{
    public enum AbsenceCodes
    {
        [Description("Attended")]
        Attended = 0,
        [Description("Too late")]
        TooLate = 1,
        [Description("Approved absence")]
        ApprovedAbsence = 2,
        [Description("Illegal absence")]
        IllegalAbsence = 3,
        // The names the absence registration pages use
        Present = Attended,
        Late = TooLate,
        LegalAbsence = ApprovedAbsence,
        Absence = IllegalAbsence,
        Absent = IllegalAbsence,
        // The names the absence apps' settings use
        AbsencePresenceCode = Attended,
        AbsenceLegalCode = ApprovedAbsence,
        AbsenceIllegalCode = IllegalAbsence,
        AbsenceLate = TooLate,
        // The names the absence web service's settings use (its colours: legal, illegal)
        SpecialCase = ApprovedAbsence,
        Trial = IllegalAbsence,
        // The names the app's absence settings use
        LateAbsent = TooLate,
        LegalyAbsent = ApprovedAbsence,
        IllegalAbsent = IllegalAbsence
    }

    public enum CardServers
    {
        [Description("Buanco")]
        Buanco = 1,
        [Description("dalleFen")]
        dalleFen = 2,
        [Description("dalleFen QR")]
        dalleFenQR = 3
    }

    public enum CheckInCalculationStrategy
    {
        [Description("Lessons based")]
        LessonsBased = 0,
        [Description("Minutes based")]
        MinutesBased = 1
    }

    public enum NoteType
    {
        Teacher = 0,
        FromStatistics = 1,
        Counselor = 2,
        Admin = 3,
        Guardian = 4,
        BeAwareNote = 5,
        // Who sees a note of the student's statistics: the student too, a user group, only its writer
        VISIBLE_FOR_STUDENT = 6,
        USER_GROUP = 7,
        CURRENT_OWNER = 8
    }
}
