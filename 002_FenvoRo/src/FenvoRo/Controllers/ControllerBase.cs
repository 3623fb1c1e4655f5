/*
 * Static helpers that the API controllers call on each request. The site id comes from the
 * request's host and port, and it picks the WebSiteSettings entry used for the licence check. The
 * LoginType, Version, AppVersion and Language headers are read with fallbacks when missing or
 * invalid. Errors go to the event log, and answers are built as JSON, using Newtonsoft for error
 * bodies and System.Text.Json for results.
 */
using System.Diagnostics;
using System.Globalization;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Web.Http;
using Microsoft.Data.SqlClient;
using ELDANOR;
using ELDANOR.Common;
using ELDANOR.Licenses;

namespace FenvoRo.Controllers
{
    /// <summary>
    /// What the app's API controllers share: the database connection, the site the request is for, the licence check, the
    /// request's headers (LoginType, Version, AppVersion, Language), the event log and the answers they give.
    /// </summary>
    public static class ControllerBase
    {
        /// <summary>
        /// Opens without error handling, so the caller must catch connection failures and dispose
        /// the connection.
        /// </summary>
        public static Task<SqlConnection> GetSqlConnectionAsync() => Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web");

        /// <summary>
        /// Authority includes a non-default port, for example "host:8080". A negative id from the
        /// lookup is clamped to 0, so that site's settings are used.
        /// </summary>
        public static int GetWebSiteId(HttpRequestMessage request) => Math.Max(0, Global_asax.GetWebSiteIDFromHostHeaderName(request.RequestUri.Authority));

        /// <summary>The site's address the request came to (scheme, host and port).</summary>
        public static string GetUrlPath(HttpRequestMessage request) => request.RequestUri.GetLeftPart(UriPartial.Authority);

        public static bool HasLicense(HttpRequestMessage request, LicenseTypes licenseType) =>
            Global_asax.WebSiteSettings[GetWebSiteId(request)].LicenseManager.DoesLicenseExist(licenseType);

        /// <summary>Refuses the request (403, the site's licence error) unless the site's licence holds the licence type.</summary>
        public static void CheckLicense(HttpRequestMessage request, LicenseTypes licenseType)
        {
            if (!HasLicense(request, licenseType))
            {
                string error = Global_asax.WebSiteSettings[GetWebSiteId(request)].LicenseError;
                string message = "License not found: " + licenseType + (string.IsNullOrEmpty(error) ? "" : " (" + error + ")");
                throw new HttpResponseException(new HttpResponseMessage(HttpStatusCode.Forbidden) { ReasonPhrase = "License not found", Content = new StringContent(message) });
            }
        }

        private static string Header(HttpRequestMessage request, string name) =>
            request.Headers.TryGetValues(name, out var values) ? values.FirstOrDefault() : null;

        /// <summary>
        /// Parsing ignores case and also accepts numeric text. A missing or unknown value gives
        /// Password.
        /// </summary>
        public static LoginType GetLoginType(HttpRequestMessage request) =>
            Enum.TryParse(Header(request, "LoginType"), true, out LoginType loginType) ? loginType : LoginType.Password;

        /// <summary>
        /// A missing or non-numeric Version header gives 0.
        /// </summary>
        public static int GetVersion(HttpRequestMessage request) => int.TryParse(Header(request, "Version"), out int version) ? version : 0;

        public static string GetAppVersion(HttpRequestMessage request) => Header(request, "AppVersion");

        /// <summary>
        /// The Language header is used first, then the first Accept-Language value, then "".
        /// </summary>
        public static string GetHeaderLanguage(HttpRequestMessage request) => Header(request, "Language") ?? request.Headers.AcceptLanguage.FirstOrDefault()?.Value ?? "";

