/*
 * Serves version information for the app: the service version, the database build version, the
 * frontend version number, and a combined about item that also lists the licenses of the
 * requesting site. GetVersion resolves the site from the request, builds the license text with
 * GetActiveLicenses and passes it, together with an open SQL connection, to About.GetAboutItem.
 * Each action that uses the database opens its own connection and logs failures through
 * ControllerBase.WriteEntry. A SqlException is answered with a fixed 400 message, and any other
 * exception with a 400 carrying its message.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using System.Web.Http;
using Microsoft.Data.SqlClient;
using ELDANOR.Data.Controllers;
using ELDANOR.Data.Models;

namespace FenvoRo.Controllers {
  [Obsolete("Deprecated. Not used anymore")]
  public class AboutController : ApiController {
    /// <summary>
    /// Reflects over the public fields of WebSettings and, for each field whose name ends in
    /// "License", appends a "Name=value" line read from the settings object of the given site. A
    /// null field value still yields a "Name=" line, because ?. turns it into null before
    /// concatenation.
    /// </summary>
    public string GetActiveLicenses(int WebSiteID) {
      StringBuilder theReturn = new StringBuilder();
      foreach (var subItem in typeof(WebSettings).GetFields()) {
        var refl = subItem.Name;
        if (refl.EndsWith("License")) {
          theReturn.AppendLine(refl + "=" + Global_asax.WebSiteSettings[WebSiteID].GetType().GetField(refl).GetValue(Global_asax.WebSiteSettings[WebSiteID])?.ToString());
        }
      }
      return theReturn.ToString();
    }

    public IHttpActionResult GetAppservice() {
      string ServiceVersion = About.GetVersion();
      return Ok(ServiceVersion);
    }

    public async Task<IHttpActionResult> GetDatabaseVersion() {
      using SqlConnection localSqldbConnection = await ControllerBase.GetSqlConnectionAsync();
      try {
        string databaseVersion = About.GetBuildVersion(localSqldbConnection);

        return Ok(databaseVersion);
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

    public IHttpActionResult GetUmsVersion() {
      try {

        return Ok(Global_asax.UMSVersionNumber);
      }
      catch (Exception e) {
        ControllerBase.WriteEntry(Global_asax.userManagement.GetActualAsyncMethodName(), e);
        return BadRequest(e.Message);
      }
    }

    public async Task<IHttpActionResult> GetVersion() {
      using (SqlConnection localSqldbConnection = await ControllerBase.GetSqlConnectionAsync()) {
        try {
          // The site id comes from the request, so the license list matches the site the caller
          // reached.
          int websiteId = ControllerBase.GetWebSiteId(Request);
          string LicenseList = GetActiveLicenses(websiteId);
          AboutItem aboutItem = About.GetAboutItem(localSqldbConnection, Global_asax.UMSVersionNumber, LicenseList);

          return Ok(aboutItem);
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
}
