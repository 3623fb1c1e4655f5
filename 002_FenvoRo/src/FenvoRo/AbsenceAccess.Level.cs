using ELDANOR.Common.Absence;
using ELDANOR.Data.Models;

namespace FenvoRo
{
    public static partial class AbsenceAccess
    {
        /// <summary>The user's absence access level, by the site's absence statistics groups the user is in (a student's is Student).</summary>
        public static AccessLevel GetAccessLevel(UserVariables userVariables)
        {
            if (string.Equals(userVariables.UserType, "student", StringComparison.OrdinalIgnoreCase)) return AccessLevel.Student;
            if (userVariables.AbsenceStatHeadmasterGroup) return AccessLevel.Headmaster;
            if (userVariables.AbsenceStatCounselorGroup) return AccessLevel.Counsoler;
            return AccessLevel.Teacher;
        }
    }
}
