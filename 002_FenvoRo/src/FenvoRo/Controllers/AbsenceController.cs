/*
 * Serves the app's absence endpoints: absence settings and labels, employee timetables and class
 * rosters, notes, verification, absence reasons, student statistics, call-in-sick SMS actions, QR
 * and manual check-in and check-out, and a student's future absence periods. Most actions open a
 * SQL connection, decode the request token over it to get the username or SLI_ID, check a license
 * (plus AllowEmployee for staff actions), base64url-decode string inputs or request bodies, and
 * hand the work to the ELDANOR data controllers. Errors are mapped in catch blocks to BadRequest
 * or to the carried response. Check-in actions instead run inside TryMethodAsync, and the
 * future-absence actions run their own parameterised SQL with no catch.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using System.Web.Http;
using Graph.API;
using Microsoft.Data.SqlClient;
using TimeTableDLL;
using ELDANOR;
using ELDANOR.Common;
using ELDANOR.Common.Absence;
using ELDANOR.Data.Controllers;
using ELDANOR.Data.Controllers.Absence.CallInAbsence;
using ELDANOR.Data.Controllers.Absence.Generators;
using ELDANOR.Data.Models;
using ELDANOR.Data.Models.Absence;
using ELDANOR.Data.Models.Absence.CallInAbsence;
using ELDANOR.Data.Models.Absence.ExtendedMunicipalityAccess;
using ELDANOR.Data.Models.App.CheckInOut;
using ELDANOR.Data.TransferModels;
using ELDANOR.Licenses;
using FenvoRo.Models;
using FenvoRo.Services;
using static SMSActions;

namespace FenvoRo.Controllers
{
    /// <summary>
    /// Keeps no per-user state between calls; each action reads identity from the request token
    /// again, and only the static Global_asax settings and services are shared across requests.
    /// </summary>
    public class AbsenceController : UmsApiController
    {
        // GetAbsenceSettings
        /// <summary>Get absence settings.</summary>
        /// <param name="language"></param>
        /// <returns></returns>
        public async Task<IHttpActionResult> GetAbsenceSettings(string language)
        {
            // When the absence table is missing, the caller gets an empty 200 rather than an
            // error, so the app can treat absence as switched off.
            if (!Global_asax.AbsenceTableExists)
            {
                return Ok();
            }

            // The connection is disposed when the method returns, whichever return or catch branch
            // runs; the token decode and the settings query both use it.
            using var localSqldbConnection = await GetSqlConnectionAsync();
            try
            {
                var token = TokenManager.DecodeToken(localSqldbConnection, Request, null);
                var username = JwtTokenHelper.GetUsername(token);

                // The license check comes after the token decode, so a request with a bad token
                // fails on the token before any license is looked at.
                CheckLicense(Request, LicenseTypes.PublishToAppAbsence);

                var settings =
                    await ELDANOR.Data.Controllers.Absence.Settings.GetAbsenceSettings(localSqldbConnection, username);

                // No settings row for this user is also answered with an empty 200, the same as a
                // missing absence table.
                if (settings is null)
                {
                    return Ok();
                }

                var websiteid = GetWebSiteId(Request);
                LanguageTypes languageId;

                // An empty or whitespace language falls back to the website's configured language
                // for the WebSiteId of this request; otherwise the value arrives base64url-encoded
                // and is decoded before it is mapped to a LanguageTypes value.
                if (string.IsNullOrWhiteSpace(language))
                {
                    languageId = Global_asax.WebSiteSettings[websiteid].LanguageID;
                }
                else
                {
                    language = Base64UrlDecode(language);
                    languageId = StringLanguageToLanguageType(language);
                }

                // The enum is turned into a language code once, and that code is used for all four
                // status label lookups below.
                var lang = GlobalUMSVariables.Convert_LanguageTypes_To_LanguageCodes(languageId);

                // The four labels are looked up by absence code in the chosen language, so the app
                // shows status names in the caller's language and not whatever the settings row
                // holds.
                settings.PresentLabel = Global_asax.GetAbsenceStatusName(AbsenceCodes.Present, lang);
                settings.LateLabel = Global_asax.GetAbsenceStatusName(AbsenceCodes.LateAbsent, lang);
                settings.LegalLabel = Global_asax.GetAbsenceStatusName(AbsenceCodes.LegalyAbsent, lang);
                settings.IllegalLabel = Global_asax.GetAbsenceStatusName(AbsenceCodes.IllegalAbsent, lang);

                // The show-legal, show-illegal and show-late flags come from per-website settings,
                // not from the per-user settings row, so they override whatever that row held.
                settings.AbsenceShowLegal = Global_asax.WebSiteSettings[websiteid].Absence_ShowLegal;
                settings.AbsenceShowIllegal = Global_asax.WebSiteSettings[websiteid].Absence_ShowIllegal;
                settings.AbsenceShowLate = Global_asax.WebSiteSettings[websiteid].Absence_ShowLate;

                return Ok(settings);
            }
            catch (HttpResponseException h)
            {
                // An Unauthorized response is rethrown so the framework returns the 401 itself;
                // any other HttpResponseException has its response returned unchanged.
                if (h.Response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                {
                    throw;
                }

                return ResponseMessage(h.Response);
            }
            catch (SqlException e)
            {
                // Database errors are logged with the calling method name, and the client gets
                // only a generic text, not the SQL details.
                WriteEntry(Global_asax.userManagement.GetActualAsyncMethodName(), e);
                return BadRequest("Database failure");
            }
            catch (Exception e)
            {
                // For any other exception the raw message is sent back to the client after it is
                // logged.
                WriteEntry(Global_asax.userManagement.GetActualAsyncMethodName(), e);
                return BadRequest(e.Message);
            }
        }

        // GetAbsenceTimetable
        /// <summary>Get absence timetable for the logged on employee.
        /// </summary>
        /// <param name="language"></param>
        /// <returns></returns>
        public async Task<IHttpActionResult> GetAbsenceTimetable(string language)
        {
            // Without an absence table the result is an empty list instead of an empty body, so
            // clients that expect an array still get one.
            if (!Global_asax.AbsenceTableExists)
            {
                return Ok(new List<TimetableItem>());
            }

            using var localSqldbConnection = await GetSqlConnectionAsync();

            try
            {
                // The language is decoded up front, before the token check, so a malformed value
                // fails here and is reported through the generic catch.
                language = Base64UrlDecode(language);

                var token = TokenManager.DecodeToken(localSqldbConnection, Request, null);
                var username = JwtTokenHelper.GetUsername(token);

                CheckLicense(Request, LicenseTypes.AccessToAppTimetable);

                // AllowEmployee restricts the timetable to employee tokens; the user types from
                // the same token are passed on so the lookup knows which record types to include.
                TokenManager.AllowEmployee(token);

                var types = TokenManager.GetUserTypes(token);

                // A new TimeTableDLL instance is built for each request from the student-server
                // connection settings held by userManagement.
                var timeTableDll = new TimeTableDLL.TimeTableDLL(
                    Global_asax.userManagement.StudentsServer,
                    Global_asax.userManagement.StudentsServerDataBaseName,
                    Global_asax.userManagement.StudentsServerUser,
                    Global_asax.userManagement.StudentsServerPassword,
                    Global_asax.userManagement.SQLConnectionEncryption,
                    Global_asax.userManagement.SQLConnectionTrustServerCertificate
                );

                var languageId = StringLanguageToLanguageType(language);

                // DaysForwardRegistration is set to 14 and handed to the registration lookup
                // together with the user, types and language.
                var controlOptions = new ELDANOR.Data.Controllers.Absence.ControlOptions
                {
                    DaysForwardRegistration = 14
                };

                var list = await ELDANOR.Data.Controllers.Absence.Registration.GetAbsenceTimetable(
                    localSqldbConnection,
                    controlOptions,
                    username,
                    types,
                    timeTableDll,
                    languageId);

                return Ok(list);
            }
            catch (HttpResponseException h)
            {
                // Unlike GetAbsenceSettings, this action returns every HttpResponseException
                // response as is, including Unauthorized.
                return ResponseMessage(h.Response);
            }
            catch (SqlException e)
            {
                WriteEntry(Global_asax.userManagement.GetActualAsyncMethodName(), e);
                return BadRequest("Database failure");
            }
            catch (Exception e)
            {
                WriteEntry(Global_asax.userManagement.GetActualAsyncMethodName(), e);
                return BadRequest(e.Message);
            }
        }

        /// <summary>Get all users in timetable id.</summary>
        /// <param name="timetableId">The timetable id.</param>
        /// <param name="timeTableAdminServerId">The time table admin server id.</param>
        /// <returns>The <see cref="IHttpActionResult"/>.</returns>
        public async Task<IHttpActionResult> GetAbsenceUsersForTimetableId(string timetableId, string timeTableAdminServerId)
        {
            // Returns the students booked on one timetable entry, each with picture URLs, and
            // records that the caller viewed that list.
            using var localSqldbConnection = await GetSqlConnectionAsync();

            try
            {
                var token = TokenManager.DecodeToken(localSqldbConnection, Request, null);
                var tokenUsername = JwtTokenHelper.GetUsername(token);

                CheckLicense(Request, LicenseTypes.AccessToAppTimetable);

                TokenManager.AllowEmployee(token);
                // Both ids arrive base64url-encoded; the admin server id must decode to an integer
                // text, or Convert.ToInt32 throws and the generic catch returns its message.
                timetableId = Base64UrlDecode(timetableId);
                timeTableAdminServerId = Base64UrlDecode(timeTableAdminServerId);

                var myList =
                    await ELDANOR.Data.Controllers.Absence.Registration.GetAbsenceUsersForTimetableId(
                        localSqldbConnection,
                        timetableId,
                        Convert.ToInt32(timeTableAdminServerId)
                    );

                /*
                 * Parallel from system.Threading.Tasks
                 * Some potential for speed increments at the cost of server load.
                 */

                Parallel.ForEach(myList, absenceItem =>
                {
                    // Picture uses ControllerPicture, while the three sized variants are built as
                    // the site URL path plus the anonymous image path for that student and size.
                    absenceItem.Picture = ControllerPicture.GetPictureUrl(Request, absenceItem.UserName, tokenUsername);

                    absenceItem.PictureSmall = GetUrlPath(Request) + Global_asax.userManagement.GetImageAnonymous(
                        tokenUsername,
                        PictureTypes.Student,
                        absenceItem.UserName,
                        PictureSize.Small,
                        false
                    );

                    absenceItem.PictureMedium = GetUrlPath(Request) + Global_asax.userManagement.GetImageAnonymous(
                        tokenUsername,
                        PictureTypes.Student,
                        absenceItem.UserName,
                        PictureSize.Medium,
                        false
                    );

                    absenceItem.PictureLarge = GetUrlPath(Request) + Global_asax.userManagement.GetImageAnonymous(
                        tokenUsername,
                        PictureTypes.Student,
                        absenceItem.UserName,
                        PictureSize.Large,
                        false
                    );
                });


                // The view is logged only when at least one student is returned; the log call uses
                // the same decoded timetable id and admin server id as the lookup.
                if (myList.Count > 0)
                {
                    await ELDANOR.Data.Controllers.Absence.Registration
                        .AbsenceViewLogExecuteSql(
                            localSqldbConnection,
                            tokenUsername,
                            timetableId,
                            Convert.ToInt32(timeTableAdminServerId));

                    return Ok(myList);
                }

                // An empty list is turned into an exception, which the generic catch logs and
                // returns as BadRequest, for example "No students on timetableId:ABC,
                // adminid:100".
                throw new Exception("No students on timetableId:" + timetableId + ", adminid:" + timeTableAdminServerId);
            }
            catch (HttpResponseException h)
            {
                return ResponseMessage(h.Response);
            }
            catch (SqlException e)
            {
                WriteEntry(Global_asax.userManagement.GetActualAsyncMethodName(), e);
                return BadRequest("Database failure");
            }
            catch (Exception e)
            {
                WriteEntry(Global_asax.userManagement.GetActualAsyncMethodName(), e);
                return BadRequest(e.Message);
            }
        }

        /// <summary>Creates an absence note owned by the logged on employee.</summary>
        /// <returns></returns>
        [HttpPost]
        public async Task<IHttpActionResult> CreateNote()
        {
            // Creates a note from a base64url-encoded JSON body; the owner is always the token's
            // user, whatever the body says.
            using var localSqldbConnection = await GetSqlConnectionAsync();

            try
            {
                var token = TokenManager.DecodeToken(localSqldbConnection, Request, null);
                var username = JwtTokenHelper.GetUsername(token);

                CheckLicense(Request, LicenseTypes.AccessToAppTimetable);

                TokenManager.AllowEmployee(token);

                // Before deserialising, a null NoteCreateTime is replaced with today's date as
                // yyyy-MM-dd, and a null NoteDate property is removed so it takes its default.
                // Both replacements match only the exact compact text with the trailing comma, so
                // a null written with spaces or as the last property is left as it is.
                var payload = Base64UrlDecode(await Request.Content.ReadAsStringAsync())
                    .Replace("\"NoteCreateTime\":null,", string.Format("\"NoteCreateTime\":\"{0:yyyy-MM-dd}\",", DateTime.Now))
                    .Replace("\"NoteDate\":null,", "");
                var createNoteCommand = JsonSerializer.Deserialize<CreateNoteCommand>(payload);

                // Deserialize gives null only when the JSON is the literal null; malformed JSON
                // throws instead and ends in the generic catch.
                if (createNoteCommand is null)
                {
                    return BadRequest("CreateNoteCommand is null");
                }

                // Setting NoteOwner assumes the command has a Note object; if it doesn't, the
                // resulting exception is reported through the generic catch below.
                createNoteCommand.Note.NoteOwner = username;

                // The domain is looked up from the username only when the client sent none, so a
                // domain supplied in the body is kept.
                if (string.IsNullOrEmpty(createNoteCommand.Note.NoteOwnerDomain))
                {
                    createNoteCommand.Note.NoteOwnerDomain = await Global_asax.GetUserDomain(username);
                }

                await ELDANOR.Data.Controllers.Absence.Notes.Create(localSqldbConnection, createNoteCommand);

                // Created is returned with an empty location and an empty body; the client gets no
                // id for the new note.
                return Created("", "");
            }
            catch (HttpResponseException h)
            {
                return ResponseMessage(h.Response);
            }
            catch (SqlException e)
            {
                WriteEntry(Global_asax.userManagement.GetActualAsyncMethodName(), e);
                return BadRequest("Database failure");
            }
            catch (Exception e)
            {
                WriteEntry(Global_asax.userManagement.GetActualAsyncMethodName(), e);
                // Every failure that is neither HTTP nor SQL is wrapped in a UMS error string with
                // the AbsenceCheckOutError code, with the exception message inside.
                return BadRequest(Global_asax.GetUMSErrorStr(UMSExceptionCode.AbsenceCheckOutError, new UMSException(e.Message, UMSExceptionCode.AbsenceCheckOutError)));
            }
        }

        #region SetVerified

        /// <summary>
        /// Marks an absence entry as verified.
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Obsolete("Use new setverified", true)]
        public async Task<IHttpActionResult> SetVerified()
        {
            // Marked obsolete with the error flag, so C# code can't call it; the query-string
            // overload below takes over from it.
            using var localSqldbConnection = await GetSqlConnectionAsync();

            try
            {
                var token = TokenManager.DecodeToken(localSqldbConnection, Request, null);
                var username = JwtTokenHelper.GetUsername(token);

                CheckLicense(Request, LicenseTypes.AccessToAppTimetable);

                TokenManager.AllowEmployee(token);

                // The body is read by blocking on the task, then base64url-decoded and
                // deserialised into one TimetableItem.
                var payload = Request.Content.ReadAsStringAsync().Result;
                var payloaddecoded = Base64UrlDecode(payload);
                var timetableItem = JsonSerializer.Deserialize<TimetableItem>(payloaddecoded);

                var serverid = Convert.ToInt32(token.Claims.ToList()[2].Value);

                await ELDANOR.Data.Controllers.Absence.Registration.SetVerified(localSqldbConnection, username, timetableItem);

                return Ok("");
            }
            catch (HttpResponseException h)
            {
                return ResponseMessage(h.Response);
            }
            catch (SqlException e)
            {
                WriteEntry(Global_asax.userManagement.GetActualAsyncMethodName(), e);
                return BadRequest("Database failure");
            }
            catch (Exception e)
            {
                WriteEntry(Global_asax.userManagement.GetActualAsyncMethodName(), e);
                return BadRequest(e.Message);
            }
        }

        /// <summary>
        /// Marks an absence entry as verified.
        /// </summary>
        /// <returns></returns>
        /// <remarks>/api/Absence/SetVerified?AdminServerId=100&amp;TimetableId=LongPathAndInternalCode&amp;Verified=true</remarks>
        [HttpPost]
        public async Task<IHttpActionResult> SetVerified(int AdminServerId, string TimetableId, bool Verified)
        {
            // Takes the fields as query parameters, for example AdminServerId=100, a
            // base64url-encoded TimetableId and Verified=true, and builds the TimetableItem
            // itself.
            using var localSqldbConnection = await GetSqlConnectionAsync();

            try
            {
                var token = TokenManager.DecodeToken(localSqldbConnection, Request, null);
                var username = JwtTokenHelper.GetUsername(token);

                CheckLicense(Request, LicenseTypes.AccessToAppTimetable);

                TokenManager.AllowEmployee(token);

                // Only AdminServerId, the decoded TimetableId and Verified are set; the rest of
                // the item keeps its defaults when it is passed to SetVerified.
                var timetableItem = new TimetableItem
                {
                    AdminServerId = AdminServerId,
                    TimetableId = Base64UrlDecode(TimetableId),
                    Verified = Verified
                };

                await ELDANOR.Data.Controllers.Absence.Registration.SetVerified(localSqldbConnection, username, timetableItem);

                return Ok();
            }
            catch (HttpResponseException h)
            {
                return ResponseMessage(h.Response);
            }
            catch (SqlException e)
            {
                WriteEntry(Global_asax.userManagement.GetActualAsyncMethodName(), e);
                return BadRequest("Database failure");
            }
            catch (Exception e)
            {
                WriteEntry(Global_asax.userManagement.GetActualAsyncMethodName(), e);
                return BadRequest(e.Message);
            }
        }

        #endregion

        // UpdateUserAbsence
        /// <summary>this can be used as a means of creating user absence reasons for a list of sliid.</summary>
        /// <returns></returns>
        [HttpPost]
        public async Task<IHttpActionResult> UpdateUsersAbsence()
        {
            // Accepts a base64url-encoded JSON array of TimetableBlock objects and passes the
            // whole list, with the caller's username, to the registration controller in one call.
            using var localSqldbConnection = await GetSqlConnectionAsync();

            try
            {
                // Check user

                var token = TokenManager.DecodeToken(localSqldbConnection, Request, null);
                var username = JwtTokenHelper.GetUsername(token);

                CheckLicense(Request, LicenseTypes.AccessToAppTimetable);

                TokenManager.AllowEmployee(token);

                // The body is read by blocking on the task rather than awaiting it; the decoded
                // text must be a JSON array, or deserialisation throws and the generic catch
                // returns the message.
                var payload = Request.Content.ReadAsStringAsync().Result;
                var payloaddecoded = Base64UrlDecode(payload);
                var timetableBlocks = JsonSerializer.Deserialize<List<TimetableBlock>>(payloaddecoded);

                await ELDANOR.Data.Controllers.Absence.Registration.UpdateUsersAbsence(localSqldbConnection, username, timetableBlocks);

                return Ok("User registration created");
            }
            catch (HttpResponseException h)
            {
                return ResponseMessage(h.Response);
            }
            catch (SqlException e)
            {
                WriteEntry(Global_asax.userManagement.GetActualAsyncMethodName(), e);
                return BadRequest("Database failure");
            }
            catch (Exception e)
            {
                WriteEntry(Global_asax.userManagement.GetActualAsyncMethodName(), e);
                return BadRequest(e.Message);
            }
        }

        // GetUserAbsence
        /// <summary>Gets a students absence information.</summary>
        /// <param name="language"></param>
        /// <returns></returns>
        /// <exception cref="Exception"></exception>
        public async Task<IHttpActionResult> GetUserAbsence(string language)
        {
            // Builds the logged-on student's absence statistics for the student's report interval;
            // only API version 2 is served.
            using var localSqldbConnection = await GetSqlConnectionAsync();

            try
            {
                var token = TokenManager.DecodeToken(localSqldbConnection, Request, null);
                var username = JwtTokenHelper.GetUsername(token);
                var sliId = JwtTokenHelper.GetSLI_ID(token);

                CheckLicense(Request, LicenseTypes.PublishToAppAbsence);

                language = Base64UrlDecode(language);

                // Any version above 2 or below 0 is rejected before the switch; versions 0 and 1
                // are rejected inside it, so only 2 reaches the statistics code.
                var version = GetVersion(Request);
                if (version is > 2 or < 0)
                {
                    return VersionNotSupported(2, version,
                        username, Global_asax.userManagement.GetActualAsyncMethodName());
                }

                AppStudentStatistics appStudentStatistics;

                switch (version)
                {
                    case 0:
                    case 1:
                        return VersionNotSupported(2, version,
                            username, Global_asax.userManagement.GetActualAsyncMethodName());
                    case 2:
                        appStudentStatistics = new AppStudentStatistics();

                        // The settings are needed only for the registered-absence part and its
                        // ShowAdminTeacherNotes flag.
                        var settings =
                            await ELDANOR.Data.Controllers.Absence.Settings.GetAbsenceSettings(localSqldbConnection, username);

                        // The interval is worked out for this student, and its FromDate and ToDate
                        // bound every generator call below.
                        var interval = ReportIntervalGenerator.GetStudentInterval(localSqldbConnection, username);

                        appStudentStatistics.StudentAbsence =
                            StudentAbsenceGenerator.GenerateStudentAbsence(localSqldbConnection, sliId, interval.FromDate, interval.ToDate);

                        // With no settings row, StudentRegisteredAbsence is never set and keeps
                        // whatever default the new AppStudentStatistics object gave it.
                        if (settings is not null)
                        {
                            appStudentStatistics.StudentRegisteredAbsence =
                                RegisteredAbsenceGenerator.GenerateStudentRegisteredAbsence(
                                    localSqldbConnection,
                                    sliId,
                                    interval.FromDate,
                                    interval.ToDate,
                                    settings.ShowAdminTeacherNotes
                                );
                        }

                        // The per-activity figures run on their own fresh connection, which is
                        // opened and disposed around this single call.
                        using (var sqlConn = await GetSqlConnectionAsync())
                        {
                            appStudentStatistics.StudentAbsencePrActivity =
                                StudentAbsenceGenerator.GenerateStudentAbsencePrActivity(
                                    sqlConn,
                                    sliId,
                                    interval.FromDate,
                                    interval.ToDate
                                );
                        }

                        // The per-course figures likewise run on a separate connection, disposed
                        // as soon as the call returns.
                        using (var sqlConn = await GetSqlConnectionAsync())
                        {
                            appStudentStatistics.StudentAbsencePrCourse =
                                StudentAbsenceGenerator.GenerateStudentAbsencePrCourse(
                                    sqlConn,
                                    sliId,
                                    interval.FromDate,
                                    interval.ToDate
                                );
                        }

                        return Ok(appStudentStatistics);
                    default:
                        return VersionNotSupported(2, version,
                            username, Global_asax.userManagement.GetActualAsyncMethodName());
                }
            }
            catch (HttpResponseException h)
            {
                return ResponseMessage(h.Response);
            }
            catch (SqlException e)
            {
                WriteEntry(Global_asax.userManagement.GetActualAsyncMethodName(), e);
                return BadRequest("Database failure");
            }
            catch (Exception e)
            {
                WriteEntry(Global_asax.userManagement.GetActualAsyncMethodName(), e);
                return BadRequest(e.Message);
            }
        }

        /// <summary>
        /// Returns the extended municipality access data for the student in the token, with the
        /// Danish education module test status added.
        /// </summary>
        public async Task<IHttpActionResult> GetUserExtendedMunicipalityAccessData()
        {
            using var localSqldbConnection = await GetSqlConnectionAsync();

            try
            {
                // Here the license is checked before the token is decoded, the reverse of most
                // other actions in this controller.
                CheckLicense(Request, LicenseTypes.PublishToMunicipalityAppMonitoringAccess);

                var token = TokenManager.DecodeToken(localSqldbConnection, Request, null);

                var sliId = JwtTokenHelper.GetSLI_ID(token);

                var types = JwtTokenHelper.GetUserTypes(token);

                // The main access data is read over the request's first connection.
                var extendedMunicipalityAccessData =
                    ExtendedMunicipalityAccessGenerator.GetExtendedMunicipalityAccess(
                        localSqldbConnection,
                        sliId
                    );

                // The test status is read over a second connection, and the result is returned
                // from inside that using block, so both connections are disposed when the method
                // returns.
                using (var m_Conn = await GetSqlConnectionAsync())
                {
                    extendedMunicipalityAccessData.DanishEducationModuleTestStatus =
                        ExtendedMunicipalityAccessGenerator.GetDanishEducationModuleTestStatus(m_Conn, sliId);

                    return Ok(extendedMunicipalityAccessData);
                }
            }
            catch (UMSException ex)
            {
                // A UMSException keeps its own code and message and is returned as a UMS error
                // string; this catch comes first, so these errors never reach the generic catch.
                return BadRequest(Global_asax.GetUMSErrorStr(ex.ExceptionCode, new UMSException(ex.Message, ex.ExceptionCode)));
            }
            catch (HttpResponseException h)
            {
                return ResponseMessage(h.Response);
            }
            catch (SqlException e)
            {
                WriteEntry(Global_asax.userManagement.GetActualAsyncMethodName(), e);
                return BadRequest("Database failure");
            }
            catch (Exception e)
            {
                WriteEntry(Global_asax.userManagement.GetActualAsyncMethodName(), e);
                return BadRequest(e.Message);
            }
        }

        #region CreateAbsenceReason
        /// <summary>Adds absence reason to a show class.</summary>
        /// <returns></returns>
        [HttpPost]
        public async Task<IHttpActionResult> CreateAbsenceReason()
        {
            // Adds absence reasons for a list of timetable items sent as base64url-encoded JSON;
            // it is gated by the token and the PublishToAppAbsence license.
            using var localSqldbConnection = await GetSqlConnectionAsync();
            try
            {
                var token = TokenManager.DecodeToken(localSqldbConnection, Request, null);
                var username = JwtTokenHelper.GetUsername(token);

                CheckLicense(Request, LicenseTypes.PublishToAppAbsence);


                // The body is read by blocking on the task, decoded and deserialised as a JSON
                // array of TimetableItem; the whole list is passed on with the caller's username.
                var payload = Request.Content.ReadAsStringAsync().Result;
                var payloaddecoded = Base64UrlDecode(payload);
                var timetableItems = JsonSerializer.Deserialize<List<TimetableItem>>(payloaddecoded);

                await ELDANOR.Data.Controllers.Absence.Reason.CreateAbsenceReason(
                    localSqldbConnection,
                    username,
                    timetableItems
                );

                return Ok("User absence reason created");
            }
            catch (HttpResponseException h)
            {
                return ResponseMessage(h.Response);
            }
            catch (SqlException e)
            {
                WriteEntry(Global_asax.userManagement.GetActualAsyncMethodName(), e);
                return BadRequest("Database failure");
            }
            catch (Exception e)
            {
                WriteEntry(Global_asax.userManagement.GetActualAsyncMethodName(), e);
                return BadRequest(e.Message);
            }
        }
        #endregion

        #region StudentCallInSick
        /// <summary>Sends the student's call in sick keywords,
        /// followed by the absence reason, as SMS actions for today.</summary>
        /// <returns></returns>
        [HttpPost]
        public async Task<IHttpActionResult> StudentCallInSick()
        {
            // The method name is captured once at the start and reused in every log entry below.
            var methodname = Global_asax.userManagement.GetActualAsyncMethodName();

            // The host is always prefixed with https regardless of the scheme of the request; it
            // and the request path are handed to What2Do with each SMS action.
            var HostHeaderName = "https://" + Request.RequestUri.Authority;
            var AbsolutePath = Request.RequestUri.AbsolutePath + "";

            using var localSqldbConnection = await GetSqlConnectionAsync();
            // The version is read before the try block, so a failure while reading it is not
            // handled by the catches below.
            var version = GetVersion(Request);
            try
            {
                // Check user
                var token = TokenManager.DecodeToken(localSqldbConnection, Request, null);
                var username = JwtTokenHelper.GetUsername(token);

                var payload = await Request.Content.ReadAsStringAsync();
                payload = Base64UrlDecode(payload);

                // The variables declared in the case 0 and 1 section (appOptions, phoneNumber) are
                // in scope for the whole switch, and case 2 assigns them again; moving or renaming
                // them affects both branches.
                switch (version)
                {
                    case 0:
                    case 1:
                        // Versions 0 and 1 expect an AbsenceCallInSick body; its AbsenceReason is
                        // appended to each keyword.
                        var callInAbsence = JsonSerializer.Deserialize<AbsenceCallInSick>(payload);

                        if (callInAbsence is null)
                        {
                            WriteEntry(methodname, "AbsenceCallInSick is null", EventLogEntryType.Warning);
                            return BadRequest("AbsenceCallInSick is null");
                        }

                        var appOptions = new AppOptions
                        {
                            Username = username
                        };

                        // In this controller HasLicense lets the code log a warning and return its
                        // own message, while CheckLicense is used elsewhere.
                        if (!HasLicense(Request, LicenseTypes.PublishToAppAbsence))
                        {
                            WriteEntry(methodname, "No AbsenceCallInSick selected", EventLogEntryType.Warning);
                            return BadRequest("No AbsenceCallInSick selected");
                        }

                        appOptions.School = true;

                        var domain = await Global_asax.GetUserDomain(username);

                        // Keywords are looked up for the user and domain with School set to true;
                        // an empty list means no SMS can be built, and the request fails.
                        var keyWordList = ELDANOR.Data.Controllers.Absence.CallInSick.GetKeyWords(
                            localSqldbConnection,
                            username,
                            domain,
                            appOptions.School,
                            false
                        );

                        if (keyWordList.Count == 0)
                        {
                            WriteEntry(methodname, "No keywords found for call in sick", EventLogEntryType.Error);
                            return BadRequest("No call in sick keyword found");
                        }

                        var phoneNumber = await Global_asax.userManagement.GetPhoneNumber(username);
                        // One SMS action is sent per keyword, each as the keyword, a space and the
                        // reason, dated today and sent from the user's phone number.
                        foreach (var keyWord in keyWordList)
                        {
                            await What2Do(
                                HostHeaderName,
                                AbsolutePath,
                                phoneNumber,
                                keyWord + " " + callInAbsence.AbsenceReason,
                                DateTime.Today,
                                appOptions
                            );
                        }

                        // Finishing the loop without an exception is logged and answered as a
                        // server error; the branches below expect each call to end by throwing a
                        // UMSException.
                        WriteEntry(methodname, "SMSActions.What2Do did not return UMSException", EventLogEntryType.Warning);
                        return BadRequest("Server error");
                    case 2:
                    {
                        // Deserialize the CallInAbsencePayload object from the payload
                        var callInAbsenceCall = JsonSerializer.Deserialize<CallInAbsencePayload>(payload);

                        // Check if the deserialization was successful and the payload was a valid CallInAbsencePayload object
                        if (callInAbsenceCall is null)
                        {
                            WriteEntry(methodname, "CallInAbsencePayload is null", EventLogEntryType.Warning);
                            return BadRequest("CallInAbsencePayload is null");
                        }

                        // Create a new AppOptions object with the username
                        appOptions = new AppOptions
                        {
                            Username = username
                        };

                        // Check if the user has access to the appropriate licenses
                        if (!HasLicense(Request, LicenseTypes.PublishToAppAbsence))
                        {
                            // Write a warning to the event log and return a BadRequest response
                            WriteEntry(methodname, "No AbsenceCallInSick selected", EventLogEntryType.Warning);
                            return BadRequest("No AbsenceCallInSick selected");
                        }

                        // Set the school option
                        appOptions.School = true;

                        // calls the database for keywords matching the absence type
                        var keywords = await new CallInAbsenceService(localSqldbConnection)
                            .GetKeywords(username, callInAbsenceCall.AbsenceType);

                        // If there are no keywords found, write an error to the event log and return a BadRequest response
                        if (keywords.Length == 0 || Global_asax.AbsenceSMSSettingsArr.Count == 0)
                        {
                            WriteEntry(methodname, "No keywords found for call in sick", EventLogEntryType.Error);
                            return BadRequest("No keywords found for call in sick");
                        }

                        // Get the phone number associated with the username
                        phoneNumber = await Global_asax.userManagement.GetPhoneNumber(username);

                        // Loop through the keywords and build SMS body and send SMS
                        foreach (var keyword in keywords)
                        {
                            // For the Available type the SMS body is only the keyword; for any
                            // other type it is keyword, space and reason, for example "KEY" and
                            // "fever" give "KEY fever".
                            var smsBody = callInAbsenceCall.AbsenceType == CallInAbsenceType.Available ? keyword : keyword + " " + callInAbsenceCall.AbsenceReason;

                            await What2Do(
                                HostHeaderName,
                                AbsolutePath,
                                phoneNumber,
                                smsBody,
                                DateTime.Today,
                                appOptions
                            );
                        }

                        // As in versions 0 and 1, a loop that finishes with no exception is logged
                        // and answered as a server error.
                        WriteEntry(methodname, "SMSActions.What2Do did not return UMSException", EventLogEntryType.Warning);
                        return BadRequest("Server error");
                    }
                    // This branch is reached only for versions other than 0, 1 and 2.
                    default:
                        return VersionNotSupported(2, version,
                            username, Global_asax.userManagement.GetActualAsyncMethodName());
                }
            }
            catch (UMSException ex)
            {
                // An SmsFailure UMSException is answered with 200 and an error-code body built
                // from its message.
                if (ex.ExceptionCode == UMSExceptionCode.SmsFailure)
                {
                    return Ok(GetErrorCode(UMSExceptionCode.SmsFailure, ex.Message));
                }

                // Other exceptions are treated like SQL Exceptions
                throw new Exception("Database failure");
            }
            catch (HttpResponseException h)
            {
                return ResponseMessage(h.Response);
            }
            catch (System.Exception e)
            {
                // Generic failures are logged under the name captured at the start and their
                // message is returned as BadRequest.
                WriteEntry(methodname, e);
                return BadRequest(e.Message);
            }
        }
        #endregion

        #region CHECKIN / CHECKOUT
        /// <summary>
        /// check in
        /// </summary>
        /// <param name="manualCode">The manual code.</param>
        /// <returns></returns>
        [HttpPost]
        public async Task<IHttpActionResult> CheckInManual(string manualCode)
        {
            // The lambda runs on a connection supplied by TryMethodAsync, and any exception it
            // throws, including the UMSException below, is handled there.
            return await TryMethodAsync(async (SqlConnection connection) =>
            {
                // Get SLI_ID
                var token = TokenManager.DecodeToken(connection, Request, null);
                var username = JwtTokenHelper.GetUsername(token);
                // The SLI_ID is resolved from the username through SliService, not read from the
                // token claim as in GetUserAbsence.
                var sliId = await SliService.GetSliId(username);

                // Check user
                CheckLicense(Request, LicenseTypes.AccessToAppTimetable);

                // Validate the passed in code
                if (await Global_asax.QrCrypto.ValidateCode(manualCode))
                {
                    await ELDANOR.Data.Controllers.Absence.Registration.QrCheckIn(
                        connection,
                        sliId,
                        DateTime.Now
                    );
                    return Ok("User checked in");
                }

                // An invalid code is logged as a warning and then thrown as an AbsenceCheckInError
                // for TryMethodAsync to report.
                Global_asax.objEventLog.WriteEntry("(" + Global_asax.userManagement.GetActualAsyncMethodName() +
                                     ") QR Check-in fail\r\nCheckIn code invalid", EventLogEntryType.Warning);

                throw new UMSException("Invalid manual code", UMSExceptionCode.AbsenceCheckInError);
            }, Global_asax.userManagement.GetActualAsyncMethodName());
        }

        /// <summary>
        /// Absense is registered
        /// user is checked in.
        /// </summary>
        /// <param name="qrCode">The QR code.</param>
        /// <returns></returns>
        [HttpPost]
        public async Task<IHttpActionResult> CheckInQr(string qrCode)
        {
            return await TryMethodAsync(async (SqlConnection connection) =>
            {
                // Get SLI_ID
                var token = TokenManager.DecodeToken(connection, Request, null);
                var username = JwtTokenHelper.GetUsername(token);
                var sliId = await SliService.GetSliId(username);

                // Check user
                CheckLicense(Request, LicenseTypes.AccessToAppTimetable);

                // The decrypted text is expected to hold fields split by '|', with the second
                // field a timestamp; fewer than two fields makes the index below throw, and
                // TryMethodAsync gets that exception.
                var decryptedValue = Global_asax.QrCrypto.Decrypt(qrCode);

                var decryptedSplit = decryptedValue.Split('|');

                // The timestamp must match dd-MM-yyyy HH:mm:ss exactly; when parsing fails,
                // timestamp is DateTime.MinValue, so the age check below also fails.
                var isValidQrCode = DateTime.TryParseExact(
                    decryptedSplit[1],
                    "dd-MM-yyyy HH:mm:ss",
                    null,
                    System.Globalization.DateTimeStyles.None,
                    out var timestamp);

                // The code is fresh only while its age is below RefreshTimer plus RefreshDeadzone
                // seconds; with a timer of 30 and a deadzone of 10, a code made at 12:00:00 is
                // accepted until just before 12:00:40.
                var timeCheck = DateTime.Now - timestamp < TimeSpan.FromSeconds(Global_asax.QrCrypto.RefreshTimer + Global_asax.QrCrypto.RefreshDeadzone);

                if (isValidQrCode && timeCheck)
                {
                    // Both the parsed timestamp and the freshness check must pass before the
                    // student is checked in.
                    await ELDANOR.Data.Controllers.Absence.Registration.QrCheckIn(connection, sliId);
                    return Ok("User checked in");
                }
                else
                {
                    Global_asax.objEventLog.WriteEntry("(" + Global_asax.userManagement.GetActualAsyncMethodName() + ") QR Check-in fail, try again\r\nCheckIn time did not match a valid qr, maybe adjust deadzone", EventLogEntryType.Warning);
                }

                // Every failure to check in ends here as an AbsenceCheckInError that
                // TryMethodAsync reports.
                throw new UMSException("QR Code is invalid or has expired", UMSExceptionCode.AbsenceCheckInError);
            }, Global_asax.userManagement.GetActualAsyncMethodName());
        }

        /// <summary>
        /// Absense is registered
        /// user is checked out.
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public async Task<IHttpActionResult> CheckOut()
        {
            return await TryMethodAsync(async (SqlConnection sqlConn) =>
            {
                // Get SLI_ID
                var token = TokenManager.DecodeToken(sqlConn, Request, null);
                var username = JwtTokenHelper.GetUsername(token);
                var sliId = await SliService.GetSliId(username);

                // Check user
                CheckLicense(Request, LicenseTypes.AccessToAppTimetable);

                // The inner catches return BadRequest results themselves, so a SQL error or any
                // other exception in this block does not reach TryMethodAsync.
                try
                {
                    // Stays null unless the student still has a lesson later today, and in that
                    // case it carries the absence message passed to QrCheckOut.
                    CheckOutRequest checkOutRequest = null;

                    // checks if user has a lesson later today
                    var types = TokenManager.GetUserTypes(token);
                    var timeTableDll = new TimeTableDLL.TimeTableDLL(
                        Global_asax.userManagement.StudentsServer,
                        Global_asax.userManagement.StudentsServerDataBaseName,
                        Global_asax.userManagement.StudentsServerUser,
                        Global_asax.userManagement.StudentsServerPassword,
                        Global_asax.userManagement.SQLConnectionEncryption,
                        Global_asax.userManagement.SQLConnectionTrustServerCertificate
                    );
                    // The window runs from today at midnight to tomorrow at midnight, in Danish,
                    // with the record types from the token.
                    var controlOptionsWrapper = new ELDANOR.Data.Controllers.Timetable.ControlOptionsWrapper
                    {
                        ControlsOptions = new ControlOptions(),
                        StartDateTime = DateTime.Today,
                        EndDateTime = DateTime.Today.AddDays(1),
                        Language = LanguageTypes.Danish,
                        TimeTableDll = timeTableDll,
                        RecordTypes = types
                    };

                    var timetableItems = await ELDANOR.Data.Controllers.Timetable.GetRealTimetable(sqlConn, username, controlOptionsWrapper, true);

                    // Only lessons whose real end time is after now count; a lesson that is still
                    // running counts as remaining.
                    var TimetableItemFilter = timetableItems.Where((ELDANOR.Data.Models.TimetableItem item) =>
                    {
                        return item.TimeTableRealEndDateTime > DateTime.Now;
                    });

                    // The body is read only when a lesson remains; with no remaining lessons the
                    // student is checked out with a null message.
                    if (TimetableItemFilter.Any())
                    {
                        var content = await Request.Content.ReadAsStringAsync();
                        if (content != null)
                        {
                            content = Base64UrlDecode(content);
                            checkOutRequest = JsonSerializer.Deserialize<CheckOutRequest>(content);
                        }

                        // With lessons left, an empty or missing AbsenceMessage stops the checkout
                        // with an AbsenceInputError result.
                        if (string.IsNullOrEmpty(checkOutRequest?.AbsenceMessage))
                        {
                            var message =
                                "When checking out prior to the end of last lesson, you must submit an absence reason for any remaining lessons!";

                            return BadRequest(Global_asax.GetUMSErrorStr(UMSExceptionCode.AbsenceInputError, new UMSException(message, UMSExceptionCode.AbsenceInputError)));
                        }
                    }

                    // checks user out
                    await ELDANOR.Data.Controllers.Absence.Registration.QrCheckOut(sqlConn, sliId, checkOutRequest?.AbsenceMessage);
                }
                catch (SqlException sqlex)
                {
                    WriteEntry(Global_asax.userManagement.GetActualAsyncMethodName(), sqlex);

                    return BadRequest("Database failure");
                }
                catch (Exception exc)
                {
                    // The username is included in the log entry, but the client only sees a
                    // generic CheckoutError code.
                    Global_asax.objEventLog.WriteEntry("( " + Global_asax.userManagement.GetActualAsyncMethodName() + " ) CheckoutFailure username: " + username + "\r\n" + exc.Message, EventLogEntryType.Error);

                    return BadRequest(Global_asax.GetUMSErrorStr(UMSExceptionCode.AbsenceCheckOutError, new UMSException("CheckoutError", UMSExceptionCode.AbsenceCheckOutError)));
                }

                return Ok("User checked out");
            }, Global_asax.userManagement.GetActualAsyncMethodName());
        }

        /// <summary>
        /// Current checkin status.
        /// </summary>
        [HttpGet]
        public async Task<IHttpActionResult> GetCheckInStatus()
        {
            return await TryMethodAsync(async (SqlConnection sqlConn) =>
            {
                // Get SLI_ID
                var token = TokenManager.DecodeToken(sqlConn, Request, null);
                var username = JwtTokenHelper.GetUsername(token);
                var sliId = await SliService.GetSliId(username);

                // The SQL first shifts the current UTC time by the configured offset, then takes
                // the latest card log action from today at or before that moment.
                var sql = @"
Declare @GetDate As DateTime = SWITCHOFFSET(Convert(DatetimeOffset, GetUTCDate()), @TimeZoneOffset)

select Top 1 action
From Absence_CardLog
Where
Convert(Date, timestamp) = Convert(Date, @GetDate)
And SLI_ID = @SLI_ID
And timestamp <= @GetDate
Order by timestamp Desc
 ";

                // Starts false, so a student with no card log entry today is reported as not
                // checked in.
                var checkedIn = false;

                try
                {
                    var cmd = new SqlCommand(sql, sqlConn);
                    cmd.Parameters.AddWithValue("TimeZoneOffset", Global_asax.userManagement.TimeZoneOffsetString);
                    cmd.Parameters.AddWithValue("SLI_ID", sliId);
                    var reader = await cmd.ExecuteReaderAsync();
                    while (reader.Read())
                    {
                        // Top 1 gives at most one row; an action value of 1 means checked in, and
                        // any other value means not checked in.
                        checkedIn = Convert.ToInt32(reader["action"]) == 1;
                    }
                    reader.Close();
                }
                catch (SqlException sqlex)
                {
                    WriteEntry(Global_asax.userManagement.GetActualAsyncMethodName(), sqlex);

                    return BadRequest("Database failure");
                }
                catch (Exception exc)
                {
                    Global_asax.objEventLog.WriteEntry("( " + Global_asax.userManagement.GetActualAsyncMethodName() + " ) checkinStatus username: " + username + "\r\n" + exc.Message, EventLogEntryType.Error);

                    // Non-SQL failures are logged with the username and reported with the
                    // AbsenceCheckOutError code and the text CheckInStatus.
                    return BadRequest(Global_asax.GetUMSErrorStr(UMSExceptionCode.AbsenceCheckOutError, new UMSException("CheckInStatus", UMSExceptionCode.AbsenceCheckOutError)));
                }

                // Send response
                return Ok(checkedIn);
            }, Global_asax.userManagement.GetActualAsyncMethodName());
        }
        #endregion

        #region FutureAbsence
        /// <summary>
        /// Logged in user has a list of eventual registered future absence.
        /// </summary>
        [HttpGet]
        public async Task<IHttpActionResult> GetFutureStudentAbsence()
        {

            // Lists the caller's future absence periods ordered by start time; this action has no
            // try block, so connection, token or SQL errors leave it unhandled.
            var FutureStudentReason = new List<FutureStudentReason>();

            using (var localSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync())
            {
                // The token is decoded twice, once for the username and once for the SLI_ID; only
                // the SLI_ID filters the query.
                var username = JwtTokenHelper.GetUsername(TokenManager.DecodeToken(localSQLDBConnection, Request, null));
                var sli_id = JwtTokenHelper.GetSLI_ID(TokenManager.DecodeToken(localSQLDBConnection, Request, null));
                var cmd = new SqlCommand(
                    @"
Select *
From Absence_FutureStudentAbsence
Where
SLI_ID = @SLI_ID
Order By StartDateTime
",
                    localSQLDBConnection
                );

                cmd.Parameters.AddWithValue("SLI_ID", sli_id);

                var reader = await cmd.ExecuteReaderAsync();
                while (reader.Read())
                {
                    // A DBNull Reason becomes null, and a DBNull WhenCalculated becomes null;
                    // otherwise WhenCalculated is cast straight to DateTimeOffset, so the column
                    // must hold that type.
                    FutureStudentReason.Add(new FutureStudentReason
                    {
                        ID = Convert.ToInt32(reader["ID"]),
                        SLI_ID = Convert.ToInt32(reader["SLI_ID"]),
                        StartDateTime = Convert.ToDateTime(reader["StartDateTime"]),
                        EndDateTime = Convert.ToDateTime(reader["EndDateTime"]),
                        Reason = reader["Reason"] == DBNull.Value ? null : reader["Reason"].ToString(),
                        WhenCalculated = reader["WhenCalculated"] != DBNull.Value ? (DateTimeOffset)reader["WhenCalculated"] : null
                    });
                }
                reader.Close();
            }

            return Ok(FutureStudentReason);
        }

        /// <summary>
        /// Deletes a future absence registration.
        /// The logged in user must be the same as the existing absence.
        /// </summary>
        /// <param name="ID">The id of the existing absence.</param>
        [HttpDelete]
        public async Task<IHttpActionResult> DeleteFutureStudentAbsence(int ID)
        {
            // Deletes one future absence row; the SQL matches the row only when it belongs to the
            // caller's SLI_ID and starts more than ten minutes after now.
            using (var localSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync())
            {
                var username = JwtTokenHelper.GetUsername(TokenManager.DecodeToken(localSQLDBConnection, Request, null));
                var sli_id = JwtTokenHelper.GetSLI_ID(TokenManager.DecodeToken(localSQLDBConnection, Request, null));

                var cmd = new SqlCommand(
                    @"
Delete Absence_FutureStudentAbsence
Where
SLI_ID = @SLI_ID
And ID = @ID
And DateDiff(MINUTE, @GetDate, StartDateTime) > 10
",
                    localSQLDBConnection
                );

                cmd.Parameters.AddWithValue("SLI_ID", sli_id);
                cmd.Parameters.AddWithValue("ID", ID);
                // @GetDate is the server's current time with its offset, and it is compared with
                // StartDateTime in whole minutes by DateDiff.
                cmd.Parameters.AddWithValue("GetDate", DateTimeOffset.Now);

                // Zero rows deleted covers a wrong ID, a row owned by another student and a start
                // ten minutes or less away; all three give the same AbsenceUpdateError.
                if (await cmd.ExecuteNonQueryAsync() == 0)
                {
                    return BadRequest(Global_asax.GetUMSErrorStr(UMSExceptionCode.AbsenceUpdateError, null));
                }
            }

            return Ok();
        }

        /// <summary>
        /// Updates an existing future absence registration.
        /// The logged in user must be the same as the existing absence.
        /// </summary>
        /// <param name="FutureStudentReason">The updated absence.</param>
        [HttpPut]
        public async Task<IHttpActionResult> UpdateFutureStudentAbsence([FromBody] FutureStudentReason FutureStudentReason)
        {
            // The new start must be more than ten minutes ahead: with now at 12:00 UTC, a start of
            // 12:05 gives a difference of −5 minutes, which is above −10 and is rejected, while a
            // start of 12:30 gives −30 and passes.
            var tokenTimeOffset = FutureStudentReason.StartDateTime;
            var serverTimeOffset = DateTimeOffset.UtcNow;
            var timeDifference = serverTimeOffset.Subtract(tokenTimeOffset);

            if (timeDifference.TotalMinutes > -10)
            {
                return BadRequest(Global_asax.GetUMSErrorStr(UMSExceptionCode.AbsenceUpdateError, null));
            }

            using (var localSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync())
            {
                var username = JwtTokenHelper.GetUsername(TokenManager.DecodeToken(localSQLDBConnection, Request, null));
                var sli_id = JwtTokenHelper.GetSLI_ID(TokenManager.DecodeToken(localSQLDBConnection, Request, null));

                // The batch leaves without updating when another row of this student overlaps the
                // new period or when this row already has WhenCalculated set; otherwise it updates
                // the row only if it is the caller's and still starts more than ten minutes ahead.
                var cmd = new SqlCommand(@"
Declare @CurrentStart DateTime = @StartDateTime
Declare @CurrentEnd DateTime = @EndDateTime

If (Exists (
	Select Top 1 *
	From Absence_FutureStudentAbsence
	Where
    SLI_ID = @SLI_ID
    And ((ID <> @ID
    And (
	@CurrentStart Between StartDateTime And EndDateTime
	Or @CurrentEnd Between StartDateTime And EndDateTime
	Or StartDateTime Between @CurrentStart And @CurrentEnd
	Or EndDateTime Between @CurrentEnd And @CurrentEnd
	))
    Or (WhenCalculated Is Not Null And ID = @ID))
))
Begin
	return
End
Else
Begin
    Update Absence_FutureStudentAbsence Set 
    StartDateTime = @StartDateTime
    , EndDateTime = @EndDateTime
    , Reason = @Reason
    Where
    SLI_ID = @SLI_ID
    And ID = @ID
    And DateDiff(MINUTE, @GetDate, StartDateTime) > 10
End
",
                    localSQLDBConnection
                );

                cmd.Parameters.AddWithValue("SLI_ID", sli_id);
                cmd.Parameters.AddWithValue("ID", FutureStudentReason.ID);
                cmd.Parameters.AddWithValue("StartDateTime", FutureStudentReason.StartDateTime);
                cmd.Parameters.AddWithValue("EndDateTime", FutureStudentReason.EndDateTime);
                // A blank or whitespace reason is stored as NULL rather than as an empty string.
                cmd.Parameters.AddWithValue("Reason", !string.IsNullOrWhiteSpace(FutureStudentReason.Reason) ? FutureStudentReason.Reason : DBNull.Value);
                cmd.Parameters.AddWithValue("GetDate", DateTimeOffset.Now);

                // Less than one catches both a zero-row update and the −1 that ADO.NET reports
                // when the batch left before the update statement.
                if (await cmd.ExecuteNonQueryAsync() < 1)
                {
                    return BadRequest(Global_asax.GetUMSErrorStr(UMSExceptionCode.AbsenceUpdateError, null));
                }
            }

            return Ok();
        }

        /// <summary>
        /// Creates a new future absence registration.
        /// </summary>
        /// <param name="FutureStudentReason">The new absence properties.</param>
        [HttpPost]
        public async Task<IHttpActionResult> CreateFutureStudentAbsence([FromBody] FutureStudentReason FutureStudentReason)
        {
            // The same ten-minute rule as for updates: the new start must be more than ten minutes
            // after the current UTC time.
            var firstTokenTimeOffset = FutureStudentReason.StartDateTime;
            var firstServerTimeOffset = DateTimeOffset.UtcNow;
            var firstTimeDifference = firstServerTimeOffset.Subtract(firstTokenTimeOffset);

            if (firstTimeDifference.TotalMinutes > -10)
            {
                return BadRequest(Global_asax.GetUMSErrorStr(UMSExceptionCode.AbsenceUpdateError, null));
            }

            // The connection is disposed when the method returns; there is no catch, so connection
            // and SQL errors leave the action unhandled.
            using var localSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync();
            var username = JwtTokenHelper.GetUsername(TokenManager.DecodeToken(localSQLDBConnection, Request, null));
            var sli_id = JwtTokenHelper.GetSLI_ID(TokenManager.DecodeToken(localSQLDBConnection, Request, null));
            // Before inserting, the batch looks for any existing period of this student that
            // overlaps the new one; if one exists it returns without producing a row.
            var cmd = new SqlCommand(@"
Declare @CurrentStart DateTime = @StartDateTime
Declare @CurrentEnd DateTime = @EndDateTime

If (Exists (
	Select Top 1 *
	From Absence_FutureStudentAbsence
	Where
    SLI_ID = @SLI_ID
	And (
	@CurrentStart Between StartDateTime And EndDateTime
	Or @CurrentEnd Between StartDateTime And EndDateTime
	Or StartDateTime Between @CurrentStart And @CurrentEnd
	Or EndDateTime Between @CurrentEnd And @CurrentEnd
	)
))
Begin
	return
End
Else
Begin
    Insert Into Absence_FutureStudentAbsence (SLI_ID, StartDateTime, EndDateTime, Reason)
    Values (@SLI_ID, @StartDateTime, @EndDateTime, @Reason)

    Select Convert(int, SCOPE_IDENTITY())
End
",
                localSQLDBConnection);

            cmd.Parameters.AddWithValue("SLI_ID", sli_id);
            cmd.Parameters.AddWithValue("StartDateTime", FutureStudentReason.StartDateTime);
            cmd.Parameters.AddWithValue("EndDateTime", FutureStudentReason.EndDateTime);
            // As in the update, a blank reason is stored as NULL.
            cmd.Parameters.AddWithValue("Reason", !string.IsNullOrWhiteSpace(FutureStudentReason.Reason) ? FutureStudentReason.Reason : DBNull.Value);

            // When the batch returns early, ExecuteScalar yields null and Convert.ToInt32 turns
            // that into 0; otherwise the result is the new identity value.
            var newAbsenceId = Convert.ToInt32(await cmd.ExecuteScalarAsync());

            // An id below one means an overlap blocked the insert, and the client gets
            // AbsenceUpdateError instead of an id.
            if (newAbsenceId < 1)
            {
                return BadRequest(Global_asax.GetUMSErrorStr(UMSExceptionCode.AbsenceUpdateError, null));
            }

            return Ok(newAbsenceId);
        }
        #endregion
    }
}
