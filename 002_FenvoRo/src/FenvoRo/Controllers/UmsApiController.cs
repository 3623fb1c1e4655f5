using System.Diagnostics;
using System.Globalization;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using Microsoft.Data.SqlClient;
using ELDANOR;
using ELDANOR.Common;
using ELDANOR.Licenses;

namespace FenvoRo.Controllers
{
    /// <summary>The base of the app's API controllers: ControllerBase's members as its own, the app's log-ins and the error handling of a call.</summary>
    public abstract partial class UmsApiController : ApiController
    {
        public static Task<SqlConnection> GetSqlConnectionAsync() => ControllerBase.GetSqlConnectionAsync();
        public static int GetWebSiteId(HttpRequestMessage request) => ControllerBase.GetWebSiteId(request);
        public static string GetUrlPath(HttpRequestMessage request) => ControllerBase.GetUrlPath(request);
        public static void CheckLicense(HttpRequestMessage request, LicenseTypes licenseType) => ControllerBase.CheckLicense(request, licenseType);
        public static bool HasLicense(HttpRequestMessage request, LicenseTypes licenseType) => ControllerBase.HasLicense(request, licenseType);
        public static LoginType GetLoginType(HttpRequestMessage request) => ControllerBase.GetLoginType(request);
        public static int GetVersion(HttpRequestMessage request) => ControllerBase.GetVersion(request);
        public static string GetAppVersion(HttpRequestMessage request) => ControllerBase.GetAppVersion(request);
        public static CultureInfo GetCulture(string language) => ControllerBase.GetCulture(language);
        public static void WriteEntry(string method, Exception exception) => ControllerBase.WriteEntry(method, exception);
        public static void WriteEntry(string method, string message, EventLogEntryType type) => ControllerBase.WriteEntry(method, message, type);
        public static object GetErrorCode(UMSExceptionCode code, string message) => ControllerBase.GetErrorCode(code, message);
        public static HttpResponseException ThrowMe(UMSExceptionCode code, string message) => ControllerBase.ThrowMe(code, message);
        public static HttpResponseMessage GetHttpResponseMessage(object value) => ControllerBase.GetHttpResponseMessage(value);

        /// <summary>The answer to an app too old for the call: 400 with the version needed.</summary>
        protected IHttpActionResult VersionNotSupported(int minimumVersion, int version, string user, string method)
        {
            WriteEntry(method, "Version " + version + " is not supported (" + minimumVersion + " or later is needed). User: " + user, EventLogEntryType.Warning);
            return Content(HttpStatusCode.BadRequest, GetErrorCode(UMSExceptionCode.None, "Version " + version + " is not supported, " + minimumVersion + " or later is needed"));
        }

        /// <summary>Notes a log-in of the app in the event log (failed ones as warnings).</summary>
        protected static Task LogAppLogin(HttpRequestMessage request, string username, bool success)
        {
            WriteEntry("App log-in", (success ? "Logged in: " : "Log-in failed: ") + username + " (" + GetUrlPath(request) + ")", success ? EventLogEntryType.Information : EventLogEntryType.Warning);
            return Task.CompletedTask;
        }

        /// <summary>The user types (UserTypes) the user has in Students.</summary>
        protected static async Task<List<int>> GetUserTypesForUser(string username)
        {
            var types = new List<int>();
            using (SqlConnection connection = await GetSqlConnectionAsync())
            {
                var command = new SqlCommand("Select Distinct UserTypes_ID From Students Where Studienr = @UserName And UserTypes_ID Is Not Null", connection);
                command.Parameters.AddWithValue("@UserName", username);
                using (SqlDataReader reader = await command.ExecuteReaderAsync())
                {
                    while (reader.Read()) types.Add(Convert.ToInt32(reader[0]));
                }
            }
            return types;
        }

        /// <summary>
        /// The site's picture for the app (log-in background, logo, menu background): 304 when the app's copy (If-Modified-Since)
        /// is as new as the site's, 404 when the site has none.
        /// </summary>
        protected async Task<IHttpActionResult> GetImageIfChanged(SqlConnection connection, ELDANOR.Data.Controllers.Settings.ImageResource resource)
        {
            var image = ELDANOR.Data.Controllers.Settings.GetImage(connection, resource);
            if (image == null) return NotFound();
            var lastChanged = new DateTimeOffset(DateTime.SpecifyKind(image.Value.LastChanged, DateTimeKind.Local));
            var since = Request.Headers.IfModifiedSince;
            if (since.HasValue && since.Value >= lastChanged.AddSeconds(-1))
            {
                return StatusCode(HttpStatusCode.NotModified);
            }
            var response = new HttpResponseMessage(HttpStatusCode.OK) { Content = new ByteArrayContent(image.Value.Image) };
            response.Content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("image/png");
            response.Content.Headers.LastModified = lastChanged;
            return await Task.FromResult(ResponseMessage(response));
        }

        /// <summary>
        /// Runs a call with a connection: a refusal (HttpResponseException) is answered as it is, a known error with its text,
        /// a database error as "Database failure"; errors are written to the event log under the method's name.
        /// </summary>
        public async Task<IHttpActionResult> TryMethodAsync(Func<SqlConnection, Task<IHttpActionResult>> method, string methodName)
        {
            try
            {
                using (SqlConnection connection = await GetSqlConnectionAsync())
                {
                    return await method(connection);
                }
            }
            catch (HttpResponseException e)
            {
                return ResponseMessage(e.Response);
            }
            catch (UMSException e)
            {
                WriteEntry(methodName, e);
                return BadRequest(Global_asax.GetUMSErrorStr(e.ExceptionCode, e));
            }
            catch (SqlException e)
            {
                WriteEntry(methodName, e);
                return BadRequest("Database failure");
            }
            catch (Exception e)
            {
                WriteEntry(methodName, e);
                return BadRequest(e.Message);
            }
        }
    }

    /// <summary>The base of the app's settings controllers (as UmsApiController).</summary>
    public abstract class EldanorApiController : UmsApiController
    {
    }
}
