/*
 * Serves the app news feed and the user's news settings. Each action opens a connection, decodes
 * the request's token to a user name and queries News with it. An HttpResponseException is
 * returned as its own response, SQL errors become a fixed 400 message, and other errors become a
 * 400 with their text.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Web.Http;
using Microsoft.Data.SqlClient;
using ELDANOR.Data.Controllers;
using ELDANOR.Data.Models;
using ELDANOR.Licenses;
using FenvoRo.Models;

namespace FenvoRo.Controllers {
  public class NewsController : ApiController {

    public async Task<IHttpActionResult> GetNewsFeed() {
      using SqlConnection localSqldbConnection = await ControllerBase.GetSqlConnectionAsync();
      try {
        string username = JwtTokenHelper.GetUsername(TokenManager.DecodeToken(localSqldbConnection, Request));
        // The license check comes after token decoding, so an invalid token is reported before a
        // missing license.
        ControllerBase.CheckLicense(Request, LicenseTypes.App);
        // Picture links in the feed are based on the request's URL path followed by
        // /App/NewsPictures/.
        string ImageUrl = $"{ControllerBase.GetUrlPath(Request)}/App/NewsPictures/";
        var feed = await News.GetNewsFeed(localSqldbConnection, username, ImageUrl);
        return Ok(feed);
      }
      catch (HttpResponseException e) {
        return ResponseMessage(e.Response);
      }
      catch (SqlException e) {
        ControllerBase.WriteEntry(Global_asax.userManagement.GetActualAsyncMethodName(), e);
        return BadRequest("Database failure");
      }
      catch (Exception e) {
        ControllerBase.WriteEntry(Global_asax.userManagement.GetActualAsyncMethodName(), e);
        return BadRequest(e.Message);
      }
    }

    public async Task<IHttpActionResult> GetNewsSettings() {
      // Without the RSS feed table, an empty list is returned before any connection is opened or
      // token decoded, so this path answers 200 even without a valid token.
      if (!Global_asax.RSSFeedTableExists)
        return Ok(new List<NewsSettings>());

      using SqlConnection localSqldbConnection =  await ControllerBase.GetSqlConnectionAsync();
      try {
        string username = JwtTokenHelper.GetUsername(TokenManager.DecodeToken(localSqldbConnection, Request));
        var newsSettings = await News.GetNewsSettings(localSqldbConnection, username);
        return Ok(newsSettings);
      }
      catch (HttpResponseException e) {
        return ResponseMessage(e.Response);
      }
      catch (SqlException e) {
        ControllerBase.WriteEntry(Global_asax.userManagement.GetActualAsyncMethodName(), e);
        return BadRequest("Database failure");
      }
      catch (Exception e) {
        ControllerBase.WriteEntry(Global_asax.userManagement.GetActualAsyncMethodName(), e);
        return BadRequest(e.Message);
      }
    }
  }
}