        /// <summary>The language of a culture name or LCID ("da-DK", "en", "1030"); the site's language when none is given.</summary>
        public static LanguageTypes StringLanguageToLanguageType(string language)
        {
            if (string.IsNullOrWhiteSpace(language)) return Global_asax.LanguageID;
            var culture = GetCulture(language);
            foreach (LanguageTypes type in new[] { LanguageTypes.da_DK, LanguageTypes.en, LanguageTypes.no, LanguageTypes.fo_FO, LanguageTypes.kl_GL, LanguageTypes.de_DE })
            {
                // The first type in the array that matches wins, by LCID or by the part of its
                // name before '_'. For example, "en-GB" has the two-letter name "en", which
                // matches LanguageTypes.en.
                if ((int)type.Convert_LanguageTypes_To_LanguageCodes() == culture.LCID || type.ToString().Split('_')[0] == culture.TwoLetterISOLanguageName) return type;
            }
            // Norwegian Bokmål ("nb") and Nynorsk ("nn") are mapped to no. Anything else
            // unmatched, including the invariant culture from a bad name, falls back to the site
            // language.
            return culture.TwoLetterISOLanguageName == "nb" || culture.TwoLetterISOLanguageName == "nn" ? LanguageTypes.no : Global_asax.LanguageID;
        }

        public static CultureInfo GetCulture(string language)
        {
            try
            {
                // Text made only of digits is read as an LCID. An unknown name or number gives the
                // invariant culture instead of throwing.
                return int.TryParse(language, out int lcid) ? new CultureInfo(lcid) : new CultureInfo(language.Trim());
            }
            catch (CultureNotFoundException)
            {
                return CultureInfo.InvariantCulture;
            }
        }

        public static string Base64UrlDecode(string value)
        {
            if (string.IsNullOrEmpty(value)) return value ?? "";
            string base64 = value.Replace('-', '+').Replace('_', '/');
            // Pads to a multiple of 4. "YWI" (length 3) gets one '=' and decodes to "ab", while a
            // length already divisible by 4 gets none. Length 1 mod 4 gets three '=', which
            // FromBase64String rejects with a FormatException.
            base64 = base64.PadRight(base64.Length + (4 - base64.Length % 4) % 4, '=');
            return Encoding.UTF8.GetString(Convert.FromBase64String(base64));
        }

        public static void WriteEntry(string method, Exception exception) => WriteEntry(method, exception.ToString(), EventLogEntryType.Error);

        public static void WriteEntry(string method, Exception exception, EventLogEntryType type) => WriteEntry(method, exception.ToString(), type);

        public static void WriteEntry(string method, string message, EventLogEntryType type)
        {
            // With no event log set, nothing is written. Each message starts with the method name
            // in parentheses.
            Global_asax.objEventLog?.WriteEntry("(" + method + ") " + message, type);
        }

        /// <summary>The answer of an error code: the code and its text.</summary>
        public static object GetErrorCode(UMSExceptionCode code, string message) => new { ErrorCode = (int)code, ErrorMessage = message };

        public static object GetErrorCode(ELDANORExceptionCode code, string message) => new { ErrorCode = (int)code, ErrorMessage = message };

        /// <summary>
        /// Returns the exception rather than throwing it, so callers must write "throw
        /// ThrowMe(...)". The answer is always 401, with the code's name as reason phrase and the
        /// JSON from GetErrorCode as body.
        /// </summary>
        public static HttpResponseException ThrowMe(UMSExceptionCode code, string message) =>
            new HttpResponseException(new HttpResponseMessage(HttpStatusCode.Unauthorized)
            {
                ReasonPhrase = code.ToString(),
                Content = new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(GetErrorCode(code, message)), Encoding.UTF8, "application/json")
            });

        /// <summary>A JSON answer (System.Text.Json, as the app's models are written for).</summary>
        public static HttpResponseMessage GetHttpResponseMessage(object value) =>
            new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent(System.Text.Json.JsonSerializer.Serialize(value), Encoding.UTF8, "application/json") };
    }
}
