/*
 * Lists, creates or updates, and deletes homework on timetable entries through ELDANOR's Homework
 * controller. Each action opens its own SQL connection and disposes it in finally. Each decodes
 * the request token first. The write actions then check the ModuleHomework license and call
 * TokenManager.AllowEmployee before touching the request data, and string inputs arrive
 * base64url-encoded. The update overload that takes a language and the delete action both finish
 * by re-rendering the affected timetable body with Timetable.GetBodyTimetable. That call uses a
 * TimeTableDLL built from the students-server settings in Global_asax.userManagement. A
 * SqlException becomes "Database failure", and other exceptions return their message with a 400
 * status.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text.Json;
using System.Threading.Tasks;
using System.Web.Http;
using Microsoft.Data.SqlClient;
using TimeTableDLL;
using ELDANOR.Common;
using ELDANOR.Data.Controllers;
using ELDANOR.Data.Models;
using ELDANOR.Licenses;
using FenvoRo.Models;

namespace FenvoRo.Controllers
{
    public class HomeworkController : ApiController
    {
        /// <summary>
        /// The language argument is base64url-encoded and is decoded before being turned into a
        /// language type.
        /// </summary>
        public async Task<IHttpActionResult> GetHomework(string language)
        {
            // The connection is obtained outside the try, so a failure to connect reaches none of
            // the handlers below. The null-conditional dispose in finally covers a null
            // connection.
            SqlConnection localSqldbConnection = await ControllerBase.GetSqlConnectionAsync();

            try
            {
                var jwtSecurityToken = TokenManager.DecodeToken(localSqldbConnection, Request);
                string username = JwtTokenHelper.GetUsername(jwtSecurityToken);
                // The user types carried in the token are passed to Homework.GetHomework with the
                // username, alongside the timetable access object.
                List<UserTypes> userTypes = TokenManager.GetUserTypes(jwtSecurityToken);
                // This gives the homework query access to the students server, using the server,
                // database, credentials and encryption options held by userManagement.
                TimeTableDLL.TimeTableDLL timeTableDll = new TimeTableDLL.TimeTableDLL(
                    Global_asax.userManagement.StudentsServer,
                    Global_asax.userManagement.StudentsServerDataBaseName,
                    Global_asax.userManagement.StudentsServerUser,
                    Global_asax.userManagement.StudentsServerPassword,
                    Global_asax.userManagement.SQLConnectionEncryption,
                    Global_asax.userManagement.SQLConnectionTrustServerCertificate);

                var languageType = ControllerBase.StringLanguageToLanguageType(ControllerBase.Base64UrlDecode(language));

                var result = await Homework.GetHomework(localSqldbConnection, username, userTypes, timeTableDll, languageType);

                return Ok(result);
            }
            catch (HttpResponseException httpResponseException)
            {
                return ResponseMessage(httpResponseException.Response);
            }
            catch (SqlException sqlException)
            {
                ControllerBase.WriteEntry(Global_asax.userManagement.GetActualAsyncMethodName(), sqlException);
                return BadRequest("Database failure");
            }
            catch (Exception exception)
            {
                ControllerBase.WriteEntry(Global_asax.userManagement.GetActualAsyncMethodName(), exception);
                return Content(HttpStatusCode.BadRequest, exception.Message);
            }
            finally
            {
                localSqldbConnection?.Dispose();
            }
        }

        /// <summary>
        /// The request body is a base64url-encoded JSON TimetableItem.
        /// </summary>
        [HttpPost]
        public async Task<IHttpActionResult> UpdateHomework()
        {
            SqlConnection localSqldbConnection = await ControllerBase.GetSqlConnectionAsync();

            try
            {
                var jwtSecurityToken = TokenManager.DecodeToken(localSqldbConnection, Request);
                string username = JwtTokenHelper.GetUsername(jwtSecurityToken);

                // The order is token, then license, then employee check, so the body is read and
                // deserialized only for a licensed employee.
                ControllerBase.CheckLicense(Request, LicenseTypes.ModuleHomework);

                TokenManager.AllowEmployee(jwtSecurityToken);

                TimetableItem todoItem = JsonSerializer.Deserialize<TimetableItem>(ControllerBase.Base64UrlDecode(this.Request.Content.ReadAsStringAsync().Result));

                await Homework.UpdateHomework(localSqldbConnection, todoItem);

                // This returns 201 Created with the username as the location value and a fixed
                // text body. This overload has no SqlException handler, so database errors reach
                // the general handler and return their own message.
                return Created(location: username, content: "Homework created");
            }
            catch (HttpResponseException httpResponseException)
            {
                return ResponseMessage(httpResponseException.Response);
            }
            catch (Exception exception)
            {
                ControllerBase.WriteEntry(Global_asax.userManagement.GetActualAsyncMethodName(), exception);
                return Content(HttpStatusCode.BadRequest, exception.Message);
            }
            finally
            {
                localSqldbConnection?.Dispose();
            }
        }

        [HttpPost]
        public async Task<IHttpActionResult> UpdateHomework(string language)
        {
            SqlConnection localSqldbConnection = await ControllerBase.GetSqlConnectionAsync();

            try
            {
                var jwtSecurityToken = TokenManager.DecodeToken(localSqldbConnection, Request);
                string username = JwtTokenHelper.GetUsername(jwtSecurityToken);

                ControllerBase.CheckLicense(Request, LicenseTypes.ModuleHomework);

                TokenManager.AllowEmployee(jwtSecurityToken);

                var json = this.Request.Content.ReadAsStringAsync().Result;

                // The body is decoded from base64url before JSON deserialization. A body that
                // fails either step is handled by the general catch as a 400.
                json = ControllerBase.Base64UrlDecode(json);

                TimetableItem todoItem = JsonSerializer.Deserialize<TimetableItem>(json);

                await Homework.UpdateHomework(localSqldbConnection, todoItem);

                // The rendering uses default ControlOptions; only the language and the
                // students-server connection are set on the wrapper.
                var controlOptions = new ControlOptions();

                var controlOptionsWrapper = new Timetable.ControlOptionsWrapper();
                controlOptionsWrapper.Language = ControllerBase.StringLanguageToLanguageType(ControllerBase.Base64UrlDecode(language));
                var studentServerConnection = new TimeTableDLL.TimeTableDLL(Global_asax.userManagement.StudentsServer,
                    Global_asax.userManagement.StudentsServerDataBaseName,
                    Global_asax.userManagement.StudentsServerUser, Global_asax.userManagement.StudentsServerPassword,
                    Global_asax.userManagement.SQLConnectionEncryption, Global_asax.userManagement.SQLConnectionTrustServerCertificate);
                controlOptionsWrapper.TimeTableDll = studentServerConnection;
                controlOptionsWrapper.ControlsOptions = controlOptions;

                // The item's own AdminServerId and TimetableId select which timetable body is
                // rebuilt, so the reply reflects the just-saved homework.
                string bodyTimetable = Timetable.GetBodyTimetable(controlOptionsWrapper, todoItem.AdminServerId, todoItem.TimetableId);

                return Ok(bodyTimetable);
            }
            catch (HttpResponseException httpResponseException)
            {
                return ResponseMessage(httpResponseException.Response);
            }
            catch (SqlException sqlException)
            {
                ControllerBase.WriteEntry(Global_asax.userManagement.GetActualAsyncMethodName(), sqlException);
                return BadRequest("Database failure");
            }
            catch (Exception exception)
            {
                ControllerBase.WriteEntry(Global_asax.userManagement.GetActualAsyncMethodName(), exception);
                return Content(HttpStatusCode.BadRequest, exception.Message);
            }
            finally
            {
                localSqldbConnection?.Dispose();
            }
        }

        [HttpDelete]
        public async Task<IHttpActionResult> DeleteHomework(string language, int TimetableAdminserverID, string TimeTableBlockID)
        {
            SqlConnection localSqldbConnection = await ControllerBase.GetSqlConnectionAsync();

            try
            {
                var jwtSecurityToken = TokenManager.DecodeToken(localSqldbConnection, Request);
                string username = JwtTokenHelper.GetUsername(jwtSecurityToken);

                ControllerBase.CheckLicense(Request, LicenseTypes.ModuleHomework);

                TokenManager.AllowEmployee(jwtSecurityToken);

                // The decoded block id is used both to delete the homework and to pick the
                // timetable body to re-render.
                TimeTableBlockID = ControllerBase.Base64UrlDecode(TimeTableBlockID);

                await Homework.DeleteHomework(localSqldbConnection, TimetableAdminserverID, TimeTableBlockID);

                var controlOptions = new ControlOptions();

                var controlOptionsWrapper = new Timetable.ControlOptionsWrapper();
                controlOptionsWrapper.Language = ControllerBase.StringLanguageToLanguageType(ControllerBase.Base64UrlDecode(language));
                var studentServerConnection = new TimeTableDLL.TimeTableDLL(Global_asax.userManagement.StudentsServer,
                    Global_asax.userManagement.StudentsServerDataBaseName,
                    Global_asax.userManagement.StudentsServerUser, Global_asax.userManagement.StudentsServerPassword,
                    Global_asax.userManagement.SQLConnectionEncryption, Global_asax.userManagement.SQLConnectionTrustServerCertificate);
                controlOptionsWrapper.TimeTableDll = studentServerConnection;
                controlOptionsWrapper.ControlsOptions = controlOptions;

                // The body is rendered after the delete completes, so it no longer shows the
                // removed homework.
                string bodyTimetable = Timetable.GetBodyTimetable(controlOptionsWrapper, TimetableAdminserverID, TimeTableBlockID);

                return Ok(bodyTimetable);
            }
            catch (HttpResponseException httpResponseException)
            {
                return ResponseMessage(httpResponseException.Response);
            }
            catch (SqlException sqlException)
            {
                ControllerBase.WriteEntry(Global_asax.userManagement.GetActualAsyncMethodName(), sqlException);
                return BadRequest("Database failure");
            }
            catch (Exception exception)
            {
                ControllerBase.WriteEntry(Global_asax.userManagement.GetActualAsyncMethodName(), exception);
                return Content(HttpStatusCode.BadRequest, exception.Message);
            }
            finally
            {
                localSqldbConnection?.Dispose();
            }
        }
    }
}
