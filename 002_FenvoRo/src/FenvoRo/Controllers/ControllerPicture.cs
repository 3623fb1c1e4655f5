using System.Net.Http;
using ELDANOR.Common;

namespace FenvoRo.Controllers
{
    /// <summary>The addresses of the users' pictures the app shows.</summary>
    public static class ControllerPicture
    {
        /// <summary>The full-size picture of a student, as the logged-on user may see it.</summary>
        public static string GetPictureUrl(HttpRequestMessage request, string userName, string tokenUsername) =>
            ControllerBase.GetUrlPath(request) + Global_asax.userManagement.GetImageAnonymous(tokenUsername, PictureTypes.Student, userName, PictureSize.Original, false);
    }
}
