/*
 * Serves a signed-in user's grades and grade display settings, each delegated to
 * ELDANOR.Data.Controllers.Grades. When Global_asax.GradesTableExists is false, both actions
 * return an empty 200 result before a connection is opened. Otherwise each opens a SQL connection
 * and decodes the request token to get the username. Both map errors the same way. An
 * HttpResponseException passes its own response through. A SqlException is logged and reported as
 * a generic "Database failure" bad request. Any other exception is logged and its message returned
 * as a bad request.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Threading.Tasks;
using System.Web.Http;
using Microsoft.Data.SqlClient;
using ELDANOR.Common;
using ELDANOR.Data.Controllers;
using ELDANOR.Data.Models;
using ELDANOR.Licenses;
using FenvoRo.Models;

namespace FenvoRo.Controllers
{
    public class GradesController : ApiController
    {
        public async Task<IHttpActionResult> GetGrades()
        {
            // This short-circuit returns an empty list, so callers receive a normal array instead
            // of an error.
            if (Global_asax.GradesTableExists == false)
            {
                return Ok(new List<GradeItem>());
            }

            using (var sqlConnection = await ControllerBase.GetSqlConnectionAsync())
            {
                // The language is resolved from the request header before the try block, so an
                // exception here is not handled by the catch blocks below.
                var language = ControllerBase.StringLanguageToLanguageType(ControllerBase.GetHeaderLanguage(Request));

                try
                {
                    // The license check runs before the token is decoded and before any grade
                    // query.
                    ControllerBase.CheckLicense(Request, LicenseTypes.WebAccessGrades);

                    string userName = JwtTokenHelper.GetUsername(TokenManager.DecodeToken(sqlConnection, this.Request));

                    var result = ELDANOR.Data.Controllers.Grades.GetGrades(sqlConnection, userName, language);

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
                    return BadRequest(exception.Message);
                }
            }
        }

        public async Task<IHttpActionResult> GetGradesSettings()
        {
            if (Global_asax.GradesTableExists == false)
            {
                return Ok();
            }

            using (var sqlConnection = await ControllerBase.GetSqlConnectionAsync())
            {
                try
                {
                    string userName = JwtTokenHelper.GetUsername(TokenManager.DecodeToken(sqlConnection, this.Request));

                    // The site id selects the WebSiteSettings entry that supplies the configured
                    // grade columns and the default grade view.
                    int webSiteId = ControllerBase.GetWebSiteId(Request);
                    string gradeSettings = Global_asax.WebSiteSettings[webSiteId].AppGradeColumns;
                    int gradeView = Global_asax.WebSiteSettings[webSiteId].AppDefaultGradeView;

                    // The default view is an int in the settings but is passed to GetSettings as
                    // its string form.
                    var result = ELDANOR.Data.Controllers.Grades.GetSettings(sqlConnection, userName, gradeSettings, gradeView.ToString());

                    // A null settings result is answered as an empty 200, the same as when the
                    // grades table is missing.
                    if (result == null)
                    {
                        return Ok();
                    }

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
                    return BadRequest(exception.Message);
                }
            }
        }
    }
}
