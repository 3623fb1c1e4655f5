/*
 * Stores and returns the notification subscriptions of the user named in the decoded token. These
 * actions have no HttpResponseException catch. An exception of that type thrown while decoding the
 * token therefore reaches the general catch and returns BadRequest with its message.
 */
using System;
using System.Data.Common;
using System.Threading.Tasks;
using System.Web.Http;
using Microsoft.Data.SqlClient;
using ELDANOR.Data.Models.Settings;
using ELDANOR.Data.Controllers;
using FenvoRo.Models;

namespace FenvoRo.Controllers;

using static ControllerBase;

public class SettingsController : EldanorApiController
{
    [HttpPost]
    public async Task<IHttpActionResult> UpdateSubscriptions([FromBody] UpdateSubscriptionCommand command)
    {
        using var localSqldbConnection = await GetSqlConnectionAsync();

        try
        {
            var username = JwtTokenHelper.GetUsername(TokenManager.DecodeToken(localSqldbConnection, Request));

            // The whole command from the request body is handed to the data layer together with
            // the token's username.
            Settings.UpdateSubscription(localSqldbConnection, username, command);

            return Ok();
        }
        catch (SqlException ex)
        {
            WriteEntry(Global_asax.userManagement.GetActualAsyncMethodName("UpdateSubscriptions"), ex);
            return BadRequest("Database failure");
        }
        catch (Exception ex)
        {
            WriteEntry(Global_asax.userManagement.GetActualAsyncMethodName("UpdateSubscriptions"), ex);
            return BadRequest(ex.Message);
        }
    }

    [HttpGet]
    public async Task<IHttpActionResult> GetSubscriptions()
    {
        using var localSqldbConnection = await GetSqlConnectionAsync();

        try
        {
            var username = JwtTokenHelper.GetUsername(TokenManager.DecodeToken(localSqldbConnection, Request));

            // The returned object has the same shape that UpdateSubscriptions accepts.
            var command = Settings.GetSubscription(localSqldbConnection, username);

            return Ok(command);
        }
        catch (SqlException ex)
        {
            WriteEntry(Global_asax.userManagement.GetActualAsyncMethodName("GetSubscriptions"), ex);
            return BadRequest("Database failure");
        }
        catch (Exception ex)
        {
            WriteEntry(Global_asax.userManagement.GetActualAsyncMethodName("GetSubscriptions"), ex);
            return BadRequest(ex.Message);
        }
    }
}
