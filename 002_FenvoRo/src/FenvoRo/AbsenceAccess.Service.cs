using ELDANOR.Common.Absence;
using ELDANOR.Data.Models;

namespace FenvoRo
{
    public static partial class AbsenceAccess
    {
        /// <summary>Whether the logged-in user (his session's variables) has the level the absence web service asks for.</summary>
        public static bool HasServiceAccess(AccessLevel requiredAccessLevel, UserVariables userVariables)
        {
            return userVariables != null && HasAccess(requiredAccessLevel, GetAccessLevel(userVariables));
        }
    }
}
