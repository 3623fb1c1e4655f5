using ELDANOR.Common.Absence;
using ELDANOR.Data.Models;

namespace FenvoRo
{
    public static partial class AbsenceAccess
    {
        /// <summary>
        /// The access level the absence apps give the user, by his absence statistics groups: headmaster, counselor, teacher
        /// (the teacher and standard groups); anyone else sees only his own absence.
        /// </summary>
        public static AccessLevel GetAccessLevel(UserVariables userVariables)
        {
            if (userVariables.AbsenceStatHeadmasterGroup)
                return AccessLevel.Headmaster;
            if (userVariables.AbsenceStatCounselorGroup)
                return AccessLevel.Counsoler;
            if (userVariables.AbsenceStatTeacherGroup || userVariables.AbsenceStatStandardGroup)
                return AccessLevel.Teacher;
            return AccessLevel.Student;
        }
    }
}
