using System.Threading.Tasks;
using ELDANOR.Common;
using ELDANOR.Common.SSO;

namespace FenvoRo
{
    public partial class Global_asax
    {
        /// <summary>The user's log-in from the MitID log-in (the Scrive page), begun from the log-in page or the mobile app, as the UMS programs look it up.</summary>
        public static Task<ELDANOR.Data.Models.UserVariables> GetRealLoginInformation(ELDANORPrograms program, string input, string password, bool logLogin, LoginFrom loginFrom, LoginProvider loginProvider) =>
            GetRealLoginInformation(program == ELDANORPrograms.Login ? UMSPrograms.Login : UMSPrograms.UMSWebCore, input, password, logLogin, loginFrom, loginProvider);
    }
}
