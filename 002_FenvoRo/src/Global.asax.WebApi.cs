using System.Globalization;
using System.Web.Http;
using ELDANOR.Common;
using ELDANOR.Common.Absence;

namespace FenvoRo
{
    // The ASP.NET Web API of the site: the consent module's controller answers at api/{action}
    // (api/GetTemplates, api/GetUserInfo, ...), the other API controllers at api/{controller}/{action}.
    // Also the members of Global_asax that the API controllers' extensions (Absence/Web/ControllerExtensions.cs) call.
    public partial class Global_asax
    {
        public static void RegisterWebApi(HttpConfiguration config)
        {
            config.Routes.MapHttpRoute("ConsentApi", "api/{action}", new { controller = "Consent" });
            config.Routes.MapHttpRoute("DefaultApi", "api/{controller}/{action}");
        }

        /// <summary>The culture of the user's language (the logged-in user's, else the log-in page's, else the site's).</summary>
        public static CultureInfo GetCulture()
        {
            return new CultureInfo((int)GetLanguageID().Convert_LanguageTypes_To_LanguageCodes());
        }

        /// <summary>The name of an absence status as the absence apps' settings ask for it, in a language given or not.</summary>
        public static string GetAbsenceStatusName(AbsenceCodes code, LanguageCodes? languageCode)
        {
            return GetAbsenceStatusName(code);
        }
    }
}
