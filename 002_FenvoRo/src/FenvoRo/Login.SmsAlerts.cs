using ELDANOR.Common;
using ELDANOR.Data.Models;

namespace FenvoRo
{
    public partial class Login
    {
        /// <summary>The user's variables for a program of the ELDANOR family (the app's SMS alerts), as for the UMS programs.</summary>
        public Task<UserVariables> Generate_UserVariables(HttpContext context, ELDANORPrograms program, UserVariables userVariables) =>
            Generate_UserVariables(context, UMSPrograms.UMSWebCore, userVariables);
    }
}
