/*
 * Exposes ControllerBase's Base64 URL decoding and language-name conversion as static members of
 * the API controllers.
 */
using ELDANOR.Common;

namespace FenvoRo.Controllers
{
    public abstract partial class UmsApiController
    {
        public static string Base64UrlDecode(string value) => ControllerBase.Base64UrlDecode(value);
        public static LanguageTypes StringLanguageToLanguageType(string language) => ControllerBase.StringLanguageToLanguageType(language);
    }
}
