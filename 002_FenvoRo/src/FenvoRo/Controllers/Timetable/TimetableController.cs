/*
 * Timetable endpoints authorised by a token in the request. Each action opens a SQL connection,
 * decodes the caller's token on it, then calls the shared Timetable data controller. Errors are
 * mapped in a fixed order. An HttpResponseException is returned with its own response. A
 * SqlException is logged and becomes a 400 with a generic database message. Anything else is
 * logged and returned as a 400 carrying its message. GetTimetable adds a UMSException case that
 * turns the exception code into an error string. Each connection is disposed when its action
 * returns.
 */
using Microsoft.Data.SqlClient;
using ELDANOR.Data.Models;
using System;
using FenvoRo.Models;
using System.Threading.Tasks;
using System.Web.Http;
using TimeTableDLL;
using ELDANOR;
using ELDANOR.Common;
using ELDANOR.Licenses;
using ELDANOR.Data.Controllers;
using static ELDANOR.Data.Controllers.Timetable;
using static FenvoRo.Global_asax;

namespace FenvoRo.Controllers
{
    public class TimetableController : ApiController
    {
        /// <summary>
        /// Gets the timetable settings.
        /// </summary>
        public async Task<IHttpActionResult> GetTimetableSettings()
        {
            using SqlConnection localSqldbConnection = await ControllerBase.GetSqlConnectionAsync();

            // The connection is opened before this try, so a failure while opening is not handled
            // by the catches below.
            try
            {
                var token = TokenManager.DecodeToken(localSqldbConnection, Request);

                TimetableSettings result = await ELDANOR.Data.Controllers.Timetable.GetTimetableSettings(localSqldbConnection);

                return Ok(result);
            }
            catch (HttpResponseException httpResponseException)
            {
                // Any HttpResponseException thrown inside the try is answered with its prepared
                // response unchanged.
                return ResponseMessage(httpResponseException.Response);
            }
            catch (SqlException se)
            {
                ControllerBase.WriteEntry(userManagement.GetActualAsyncMethodName(), se);

                // The SQL error detail goes only to the log; the client gets a fixed message.
                return BadRequest("Database failure");
            }
            catch (Exception e)
            {
                ControllerBase.WriteEntry(userManagement.GetActualAsyncMethodName(), e);

                return BadRequest(e.Message);
            }
        }

        /// <summary>
        /// Gets a list of timetable items for the given language.
        /// </summary>
        public async Task<IHttpActionResult> GetTimetable(string language)
        {
            using SqlConnection localSqldbConnection = await ControllerBase.GetSqlConnectionAsync();

            try
            {
                var token = TokenManager.DecodeToken(localSqldbConnection, Request);

                // The user name from the token, not any request parameter, decides whose timetable
                // is loaded.
                var UserName = JwtTokenHelper.GetUsername(token);

                // The language arrives Base64Url-encoded in the URL and is decoded before being
                // mapped to a language type.
                language = ControllerBase.Base64UrlDecode(language);

                // The timetable library instance is built from the student server settings held by
                // userManagement. The window runs from one month before now to three months after.
                // For example, a call on the 10th of a month covers the 10th of the previous month
                // through the 10th three months later.
                ControlOptionsWrapper parameters = new()
                {
                    Language = ControllerBase.StringLanguageToLanguageType(language),

                    RecordTypes = TokenManager.GetUserTypes(token),

                    TimeTableDll = new TimeTableDLL.TimeTableDLL(userManagement.StudentsServer, userManagement.StudentsServerDataBaseName, userManagement.StudentsServerUser, userManagement.StudentsServerPassword, userManagement.SQLConnectionEncryption, userManagement.SQLConnectionTrustServerCertificate),
                    ControlsOptions = new(),
                    StartDateTime = DateTime.Now.AddMonths(-1),
                    EndDateTime = DateTime.Now.AddMonths(+3)
                };

                var webSiteID = ControllerBase.GetWebSiteId(Request);

                // Absence status is enabled only when the site has an absence license and the
                // absence table exists; either one false turns it off.
                parameters.ControlsOptions.Absence_Status = WebSiteSettings[webSiteID].AbsenceLicense && AbsenceTableExists;

                var result = await ELDANOR.Data.Controllers.Timetable.GetRealTimetable(localSqldbConnection, UserName, parameters, true);

                return Ok(result);
            }
            catch (HttpResponseException httpResponseException)
            {
                return ResponseMessage(httpResponseException.Response);
            }
            catch (SqlException se)
            {
                ControllerBase.WriteEntry(userManagement.GetActualAsyncMethodName(), se);

                return BadRequest("Database failure");
            }
            catch (UMSException ume)
            {
                ControllerBase.WriteEntry(userManagement.GetActualAsyncMethodName(), ume);

                // UMS errors carry a code that GetUMSErrorStr turns into the message sent back.
                return BadRequest(GetUMSErrorStr(ume.ExceptionCode, ume));
            }
            catch (Exception e)
            {
                ControllerBase.WriteEntry(userManagement.GetActualAsyncMethodName(), e);

                return BadRequest(e.Message);
            }
        }

        /// <summary>
        /// Updates the comment of a timetable item.
        /// </summary>
        [System.Web.Http.HttpPost()]
        public async Task<IHttpActionResult> UpdateComment()
        {
            using SqlConnection localSqldbConnection = await ControllerBase.GetSqlConnectionAsync();

            try
            {
                var token = TokenManager.DecodeToken(localSqldbConnection, Request);

                var UserName = JwtTokenHelper.GetUsername(token);

                // The license and employee checks run before the body is read, so a rejected
                // caller's payload is never parsed.
                ControllerBase.CheckLicense(Request, LicenseTypes.UMSAcademic);

                TokenManager.AllowEmployee(token);

                // The body is a Base64Url-encoded JSON TimetableItem. It is decoded first and then
                // deserialized.
                var jsonEncodedData = Request.Content.ReadAsStringAsync().Result;

                var item = System.Text.Json.JsonSerializer.Deserialize<TimetableItem>(ControllerBase.Base64UrlDecode(jsonEncodedData));

                await ELDANOR.Data.Controllers.Timetable.UpdateComment(localSqldbConnection, item);

                // The Created response uses the user name as its location value.
                return Created(UserName, "Comment created");
            }
            catch (HttpResponseException httpResponseException)
            {
                return ResponseMessage(httpResponseException.Response);
            }
            catch (SqlException se)
            {
                ControllerBase.WriteEntry(userManagement.GetActualAsyncMethodName(), se);

                return BadRequest("Database failure");
            }
            catch (Exception e)
            {
                ControllerBase.WriteEntry(userManagement.GetActualAsyncMethodName(), e);

                return BadRequest(e.Message);
            }
        }
    }
}
