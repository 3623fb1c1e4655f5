/*
 * Returns the school information to a caller whose token decodes against the local database. The
 * caller is given the base URL for the information pictures, built from the request.
 */
using System;
using System.Threading.Tasks;
using System.Web.Http;
using Microsoft.Data.SqlClient;
using ELDANOR.Data.Models.SchoolInformation;
using FenvoRo.Models;

namespace FenvoRo.Controllers;

using static ControllerBase;

public class SchoolInformationController : ApiController
{
    public async Task<IHttpActionResult> GetSchoolInformation()
    {
        using var localSqldbConnection = await GetSqlConnectionAsync();

        try
        {
            // The decoded token is discarded; the call stands only as a gate that must complete
            // before the data is read.
            _ = TokenManager.DecodeToken(localSqldbConnection, Request);

            // For example, a request path of "/site" gives "/site/App/InfoPictures/", which the
            // data layer receives as the picture base URL.
            string UrlPath = GetUrlPath(Request) + "/App/InfoPictures/";

            SchoolInformation result = ELDANOR.Data.Controllers.SchoolInformation.GetSchoolInformation(localSqldbConnection, UrlPath);

            return Ok(result);
        }
        catch (HttpResponseException ex)
        {
            return ResponseMessage(ex.Response);
        }
        catch (SqlException ex)
        {
            WriteEntry(Global_asax.userManagement.GetActualAsyncMethodName("GetSchoolInformation"), ex);
            return BadRequest("Database failure");
        }
        catch (Exception ex)
        {
            WriteEntry(Global_asax.userManagement.GetActualAsyncMethodName("GetSchoolInformation"), ex);
            return BadRequest(ex.Message);
        }
    }
}
