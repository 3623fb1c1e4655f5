using ELDANOR.Data.Models;

namespace FenvoRo
{
    // What the absence administration (the AbsenceAdmin area's provider) asks of Global_asax.
    public partial class Global_asax
    {
        /// <summary>Whether the user may see and change the absence of the person: an absence administrator whose search reaches him (or who sees every student).</summary>
        public static async Task<bool> AllowedAlterPersonAbsence(UserVariables UserVariablesObject, int SLI_ID)
        {
            if (UserVariablesObject == null || !UserVariablesObject.AbsenceAdminGroup)
            {
                return false;
            }
            return UserVariablesObject.AbsenceIgnoreSearchRestrictionsGroup || (await GetAllPersonsAbsence(UserVariablesObject, true)).Contains(SLI_ID);
        }
    }
}
